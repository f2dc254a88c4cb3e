using IxveNor.StandardXmlReader.Models;
namespace IxveNor.StandardXmlReader
{
    /// <summary>
    ///     Interface zum lesen der Xmls für die Codegenerierung;
    /// </summary>
    public interface IStandardXmlContentProvider
    {
        /// <summary>
        ///     Gets the sql script.
        /// </summary>
        /// <param name="skriptName">
        ///     Name des abzufragenden Skripts z.B. Auftrag.list
        /// </param>
        /// <returns><see cref="string"></see></returns>
        string[] ReadSkript(string skriptName);

        /// <summary>
        /// Gibt Die StandardXml zurück.
        /// </summary>
        StandardXml GetStandardXmlData();

        /// <summary>
        /// Gibt Die StandardXml Intern zurück.
        /// </summary>
        StandardXml GetStandardInternXmlData();

        /// <summary>
        /// Gibt Die Daten Extrafeld Xml zurück.
        /// </summary>
        StandardXml GetDatenExtrafieldXmlData();

        /// <summary>
        /// Liest die aktuelle Mandant Extrafeld.xml-Datei (vom Projekt)
        /// </summary>
        /// <returns>Daten aus der Extrafeld.xml</returns>
        StandardXml GetMandantExtrafieldXmlData(string mandantFolderName);

        /// <summary>
        /// Erstellt eine neue Mandant-Xml mit dem angegebenen Dateinamen (sofern noch nicht vorhanden) und gibt deren Inhalt zurück.
        /// </summary>
        /// <param name="mandantFolderName"></param>
        /// <returns>Daten aus der Extrafeld.xml</returns>
        StandardXml GetOrCreateMandantExtrafieldXmlData(string mandantFolderName);
    }
}
