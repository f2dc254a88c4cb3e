/*
 * Describes one installed setup instance, stored both as XML and in LiteDB with the same German
 * name for each field. Paths are kept as strings, and setting a string rebuilds the matching
 * comparable path object. Version getters parse stored strings and fall back to 0.0.0 when the
 * string is null. Helper members derive the standard XML version, detect internal setups from
 * package ids and build a German text summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using LiteDB;
using IxveNor.Setup.Models.Enums.XmlVariables;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Models.Setup {
  [XmlRoot(ElementName = "Installationsinformationen")]
  public class InstallationInformation {
    [XmlElement(ElementName = "InstallierteEigenstaendigeSuite")]
    [BsonField("InstallierteEigenstaendigeSuite")]
    public bool IsSingleInstanceSetup { get; set; }
    [XmlElement(ElementName = "DeinstallierteEigenstaendigeSuite")]
    [BsonField("DeinstallierteEigenstaendigeSuite")]
    public bool IsSingleInstanceSetupThatCanBeUninstalled { get; set; }
    /// <summary>
    /// Raw AppData path; the public string property below is what the XML and LiteDB serializers
    /// read and write.
    /// </summary>
    private string PrivateAppDataPath { get; set; }
    [XmlElement(ElementName = "AppDataPfad")]
    [BsonField("AppDataPfad")]
    public string AppDataPathAsString {
      get => PrivateAppDataPath;
      // Setting the string also builds AppDataPath, so loading from XML or BSON fills both;
      // AppDataPath stays null until this setter runs.
      set {
        PrivateAppDataPath = value;
        AppDataPath = new ComparablePath(value);
      }
    }

    private string PrivateInstallationspath { get; set; }
    [XmlElement(ElementName = "Installationspfad")]
    [BsonField("Installationspfad")]
    public string InstallationspathAsString {
      get => PrivateInstallationspath;
      // Installationspath is only ever set here, from the string.
      set {
        PrivateInstallationspath = value;
        Installationspath = new ComparablePath(value);
      }
    }

    [XmlIgnore]
    [BsonIgnore]
    public IComparablePath AppDataPath { get; private set; }
    [XmlIgnore]
    [BsonIgnore]
    public IComparablePath Installationspath { get; private set; }
    [XmlElement(ElementName = "ComServerRegistrieren")]
    [BsonField("ComServerRegistrieren")]
    public bool ShouldRegisterComServer { get; set; }
    [XmlElement(ElementName = "DesktopIconsErstellen")]
    [BsonField("DesktopIconsErstellen")]
    public bool ShouldCreateDesktopIcons { get; set; }
    [XmlElement(ElementName = "StartMenuIconsErstellen")]
    [BsonField("StartMenuIconsErstellen")]
    public bool ShouldCreateStartMenuIcons { get; set; }

    #region Restore point flag
    /// <summary>
    /// Defaults to true, so open processes are checked unless stored data sets the flag to false.
    /// </summary>
    [XmlElement(ElementName = "OffeneProzessePruefen")]
    [BsonField("OffeneProzessePruefen")]
    public bool CheckOpenProcesses { get; set; } = true;
    [XmlElement(ElementName = "CreateSystemRestorePoint")]
    [BsonField("CreateSystemRestorePoint")]
    public bool CreateSystemRestorePoint { get; set; }
    #endregion

    [XmlElement(ElementName = "Installationsdatum")]
    [BsonField("Installationsdatum")]
    public DateTime Installationdate { get; set; }
    
    [XmlElement(ElementName = "Instanznummer")]
    [BsonField("Instanznummer")]
    public string InstanceNumber { get; set; }
    [XmlElement(ElementName = "Version")]
    [BsonField("Version")]
    public string VersionString { get; set; }
    [XmlElement(ElementName = "UnterstuetzteElsterVersion")]
    [BsonField("UnterstuetzteElsterVersion")]
    public string SupportedElsterVersionString { get; set; }
    [XmlElement(ElementName = "ServerInstallation")]
    [BsonField("ServerInstallation")]
    public bool IsServerInstallation { get; set; }
    /// <summary>
    /// Nullable, so a missing value stays null instead of reading as false; ToString then prints it
    /// as empty.
    /// </summary>
    [XmlElement(ElementName = "WorkplaceInstallation")]
    [BsonField("WorkplaceInstallation")]
    public bool? IsWorkplaceInstallation { get; set; }
    
    [XmlElement(ElementName = "Sprachversion")]
    [BsonField("Sprachversion")]
    public string Localization { get; set; }

    [XmlElement(ElementName = "SqlInstanzname")]
    [BsonField("SqlInstanzname")]
    public string SqlInstanceName { get; set; }

    /// <summary>
    /// Null or empty becomes 0.0.0; "2.1" yields 2.1, and text that Version cannot parse makes this
    /// getter throw.
    /// </summary>
    [XmlIgnore]
    [BsonIgnore]
    public Version SupportedElsterVersion => new Version(!string.IsNullOrEmpty(SupportedElsterVersionString) ? SupportedElsterVersionString : "0.0.0");
    [XmlIgnore]
    [BsonIgnore]
    public bool HasStandardXml => !IsSingleInstanceSetup;

    [XmlElement(ElementName = "StandardXmlVersion")]
    [BsonField("StandardXmlVersion")]
    public string StandardXmlVersionString { get; set; }

    /// <summary>
    /// TryParse leaves result at 0 on failure, so null, empty or non-numeric text gives 0, while
    /// "3" gives 3.
    /// </summary>
    public int GetStandardXmlVersion() {
      int.TryParse(StandardXmlVersionString, out var result);
      return result;
    }
    [XmlElement(ElementName = "IstUnabhaengigesSetup")]
    [BsonField("IstUnabhaengigesSetup")]
    public bool? IsIndependentModuleSetup { get; set; }

    /// <summary>
    /// contains Information about the installed Packages Name: => Version:
    /// </summary>
    [XmlArray("PackageInformationen")]
    [BsonField("PackageInformationen")]
    public List<PackageInfo> Packages { get; set; }

    [XmlElement(ElementName = "EinzelInstallationsName")]
    [BsonField("EinzelInstallationsName")]
    public string NameOfSingleInstanceInstallation { get; set; } = string.Empty;

    [XmlElement(ElementName = "IstEinzelInstallation")]
    [BsonField("IstEinzelInstallation")]
    public bool IsSingleInstanceInstallation { get; set; }

    /// <summary>
    /// Has no serializer attributes, so XML and LiteDB both use the property name itself.
    /// </summary>
    public string SetupRegistryKeyName { get; set; }


    /// <summary>
    /// Packages has no initializer and may be null; a null list or a null Id counts as false. An Id
    /// such as "Product.Intern" matches because it is lower-cased before the suffix test.
    /// </summary>
    public bool IsInternSetup() => Packages?.Any(x => x.Id?.ToLower()?.EndsWith("intern") ?? false) ?? false;

    [XmlElement(ElementName = "KopiereSetupExeBeiServerinstallation")]
    [BsonField("KopiereSetupExeBeiServerinstallation")]
    public bool CopySetupAfterInstallation { get; set; } = true;

    [XmlIgnore]
    [BsonIgnore]
    public bool WouldBeDowngrade { get; set; }
    [XmlIgnore]
    [BsonIgnore]
    public Version Version => new Version(VersionString??"0.0.0");

    [XmlIgnore]
    [BsonIgnore]
    public bool IsLegacyInstallation { get; set; }
    [XmlIgnore]
    [BsonIgnore]
    public bool IsLegacyMobile { get; set; }
    [XmlIgnore]
    [BsonIgnore]
    public bool IsLegacyCobra { get; set; }

    /// <summary>
    /// Builds CRLF-separated lines with German labels; it reads Version, so a VersionString that
    /// Version cannot parse makes this throw as well.
    /// </summary>
    public override string ToString() {
      var returnValue = "\r\nInstallationspfad: " + InstallationspathAsString + "\r\n" +
                        "Appdatapfad:               " + AppDataPathAsString + "\r\n" +
                        $"Instanzlos:                {IsSingleInstanceSetup}\r\n" +
                        "Nummer:                    " + InstanceNumber + "\r\n" +
                        $"Installationsdatum:        {Installationdate}\r\n" +
                        $"Serverinstallation:        {IsServerInstallation}\r\n" +
                        $"Arbeitsplatzinstallation:  {IsWorkplaceInstallation}\r\n" +
                        $"Version:                   {Version}\r\n" +
                        "Sprachversion:             " + Localization + "\r\n";
      // A null or empty Packages list skips the product section.
      if (Packages?.Any() ?? false) {
        returnValue += "Produktinfos: \r\n";
        // Each package becomes a tab-indented line such as "Abc: 1.2 - Installiert: True"; the
        // lines are joined with CRLF.
        returnValue += string.Join("\r\n", Packages.Select(x => $"\t{x.Id}: {x.Version} - Installiert: {x.IsInstalled}").ToArray());
        returnValue += "\r\n";
      }
      return returnValue;
    }
  }
}
