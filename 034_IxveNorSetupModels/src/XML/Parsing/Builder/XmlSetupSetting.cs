/*
 * Models one product's setup settings as XmlSerializer reads them. Flags and names are raw
 * attribute strings and Position is an int. Features, Requires, StartButtons and SetupFunctions
 * come from wrapper elements, and each child element's name decides the item type. Copy duplicates
 * every property with fresh list objects, and Merge then overlays a shared setting in place,
 * letting its non-null values win and adding its list entries. Because Merge only changes this
 * instance's lists, calling it on a copy leaves the original's lists unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IxveNor.Setup.Models.Enums.XmlVariables;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.XML.Parsing.Builder.MultiProduct;
using IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions;

namespace IxveNor.Setup.Models.XML.Parsing.Builder
{
    public class XmlSetupSetting
    {
        [XmlAttribute("AbhaengigeInstallation")]
        public string ConnectedProduct { get; set; }

        [XmlAttribute("AusblendenBeiStartparameter")]
        public string InvisibleIfSetupHasStartparameter { get; set; }

        [XmlAttribute("ComServerFaehig")]
        public string CanRegisterComServer { get; set; }

        [XmlAttribute("ErforderlicheNetFrameworkVersion")]
        public string NeededNetFrameworkVersion { get; set; }

        [XmlAttribute("HatEigeneStatusErkennung")]
        public string HasOwnStatusDetection { get; set; }

        [XmlAttribute("Icon")]
        public string Icon { get; set; }

        [XmlAttribute("LizenzDateiName")]
        public string LicenceFileName { get; set; }

        [XmlAttribute("MussAktualisiertWerden")]
        public string NeededToBeActualized { get; set; }

        [XmlAttribute("OffeneProzessePruefen")]
        public string CheckOpenProcesses { get; set; }

       
        [XmlAttribute("WirdInProduktauflistungAngezeigt")]
        public string VisibleInProductList { get; set; }

        [XmlAttribute("NurInstallationsstatusInProduktauflistungAnzeigen")]
        public string InstallationStatusCanNotBeChanged { get; set; }

        /// <summary>
        /// A missing attribute reads as 0, and Merge treats 0 as not set.
        /// </summary>
        [XmlAttribute("Position")]
        public int Position { get; set; }



        /// <summary>
        /// Typ children become XmlTypName and Produkt children become XmlArtName, both stored in
        /// one XmlTexts list in document order.
        /// </summary>
        [XmlArray("Features")]
        [XmlArrayItem("Typ", typeof(XmlTypName))]
        [XmlArrayItem("Produkt", typeof(XmlArtName))]
        public List<XmlTexts> Features { get; set; }

        [XmlArray("Requires")]
        [XmlArrayItem("Typ", typeof(XmlTypName))]
        [XmlArrayItem("Produkt", typeof(XmlArtName))]
        public List<XmlTexts> Requires { get; set; }

        [XmlArray("StartButtons")]
        [XmlArrayItem("StartButton", typeof(XmlStartButton))]
        public List<XmlStartButton> StartButtons { get; set; }

        /// <summary>
        /// Each child element's name selects the XmlSetupFunction subclass to create, and an
        /// element name not listed here produces no list entry.
        /// </summary>
        [XmlArray("SetupFunktionen")]
        [XmlArrayItem("SqlServerProtokollKopieren", typeof(XmlCopySqlServerProtocoll))]
        [XmlArrayItem("DatenOrdnerZugriffsrechteAnpassen", typeof(XmlSetDirectoryAccessRights))]
        [XmlArrayItem("DeregistriereDll", typeof(XmlUnregisterDll))]
        [XmlArrayItem("EntferneDatei", typeof(XmlRemoveFile))]
        [XmlArrayItem("EntferneOrdner", typeof(XmlRemoveDirectory))]
        [XmlArrayItem("FuehreDateiAus", typeof(XmlExecuteFile))]
        [XmlArrayItem("PruefeXmlVersion", typeof(XmlCheckStandardXmlVersion))]
        [XmlArrayItem("RegistriereAssembly", typeof(XmlRegisterAssembly))]
        [XmlArrayItem("RegistriereDll", typeof(XmlRegistrerDll))]
        [XmlArrayItem("WindowsService", typeof(XmlWindowsService))]
        [XmlArrayItem("VerschiebeDatei", typeof(XmlMoveFile))]
        [XmlArrayItem("FuehrePruefungAus", typeof(XmlExecuteCheck))]
        public List<XmlSetupFunction> SetupFunctions { get; set; }

        [XmlElement("EigeneProduktInstanz")]
        public XmlIndependentProduct IndependentInstance { get; set; }

        /// <summary>
        /// Shallow copy of every property. The four lists are new List objects holding the same
        /// item references, while IndependentInstance and the list items stay shared. If any of the
        /// four lists is null, ToList throws ArgumentNullException.
        /// </summary>
        public XmlSetupSetting Copy()
        {
            return new XmlSetupSetting
            {
                CanRegisterComServer = CanRegisterComServer,
                CheckOpenProcesses = CheckOpenProcesses,
                SetupFunctions = SetupFunctions.ToList(),
                StartButtons = StartButtons.ToList(),
                Features = Features.ToList(),
                Requires = Requires.ToList(),
                ConnectedProduct = ConnectedProduct,
                HasOwnStatusDetection = HasOwnStatusDetection,
                Icon = Icon,
                IndependentInstance = IndependentInstance,
                InvisibleIfSetupHasStartparameter = InvisibleIfSetupHasStartparameter,
                LicenceFileName = LicenceFileName,
                NeededNetFrameworkVersion = NeededNetFrameworkVersion,
                NeededToBeActualized = NeededToBeActualized,
                Position = Position,
                VisibleInProductList = VisibleInProductList,
                InstallationStatusCanNotBeChanged = InstallationStatusCanNotBeChanged
            };
        }

        /// <summary>
        /// Overlays sharedSetting onto this instance. sharedSetting and the four lists on both
        /// objects must be non-null, because the loops call ToList, Contains and Add on them
        /// without checks.
        /// </summary>
        public void Merge(XmlSetupSettings sharedSetting)
        {

            // Each value takes the shared one when it is non-null and otherwise keeps its own. For
            // example, a shared Icon of null with an own Icon of "a.ico" keeps "a.ico".
            ConnectedProduct = sharedSetting.ConnectedProduct ?? ConnectedProduct;
            InvisibleIfSetupHasStartparameter = sharedSetting.InvisibleIfSetupHasStartparameter ?? InvisibleIfSetupHasStartparameter;
            CanRegisterComServer = sharedSetting.CanRegisterComServer ?? CanRegisterComServer;
            NeededNetFrameworkVersion = sharedSetting.NeededNetFrameworkVersion ?? NeededNetFrameworkVersion;
            HasOwnStatusDetection = sharedSetting.HasOwnStatusDetection ?? HasOwnStatusDetection;
            Icon = sharedSetting.Icon ?? Icon;
            LicenceFileName = sharedSetting.LicenceFileName ?? LicenceFileName;
            NeededToBeActualized = sharedSetting.NeededToBeActualized ?? NeededToBeActualized;
            CheckOpenProcesses = sharedSetting.CheckOpenProcesses ?? CheckOpenProcesses;
            VisibleInProductList = sharedSetting.VisibleInProductList ?? VisibleInProductList;
            // Zero means not set here. Shared 0 with own 5 keeps 5, and shared 3 with own 5 gives
            // 3, so a shared setting cannot reset Position to 0.
            Position = sharedSetting.Position != 0 ? sharedSetting.Position : Position;
            IndependentInstance = sharedSetting.IndependentInstance ?? IndependentInstance;
            InstallationStatusCanNotBeChanged = sharedSetting.InstallationStatusCanNotBeChanged ?? InstallationStatusCanNotBeChanged;

            // Looping over a ToList snapshot keeps iteration valid even if the shared list is this
            // same list. Contains uses the item type's Equals, so an entry is skipped only when
            // that equality finds a match.
            foreach (var feature in sharedSetting.Features.ToList())
            {
                if (!Features.Contains(feature))
                {
                    Features.Add(feature);
                }
            }

            foreach (var require in sharedSetting.Requires.ToList())
            {
                if (!Requires.Contains(require))
                {
                    Requires.Add(require);
                }
            }


            // Setup functions and start buttons are appended after this setting's own entries with
            // no duplicate check, so merging the same shared setting twice adds them twice.
            foreach (var setupFunction in sharedSetting.SetupFunctions.ToList())
            {
                SetupFunctions.Add(setupFunction);
            }

            foreach (var button in sharedSetting.StartButtons.ToList())
            {
                StartButtons.Add(button);
            }
        }

    }
    
}
