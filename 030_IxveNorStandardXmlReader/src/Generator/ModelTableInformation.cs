using System;
using System.Collections.Generic;
using IxveNor.StandardXmlReader.Models;
using IxveNor.Erp.Core.StorageInformation;
using System.Diagnostics;

namespace IxveNor.StandardXmlReader.Generator
{
    /// <summary>
    /// Equality and hash use only TableName, ignoring case, and DataBase. Two instances for the
    /// same table in the same database count as equal even when other properties differ.
    /// </summary>
    [DebuggerDisplay("{TableName,nq}")]
    public class ModelTableInformation
    {
        public const string OrmSuffix = "Entity";

        /// <summary>
        /// The list properties are get-only and created here, so they are never null and callers
        /// fill them in place.
        /// </summary>
        public ModelTableInformation()
        {
            PrimaryIndexFields = new List<DataInformation>();
            FilterFields = new List<DataField>();
            VorschlagsFelder = new List<string>();
        }

        /// <summary>
        /// Datenbank in der die Tabelle liegt.
        /// </summary>
        public StandardXmlDatenbank DataBase { get; set; }

        public string TableKey { get; set; }

        public bool IsIntern { get; set; }

        public string NutzerVorgabenKuerzel { get; set; }

        /// <summary>
        /// Tabellenname aus dem Standard.xml
        /// </summary>
        public string TableName { get; set; }

        public string TableIdFieldname { get; set; }
       
        /// <summary>
        /// Name der View oder tabelle, muss nicht mit dem TableName übereistimmen.
        /// </summary>
        public string Description { get; set; }

        public string TableDescription { get; set; }

        public string KeyFieldName { get; set; }

        public string KeyDisplayFieldName { get; set; }

        public bool IsView { get; set; }

        public bool IsKeySave { get; set; }

        public bool IsKeyAuto { get; set; }

        public bool IsListForm { get; set; }

        public bool HasNotizen { get; set; }

        public bool IsArchiv { get; set; }

        public bool WithJahreswechselUebernahme { get; set; }

        /// <summary>
        /// Ist ein Extrafeld vorhanden (bisher nicht in nutzung)
        /// </summary>
        public bool HasExtrafields { get; set; }

        /// <summary>
        /// Ist ein Memoextra Feld vorhanden
        /// </summary>
        public bool HasMemoExtrafields { get; set; }
        
        public bool HasBerechneteSpalten { get; set; }
        
        public bool HasPermanentFilter { get; set; }


        /// <summary>
        /// Liste der Datainformations von Spalten welche Teil des Primärschlüssels sind .
        /// </summary>
        public List<DataInformation> PrimaryIndexFields { get; }

        public List<DataField> FilterFields { get; }

        public List<string> VorschlagsFelder { get; }

        /// <summary>
        /// Always appends "Extra" to OrmBezeichnung, even when that is empty; an empty
        /// OrmBezeichnung yields just "Extra", not the table name.
        /// </summary>
        public string OrmMemoExtraBezeichnung => $"{OrmBezeichnung}Extra";
        /// <summary>
        /// Nutzerbezeichnung aus der Ormgenerierungsvorlage (falls vorhanden).
        /// </summary>
        public string OrmBezeichnung { get; set; }

        /// <summary>
        /// EntityBezeichnung (egal ob Vorgabe aus OrmgenerierungsVorlage oder Default (Tabellenname).)
        /// </summary>
        public string EntityBezeichnung => !string.IsNullOrEmpty(OrmBezeichnung) ? OrmBezeichnung : TableName;

        /// <summary>
        /// Api-Bezeichnung wird für Schemas in der Api verwendet.
        /// </summary>
        public string ApiEntityBezeichnung { get; set; }

        public string OrmGuidZeile { get; set; }

        public string OrmGuidZeileLesend { get; set; }

        public string OrmGuidTabelle { get; set; }

        public TableInformationPrograms Programme { get; set; }
        
        /// <summary>
        /// Throws when TableName is null on this instance. A null TableName on the other instance
        /// gives false, not an exception.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ModelTableInformation other)
            {
                return TableName.Equals(other.TableName, StringComparison.OrdinalIgnoreCase)
                    && DataBase == other.DataBase;
            }
            if (base.Equals(obj))
                return true;
            return false;

        }
        /// <summary>
        /// Consistent with Equals: names differing only in case give the same hash. Throws when
        /// TableName is null, because StringComparer.OrdinalIgnoreCase rejects null.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(TableName) + DataBase.GetHashCode();
        }

        #region Subclass

        /// <summary>
        /// Name and type of a primary key column; immutable once constructed.
        /// </summary>
        public class DataInformation
        {
            public DataInformation(Type type, string name)
            {
                Type = type;
                Name = name;
            }

            public Type Type { get; }

            public string Name { get; }


        }
        /// <summary>
        /// Name, type and fixed value of a column that is used as a filter; immutable once
        /// constructed.
        /// </summary>
        public class DataField
        {
            public DataField(Type type, string name, object value)
            {
                Type = type;
                Name = name;
                Value = value;
            }
           
            public Type Type { get; }
            public string Name { get; }

            public object Value { get; }

        }
        #endregion
}
}
