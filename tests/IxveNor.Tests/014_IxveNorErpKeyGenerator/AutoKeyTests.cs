/*
 * Tests AutoKey: the last character is increased with carry, digits and letters within their own
 * range and case, and a new leading position is added when the first one overflows.
 */
using IxveNor.Erp.KeyGenerator;
using Xunit;

namespace IxveNor.Tests.KeyGenerator
{
    public class AutoKeyTests
    {
        [Theory]
        [InlineData("A1", "A2")]
        [InlineData("", "1")]
        [InlineData("99", "100")]
        [InlineData("A9", "A10")]
        [InlineData("az", "ba")]
        [InlineData("Zz", "AAa")]
        public void GetNextKeyCarries(string key, string expected)
        {
            Assert.Equal(expected, new AutoKey(key).GetNextKey());
        }

        [Fact]
        public void GetNextKeyPadsTrimsAndFilters()
        {
            // With pad character '0' and length 6 the result is padded to "000042"; length 0 drops
            // the leading zeros and gives "42".
            Assert.Equal("000042", AutoKey.GetNextKey("0041", '0', 6, false, false));
            Assert.Equal("42", AutoKey.GetNextKey("0041", '0', 0, false, false));
            // With the fourth argument true the prefix "K-" is dropped and only the number is
            // counted on.
            Assert.Equal("13", AutoKey.GetNextKey("K-12", null, 0, true, false));
            // With the fifth argument true the result is upper case: "ab" becomes "AC".
            Assert.Equal("AC", AutoKey.GetNextKey("ab", null, 0, false, true));
        }

        [Fact]
        public void GetPreviousKeyAndGetMaxKey()
        {
            // Counting back borrows over positions and keeps the length: "B0" gives "A9", "10"
            // gives "09", and "0" stays "0".
            Assert.Equal("A9", AutoKey.GetPreviousKey("B0"));
            Assert.Equal("09", AutoKey.GetPreviousKey("10"));
            Assert.Equal("0", AutoKey.GetPreviousKey("0"));

            // The trailing space is ignored and "100" wins over "99" although it sorts first as
            // text; a null key loses to any value.
            Assert.Equal("100", AutoKey.GetMaxKey("100 ", "99"));
            Assert.Equal("B1", AutoKey.GetMaxKey("A1", "B1"));
            Assert.Equal("5", AutoKey.GetMaxKey(null, "5"));
        }
    }
}
