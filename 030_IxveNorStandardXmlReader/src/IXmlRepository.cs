using System.IO;
using IxveNor.StandardXmlReader.Models;

namespace IxveNor.StandardXmlReader
{
    public interface IXmlRepository
    {
        /// <summary>
        ///     Gets the script statement.
        /// </summary>
        /// <param name="scriptName">Name of the script.</param>
        /// <returns>Zeilenweise das Skript als array</returns>
        string[] GetScriptStatement(string scriptName);
        
        /// <summary>
        /// Liest das in der Konstruktion angegebene Datenbankschema (SL/MD) und gibt die gefundenen Informationen im MDSchema zurück.  
        /// </summary>
        /// <param name="onlyStandardXml">Gibt an, ob nur die Informationen aus der StandardXml ausgelesen und verwendet werden sollen.</param>
        DbSchema ReadDbSchema(bool onlyStandardXml = false);

        /// <summary>
        /// Ermittelt die Komposition des aktuellen Projektes.
        /// </summary>
        /// <returns>
        ///     Die Liste der Kompositionsinformationen aus der StandardCompositionXml
        /// </returns>
        StandardCompositionXml.Komposition[] ReadCompositionDescriptors();

        /// <summary>
        /// Speichert die angegebenen Kompositionsdaten in der StandardCompositionXml (Projektspezifisch).
        /// </summary>
        /// <param name="standardCompositionXml">Die Kompositionsinformationen.</param>
        void SaveCompositionXml(StandardCompositionXml standardCompositionXml);

        /// <summary>
        ///     Liest eine standardXml ein (Verwendet für Projektspezifische Xmls und auch für die Standard.xml
        /// </summary>
        /// <param name="fileName">Der Dateiname</param>
        /// <param name="isUserXml">Gibt an, ob es eine Programmintere Xmldatei ist (&quot;StandardCompositionXml, StandardResourceXml, StandardInfoXml&quot;).</param>
        /// <returns><see cref="StandardXml"/></returns>
        StandardXml ReadAndValidate(string fileName, bool isUserXml);

        /// <summary>
        ///     Schreibt die angegebene Xml in die Datei.
        /// </summary>
        /// <param name="mandantXml">Die zu schreibende Xml.</param>
        /// <param name="file">The file.</param>
        void Write(StandardXml mandantXml, FileInfo file);

    }
}
