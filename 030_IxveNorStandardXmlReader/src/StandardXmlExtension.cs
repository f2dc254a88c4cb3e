/*
 * Checks a deserialized StandardXml and throws ArgumentException at the first problem. Validate
 * goes through blobkeys, then tables with their fields and extra fields, then SQL scripts. For
 * each group it first rejects duplicate names, then checks each entry's databases, programs, data
 * types and default values. Program checks are skipped when isUserXml is true, which
 * StandardXmlContentProvider passes for Daten.xml and Mandant.xml.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.StandardXmlReader.Helper;
using IxveNor.StandardXmlReader.Models;

namespace IxveNor.StandardXmlReader
{
    public static class StandardXmlExtension
    {
        /// <summary>
        /// A null xml passes without error, which lets ReadAndValidate pass through the result for
        /// a missing file. Blobkeys, Tabellen, SqlSkripte and each table's Felder and Extrafelder
        /// are dereferenced without null checks, so any xml that is not null must have them all
        /// set.
        /// </summary>
        public static void Validate(this StandardXml xml, bool isUserXml = false)
        {
            if (xml == null) return;

            ValidateNoDuplications("Blobkeys", xml.Blobkeys.Items.Select(x => x.Name));
            foreach (var blobkey in xml.Blobkeys.Items)
            {
                ValidateDatabases("Blobkey: '" + blobkey.Name + "'", new List<StandardXmlDatenbank>
                {
                    blobkey.Datenbank
                });
                // ProgrammEnums is built again from Programmnamen on this access; any entry that
                // maps to Unknown fails the check.
                if (!isUserXml) ValidatePrograms("Blobkey: '" + blobkey.Name + "'", blobkey.ProgrammEnums);
            }

            ValidateNoDuplications("Tabellen", xml.Tabellen.Items.Select(x => x.Name));
            foreach (var tabelle in xml.Tabellen.Items)
            {
                ValidateNoDuplications("Felder in Tabelle '" + tabelle.Name + "'",
                    tabelle.Felder.Items.Select(f => f.Name));
                foreach (var feld in tabelle.Felder.Items)
                {
                    // The type is checked before the default value, so a field with an Unknown
                    // type fails with the data-type message before its default is judged.
                    ValidateDataType(tabelle.Name, feld);
                    ValidateDefaultValue(tabelle.Name, feld);
                }

                // Extra fields get the same type and default-value checks, but their names are not
                // checked for duplicates.
                foreach (var feld in tabelle.Extrafelder.Items)
                {
                    ValidateDataType(tabelle.Name, feld);
                    ValidateDefaultValue(tabelle.Name, feld);
                }
            }

            ValidateNoDuplications("Sql-Skripte", xml.SqlSkripte.Items.Select(x => x.Name));
            foreach (var skript in xml.SqlSkripte.Items)
            {
                // A script can list several databases, and each one must be a known value.
                ValidateDatabases("Skript: '" + skript.Name + "'", skript.Datenbanken);
                if (!isUserXml) ValidatePrograms("Skript: '" + skript.Name + "'", skript.ProgrammEnums);
            }
        }

        private static void ValidateDataType(string tableName, Feld feld)
        {
            if (feld.Datentyp == StandardXmlDatenTyp.Unknown)
                throw new ArgumentException("Datentyp",
                    $"Das Feld '{feld.Name}' in Tabelle '{tableName}' hat keinen gültigen Datentyp.");
        }

        private static void ValidateDefaultValue(string tableName, Feld feld)
        {
            if (!feld.Datentyp.IsAllowedAsDefaultValue(feld.Vorgabewert))
                throw new ArgumentException("Vorgabewert",
                    $"{feld.Vorgabewert} stellt keinen erlaubten Vorgabewert für den Datentyp {feld.Datentyp} in [{tableName}].[{feld.Name}] dar.");
        }

        private static void ValidateDatabases(string name, IEnumerable<StandardXmlDatenbank> dbList)
        {
            foreach (var dbEntry in dbList)
                if (dbEntry == StandardXmlDatenbank.Unknown)
                    throw new ArgumentException("db", "In " + name + " existiert eine ungültige Datenbankbezeichnung.");
        }

        private static void ValidatePrograms(string name, IEnumerable<StandardXmlProgramm> programList)
        {
            foreach (var programEntry in programList)
                if (programEntry == StandardXmlProgramm.Unknown)
                    throw new ArgumentException("program",
                        "In " + name + " existiert eine nicht erlaubte Programmbezeichnung.");
        }

        private static void ValidateNoDuplications(string name, IEnumerable<string> names)
        {
            // HashSet.Add returns false for a name it already holds, so FirstOrDefault stops at
            // the first repeat. Case is ignored: for names "A", "b", "B", Add("A") and Add("b")
            // succeed and Add("B") fails, so "B" is reported.
            var keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var duplicate = names.FirstOrDefault(x => !keys.Add(x));

            if (duplicate != null)
                throw new ArgumentException("Unerlaubte Dopplung in Xml-Datei: In " + name + " tritt Bezeichner '" +
                                            duplicate + "' mehrfach auf.");
        }
    }
}
