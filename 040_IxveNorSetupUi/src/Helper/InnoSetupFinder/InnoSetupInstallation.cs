/*
 * Holds what the finders learn about one installed product: name, versions, exe path, install
 * date, language, workstation flag and its Standard.xml state. ToString renders all of it for
 * logs. HatLeerePflichtwerte lets the finders discard incomplete entries.
 */
using System;
using System.Globalization;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Helper.InnoSetupFinder
{
    public class InnoSetupInstallation
    {
        #region Konstruktoren

        /// <summary>
        /// Only the second constructor can set the Standard.xml properties; here StandardXmlVersion
        /// stays 0.
        /// </summary>
        public InnoSetupInstallation()
        {
            HatStandardXml = false;
        }

        public InnoSetupInstallation(bool hatStandardXml, int standardXmlVersion)
        {
            HatStandardXml = hatStandardXml;
            // When hatStandardXml is false the passed version is ignored and StandardXmlVersion
            // stays 0.
            if (hatStandardXml)
            {
                //	StandardXmlVersion = Standard.xml Version
                StandardXmlVersion = standardXmlVersion;
            }
        }

        #endregion

        #region Properties

        public string Name { get; set; }
        public string Version { get; set; }

        /// <summary>
        ///     Interne Versionsnummer (bei anderen Programmen)
        /// </summary>
        public string InterneVersion { get; set; }

        public ComparablePath Pfad { get; set; }
        public string Beschreibung { get; set; }
        public DateTime InstalliertAm { get; set; }
        public int StandardXmlVersion { get; private set; }
        public bool IstArbeitsplatzInstallation { get; set; }
        public bool HatStandardXml { get; private set; }
        public string Sprachversion { get; set; }

        #endregion

        #region Methoden

        public override string ToString()
        {
            // Numbers are formatted with the invariant culture, but the install date uses the
            // German general short date and time pattern "g", and the workstation flag is shown as
            // Ja or Nein.
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1}) \nPath: {2}\nBeschreibung: {3}\nInstalliert am: {4}\nHat Standard.xml: {5}\nStandard.xml Version: {6}\nSprachversion:{7}\nArbeitsplatzinstallation: {8}", Name, Version, Pfad, Beschreibung, InstalliertAm.ToString("g", new CultureInfo("de-DE")), HatStandardXml, StandardXmlVersion, Sprachversion, IstArbeitsplatzInstallation ? "Ja" : "Nein");
        }

        public bool HatLeerePflichtwerte()
        {
            // A null Pfad counts as empty, so such an entry is always incomplete.
            return string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(Version) || string.IsNullOrWhiteSpace(Pfad?.NormalizedPath);
        }

        #endregion
    }
}
