/*
 * Checks that AsOnPremiseContext returns the same object when the context is an OnPremiseContext,
 * and throws UnknownContextException for any other context.
 */
using IxveNor.Common.Exceptions;
using IxveNor.Common.Interfaces;
using IxveNor.Common.OnPremise.Extensions;
using IxveNor.Common.OnPremise.Models;
using Xunit;

namespace IxveNor.Tests.Net.CommonOnPremise
{
    public class ContextExtensionsTests
    {
        /// <summary>
        /// An IContext that is not an OnPremiseContext, so the cast has to fail.
        /// </summary>
        private class AndererContext : IContext
        {
        }

        [Fact]
        public void AsOnPremiseContextReturnsTypedContextOrThrows()
        {
            IContext context = new OnPremiseContext { TenantDatabaseName = "MANDANT01" };

            Assert.Same(context, context.AsOnPremiseContext());
            Assert.Equal("MANDANT01", context.AsOnPremiseContext().TenantDatabaseName);
            Assert.Throws<UnknownContextException>(() => new AndererContext().AsOnPremiseContext());
            // A null context also gives UnknownContextException, not a NullReferenceException.
            Assert.Throws<UnknownContextException>(() => ((IContext)null).AsOnPremiseContext());
        }
    }
}
