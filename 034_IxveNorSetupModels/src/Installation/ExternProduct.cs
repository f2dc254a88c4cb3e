/*
 * Models an installable product that adds a source path, condition, download details, icon,
 * visibility and install flags, needed files and variables to the action lists it inherits from
 * InstallableProduct. Most properties are persisted by LiteDB under their BsonField names. The
 * four properties that hold parsed XML builder objects are marked BsonIgnore and exist only in
 * memory. Copy builds a new instance from the persisted values and the inherited lists.
 */
using System.Collections.Generic;
using LiteDB;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.XML.Functions;
using IxveNor.Setup.Models.XML.Parsing.Builder;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct;

namespace IxveNor.Setup.Models.Installation
{
    /// <summary>
    /// Inherits the licence file path and the setup action lists, such as functions, file deletions
    /// and DLL registrations, from InstallableProduct.
    /// </summary>
    public class ExternProduct : InstallableProduct
    {
        [BsonField("QuellPfad")]
        public ComparablePath SourcePath { get; set; }

        [BsonField("Bedingung")]
        public string Condition { get; set; }

        [BsonField("StartParameter")]
        public string Parameter { get; set; }

        [BsonField("Anzeigename")]
        public string DisplayName { get; set; }

        [BsonField("Anzeigenamen")]
        public List<XML.KeyValuePair> DisplayNames { get; set; }

        [BsonField("Beschreibungen")]
        public List<XML.KeyValuePair> Descriptions { get; set; }

        [BsonField("DownloadName")]
        public string DownloadName { get; set; }

        [BsonField("DownloadDescription")]
        public string DownloadDescription { get; set; }

        [BsonField("DownloadUrl")]
        public string DownloadUrl { get; set; }

        [BsonField("Icon")]
        public ComparablePath Icon { get; set; }

        [BsonField("SichtbaresPackage")]
        public bool VisibleInUi { get; set; }

        [BsonField("ImmerInstallieren")]
        public bool ExecuteAlways { get; set; }

        [BsonField("Nur64Bit")]
        public bool OnlyAt64Bit { get; set; }

        [BsonField("Name")]
        public string Name { get; set; }

        [BsonField("Position")]
        public int Position { get; set; }

        [BsonField("MussInstalliertSein")]
        public bool MustBeInstalled { get; set; }

        /// <summary>
        /// Stored under the field name Payloads rather than NeededFiles, so queries against stored
        /// documents must use the attribute value.
        /// </summary>
        [BsonField("Payloads")]
        public List<NeededFile> NeededFiles { get; set; }

        [BsonField("Variablen")]
        public List<IxveNor.Setup.Models.XML.Variable> Variables { get; set; }

        /// <summary>
        /// Parsed localization data for the source path condition; BsonIgnore keeps it out of the
        /// stored document, so it is null after loading from LiteDB.
        /// </summary>
        [BsonIgnore]
        public Models.XML.Parsing.Builder.MultiProduct.XmlVariantLocalization
            SourcePathCondition
        {
            get;
            set;
        }

        [BsonIgnore]
        public Models.XML.Parsing.Builder.MultiProduct.XmlVariantLocalization DownloadCondition
        {
            get;
            set;
        }

        /// <summary>
        /// In memory only, like the other BsonIgnore properties in this class.
        /// </summary>
        [BsonIgnore]
        public List<Models.XML.Parsing.Builder.MultiProduct.XmlProductTranslations> Translations
        {
            get;
            set;
        }

        [BsonIgnore]
        public XmlValueElement Installable { get; set; }
        /// <summary>
        /// Returns a shallow copy: each list it copies, such as NeededFiles, Variables and the
        /// inherited action lists, is assigned by reference, so adding to a list on the copy also
        /// changes the original.
        /// </summary>
        public ExternProduct Copy()
        {
            // SourcePathCondition, DownloadCondition, Translations and Installable are not set
            // here, so on the copy they stay null until assigned.
            return new ExternProduct()
            {
                Name = this.Name,
                Position = this.Position,
                Condition = this.Condition,
                Icon = this.Icon,
                VisibleInUi = this.VisibleInUi,
                ExecuteAlways = this.ExecuteAlways,
                OnlyAt64Bit = this.OnlyAt64Bit,
                DeleteDirectory = this.DeleteDirectory,
                DeleteFile = this.DeleteFile,
                Descriptions = this.Descriptions,
                DisplayName = this.DisplayName,
                DisplayNames = this.DisplayNames,
                ExecuteFile = this.ExecuteFile,
                Functions = this.Functions,
                DownloadName = this.DownloadName,
                DownloadDescription = this.DownloadDescription,
                DownloadUrl = this.DownloadUrl,
                LicenceFilePath = this.LicenceFilePath,
                MustBeInstalled = this.MustBeInstalled,
                NeededFiles = this.NeededFiles,
                Parameter = this.Parameter,
                RegisterAssembly = this.RegisterAssembly,
                RegisterDll = this.RegisterDll,
                SourcePath = this.SourcePath,
                TestXmlVersion = this.TestXmlVersion,
                UnregisterDll = this.UnregisterDll,
                Variables = this.Variables,
                WindowsServiceFunction = this.WindowsServiceFunction,
                MoveFile = this.MoveFile,
                ExecuteCheck = this.ExecuteCheck
            };
        }
    }
}
