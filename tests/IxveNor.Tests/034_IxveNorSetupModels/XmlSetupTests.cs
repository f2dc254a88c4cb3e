/*
 * Exercises the XML setup models in four areas: reading a whole definition with XmlSerializer,
 * copying and merging setup settings, parsing variant and localization filter strings, and
 * combining a branding with its fallback. The sample XML uses German element and attribute names,
 * which the read model maps to English properties, so the first test also pins that mapping. The
 * merge test runs the same merge twice to show which lists are deduplicated and which only grow.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.XmlVariables;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.XML.Parsing.Builder;
using IxveNor.Setup.Models.XML.Parsing.Builder.Branding;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct;
using IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions;
using Xunit;

namespace IxveNor.Tests.Setup.Models
{
    public class XmlSetupTests
    {
        /// <summary>
        /// The sample definition has one entry per section: Variante="Pro,!Demo" mixes an included
        /// and an excluded variant, and Lohn is marked as a dummy product.
        /// </summary>
        private const string SetupXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<XmlSetup Name=""Finanz"" SetupName=""IxveNor Finanz"" RegistryKeyName=""Finanz"">
  <UiOptionen><ServerEinplatzWaehlbar Wert=""true"" Variante=""Pro,!Demo"" /></UiOptionen>
  <Windows><Mindestversion Major=""10"" Minor=""0"" /><Ausnahme Major=""6"" Minor=""1"" Build=""7601"" /></Windows>
  <Datenbank ProduktName=""Finanz"" StandardInstanzname=""IXVENOR"" />
  <BenötigteDateien><Datei Quellpfad=""Required\handle.exe"" Zielverzeichnis=""Required"" /></BenötigteDateien>
  <Varianten><Variante Name=""Pro"" Namenszusatz=""Professional"" /></Varianten>
  <Funktionslaender><Funktionsland Name=""Deutschland"" Kuerzel=""D"" Kultur=""de-DE"">
    <Kontakt><Zeile Text=""Hotline"" Url=""https://example.org"" /><Icon Url=""https://example.org/x"" Pfad=""x.png"" /></Kontakt>
  </Funktionsland></Funktionslaender>
  <Produkte Name=""Basis""><Produkt Name=""Finanz"" /><Produkt Name=""Lohn"" IstDummyProdukt=""true"" /></Produkte>
  <Brandings><Branding Name=""Standard"" Firmenname=""IxveNor"" Funktionsland=""D""><Farben Hauptfarbe=""#123456"" /></Branding></Brandings>
</XmlSetup>";

        [Fact]
        public void ReadsASetupDefinitionWithXmlSerializer()
        {
            // File.WriteAllText stores the text as UTF-8, which matches the declared encoding, so
            // the umlaut in BenötigteDateien reads back intact through the file stream.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, SetupXml);
            XmlSetupReadModel setup;
            using (var stream = File.OpenRead(path))
            {
                setup = (XmlSetupReadModel)new XmlSerializer(typeof(XmlSetupReadModel)).Deserialize(stream);
            }
            File.Delete(path);

            Assert.Equal("Finanz", setup.RegistryKeyName);
            Assert.Equal("true", setup.UiOptions.WorkplaceInstallationIsPossible.Value);
            // Variants lists only the included names; the excluded !Demo is not in it.
            Assert.Equal(new[] { "Pro" }, setup.UiOptions.WorkplaceInstallationIsPossible.Variants);
            Assert.Equal("10", setup.WindowsVersion.MinimumVersion.Major);
            Assert.Equal("7601", setup.WindowsVersion.Exceptions.Single().Build);
            Assert.Equal("IXVENOR", setup.Database.StandardInstance);
            // Zielverzeichnis maps to ExtractDirInRequired.
            Assert.Equal("Required", setup.NeededFiles.Single().ExtractDirInRequired);
            Assert.Equal("Professional", setup.Variants.Single().NameAddition);
            var language = setup.LanguageVersions.Single();
            Assert.Equal("D", language.Key);
            Assert.Equal("https://example.org", language.Contact.Lines.Single().Url);
            Assert.Equal("x.png", language.Contact.Icons.Single().Path);
            // Both products come back in document order, including the dummy one.
            Assert.Equal(new[] { "Finanz", "Lohn" }, setup.Products.Single().Products.Select(x => x.Name));
            Assert.Equal("#123456", setup.Brandings.Single().Colors.Main);
        }

        /// <summary>
        /// Builds a fresh setting on each call, with a non-default Icon and Position and one setup
        /// function, so that own values can be told apart from merged ones.
        /// </summary>
        private static XmlSetupSetting Setting() => new XmlSetupSetting
        {
            Icon = "eigen.ico",
            Position = 3,
            Features = new List<XmlTexts>(),
            Requires = new List<XmlTexts>(),
            StartButtons = new List<XmlStartButton>(),
            SetupFunctions = new List<XmlSetupFunction> { new XmlRemoveFile { Filename = "alt.dll" } }
        };

        [Fact]
        public void CopyAndMergeOfSetupSettings()
        {
            var setting = Setting();
            // Copy gets its own SetupFunctions list: adding to the copy leaves the original with
            // its single entry.
            var copy = setting.Copy();
            copy.SetupFunctions.Add(new XmlExecuteFile());
            Assert.Single(setting.SetupFunctions);
            Assert.Equal("eigen.ico", copy.Icon);

            var feature = new XmlTypName { Name = "Zusatz" };
            // The shared settings supply a LicenceFileName the setting lacks, a Position of 0, one
            // feature, one start button and one setup function.
            var shared = new XmlSetupSettings
            {
                LicenceFileName = "lizenz.rtf",
                Position = 0,
                Features = new List<XmlTexts> { feature },
                Requires = new List<XmlTexts>(),
                StartButtons = new List<XmlStartButton> { new XmlStartButton { Url = "https://example.org" } },
                SetupFunctions = new List<XmlSetupFunction> { new XmlExecuteFile() }
            };
            // Merging twice shows how each list behaves: Features still holds the one shared
            // feature, while SetupFunctions grows from 1 to 3 and StartButtons from 0 to 2, one
            // entry per merge.
            setting.Merge(shared);
            setting.Merge(shared);

            // Values the setting already has, such as Icon and Position 3, win over the shared
            // ones; only the missing LicenceFileName is taken over.
            Assert.Equal("eigen.ico", setting.Icon);
            Assert.Equal("lizenz.rtf", setting.LicenceFileName);
            Assert.Equal(3, setting.Position);
            // The merged feature is the shared object itself, not a copy.
            Assert.Same(feature, setting.Features.Single());
            Assert.Equal(3, setting.SetupFunctions.Count);
            Assert.Equal(2, setting.StartButtons.Count);
        }

        [Fact]
        public void VariantAndLocalisationFilters()
        {
            // The filter strings are comma-separated: entries with a leading ! go to NotInVariants
            // without the mark, and the rest go to Variants, so "A,!B,C" gives A and C against B.
            var element = new XmlValueElement { VariantString = "A,!B,C", LocalizationString = "D,CH" };
            Assert.Equal(new[] { "A", "C" }, element.Variants);
            Assert.Equal(new[] { "B" }, element.NotInVariants);
            Assert.Equal(new[] { "D", "CH" }, element.Localizations);
            // With no filter string set, the lists are empty rather than null.
            var empty = new XmlProductFiles();
            Assert.Empty(empty.Variants);
            Assert.Empty(empty.Localizations);
            // Both exclamation marks of "!!B" are stripped, leaving B.
            Assert.Equal(new[] { "B" }, new XmlSetupSettings { VariantString = "!!B" }.NotInVariants);
            // Start buttons parse their variant string in the same way.
            Assert.Equal(new[] { "A" }, new XmlStartButton { VariantString = "A,!B" }.Variants);
        }

        [Fact]
        public void BrandingFallsBackAndMergesProductTranslationsByName()
        {
            // The fallback has a company name, an icon path, help and translations for two
            // products.
            var fallback = new Branding
            {
                CompanyName = "IxveNor",
                SetupName = "Setup",
                IconPath = new ComparablePath(@"C:\Icons"),
                Help = new Help { Url = "https://example.org/hilfe" },
                ProductTranslation = new Dictionary<ProductName, ProductTranslation>
                {
                    [new ProductName("Finanz")] = new ProductTranslation { DisplayNames = new List<KeyValuePair> { new KeyValuePair { Key = "de-DE", Value = "Alt" } } },
                    [new ProductName("Lohn")] = new ProductTranslation()
                }
            };
            // The branding has its own group, setup name and Finanz translation, but no company
            // name, icon path or help.
            var branding = new Branding
            {
                Group = new BrandingName("Partner"),
                SetupName = "Partner-Setup",
                ProductTranslation = new Dictionary<ProductName, ProductTranslation>
                {
                    [new ProductName("Finanz")] = new ProductTranslation { DisplayNames = new List<KeyValuePair> { new KeyValuePair { Key = "de-DE", Value = "Neu" } } }
                }
            };

            // The constructor takes each value from branding where it is set and from fallback
            // otherwise.
            var merged = new Branding(branding, fallback);

            Assert.Equal("Partner", merged.Group.Name);
            Assert.Equal("Partner-Setup", merged.SetupName);
            Assert.Equal("IxveNor", merged.CompanyName);
            Assert.Equal(@"C:\Icons", merged.IconPath.NormalizedPath);
            // Translations are merged by product name: Lohn comes from the fallback and Finanz
            // from the branding, giving 2 entries with the value Neu.
            Assert.Equal(2, merged.ProductTranslation.Count);
            Assert.Equal("Neu", merged.ProductTranslation[new ProductName("Finanz")].DisplayNames.Single().Value);
            Assert.Equal("https://example.org/hilfe", merged.Help.Url);
            // The fallback is shared by every branding and keeps its own translations.
            Assert.Equal("Alt", fallback.ProductTranslation[new ProductName("Finanz")].DisplayNames.Single().Value);
        }
    }
}
