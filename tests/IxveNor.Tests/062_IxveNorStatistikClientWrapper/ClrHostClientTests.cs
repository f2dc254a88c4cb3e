/*
 * Checks that ClrHostClient.CallConstructor reports either a new instance or an error text, given
 * an assembly name, a type name and constructor arguments.
 */
using System.Text;
using IxveNor.StatistikClient.Wrapper;
using Xunit;

namespace IxveNor.Tests.StatistikClient.Wrapper
{
    public class ClrHostClientTests
    {
        [Fact]
        public void CallConstructorCreatesInstanceOrReturnsError()
        {
            var result = ClrHostClient.CallConstructor("mscorlib", "System.Text.StringBuilder", "abc");

            Assert.Null(result.Error);
            Assert.Equal("abc", Assert.IsType<StringBuilder>(result.Instance).ToString());

            // For a type that does not exist, the error text comes back in the result, with no
            // instance, instead of an exception.
            var fehler = ClrHostClient.CallConstructor("mscorlib", "System.GibtEsNicht");

            Assert.Null(fehler.Instance);
            Assert.False(string.IsNullOrEmpty(fehler.Error));
        }
    }
}
