using System.Collections.Generic;
using IxveNor.StandardXmlReader.Generator;
using IxveNor.StandardXmlReader.Models;

namespace IxveNor.StandardXmlReader.Generator
{
    /// <summary>
    /// Describes one generated entity: the main table, the complete table imports, joined
    /// sub-models and the single imported columns.
    /// </summary>
    public class CompositionDescriptor
    {
        public string OrmName { get; set; }
        public string ApiName { get; set; }

        public string ApiDescription { get; set; }

        public bool IsBijection { get; set; }

        public bool GenerateMapper { get; set; }

        public bool GenerateOrmModel { get; set; }

        public bool HasExtraFieldDictionary { get; set; }

        /// <summary>
        /// TableName of Main Table (Identity of the Entity).
        /// </summary>
        public string IdentityTable { get; set; }

        /// <summary>
        /// CompleteXml kommentar konvertiert zum ClassComment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Import of Complete Tables.
        /// </summary>
        public List<string> CompleteTableImports { get; } = new List<string>();

        /// <summary>
        /// Liste der Unterkremente bzw Join Tabellen.
        /// </summary>
        public SubModelNameList SubModels { get; } = new SubModelNameList();

        /// <summary>
        /// Selectierte Spalten (AdditionsProperties).
        /// </summary>
        public ColumnImports ImportedColumns { get; } = new ColumnImports();

        /// <summary>
        /// A struct, so items read from SubModelNameList are copies; changing such a copy does not
        /// change the list entry.
        /// </summary>
        public struct SubModelName
        {
            public string ModelName { get; set; }

            public string ApiMemberName { get; set; }

            public string OrmMemberName { get; set; }

            public bool IsList { get; set; }
        }

        public class SubModelNameList : List<SubModelName>
        {
            /// <summary>
            /// Shorthand for adding an entry; IsList marks a one-to-many member rather than a
            /// single one.
            /// </summary>
            public void Add(string modelName, string apiMemberName, string ormMemberName, bool isList)
            {
                Add(new SubModelName
                { ModelName = modelName, ApiMemberName = apiMemberName, OrmMemberName = ormMemberName, IsList = isList });
            }
        }

        public class ColumnImport
        {
            /// <summary>
            /// Spaltenname incl Präfix TableColumn.
            /// </summary>
            public string ColumnName { get; set; }

            /// <summary>
            /// Name in der Datenbank
            /// </summary>
            public string OrmAlias { get; set; }

            /// <summary>
            /// Name incl Präficx für Api.
            /// </summary>
            public string ApiAlias { get; set; }

            /// <summary>
            /// Kommentar.
            /// </summary>
            public string ApiComment { get; set; }

            public bool IsRequired { get; set; }
        }

        /// <summary>
        /// A column taken from a table; the table name and the column name are kept separately.
        /// </summary>
        public class ColumnFromTableImport : ColumnImport
        {
            /// <summary>
            /// TableName where the column is defined.
            /// </summary>
            public string TableName { get; set; }
        }

        /// <summary>
        /// Columns from views and functions start read-only, because IsReadOnly defaults to true.
        /// </summary>
        public class ColumnFromViewImport : ColumnImport
        {
            /// <summary>
            /// Name des Views bzw. Skript.
            /// </summary>
            public string ViewName { get; set; }

            /// <summary>
            /// Alle Felder von Views und Funktionen sind ReadOnly.
            /// </summary>
            public bool IsReadOnly { get; set; } = true;
            
            /// <summary>
            /// FeldDatentyp.
            /// </summary>
            public StandardXmlDatenTyp FeldDatenTyp { get; set; }

            /// <summary>
            /// Gibt an ob der Datensatz vom Datentyp nullable ist.
            /// </summary>
            public bool IsNullable { get; set; }

            /// <summary>
            /// Gibt an ob es sich um eine Skalarfunktion handelt.
            /// </summary>
            public bool IsScalarFunction { get; set; }

            /// <summary>
            /// Macimale Stringlänge (null falls unbekannt.
            /// </summary>
            public int? MaxStringLength { get; set; }
        }

        public class ColumnImports : List<ColumnImport>
        {

            /// <summary>
            /// Only table columns can be added through this shorthand; view columns must be built
            /// and added as ColumnFromViewImport objects.
            /// </summary>
            public void Add(string tableName, string columnName)
            {
                Add(new ColumnFromTableImport()
                {
                    TableName = tableName,
                    ColumnName = columnName
                });
            }

            }



    }
}
