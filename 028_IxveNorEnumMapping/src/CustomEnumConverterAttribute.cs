/*
 * Attaches a converter type to a property and creates an instance of it when the attribute is
 * constructed. TryGetConversionOrNull reads that attribute from a PropertyInfo and returns the
 * instance. For converters built on EnumConverter<T>, it does so only when T is the property's
 * enum type, after unwrapping Nullable. IsSubclassOfRawGeneric decides which of those two paths
 * applies.
 */
using System;
using System.Reflection;

namespace IxveNor.EnumMapping
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class CustomEnumConverterAttribute : Attribute
    {
        public CustomEnumConverterAttribute(Type converterType)
        {
            // Rejects types that do not implement IEnumStorageConverter before any instance is
            // made.
            if (!typeof(IEnumStorageConverter).IsAssignableFrom(converterType))
                throw new InvalidOperationException($"Der Typ '{converterType.Name}' implementiert nicht die Schnittstelle '{nameof(IEnumStorageConverter)}'.");
            ConverterType = converterType;
            // Activator.CreateInstance needs a public parameterless constructor, otherwise the
            // attribute constructor throws.
            Converter = (IEnumStorageConverter)Activator.CreateInstance(converterType);
        }

        /// <summary>
        /// Typ des Konverters
        /// </summary>
        public Type ConverterType { get; }

        /// <summary>
        /// Instanz des Konverters
        /// </summary>
        public IEnumStorageConverter Converter { get; }

        /// <summary>
        /// Prüft ob eine Property einen speziellen Konverter besitzt
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static IEnumStorageConverter TryGetConversionOrNull(PropertyInfo info)
        {
            // Wir lesen hier nur die Property Annotation,
            // eine Vererbung über Klassen hinweg unterstützen
            // wir nicht.
            try
            {
                var attribute = info.GetCustomAttribute<CustomEnumConverterAttribute>();
                if (attribute != null)
                {
                    if (IsSubclassOfRawGeneric(typeof(EnumConverter<>), attribute.Converter.GetType()))
                    {
                        var nullable = Nullable.GetUnderlyingType(info.PropertyType);
                        var enumType = nullable ?? info.PropertyType;
                        // Example: a Color? property unwraps to Color, so a converter deriving
                        // from EnumConverter<Color> is returned, while one deriving from
                        // EnumConverter<Size> yields null.
                        if (typeof(EnumConverter<>).MakeGenericType(enumType).IsAssignableFrom(attribute.ConverterType))
                            return attribute.Converter;
                    }
                    else
                        return attribute.Converter;
                }
            }
            catch
            {
            }
            // Reached with no attribute, with a mismatched EnumConverter<T>, or after any
            // exception swallowed above, such as MakeGenericType rejecting a non-enum property
            // type.
            return null;
        }

        private static bool IsSubclassOfRawGeneric(Type generic, Type toCheck)
        {
            // Walks the base-type chain up to object and compares open generic definitions, so
            // EnumConverter<Color> and its subclasses match EnumConverter<>.
            while (toCheck != null && toCheck != typeof(object))
            {
                var current = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == current)
                    return true;
                toCheck = toCheck.BaseType;
            }
            return false;
        }
    }
}
