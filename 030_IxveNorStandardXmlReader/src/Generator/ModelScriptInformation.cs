/*
 * Describes one SQL script for the generator: its full and short name, whether it is intern, and
 * which kind of database object it defines.
 */
namespace IxveNor.StandardXmlReader.Generator
{
    public class ModelScriptInformation
    {
        public string ScriptName { get; set; }

        public string ScriptShortName { get; set; }

        public bool IsIntern { get; set; }

        public ScriptTypes ScriptType { get; set; }

        public enum ScriptTypes
        {
            /// <summary>
            /// This is the enum's zero value, so a new instance reports it until ScriptType is set.
            /// </summary>
            Undefiniert,
            View,
            Prozedur,
            Skalarwertfunktion,
            Tabellenrueckgabefunktion,
            Tabellenwertfunktion,
            Tabellentyp
        }
    }
}
