/*
 * Adapts a BaseEntity to IObjectDescriptor, so code such as the default-value setter can read,
 * write and inspect properties by name. Every call looks the named property up again through
 * Entity.GetProperty.
 */
using System;
using System.Linq;
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.Erp.Core {
    public class EntityDescriptor : IObjectDescriptor {
        public EntityDescriptor(BaseEntity entity) {
            Entity = entity;
        }

        public BaseEntity Entity { get; }

        public Type GetObjectType() {
            // Returns the runtime type rather than the declared BaseEntity, so lookups keyed by
            // type see the most derived class.
            return Entity.GetType();
        }

        public Type GetPropertyType(string propertyName) {
            return Entity.GetProperty(propertyName).Type;
        }

        public object GetPropertyValue(string propertyName) {
            return Entity.GetProperty(propertyName).Value;
        }

        public bool IsReadOnlyProperty(string propertyName) {
            return Entity.GetProperty(propertyName).IsReadOnly;
        }

        public void SetValue(string propertyName, object value) {
            // Writes through the entity's own property object, so no reflection setter is
            // involved.
            Entity.GetProperty(propertyName).Value = value;
        }

        public Attribute[] GetPropertyAttributes(string propertyName) {
            return Entity.GetProperty(propertyName).Attributes.ToArray();
        }
    }
}
