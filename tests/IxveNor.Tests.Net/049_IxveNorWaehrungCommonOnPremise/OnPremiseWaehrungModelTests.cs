/*
 * Checks that each of the eight constructor arguments of OnPremiseWaehrungModel reaches its
 * matching property.
 */
using IxveNor.Waehrung.Common.OnPremise.Models;
using Xunit;

namespace IxveNor.Tests.Net.WaehrungCommonOnPremise
{
    public class OnPremiseWaehrungModelTests
    {
        [Fact]
        public void ConstructorValuesReachTheirProperties()
        {
            var model = new OnPremiseWaehrungModel("EUR", "EUR978", "Euro", 2, "3690", "3695", 1.0825, 100);

            Assert.Equal("EUR", model.Waehrungscode);
            Assert.Equal("EUR978", model.ISOWaehrungsCode);
            Assert.Equal("Euro", model.Bezeichnung);
            // Stelligkeit is a byte, so the expected 2 is cast for Assert.Equal to compare values
            // of the same type.
            Assert.Equal((byte)2, model.Stelligkeit);
            Assert.Equal("3690", model.DifferenzGewinnKonto);
            Assert.Equal("3695", model.DifferenzVerlustKonto);
            Assert.Equal(1.0825, model.Umrechnungskurs);
            Assert.Equal(100, model.Kalkulationseinheit);
        }
    }
}
