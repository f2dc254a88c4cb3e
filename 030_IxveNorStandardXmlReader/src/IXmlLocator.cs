namespace IxveNor.StandardXmlReader
{
    /// <summary>
    /// Builds the full paths of the schema files; the file names come from the Constants class.
    /// </summary>
    public interface IXmlLocator
    {
        /// <summary>
        /// Location des Manadatnxml im Projektverzeichnis.
        /// </summary>
        /// <returns></returns>
        string GetDatenXmlFullFileName();

        /// <summary>
        /// Ermittelt den Pfad zu Xml-Dateien (Mandant.xml, Mandant.Info.xml usw) für einen bestimmten Mandanten.
        /// </summary>
        /// <returns></returns>
        string GetMandantXmlFullFileName(string mandantFolderName);

        /// <summary>
        /// !!Gibt es derzeit nur nach einem Reverse
        /// </summary>
        /// <returns></returns>
        string GetStandardCompositionXmlFullFileName();

        /// <summary>
        /// Location des Standardxml (Nur Intern verwendet für den Reverse).
        /// </summary>
        /// <returns></returns>
        string GetInternXmlFullFileName();

        /// <summary>
        /// Location des Standardxml info (Nur Intern verwendet für den Reverse).
        /// </summary>
        /// <returns></returns>
        string GetInternInfoXmlFullFileName();

        /// <summary>
        /// Gets the standard XML file full name.
        /// </summary>
        /// <returns></returns>
        string GetStandardXmlFullFileName();

        /// <summary>
        /// Gets the standard informations XML file name.
        /// </summary>
        /// <returns></returns>
        string GetStandardInfoXmlFullFileName();

        /// <summary>
        /// Gets the script full file name.
        /// </summary>
        /// <param name="scriptName">Name of the script.</param>
        /// <returns></returns>
        string GetScriptFullFileName(string scriptName);

        /// <summary>
        /// Prüft ob im angegebenen Datenpfad eine StandardXml vorhanden ist.
        /// </summary>
        /// <param name="dataPath">Datenpfad</param>
        /// <returns></returns>
        bool ExistsStandardXml(string dataPath);

        /// <summary>
        /// Prüft ob im angegebenen Datenpfad eine StandardXmlInfo vorhanden ist.
        /// </summary>
        /// <param name="dataPath">Datenpfad</param>
        /// <returns></returns>
        bool ExistsStandardInfoXml(string dataPath);
    }
}
