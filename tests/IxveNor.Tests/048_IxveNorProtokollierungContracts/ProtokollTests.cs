/*
 * Tests the protocol contracts: the German texts that ToBezeichnung gives for ProtokollKategorie
 * and ProtokollEintragLevel values, and a Protokoll that carries a name and category and holds its
 * entries as a collection.
 */
using System;
using System.Linq;
using IxveNor.Protokollierung.Contracts;
using Xunit;

namespace IxveNor.Tests.Protokollierung
{
    public class ProtokollTests
    {
        /// <summary>
        /// The smallest entry the test can build: the base class takes only the level, and Text is
        /// added so an entry can be picked out.
        /// </summary>
        private class Eintrag : BaseProtokollEintrag
        {
            public Eintrag(ProtokollEintragLevel level, string text) : base(level) { Text = text; }
            public string Text { get; }
        }

        [Fact]
        public void KategorieAndLevelHaveBezeichnung()
        {
            Assert.Equal("ZUGFeRD-Dateien", ProtokollKategorie.ERechnung.ToBezeichnung());
            Assert.Equal("Offene Posten", ProtokollKategorie.OffenePosten.ToBezeichnung());
            // Every defined category must have a non-empty text, so a new enum member without a
            // text makes this loop fail.
            foreach (ProtokollKategorie kategorie in Enum.GetValues(typeof(ProtokollKategorie)))
            {
                Assert.False(string.IsNullOrEmpty(kategorie.ToBezeichnung()));
            }
            // A value outside the enum throws ArgumentOutOfRangeException instead of giving a
            // fallback text.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((ProtokollKategorie)999).ToBezeichnung());

            Assert.Equal("Kein Fehler", ProtokollEintragLevel.Kein.ToBezeichnung());
            Assert.Equal("Kritischer Fehler", ProtokollEintragLevel.KritischerFehler.ToBezeichnung());
            Assert.Throws<ArgumentOutOfRangeException>(() => ((ProtokollEintragLevel)9).ToBezeichnung());
        }

        [Fact]
        public void ProtokollHoldsItsEntries()
        {
            // The collection initializer works because Protokoll has an Add method and can be
            // enumerated.
            var protokoll = new Protokoll<Eintrag>("Import", ProtokollKategorie.Artikel)
            {
                new Eintrag(ProtokollEintragLevel.Hinweis, "gelesen"),
                new Eintrag(ProtokollEintragLevel.Fehler, "Preis fehlt"),
            };

            Assert.Equal("Import", protokoll.Bezeichnung);
            Assert.Equal(ProtokollKategorie.Artikel, protokoll.Kategorie);
            // Comparing levels relies on the enum order: of the two entries only the Fehler one is
            // at Fehler or above.
            Assert.Equal("Preis fehlt", protokoll.Single(e => e.Level >= ProtokollEintragLevel.Fehler).Text);
        }
    }
}
