/*
 * Tests the translation helpers: the part after "^°" is dropped from the output, TT pads or cuts
 * to a fixed width before an optional suffix, and the other helpers add spaces, a colon or format
 * arguments.
 */
using System.ComponentModel;
using IxveNor.Translation.Text;
using Xunit;

namespace IxveNor.Tests.Translation.Text
{
    public class UebersetzungTests
    {
        private class Zeile
        {
            /// <summary>
            /// The first attribute uses the default constructor, the second passes false; both must
            /// yield the plain name without the context part.
            /// </summary>
            [LocalizedDisplayName("Menge^°Spalte")]
            public int Menge { get; set; }

            [LocalizedDisplayName("Preis^°Spalte", false)]
            public decimal Preis { get; set; }
        }

        [Fact]
        public void TTPadsAndCutsToLength()
        {
            // Shorter text is padded with spaces to 6 characters; "Kundennummer" is cut to
            // "Kunden".
            Assert.Equal("Name  ", Uebersetzung.TT("Name", 6));
            Assert.Equal("Kunden", Uebersetzung.TT("Kundennummer", 6));
            // The suffix comes after the padding, so the result is 8 characters long.
            Assert.Equal("Name  : ", Uebersetzung.TT("Name^°Liste", 6, ": "));
            // A null suffix acts like no suffix.
            Assert.Equal("Name  ", Uebersetzung.TT("Name", 6, null));
        }

        [Fact]
        public void SpaceColonAndFormatHelpersDecorateTheTranslation()
        {
            Assert.Equal("Name ", Uebersetzung.LeerzeichenTT("Name"));
            Assert.Equal(" Name ", Uebersetzung.LeerzeichenVornHintenTT("Name"));
            Assert.Equal("Name:", Uebersetzung.DoppelpunktTT("Name^°Feld"));
            Assert.Equal("Name: ", Uebersetzung.DoppelpunktLeerzeichenTT("Name"));
            Assert.Equal("3 Stück", Uebersetzung.FormatTT("{0} Stück", 3));
            // Formatting and removing the context happen before colon and space are added.
            Assert.Equal("3 Stück: ", Uebersetzung.FormatDoppelpunktLeerzeichenTT("{0} Stück^°Liste", 3));
        }

        [Fact]
        public void LocalizedDisplayNameGoesThroughTranslation()
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(Zeile));

            Assert.Equal("Menge", properties["Menge"].DisplayName);
            Assert.Equal("Preis", properties["Preis"].DisplayName);
        }
    }
}
