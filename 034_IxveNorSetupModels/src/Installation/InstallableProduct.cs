/*
 * Serves as the base for ExternProduct, ProductFile and ProductSettings, holding a licence file
 * path and one list per kind of setup action, from running files and registering DLLs to moving
 * files and Windows service actions. Each list is persisted by LiteDB under its BsonField name.
 */
using System.Collections.Generic;
using LiteDB;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.XML.Functions;

namespace IxveNor.Setup.Models.Installation
{
    public class InstallableProduct
    {
        /// <summary>
        /// Has no initializer, so it is null until set.
        /// </summary>
        [BsonField("LizenzDateiName")]
        public ComparablePath LicenceFilePath { get; set; }

        /// <summary>
        /// Each list here starts empty on construction, so new instances need no null check before
        /// adding; setting a property replaces the list, as ExternProduct.Copy does by passing the
        /// original's list.
        /// </summary>
        [BsonField("Funktionen")]
        public List<SetupFunction> Functions { get; set; } =
            new List<SetupFunction>();

        [BsonField("EntferneOrdner")]
        public List<DeleteDirectory> DeleteDirectory { get; set; } =
            new List<DeleteDirectory>();

        [BsonField("EntferneDatei")]
        public List<DeleteFile> DeleteFile { get; set; } = new List<DeleteFile>();

        [BsonField("FuehreDateiAus")]
        public List<ExecuteFile> ExecuteFile { get; set; } =
            new List<ExecuteFile>();

        [BsonField("RegistriereAssembly")]
        public List<RegisterAssembly> RegisterAssembly { get; set; } =
            new List<RegisterAssembly>();

        [BsonField("RegistriereDll")]
        public List<RegisterDll> RegisterDll { get; set; } =
            new List<RegisterDll>();

        [BsonField("PruefeXmlVersion")]
        public List<TestXmlVersion> TestXmlVersion { get; set; } =
            new List<TestXmlVersion>();

        [BsonField("DeregistriereDll")]
        public List<UnregisterDll> UnregisterDll { get; set; } =
            new List<UnregisterDll>();

        [BsonField("WindowsServiceAktionen")]
        public List<WindowsServiceFunction> WindowsServiceFunction { get; set; } =
            new List<WindowsServiceFunction>();

        [BsonField("VerschiebeDatei")]
        public List<MoveFile> MoveFile { get; set; } = new List<MoveFile>();

        [BsonField("FuehrePruefungAus")]
        public List<ExecuteCheck> ExecuteCheck { get; set; } =
            new List<ExecuteCheck>();
    }
}
