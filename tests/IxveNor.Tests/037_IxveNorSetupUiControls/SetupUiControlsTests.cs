/*
 * Tests the translation helpers, the suite list entry and the choice of progress images, all of
 * which read the current culture from LocalizeDictionary.Instance. The constructor runs before
 * each test, replaces the static translation table and resets the culture to de-DE, so one test's
 * culture switch does not carry over into the next. Lookups use only the exact culture name. A
 * missing key or culture falls back to the key itself or to a given fallback.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IxveNor.Setup.Share.Models.Packages;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.Models;
using WPFLocalizeExtension.Engine;
using Xunit;

namespace IxveNor.Tests.SetupUiControls
{
    // One class: the translation table and LocalizeDictionary.Instance are static.
    public class SetupUiControlsTests
    {
        public SetupUiControlsTests()
        {
            // The layout the Setup UI builds from the engine's language XML: culture, then key.
            UebersetzungsHelper.Sprachverzeichnis = new Dictionary<string, Dictionary<string, string>>
            {
                { "de-DE", new Dictionary<string, string> { { "IxveNorSuiteText", "IxveNor Suite" }, { "InstallationsartServerEinzelplatzKurzText", "Server" }, { "EditorName", "Editor" }, { "KasseName", "Kassenbuch" } } },
                { "fr-CH", new Dictionary<string, string> { { "IxveNorSuiteText", "Suite IxveNor" }, { "InstallationsartServerEinzelplatzKurzText", "Serveur" }, { "EditorName", "Éditeur" } } }
            };
            // The provider answers from Sprachverzeichnis, and the table's keys are its available
            // cultures.
            LocalizeDictionary.Instance.DefaultProvider = new LocalizationProvider();
            LocalizeDictionary.Instance.Culture = new CultureInfo("de-DE");
        }

        [Fact]
        public void TranslatesThroughTheProviderAndFollowsTheCulture()
        {
            Assert.Equal("IxveNor Suite", UebersetzungsHelper.Uebersetzung("IxveNorSuiteText"));
            // HoleAnzeigename looks up the name followed by Name, so Editor reads EditorName and
            // Kasse reads KasseName.
            Assert.Equal("Editor", UebersetzungsHelper.HoleAnzeigename("Editor"));

            LocalizeDictionary.Instance.Culture = new CultureInfo("fr-CH");

            Assert.Equal("Éditeur", UebersetzungsHelper.HoleAnzeigename("Editor"));
            Assert.Equal(new[] { "de-DE", "fr-CH" }, new LocalizationProvider().AvailableCultures.Select(x => x.Name));
        }

        [Fact]
        public void MissingKeysAndCulturesFallBack()
        {
            Assert.Equal("Fehlt", UebersetzungsHelper.Uebersetzung("Fehlt"));
            // With true, a missing key is shown as Key: followed by the key.
            Assert.Equal("Key: Fehlt", UebersetzungsHelper.Uebersetzung("Fehlt", true));
            Assert.Equal("Anders", UebersetzungsHelper.HoleAnzeigename("Unbekannt", "Anders"));
            // The third argument makes a missing name give null instead of the name or the
            // fallback.
            Assert.Null(UebersetzungsHelper.HoleAnzeigename("Unbekannt", null, true));

            // No parent-culture fallback: de-CH is not de-DE.
            LocalizeDictionary.Instance.Culture = new CultureInfo("de-CH");
            Assert.Equal("Unbekannt", UebersetzungsHelper.HoleAnzeigename("Unbekannt"));
            Assert.Equal("IxveNorSuiteText", UebersetzungsHelper.Uebersetzung("IxveNorSuiteText"));
        }

        [Fact]
        public void SuiteEntryShowsNameVersionTypeAndInstalledPrograms()
        {
            var installation = new Installation { Version = "5.1.2.7", ServerInstallation = true };
            installation.InstallierteProdukteInfos.Add(new PackageInfo("Editor", null, "5.1.2 Beta") { AnzeigeInProduktAuflistung = true });
            installation.InstallierteProdukteInfos.Add(new PackageInfo("Kasse", null, "2.0") { AnzeigeInProduktAuflistung = true });
            // Without AnzeigeInProduktAuflistung this product is left out of the list.
            installation.InstallierteProdukteInfos.Add(new PackageInfo("Versteckt", null, "1.0"));
            // Where a package entry exists its version is shown, here 5.1.2 instead of 5.1.2 Beta.
            // Kasse has no package entry and keeps 2.0.
            installation.InstalliertePackagesInfos = new List<PackageInfo> { new PackageInfo("Editor", null, "5.1.2") { AnzeigeInProduktAuflistung = true } };
            var eintrag = new SuiteEintragViewModel(installation, new CultureInfo("de-DE"), null);
            var geaendert = new List<string>();
            eintrag.PropertyChanged += (sender, args) => geaendert.Add(args.PropertyName);

            Assert.Equal("IxveNor Suite 5.1.2 (Server)", eintrag.DisplayText);
            Assert.Equal(new[] { "Editor 5.1.2", "Kassenbuch 2.0" }, eintrag.InstallierteProgrammeInfos);

            LocalizeDictionary.Instance.Culture = new CultureInfo("fr-CH");

            // One culture change raises PropertyChanged once for each of the two texts, in this
            // order.
            Assert.Equal(new[] { "DisplayText", "InstallierteProgrammeInfos" }, geaendert);
            Assert.Equal("Suite IxveNor 5.1.2 (Serveur)", eintrag.DisplayText);
        }

        [Fact]
        public void ProgressImagesTakeTheCultureElseGerman()
        {
            var deutsch = new List<InstallationsverlaufBild> { new InstallationsverlaufBild("AA==", "https://example.org/de") };
            var franzoesisch = new List<InstallationsverlaufBild> { new InstallationsverlaufBild("AA==", "https://example.org/fr") };
            var bilder = new Dictionary<string, List<InstallationsverlaufBild>> { { "de-CH", deutsch }, { "fr-CH", franzoesisch } };

            LocalizeDictionary.Instance.Culture = new CultureInfo("fr-CH");
            // The exact culture wins.
            Assert.Same(franzoesisch, InstallationsverlaufBilderHelper.HoleInstallationsverlaufBildListeFuerKultur(bilder));

            LocalizeDictionary.Instance.Culture = new CultureInfo("en-GB");
            // Any other culture falls back to the de-CH list.
            Assert.Same(deutsch, InstallationsverlaufBilderHelper.HoleInstallationsverlaufBildListeFuerKultur(bilder));

            bilder.Remove("de-CH");
            // Without a de-CH entry the result is an empty list, not null.
            Assert.Empty(InstallationsverlaufBilderHelper.HoleInstallationsverlaufBildListeFuerKultur(bilder));
        }
    }
}
