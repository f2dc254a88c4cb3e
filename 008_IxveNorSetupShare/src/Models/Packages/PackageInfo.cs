using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Models.Packages
{
    /// <summary>
    /// Contains all needed to manage a (version) of a package
    /// </summary>
    public class PackageInfo
    {
        /// <summary>
        /// Function to get the full path of a file, less ToRelationalPath and more Extrahieren for setups
        /// </summary>
        private Func<ErstellteDatei, ComparablePath> GetFullFilePath { get; set; } = e => e.Pfad;

        /// <summary>
        /// Creates a new PackageInfo
        /// </summary>
        public PackageInfo()
        {
        }

        /// <summary>
        /// Creates a new PackageInfo
        /// </summary>
        /// <param name="id">Id of the product</param>
        /// <param name="displayName">Display name of the product</param>
        /// <param name="version">Version, shown to the user</param>
        /// <param name="interneVersion">Internal version of the product, compared for update checks. This
        /// can be higher than the outer version</param>
        /// <param name="suiteKeyName">Name of the suite of which this product is part of</param>
        public PackageInfo(string id, string displayName, string version, string interneVersion = null, string suiteKeyName = null)
        {
            Id = id;
            DisplayName = displayName;
            Version = version;
            // A null or empty internal version falls back to the displayed version, so update
            // checks always have a value to compare.
            InterneVersion = String.IsNullOrEmpty(interneVersion) ? version : interneVersion;
            SuiteKeyName = suiteKeyName;
            // This constructor always marks the package as installed, with no files and the
            // default resolver.
            Installiert = true;
        }

        /// <summary>
        /// Creates a new PackageInfo
        /// </summary>
        /// <param name="id">Id of the product</param>
        /// <param name="version">Version, shown to the user</param>
        /// <param name="installiert">Whether this package is considered installed (can have none installed files)</param>
        /// <param name="anzeigeInProduktauflistung">Whether this product is shown in the installed products list in
        /// settings</param>
        /// <param name="erzeugteDateien">Files created by this product. If the path can be
        /// appended to the installation path, it will be stored as relational, otherwise absolute</param>
        /// <param name="erzeugtRegistryValues">Registry values created by this product</param>
        /// <param name="installationspfad">Path, relative files are base at</param>
        /// <param name="appDatapfad">Base path of the App Data path, relative files are base at</param>
        /// <param name="interneVersion">Internal version of the product, compared for update checks. This
        /// can be higher than the outer version</param>
        public PackageInfo(
            string id, Version version, bool installiert, bool anzeigeInProduktauflistung, ConcurrentBag<ComparablePath> erzeugteDateien,
            List<RegistryValue> erzeugtRegistryValues, ComparablePath installationspfad, ComparablePath appDatapfad, Version interneVersion = null)
        {
            Id = id;
            Installiert = installiert;
            AnzeigeInProduktAuflistung = anzeigeInProduktauflistung;
            // version must not be null; ToString on it would throw here.
            Version = version.ToString();
            // Same fallback as the string constructor: without a separate internal version, both
            // strings are equal.
            InterneVersion = (interneVersion ?? version).ToString();
            SuiteKeyName = null;
            ErstellteRegistryEintraege = erzeugtRegistryValues;
            InstallierteDateien.Clear();
            // Null or empty paths are dropped, so they never reach the stored list.
            // erzeugteDateien itself must not be null.
            foreach (var erzeugteDatei in erzeugteDateien.Where(x => !ComparablePath.IsNullOrEmpty(x)))
            {
                // Each path is stored with only its part below the matching base folder, and
                // PfadTyp records which base it belongs to. For example, a file inside
                // installationspfad keeps just its subpath and is marked Installation.
                var newErzeugteDatei = new ErstellteDatei();
                // A null result from StartsWith counts as "not under the installation folder", so
                // such entries fall through to the AppData branch instead of throwing.
                if (erzeugteDatei?.StartsWith(installationspfad) == true)
                {
                    newErzeugteDatei.PfadTyp = PfadTyp.Installation;
                    // The normalized string is what XmlText writes, so the stored file holds
                    // relative paths only.
                    newErzeugteDatei.InternPath = erzeugteDatei.TrimFromStart(installationspfad)?.NormalizedPath;
                }
                else
                {
                    // Any path not under the installation folder is tagged AppData, even if it
                    // does not start with appDatapfad.
                    newErzeugteDatei.PfadTyp = PfadTyp.AppData;
                    newErzeugteDatei.InternPath = erzeugteDatei?.TrimFromStart(appDatapfad)?.NormalizedPath;
                }
                InstallierteDateien.Add(newErzeugteDatei);
            }

            // Must run after the list is filled, so that ErstellteDateien resolves the entries
            // against the same base paths they were trimmed with. Instances built by the
            // parameterless constructor, such as deserialized ones, keep the default resolver and
            // return stored paths unchanged until this is called.
            SetInstallationspfade(installationspfad, appDatapfad);
        }

        public void SetInstallationspfade(ComparablePath installationspfad, ComparablePath appDatapfad) {
            // The base paths are captured here; stored entries are not touched. Calling this again
            // with other folders re-bases every relative entry without rewriting
            // InstallierteDateien.
            GetFullFilePath = erstellteDatei =>
            {
                switch (erstellteDatei.PfadTyp)
                {
                    case PfadTyp.AppData:
                        // A null base path yields a null full path rather than the relative one.
                        return appDatapfad?.Combine(erstellteDatei.Pfad);
                    case PfadTyp.Installation:
                        return installationspfad?.Combine(erstellteDatei.Pfad);
                    default:
                        // Entries of any other PfadTyp are returned exactly as stored.
                        return erstellteDatei.Pfad;
                }
            };
        }

        /// <summary>
        /// Name of the Product
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Id of the package
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Version, which is displayed to the user
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Internal verion number can be higher than the outside version
        /// </summary>
        public string InterneVersion { get; set; }

        /// <summary>
        /// Name of the suite of which this package is part of
        /// </summary>
        public string SuiteKeyName { get; set; }

        /// <summary>
        /// Wether this package is installed
        /// </summary>
        public bool Installiert { get; set; }

        /// <summary>
        /// Wether this package is shown in the installation changes view in settings
        /// </summary>
        public bool AnzeigeInProduktAuflistung { get; set; }

        /// <summary>
        /// Files created by the package
        /// </summary>
        [XmlArray("ErstellteDateien")]
        public List<ErstellteDatei> InstallierteDateien { get; set; } = new List<ErstellteDatei>();

        /// <summary>
        /// Files created by the package
        /// </summary>
        [XmlIgnore]
        public IEnumerable<ComparablePath> ErstellteDateien => InstallierteDateien?
            .Select(x => GetFullFilePath(x)) ?? new List<ComparablePath>();

        /// <summary>
        /// Registry values created by the package
        /// </summary>
        public List<RegistryValue> ErstellteRegistryEintraege { get; set; } = new List<RegistryValue>();
    }

    /// <summary>
    /// Represents a created file
    /// </summary>
    [XmlType(TypeName = "string")]
    public class ErstellteDatei
    {
        /// <summary>
        /// Type of the file path
        /// </summary>
        [XmlAttribute("PfadTyp")]
        public PfadTyp PfadTyp { get; set; }

        /// <summary>
        /// Path of the file
        /// </summary>
        [XmlText]
        public string InternPath { get; set; }

        /// <summary>
        /// Path of the file
        /// </summary>
        public ComparablePath Pfad => new ComparablePath(InternPath);
    }

    /// <summary>
    /// Represents a Windows registry value used by some packages
    /// </summary>
    public class RegistryValue
    {
        #region ctor

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="registryValue">Registry value to copy from</param>
        public RegistryValue(RegistryValue registryValue)
        {
            // Only the five XML-serialized values are taken over. A null source leaves all of them
            // null.
            if (registryValue != null)
            {
                Root = registryValue.Root;
                Key = registryValue.Key;
                Name = registryValue.Name;
                Type = registryValue.Type;
                Value = registryValue.Value;
            }
        }

        /// <summary>
        /// Create a new RegistryValue from actual given parameters
        /// </summary>
        /// <param name="root">Root key of the registry</param>
        /// <param name="key">Path to the key, which should be created</param>
        /// <param name="name">Name of the value</param>
        /// <param name="type">Type of the value (only string supported)</param>
        /// <param name="value">Value to be saved</param>
        public RegistryValue(string root, string key, string name, string type, string value) : this(name, type, value)
        {
            // The chained constructor sets Name, Type and Value first; Root and Key are added
            // afterwards.
            Root = root;
            Key = key;
        }

        /// <summary>
        /// Create a new RegistryValue from actual given parameters
        /// </summary>
        /// <param name="name">Name of the value</param>
        /// <param name="type">Type of the value (only string supported)</param>
        /// <param name="value">Value to be saved</param>
        public RegistryValue(SetupRegistryWert name, string type, string value) : this(name.ToString(), type, value)
        {
        }

        /// <summary>
        /// Create a new RegistryValue from actual given parameters
        /// </summary>
        /// <param name="name">Name of the value</param>
        /// <param name="type">Type of the value (only string supported)</param>
        /// <param name="value">Value to be saved</param>
        public RegistryValue(ProduktRegistryWert name, string type, string value) : this(name.ToString(), type, value)
        {
        }

        /// <summary>
        /// Create a new RegistryValue from actual given parameters
        /// </summary>
        /// <param name="name">Name of the value</param>
        /// <param name="type">Type of the value (only string supported)</param>
        /// <param name="value">Value to be saved</param>
        public RegistryValue(string name, string type, string value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        /// <summary>
        /// Empty ctor
        /// </summary>
        private RegistryValue()
        {
        }

        #endregion

        /// <summary>
        /// Root key of the registry
        /// </summary>
        [XmlAttribute]
        public string Root { get; set; }

        /// <summary>
        /// Path to the key
        /// </summary>
        [XmlAttribute]
        public string Key { get; set; }

        /// <summary>
        /// Name of the value
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Type of the value
        /// </summary>
        [XmlAttribute]
        public string Type { get; set; }

        /// <summary>
        /// Value of the registry entry
        /// </summary>
        [XmlAttribute]
        public string Value { get; set; }

        /// <summary>
        /// Not persisted: after loading from XML this is always null.
        /// </summary>
        [XmlIgnore]
        public string Condition { get; set; }

        /// <summary>
        /// Not persisted: after loading from XML this is always false.
        /// </summary>
        [XmlIgnore]
        public bool Permanent { get; set; }
    }
}
