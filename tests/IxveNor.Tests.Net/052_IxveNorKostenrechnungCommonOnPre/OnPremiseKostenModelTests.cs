/*
 * Builds one on-premise Kostenstelle, Kostenart and Kostentraeger model and checks, by comparing
 * value tuples, that every constructor argument comes back from its property.
 */
using System;
using IxveNor.Kostenrechnung.Common.Kostenarten.Enums;
using IxveNor.Kostenrechnung.Common.Kostenstellen.Enums;
using IxveNor.Kostenrechnung.Common.Kostentraeger.Enums;
using IxveNor.Kostenrechnung.Common.OnPremise.Kostenarten.Models;
using IxveNor.Kostenrechnung.Common.OnPremise.Kostenstellen.Models;
using IxveNor.Kostenrechnung.Common.OnPremise.Kostentraeger.Models;
using Xunit;

namespace IxveNor.Tests.Net.KostenrechnungCommonOnPremise
{
    public class OnPremiseKostenModelTests
    {
        [Fact]
        public void OnPremiseModelsKeepTheirConstructorValues()
        {
            var gesperrtAb = new DateOnly(2026, 6, 30);

            // The enum values are cast from plain numbers; only that they are passed through
            // unchanged is checked.
            var stelle = new OnPremiseKostenstelleModel("4711", "Vertrieb", (KostenstellenTyp)1, "Nord", "S1", gesperrtAb, true, false, true);
            Assert.Equal(("4711", "Vertrieb", (KostenstellenTyp)1, gesperrtAb), (stelle.Kostenstelle, stelle.Bezeichnung, stelle.KostenstellenTyp, stelle.GesperrtAb));
            // The second tuple covers the remaining five Kostenstelle arguments, in constructor
            // order.
            Assert.Equal(("Nord", "S1", true, false, true), (stelle.Zusatz, stelle.VerteilungsSchema, stelle.KostenstelleVerteilen, stelle.JahreswechselOhneSaldo, stelle.Skontofaehig));

            var art = new OnPremiseKostenartModel("6000", "Material", (KostenartTyp)2);
            Assert.Equal(("6000", "Material", (KostenartTyp)2), (art.Kostenart, art.Bezeichnung, art.KostenartTyp));

            var traeger = new OnPremiseKostentraegerModel("P1", "Projekt", (KostentraegerTyp)3, "Z", null, false, true);
            // GesperrtAb is nullable here; null is cast to DateOnly? so the tuple element types
            // match, and a null argument must stay null.
            Assert.Equal(("P1", "Projekt", (KostentraegerTyp)3, (DateOnly?)null), (traeger.Kostentraeger, traeger.Bezeichnung, traeger.KostentraegerTyp, traeger.GesperrtAb));
            Assert.Equal(("Z", false, true), (traeger.Zusatz, traeger.JahreswechselOhneSaldo, traeger.Skontofaehig));
        }
    }
}
