/*
 * Gives table-backed entities typed access to their identity, timestamp, auto-key, calculated and
 * created/edited audit columns. Each column is found once among the entity's properties, by a flag
 * such as IsIdentity or by a case-insensitive column name, and the match is cached in a private
 * field. Table metadata such as the table name comes from the TableInformationAttribute of the
 * runtime type. GetProperties wraps the base entity properties in TableEntityProperty objects and
 * caches that list. The ShouldSerialize methods that return false keep these helper properties out
 * of serializers that follow that naming pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Erp.Core.Attributes;

namespace IxveNor.Erp.Core.BaseEntities
{
    public abstract class TableEntity : BaseEntity, ITableEntity
    {
        /// <summary>
        /// Compared with OrdinalIgnoreCase, so a property named "angelegtam" also matches.
        /// </summary>
        public const string AngelegtAmFieldName = "AngelegtAm";
        public const string AngelegtVonFieldName = "AngelegtVon";
        public const string BearbeitetAmFieldName = "BearbeitetAm";
        public const string BearbeitetVonFieldName = "BearbeitetVon";

        private TableInformationAttribute _tableInformationAttribute;

        private TableInformationAttribute TableInformationAttribute
        {
            get
            {
                // The attribute lookup runs on first access; if it yields null, it is repeated on
                // the next access.
                if (_tableInformationAttribute == null)
                {
                    _tableInformationAttribute = TableInformationAttribute.GetAttribute(GetType());
                }

                return _tableInformationAttribute;
            }
        }

        private IBaseEntityProperty _tableIdProperty;

        /// <summary>
        /// Only a non-null match is cached; when no property is marked as identity, the search runs
        /// again on every access.
        /// </summary>
        private IBaseEntityProperty TableIdProperty
            => _tableIdProperty ?? (_tableIdProperty = Properties.FirstOrDefault(x => x.IsIdentity));

        private IBaseEntityProperty _timeStampProperty;

        private IBaseEntityProperty TimeStampProperty
            => _timeStampProperty ?? (_timeStampProperty = Properties.FirstOrDefault(x => x.IsTimestamp));

        private IBaseEntityProperty _autoIdProperty;

        private IBaseEntityProperty AutoIdProperty
            => _autoIdProperty ?? (_autoIdProperty = Properties.FirstOrDefault(x => x.IsKeyAuto));

        private IBaseEntityProperty _angelegtAmProperty;

        private IBaseEntityProperty AngelegtAmProperty
        {
            get
            {
                // Picks the first property whose name equals the constant, ignoring case.
                return _angelegtAmProperty ?? (_angelegtAmProperty =
                    Properties.FirstOrDefault(x => string.Equals(x.Name, AngelegtAmFieldName, StringComparison.OrdinalIgnoreCase)));
            }
        }

        private IBaseEntityProperty _angelegtVonProperty;

        private IBaseEntityProperty AngelegtVonProperty
        {
            get
            {
                return _angelegtVonProperty ?? (_angelegtVonProperty =
                    Properties.FirstOrDefault(x => string.Equals(x.Name, AngelegtVonFieldName, StringComparison.OrdinalIgnoreCase)));
            }
        }

        private IBaseEntityProperty _bearbeitetAmProperty;

        private IBaseEntityProperty BearbeitetAmProperty
        {
            get
            {
                return _bearbeitetAmProperty ?? (_bearbeitetAmProperty =
                    Properties.FirstOrDefault(x => string.Equals(x.Name, BearbeitetAmFieldName, StringComparison.OrdinalIgnoreCase)));
            }
        }

        private IBaseEntityProperty _bearbeitetVonProperty;

        private IBaseEntityProperty BearbeitetVonProperty
        {
            get
            {
                return _bearbeitetVonProperty ?? (_bearbeitetVonProperty =
                    Properties.FirstOrDefault(x => string.Equals(x.Name, BearbeitetVonFieldName, StringComparison.OrdinalIgnoreCase)));
            }
        }

        private IList<IBaseEntityProperty> _calculatedProperties;

        public IList<IBaseEntityProperty> CalculatedProperties
        {
            get
            {
                // Built on first access and then reused, so properties that appear later are not
                // added to this list.
                if (_calculatedProperties == null)
                {
                    _calculatedProperties = new List<IBaseEntityProperty>();
                    foreach (var property in Properties)
                    {
                        if (property.IsCalculated)
                        {
                            _calculatedProperties.Add(property);
                        }
                    }
                }
                return _calculatedProperties;
            }
        }

        private IList<IBaseEntityProperty> _tapiProperties;

        public IList<IBaseEntityProperty> TapiProperties
        {
            // Reads GetProperties() rather than Properties. The "is" test also matches subclasses
            // of TapiAttribute, and the result is cached after the first call.
            get { return _tapiProperties ?? (_tapiProperties = GetProperties().Where(x => x.Attributes.Any(a => a is TapiAttribute)).ToList()); }
        }

        public string TabellenName => TableInformationAttribute.TabellenName;

        /// <summary>
        /// Derived from the table name; for example "X" gives "X_EXTRA", and a blank name gives
        /// null.
        /// </summary>
        public string TabellenNameExtraMemo => GetTabellenNameExtraMemo(TabellenName);

        public string TabellenKuerzel => TableInformationAttribute.TabellenKuerzel;

        public string NutzerVorgabenKuerzel => TableInformationAttribute.NutzerVorgabenKuerzel;

        public bool KannMemoExtrafelder => TableInformationAttribute.KannMemoExtraFelder;

        public int TableId
        {
            // Yields 0 when there is no identity property or its value is null; a boxed value that
            // is not an int throws InvalidCastException.
            get { return (int?)TableIdProperty?.Value ?? default(int); }
            // With no identity property this throws a NullReferenceException, unlike the AutoId
            // and audit setters, which skip the write.
            set { TableIdProperty.Value = value; }
        }

        public bool ShouldSerializeTableId()
        {
            return false;
        }

        /// <summary>
        /// A positive identity marks the entity as loaded; a new row with 0 does not count.
        /// </summary>
        protected override bool IsLoaded => TableId > 0;

        public byte[] TimeStamp
        {
            // Null when the entity has no timestamp column.
            get { return (byte[])TimeStampProperty?.Value; }
            set { TimeStampProperty.Value = value; }
        }

        public bool ShouldSerializeTimeStamp()
        {
            return false;
        }

        public string AutoIdName => AutoIdProperty?.Name;

        public string AngelegtAmName => AngelegtAmProperty?.Name;

        public string AngelegtVonName => AngelegtVonProperty?.Name;

        public string BearbeitetAmName => BearbeitetAmProperty?.Name;

        public string BearbeitetVonName => BearbeitetVonProperty?.Name;

        public int AutoId
        {
            get { return (int?)AutoIdProperty?.Value ?? default(int); }
            set
            {
                // Entities without an auto-key column accept the assignment and discard it.
                if (AutoIdProperty != null)
                {
                    AutoIdProperty.Value = value;
                }
            }
        }

        public bool ShouldSerializeAutoId()
        {
            return false;
        }

        public DateTime? AngelegtAmValue
        {
            // The stored value must be a DateTime or null; otherwise the cast throws.
            get { return (DateTime?)AngelegtAmProperty?.Value; }
            set
            {
                if (AngelegtAmProperty != null)
                {
                    AngelegtAmProperty.Value = value;
                }
            }
        }

        public bool ShouldSerializeAngelegtAmValue()
        {
            return false;
        }

        public string AngelegtVonValue
        {
            // Any stored value is turned into text with ToString, and a missing column or a null
            // value gives null.
            get { return AngelegtVonProperty?.Value?.ToString(); }
            set
            {
                if (AngelegtVonProperty != null)
                {
                    AngelegtVonProperty.Value = value;
                }
            }
        }

        public bool ShouldSerializeAngelegtVonValue()
        {
            return false;
        }

        public DateTime? BearbeitetAmValue
        {
            get { return (DateTime?)BearbeitetAmProperty?.Value; }
            set
            {
                if (BearbeitetAmProperty != null)
                {
                    BearbeitetAmProperty.Value = value;
                }
            }
        }

        public bool ShouldSerializeBearbeitetAmValue()
        {
            return false;
        }

        public string BearbeitetVonValue
        {
            get { return BearbeitetVonProperty?.Value?.ToString(); }
            set
            {
                if (BearbeitetVonProperty != null)
                {
                    BearbeitetVonProperty.Value = value;
                }
            }
        }

        public bool ShouldSerializeBearbeitetVonValue()
        {
            return false;
        }

        /// <summary>
        /// gibt die Beschreibung der Extra field tabelle zurück
        /// </summary>
        /// <param name="tabellenName">Name der Tabelle</param>
        /// <returns>Tabellenname</returns>
        public static string GetTabellenNameExtraMemo(string tabellenName)
        {
            // Null, empty or whitespace-only names produce null instead of "_EXTRA".
            return string.IsNullOrWhiteSpace(tabellenName) ? null : tabellenName + "_EXTRA";
        }

        /// <summary />
        public bool HasTableRequiredFieldsValues => HasTableRequiredFieldsValuesIntern();

        /// <summary />
        protected virtual bool HasTableRequiredFieldsValuesIntern()
        {
            // The base always reports true; derived entities override this to check their own
            // mandatory columns.
            return true;
        }

        protected override IEnumerable<IBaseEntityProperty> GetProperties()
        {
            // Computed once per instance. Base entries that are not BaseEntityProperty are dropped
            // by OfType, and each remaining entry is wrapped together with this entity.
            return _tableEntityProperties ?? (_tableEntityProperties = base.GetProperties()
                       .OfType<BaseEntityProperty>()
                       .Select(x => new TableEntityProperty(this, x)).Cast<IBaseEntityProperty>().ToList());
        }

        private IList<IBaseEntityProperty> _tableEntityProperties;
    }
}
