/*
 * Exposes one ExtraField to TypeDescriptor-based consumers as an ordinary read/write property
 * named after the field. It copies the field's attributes when constructed, so attributes added to
 * the field afterwards are not seen here.
 */
using System;
using System.ComponentModel;

namespace IxveNor.Erp.Core.BaseEntities
{
    /// <summary>
    /// This class is used to simulate a property of one Entity
    /// </summary>
    public class ExtraFieldPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Each descriptor is tied to a single field instance, so the component argument of
        /// GetValue and SetValue is never consulted.
        /// </summary>
        private ExtraField ExtraField { get; }

        /// <summary />
        public ExtraFieldPropertyDescriptor(ExtraField extraField)
            : base(extraField.Name, extraField.Attributes.ToArray())
        {
            ExtraField = extraField;
        }

        /// <summary />
        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary />
        public override Type ComponentType => typeof(ExtraFieldEntity);

        /// <summary />
        public override object GetValue(object component)
        {
            // Returns the bound field's value whichever object is passed as component.
            return ExtraField.Value;
        }

        /// <summary />
        public override bool IsReadOnly => false;

        /// <summary />
        public override Type PropertyType => ExtraField.Type;

        /// <summary />
        public override void ResetValue(object component)
        {

        }

        /// <summary />
        public override void SetValue(object component, object value)
        {
            // Goes through the ExtraField setter, so the field's PropertyChanged event fires.
            ExtraField.Value = value;
        }

        /// <summary />
        public override bool ShouldSerializeValue(object component)
        {
            // Reports that there is no value to persist.
            return false;
        }
    }
}
