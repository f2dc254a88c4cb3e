using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Erp.Core.DataTypes;

namespace IxveNor.Erp.Core.BaseEntities
{
    /// <summary>
    /// this class implements the IBaseEntityProperty to simultaate an extra field
    /// </summary>
    public class ExtraFieldEntityProperty : IBaseEntityProperty
    {
        public ExtraFieldEntityProperty(ExtraFieldEntity entity, ExtraField extraField)
        {
            Entity = entity;
            ExtraField = extraField;

            // Fixed at construction. Extra fields have no alternative name, so both names match.
            AlternativeName = Name;

            DataTypeGetter = new Lazy<IDataType>(GetDataType);
        }

        /// <summary>
        /// gets the extra field entity
        /// </summary>
        public object Entity { get; }

        /// <summary>
        /// the extra field
        /// </summary>
        public ExtraField ExtraField { get; }

        /// <summary>
        /// gets the name
        /// </summary>
        public string Name => ExtraField.Name;

        /// <summary>
        /// gets the name
        /// </summary>
        public string AlternativeName { get; }

        /// <summary>
        /// gets or sets the value
        /// </summary>
        public object Value
        {
            // Reads and writes go to the shared ExtraField. Every wrapper of the same field sees
            // the same value.
            get { return ExtraField.Value; }
            set { ExtraField.Value = value; }
        }

        /// <summary>
        /// gets the type
        /// </summary>
        public Type Type => ExtraField.Type;

        private Lazy<IDataType> DataTypeGetter { get; }

        public IDataType DataType => DataTypeGetter.Value;

        /// <summary>
        ///     Determines if extra field is identity
        /// </summary>
        public bool IsIdentity => false;

        /// <summary>
        ///     Determines if extra field is primary
        /// </summary>
        public bool IsPrimary => false;

        /// <summary>
        ///     Determines if extra field is an auto key
        /// </summary>
        public bool IsKeyAuto => false;

        /// <summary>
        ///     Determines if extra field is timestamp
        /// </summary>
        public bool IsTimestamp => false;

        /// <summary>
        ///     Determines if extra field is readonly
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        ///     Determines if extra field is a calculated value
        /// </summary>
        public bool IsCalculated => false;

        /// <summary>
        /// Determines if user defined values (like OneRule UserDefaultValue) are allowed on this entity property. eg custome fields
        /// </summary>
        public bool IsUserDefaultValueAllowed => true;

        /// <summary>
        ///     Shows all attributes hanging on this extra field
        /// </summary>
        public IEnumerable<Attribute> Attributes => ExtraField.Attributes.Union(((BaseEntity)Entity).RuntimePropertyAttributes.GetAttributes(Name));

        /// <summary>
        /// Computed once on first access. A missing maximum length becomes 0 here, unlike -1 for
        /// declared properties.
        /// </summary>
        private IDataType GetDataType()
        {
            return new DataTypeConverter
            {
                GetStringLength = () => ExtraField.CharacterMaximumLength.GetValueOrDefault()
            }.ConvertToDataType(ExtraField.DatabaseType);
        }
    }
}
