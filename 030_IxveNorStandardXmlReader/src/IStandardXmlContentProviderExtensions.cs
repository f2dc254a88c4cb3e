using System.Linq;
using IxveNor.StandardXmlReader.Models;

namespace IxveNor.StandardXmlReader
{
    public static class IStandardXmlContentProviderExtensions
    {
        /// <summary>
        ///     Gibt an, ob im Mandanten tatsächlich Extradialoge existieren
        /// </summary>
        /// <param name="standardXmlContentProvider">
        ///     Ein Instanz von <see cref="IStandardXmlContentProvider" />, die zum Laden der Xml-Daten genutzt
        ///     wird
        /// </param>
        /// <param name="mandantFolderName">
        ///     Der Mandanten-Ordnername, in dem die Extradialogdefinitionen geladen werden sollen
        /// </param>
        /// <returns>
        ///     <para>
        ///         <c>true</c>
        ///         : Es existieren Extradialoge im Mandanten
        ///     </para>
        ///     <para>
        ///         <c>false</c>
        ///         : Es gibt im Mandanten keine existenten Extradialoge zu beachten
        ///     </para>
        /// </returns>
        public static bool ExistsExtraDialoge(this IStandardXmlContentProvider standardXmlContentProvider,
            string mandantFolderName)
        {
            // A missing Mandant.xml yields null here, so a client without the file counts as
            // having no extra dialog tables.
            var mandantExtrafieldXmlData = standardXmlContentProvider.GetMandantExtrafieldXmlData(mandantFolderName);
            if (mandantExtrafieldXmlData?.Tabellen?.Items?.Any() != true) return false;

            var standardXml = standardXmlContentProvider.GetStandardXmlData();

            // Only one table needs to be missing from the standard description; tables that merely
            // extend a standard table are not extra dialogs.
            return mandantExtrafieldXmlData.Tabellen.Items?.Any(mandantXmlTable =>
                IsExtradialogTabelle(standardXml, mandantXmlTable)) == true;
        }

        /// <summary>
        ///     Gibt an, ob die übergebene Tabelle tatsächlich eine Extradialog Tabelle darstellt
        /// </summary>
        /// <param name="standardXml">
        ///     Gekapselte Daten aus der <c>StandardXml</c>
        /// </param>
        /// <param name="mandantXmlTable">
        ///     Die Tabelle, die von den Metadaten geprüft werden soll
        /// </param>
        /// <returns>
        ///     <para>
        ///         <c>true</c>
        ///         : Die Tabelle ist tatsächlich eine Extradialog Tabelle
        ///     </para>
        ///     <para>
        ///         <c>false</c>
        ///         : Die Tabelle ist keine reale Extradialog-Tabelle
        ///     </para>
        /// </returns>
        public static bool IsExtradialogTabelle(this StandardXml standardXml, Tabelle mandantXmlTable)
        {
            return standardXml.IsExtradialogTabelle(mandantXmlTable.Name);
        }

        /// <summary>
        ///     Gibt an, ob der <paramref name="tableName" /> tatsächlich eine Extradialog-Tabelle darstellt
        /// </summary>
        /// <param name="standardXml">
        ///     Gekapselte Daten aus der <c>StandardXml</c>
        /// </param>
        /// <returns>
        ///     <para>
        ///         <c>true</c>
        ///         : Die Tabelle ist tatsächlich eine Extradialog Tabelle
        ///     </para>
        ///     <para>
        ///         <c>false</c>
        ///         : Die Tabelle ist keine reale Extradialog-Tabelle
        ///     </para>
        /// </returns>
        public static bool IsExtradialogTabelle(this StandardXml standardXml, string tableName)
        {
            // Strip the "_EXTRA" suffix first so that "Debitor_EXTRA" is matched against the
            // standard table "Debitor".
            var mainTableName = GetMainTableName(tableName);

            var isExtradialogTable =
                standardXml.Tabellen.Items.Any(standardXmlTable =>
                    string.Equals(standardXmlTable.Name, mainTableName,
                        System.StringComparison.OrdinalIgnoreCase));

            // A table counts as an extra dialog exactly when its main table is not in the standard
            // description, compared case-insensitively.
            return !isExtradialogTable;
        }

        /// <summary>
        ///     Ermittelt für die Tabelle den Namen der Haupt-Tabelle (z. B. Extratabelle für Debitor = Name der Haupttabelle
        ///     Debitor)
        /// </summary>
        /// <param name="table">
        ///     Der Name der Tabelle, für die der Name der Haupttabelle ermittelt werden soll
        /// </param>
        public static string GetMainTableName(this Tabelle table)
        {
            return GetMainTableName(table.Name);
        }

        /// <summary>
        ///     Ermittelt für die Tabelle <paramref name="tableName" /> den Namen der Haupt-Tabelle (z. B. Extratabelle für Debitor
        ///     = Name der Haupttabelle Debitor)
        /// </summary>
        /// <param name="tableName">
        ///     Der Name der Tabelle, für die der Name der Haupttabelle ermittelt werden soll
        /// </param>
        public static string GetMainTableName(string tableName)
        {
            var mandantTableName = tableName;
            // The suffix is matched case-insensitively and removed only once: "Kunde_extra"
            // becomes "Kunde", "A_EXTRA_EXTRA" becomes "A_EXTRA".
            if (mandantTableName.EndsWith("_EXTRA", System.StringComparison.OrdinalIgnoreCase))
                mandantTableName = mandantTableName.Remove(mandantTableName.Length - "_EXTRA".Length);

            return mandantTableName;
        }

        /// <summary>
        ///     Ermittelt die verlinkten Blobkeys über den TabellenNamen
        /// </summary>
        /// <param name="standardXml">
        ///     Gekapselte Daten aus der <c>StandardXml</c>
        /// </param>
        /// <returns>
        ///     Eine Aufzählung von Blobkeys, sofern für die Tabelle welche ermittelt werden konnten, ansonsten keine
        ///     enthaltenen Elemente
        /// </returns>
        public static System.Collections.Generic.IEnumerable<Blobkey> GetBlobkeysForTableName(
            this StandardXml standardXml, Tabelle standardXmlTable)
        {
            var hauptTabellenName = GetMainTableName(standardXmlTable);

            // Only lookup keys of the client and year databases qualify; keys of other databases
            // are skipped even when the table name matches.
            var blobkeys =
                standardXml.Blobkeys.Items.Where(blobkey =>
                        blobkey.Datenbank == StandardXmlDatenbank.Mandant ||
                        blobkey.Datenbank == StandardXmlDatenbank.Jahr)
                    .Where(b => string.Equals(b.Tabelle, hauptTabellenName, System.StringComparison.OrdinalIgnoreCase));

            // The query is deferred, so it runs each time the result is enumerated.
            return blobkeys;
        }
    }
}
