/*
 * Fills default values into an entity's writable properties and, recursively, into its detail
 * entities. Each property first gets a static default from the BaseEntity.DefaultValues table,
 * looked up along the type hierarchy. It is then overwritten by a DefaultValueAttribute on the
 * property if one converts, or else by a SystemDefaultValueAttribute. TrySet turns the raw default
 * into the property type, recognising a few keyword strings and falling back to converters and
 * enum lookups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxveNor.EnumMapping;
using IxveNor.Converters;
using IxveNor.Erp.Core.Attributes;
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.Erp.Core {
    public static class SystemDefaultValueSetter {
        /// <summary>
        /// Optional hook used to translate SystemDefaultValueAttribute defaults marked for
        /// translation. When it is null, or when it returns null, the untranslated text is used.
        /// </summary>
        public static Func<string, string> TranslatorCallback { get; set; }

        public static void SetSystemDefaultValues(BaseEntity entity) {
            var objectDescriptor = new EntityDescriptor(entity);
            foreach (var property in entity.Properties) {
                SetStaticDefaultValue(property.Name, objectDescriptor);
                SetSystemDefaultValue(property.Name, objectDescriptor);
            }

            // Detail entities get the same treatment. A conversion failure anywhere throws out of
            // the whole call.
            foreach (var detail in entity.MetaInfo.DetailEntities) {
                SetSystemDefaultValues(detail);
            }
        }

        /// <summary>
        /// The same two steps for a chosen set of properties on any IObjectDescriptor. The order
        /// matters, because the second step overwrites the first.
        /// </summary>
        public static void SetSystemDefaultValue(IEnumerable<string> propertyNames, IObjectDescriptor objectDescriptor) {
            foreach (var propertyName in propertyNames) {
                SetStaticDefaultValue(propertyName, objectDescriptor);
                SetSystemDefaultValue(propertyName, objectDescriptor);
            }
        }

        private static void SetStaticDefaultValue(string propertyName, IObjectDescriptor objectDescriptor) {
            if (objectDescriptor.IsReadOnlyProperty(propertyName)) {
                return;
            }

            var defaultValueAttribute = GetStaticDefaultValueAttribute(objectDescriptor.GetObjectType(), propertyName);
            object newValue;
            if (defaultValueAttribute != null && TrySet(objectDescriptor.GetPropertyType(propertyName), defaultValueAttribute.Value, out newValue)) {
                objectDescriptor.SetValue(propertyName, newValue);
            }
        }

        private static DefaultValueAttribute GetStaticDefaultValueAttribute(Type objectType, string propertyName) {
            // A null table means no static defaults are configured.
            if (BaseEntity.DefaultValues == null) {
                return null;
            }

            // Walks from the runtime type up through its base types, so the nearest declaring type
            // wins. Example: if B derives from A and only A has an entry for "Name", A's entry is
            // used.
            while (objectType != null) {
                if (BaseEntity.DefaultValues.ContainsKey(objectType) && BaseEntity.DefaultValues[objectType].ContainsKey(propertyName)) {
                    return BaseEntity.DefaultValues[objectType][propertyName];
                }

                objectType = objectType.BaseType;
            }

            return null;
        }

        private static void SetSystemDefaultValue(string propertyName, IObjectDescriptor objectDescriptor) {
            if (objectDescriptor.IsReadOnlyProperty(propertyName)) {
                return;
            }
            var attributes = objectDescriptor.GetPropertyAttributes(propertyName);

            var propertyType = objectDescriptor.GetPropertyType(propertyName);
            var defaultValueAttribute = attributes.FirstOrDefault(x => x is DefaultValueAttribute) as DefaultValueAttribute;
            // A DefaultValueAttribute that converts ends the method, so any
            // SystemDefaultValueAttribute on the same property is skipped.
            if (defaultValueAttribute != null) {
                object result;
                if (TrySet(propertyType, defaultValueAttribute.Value, out result)) {
                    objectDescriptor.SetValue(propertyName, result);
                    return;
                }
            }
            var attr = attributes.FirstOrDefault(x => x is SystemDefaultValueAttribute) as SystemDefaultValueAttribute;
            if (attr != null) {
                var defaultValue = attr.DefaultValue;
                // Translation turns the default into a string before conversion, so a translated
                // value must parse as the property type.
                if (defaultValue != null && attr.TranslateDefaultValue) {
                    defaultValue = TranslatorCallback?.Invoke(defaultValue.ToString()) ?? defaultValue.ToString();
                }

                object newValue;
                if (TrySet(propertyType, defaultValue, out newValue)) {
                    objectDescriptor.SetValue(propertyName, newValue);
                }
            }
        }

        private static bool TrySet(Type propertyType, object defaultValue, out object newValue) {
            newValue = null;
            // A null default means nothing to set.
            if (defaultValue == null) {
                return false;
            }

            // For string properties, "Leerstring" gives string.Empty and "NeueGuid()" gives a
            // fresh Guid in text form. Both are matched exactly, including case.
            if (propertyType.IsTypeOrNullableType(typeof(string))) {
                if (string.Equals(defaultValue.ToString(), "Leerstring", System.StringComparison.Ordinal)) {
                    newValue = string.Empty;
                    return true;
                }
                if (string.Equals(defaultValue.ToString(), "NeueGuid()", System.StringComparison.Ordinal)) {
                    newValue = Guid.NewGuid().ToString();
                    return true;
                }
            }

            if (propertyType.IsTypeOrNullableType(typeof(DateTime))) {
                // For DateTime properties, "heute" gives today's date at midnight and "jetzt" the
                // current local time. These are matched ignoring case.
                if (defaultValue.ToString().ToLower() == "heute") {
                    newValue = DateTime.Now.Date;
                    return true;
                }
                if (defaultValue.ToString().ToLower() == "jetzt") {
                    newValue = DateTime.Now;
                    return true;
                }
            }

            if (propertyType.IsTypeOrNullableType(typeof(Guid)) && (defaultValue.ToString() == "NeueGuid()")) {
                newValue = Guid.NewGuid();
                return true;
            }

            object result;
            // General conversion is tried before the plain type check, so a convertible value is
            // converted even when it already has a matching type.
            if (ValueConverter.TryConvertValue(propertyType, defaultValue, out result)) {
                newValue = result;
                return true;
            }

            if (propertyType.IsTypeOrNullableType(defaultValue.GetType())) {
                newValue = defaultValue;
                return true;
            }

            // For enums, a match by value is tried first, then by index.
            if (propertyType.IsEnum) {
                Enum enumVal;
                if (EnumMapper.TryGetEnumItemByValue(propertyType, defaultValue, out enumVal)) {
                    newValue = enumVal;
                    return true;
                }

                Enum enumIndex;
                if (EnumMapper.TryGetEnumItemByIndex(propertyType, defaultValue, out enumIndex)) {
                    newValue = enumIndex;
                    return true;
                }
            }

            // Reaching here means no rule applied, and the default is rejected with an exception
            // instead of a false result.
            throw new InvalidCastException("Can't cast '" + defaultValue.GetType().Name + "' to " + propertyType.Name);
        }
    }
}
