using IxveNor.Setup.Share.Enum;

namespace IxveNor.Setup.Share.Models.Helper
{
    /// <summary>
    /// A setup variable: a fixed value (Wert, may hold $variablen$) or a registry key (Key, Root)
    /// that is searched for existence or for the value GesuchterWert. The result is kept in
    /// ErmittelterWert.
    /// </summary>
    public class XmlVariable
    {
        public enum RegKeySuche
        {
            Existiert,
            Value
        }

        public XmlVariable()
        {
        }

        public XmlVariable(string name, string wert)
        {
            Name = name;
            Wert = wert;
        }

        public string Name { get; set; }

        public string Wert { get; set; }

        /// <summary>
        /// Registry key path; empty for a variable with a fixed value.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Registry root of Key, e.g. HKEY_LOCAL_MACHINE.
        /// </summary>
        public string Root { get; set; }

        /// <summary>
        /// Name of the registry value read when Result is Value.
        /// </summary>
        public string GesuchterWert { get; set; }

        /// <summary>
        /// Condition under which this variable counts.
        /// </summary>
        public string Bedingung { get; set; }

        public RegKeySuche Result { get; set; }

        public bool IstVerzeichnis { get; set; }

        public bool AenderbarInSetup { get; set; }

        public object ErmittelterWert { get; set; }

        public VariablenFormat Format { get; set; }

        /// <summary>
        /// Display name of a folder variable the user may change in the setup.
        /// </summary>
        public string Anzeigename { get; set; }

        /// <summary>
        /// Folder offered when no value could be worked out.
        /// </summary>
        public string Standardpfad { get; set; }
    }
}
