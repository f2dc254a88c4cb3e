/*
 * Holds metadata for one table. Readers use getters through ITableInformation, while all writes go
 * through explicit ITableInformationSetter members. The constructor stores kind and key and then
 * passes itself as the setter view to a callback, which fills in names, flags, programs and field
 * lists. Because those members are explicit, code holding the class or ITableInformation sees only
 * getters unless it casts. The field lists are exposed read-only, but the setter view returns the
 * same List instances so the callback can add to them.
 */
using System;
using System.Collections.Generic;

namespace IxveNor.Erp.Core.StorageInformation
{
    public class TableInformation : ITableInformation, ITableInformationSetter
    {
        /// <summary>
        /// Each list is created once and never replaced; the setter view casts these same objects
        /// back to List&lt;T&gt;, which only works while they stay List instances.
        /// </summary>
        public IReadOnlyList<ColumnInformation> ColumnInformations { get; } = new List<ColumnInformation>();
        public IReadOnlyList<PrimaryFieldInformation> PrimaryFieldInformations { get; } = new List<PrimaryFieldInformation>();
        public IReadOnlyList<FilterFieldInformation> FilterFieldInformations { get; } = new List<FilterFieldInformation>();
        public IReadOnlyList<VorschlagFieldInformation> VorschlagFieldInformations { get; } = new List<VorschlagFieldInformation>();

        /// <summary>
        /// A null callback leaves every optional property at null or false, and the field lists
        /// empty.
        /// </summary>
        public TableInformation(TableInformationDatabaseKind databaseKind, string tableKey, Action<ITableInformationSetter> setter)
        {
            this.DatabaseKind = databaseKind;
            this.TableKey = tableKey;
            setter?.Invoke(this);
        }

        public TableInformationDatabaseKind DatabaseKind { get; }
        public string TableKey { get; }
        /// <summary>
        /// Filled by SetName, not by SetTableName, which writes TableName.
        /// </summary>
        public string Label { get; private set; }
        public string Description { get; private set; }
        public string TableName { get; private set; }
        public string TableDescription { get; private set; }
        public string TableIdColumnName { get; private set; }
        /// <summary>
        /// Null until the callback calls SetKeyFieldInformation.
        /// </summary>
        public KeyFieldInformation KeyFieldInformation { get; private set; }

        /// <summary>
        /// All flags default to false unless the callback sets them.
        /// </summary>
        public bool IsListForm { get; private set; }
        public bool IsKeySave { get; private set; }
        public bool IsKeyAuto { get; private set; }
        public bool HasNotizen { get; private set; }
        public bool IsArchiv { get; private set; }
        public bool WithJahreswechselUebernahme { get; private set; }
        public bool HasExtrafelder { get; private set; }
        public bool HasMemoExtrafelder { get; private set; }
        public bool HasBerechneteSpalten { get; private set; }
        public bool HasPermanentFilter { get; private set; }

        /// <summary>
        /// Null until SetPrograms is called.
        /// </summary>
        public TableInformationPrograms Programs { get; private set; }

        /// <summary>
        /// Casting back to List&lt;T&gt; lets the callback add entries to the lists that the
        /// read-only properties expose.
        /// </summary>
        List<VorschlagFieldInformation> ITableInformationSetter.VorschlagFieldInformations => (List<VorschlagFieldInformation>)this.VorschlagFieldInformations;
        List<PrimaryFieldInformation> ITableInformationSetter.PrimaryFieldInformations => (List<PrimaryFieldInformation>)this.PrimaryFieldInformations;
        List<FilterFieldInformation> ITableInformationSetter.FilterFieldInformations => (List<FilterFieldInformation>)this.FilterFieldInformations;
        List<ColumnInformation> ITableInformationSetter.ColumnInformations => (List<ColumnInformation>)this.ColumnInformations;

        /// <summary>
        /// Each setter simply overwrites one property, so calling it twice keeps the last value.
        /// </summary>
        void ITableInformationSetter.SetName(string name)
        {
            this.Label = name;
        }

        void ITableInformationSetter.SetDescription(string description)
        {
            this.Description = description;
        }

        void ITableInformationSetter.SetTableIdColumnName(string tableIdColumnName)
        {
            this.TableIdColumnName = tableIdColumnName;
        }

        void ITableInformationSetter.SetKeyFieldInformation(KeyFieldInformation keyFieldInformation)
        {
            this.KeyFieldInformation = keyFieldInformation;
        }

        void ITableInformationSetter.SetTableName(string tableName)
        {
            this.TableName = tableName;
        }

        void ITableInformationSetter.SetTableDescription(string tableDescription)
        {
            this.TableDescription = tableDescription;
        }

        void ITableInformationSetter.SetIsListForm(bool isListForm)
        {
            this.IsListForm = isListForm;
        }

        void ITableInformationSetter.SetIsKeySave(bool isKeySave)
        {
            this.IsKeySave = isKeySave;
        }

        void ITableInformationSetter.SetIsKeyAuto(bool isKeyAuto)
        {
            this.IsKeyAuto = isKeyAuto;
        }

        void ITableInformationSetter.SetHasNotizen(bool hasNotizen)
        {
            this.HasNotizen = hasNotizen;
        }

        void ITableInformationSetter.SetIsArchiv(bool isArchiv)
        {
            this.IsArchiv = isArchiv;
        }

        void ITableInformationSetter.SetWithJahreswechselUebernahme(bool withJahreswechselUebernahme)
        {
            this.WithJahreswechselUebernahme = withJahreswechselUebernahme;
        }

        void ITableInformationSetter.SetHasExtrafelder(bool hasExtrafelder)
        {
            this.HasExtrafelder = hasExtrafelder;
        }

        void ITableInformationSetter.SetHasMemoExtrafelder(bool hasMemoExtrafelder)
        {
            this.HasMemoExtrafelder = hasMemoExtrafelder;
        }

        void ITableInformationSetter.SetHasBerechneteSpalten(bool hasBerechneteSpalten)
        {
            this.HasBerechneteSpalten = hasBerechneteSpalten;
        }

        void ITableInformationSetter.SetHasPermanentFilter(bool hasPermanentFilter)
        {
            this.HasPermanentFilter = hasPermanentFilter;
        }

        void ITableInformationSetter.SetPrograms(TableInformationPrograms programs)
        {
            this.Programs = programs;
        }
    }
}
