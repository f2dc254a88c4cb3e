/*
 * Checks the extension methods that search an exception and its InnerException chain for the first
 * exception of a given type.
 */
using System;
using System.IO;
using IxveNor.Extensions.Exceptions;
using Xunit;

namespace IxveNor.Tests.Exceptions
{
    public class ExceptionExtensionsTests
    {
        [Fact]
        public void FindsInnerExceptionOfTypeInChain()
        {
            var innerst = new ArgumentException("c");
            var outer = new Exception("a", new InvalidOperationException("b", innerst));

            Assert.Same(innerst, outer.GetInnerExceptionOfType<ArgumentException>());
            // The search starts at the exception itself, so asking for Exception returns the
            // outermost one.
            Assert.Same(outer, outer.GetInnerExceptionOfType<Exception>());
            Assert.True(outer.TryGetInnerExceptionOfType<InvalidOperationException>(out var invalid));
            Assert.Equal("b", invalid.Message);
        }

        [Fact]
        public void NotFoundGivesNullAndFalse()
        {
            var outer = new Exception("a", new InvalidOperationException("b"));

            Assert.Null(outer.GetInnerExceptionOfType<IOException>());
            Assert.False(outer.TryGetInnerExceptionOfType<IOException>(out var io));
            Assert.Null(io);
            // A null exception gives false instead of throwing.
            Assert.False(((Exception)null).TryGetInnerExceptionOfType<IOException>(out _));
        }
    }
}
