/*
 * Describes one table column for the code generator. It holds the SQL and CLR types, length and
 * digits, nullability, key and identity flags, collation, API name and two lists of description
 * lines. IsReadOnly is derived from the identity and timestamp flags rather than stored. Static
 * checks classify columns purely by name. The audit columns are the created and edited date and
 * user, with "Geaendert" aliases, and there are twelve fixed free fields. Each instance overload
 * passes the object's own Name to its static counterpart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

namespace IxveNor.StandardXmlReader.Generator
{
    /// <summary>
    /// Shows the column Name unquoted in the debugger.
    /// </summary>
    [DebuggerDisplay("{Name,nq}")]
    public class ModelColumnInformation
    {
        /// <summary>
        /// Both description lists are created here and have no setter, so callers add lines to them
        /// instead of replacing them, and neither list is ever null.
        /// </summary>
        public ModelColumnInformation()
        {
            BeschreibungHandbuch = new List<string>();
            BeschreibungIntern = new List<string>();
        }

        public List<string> BeschreibungHandbuch { get; }

        public List<string> BeschreibungIntern { get; }
        



        public string Name { get; set; }

        public string ApiName { get; set; }

        public Type Type { get; set; }

        public SqlDbType DatabaseType { get; set; }

        public int MaximumLength { get; set; }

        public int NumberOfDigits { get; set; }

        public bool IsNullAllowed { get; set; }

        public string SystemDefaultValue { get; set; }

        public bool IsIdentity { get; set; }

        public bool IsPrimary { get; set; }

        public bool IsUniquePrimary { get; set; }

        public bool IsKeyAuto { get; set; }

        public bool IsComputed { get; set; }

        public bool IsTimeStamp { get; set; }

        /// <summary>
        /// Derived rather than stored, so it cannot drift from its inputs. It is true when the
        /// column is an identity or a timestamp. For example, IsIdentity false and IsTimeStamp true
        /// gives true. IsComputed and IsKeyAuto play no part.
        /// </summary>
        public bool IsReadOnly => IsIdentity || IsTimeStamp;

        public bool IsTapiType { get; set; }

        /// <summary>
        /// Hint wie das Frontend mit Spalten umzugehen hat (Nicht Anwenderdefinihierbar und in XIF nicht angelegt)
        /// </summary>
        public Models.StandardXmlDatenTyp FeldDatenTyp { get; set; }

        public string Collation { get; set; }

        public Models.FeldwerteMitInfo Feldwerte { get; set; }

        #region AngelegtAm Spalten
        public bool IsAngelegtAmColumn()
        {
            // If Name is null, this returns false, since string.Equals with one null argument is
            // false.
            return IsAngelegtAmColumn(Name);
        }

        public static bool IsAngelegtAmColumn(string name)
        {
            // The match is exact except for case: "angelegtam" matches, but "Angelegt_Am" or
            // "AngelegtAm1" do not.
            return string.Equals(name, "AngelegtAm", StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region AngelegtVon Spalten
        public bool IsAngelegtVonColumn()
        {
            return IsAngelegtVonColumn(Name); 
        }

        public static bool IsAngelegtVonColumn(string name)
        {
            return string.Equals(name, "AngelegtVon", StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region BearbeitetAm Spalten
        public bool IsBearbeitetAmColumn()
        {
            return IsBearbeitetAmColumn(Name);
        }
        public static bool IsBearbeitetAmColumn(string name)
        {
            // Two spellings count as the edit date: "BearbeitetAm" and "GeaendertAm".
            return string.Equals(name, "BearbeitetAm", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "GeaendertAm", StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region BearbeitetVon Spalten
        public bool IsBearbeitetVonColumn()
        {
            return IsBearbeitetVonColumn(Name);

        }
        public static bool IsBearbeitetVonColumn(string name)
        {
            // Two spellings count as the editing user: "BearbeitetVon" and "GeaendertVon".
            return string.Equals(name, "BearbeitetVon", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "GeaendertVon", StringComparison.OrdinalIgnoreCase);

        }
        #endregion

        #region MetaData Spalten
        public bool IsMetaDataColumn()
        {
            return IsMetaDataColumn(Name);
        }

        public static bool IsMetaDataColumn(string name)
        {
            // True if any of the four audit checks matches. For example, "GeaendertVon" returns
            // true through IsBearbeitetVonColumn.
            return IsAngelegtAmColumn(name)
                || IsAngelegtVonColumn(name)
                || IsBearbeitetAmColumn(name)
                || IsBearbeitetVonColumn(name);
        }
        #endregion

        #region Freie Spalten
        public static bool IsCustomFieldColumn(string name)
        {
            // There are exactly twelve names: two dates, four flags, two texts and four numbers.
            // Any other suffix, such as "FreieZahl5", returns false.
            return string.Equals(name, @"FreiesDatum1", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreiesDatum2", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreiesKennzeichen1", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreiesKennzeichen2", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreiesKennzeichen3", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreiesKennzeichen4", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreierText1", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreierText2", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreieZahl1", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreieZahl2", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreieZahl3", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, @"FreieZahl4", StringComparison.OrdinalIgnoreCase);
        }

        public bool IsCustomFieldColumn()
        {
            return IsCustomFieldColumn(Name);
        }
        #endregion
    }
}
