/*
 * Maps enum members to and from the Value and Text set by EnumMapperAttribute on each member, and
 * to and from their numeric underlying value. Each lookup has a private OrNull core. The public
 * throwing form turns a null result into InvalidCastException, and the Try form also catches
 * exceptions and returns false. Value lookups read the attribute through GetEnumMapperAttribute,
 * while index lookups accept only defined members.
 */
using System;
using System.Linq;
using System.Reflection;

namespace IxveNor.EnumMapping
{
    public class EnumMapper
    {
        public static object GetValueByEnumItem(Enum enumItem)
        {
            var value = GetValueByEnumItemOrNull(enumItem);
            if (value == null)
                throw new InvalidCastException();
            return value;
        }

        /// <summary>
        /// Returns false for null, for members without an attribute or attribute Value, and for
        /// conversion failures such as an attribute Value of 300 on a byte-based enum.
        /// </summary>
        public static bool TryGetValueByEnumItem(Enum enumItem, out object value)
        {
            value = null;
            try
            {
                if (enumItem != null && IsEnumOrNullableEnum(enumItem.GetType()))
                {
                    value = GetValueByEnumItemOrNull(enumItem);
                    return value != null;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The cast throws for a non-null argument that is not an Enum; only failures inside the
        /// Try call turn into null.
        /// </summary>
        public static object GetValueByEnumItemSafe(object enumItem)
        {
            if (TryGetValueByEnumItem((Enum)enumItem, out var value))
            {
                return value;
            }
            return null;
        }

        public static object GetIndexByEnumItem(Enum enumItem)
        {
            var index = GetIndexByEnumItemOrNull(enumItem);
            if (index == null)
                throw new InvalidCastException();
            return index;
        }

        public static bool TryGetIndexByEnumItem(Enum enumItem, out object index)
        {
            index = null;
            try
            {
                if (enumItem != null && IsEnumOrNullableEnum(enumItem.GetType()))
                {
                    index = GetIndexByEnumItemOrNull(enumItem);
                    return index != null;
                }
            }
            catch
            {
            }
            return false;
        }

        public static Enum GetEnumItemByValue(Type enumType, object value)
        {
            var enumItem = GetEnumItemByValueOrNull(enumType, value);
            if (enumItem == null)
                throw new InvalidCastException();
            return enumItem;
        }

        public static bool TryGetEnumItemByValue(Type enumType, object value, out Enum enumItem)
        {
            try
            {
                enumItem = GetEnumItemByValueOrNull(enumType, value);
                return enumItem != null;
            }
            catch
            {
                enumItem = null;
                return false;
            }
        }

        public static Enum GetEnumItemByIndex(Type enumType, object index)
        {
            var enumItem = GetEnumItemByIndexOrNull(enumType, index);
            if (enumItem == null)
                throw new InvalidCastException();
            return enumItem;
        }

        public static bool TryGetEnumItemByIndex(Type enumType, object index, out Enum enumItem)
        {
            try
            {
                enumItem = GetEnumItemByIndexOrNull(enumType, index);
                return enumItem != null;
            }
            catch
            {
                enumItem = null;
                return false;
            }
        }

        /// <summary>
        /// Falls back to the member name, or the number for an undefined value, when there is no
        /// attribute or no Text; a null item gives null.
        /// </summary>
        public static string GetText(Enum enumItem)
        {
            var enumMapper = GetEnumMapperAttribute(enumItem);

            string text = enumMapper?.Text;
            if (text == null)
                text = enumItem?.ToString();
            return text;
        }

        public static EnumMapperAttribute GetEnumMapperAttribute(Enum enumItem)
        {
            if (enumItem == null)
                return null;
            // GetMember by the ToString name finds nothing for undefined or combined values, so
            // those have no attribute.
            var enumFieldInfo = enumItem.GetType().GetMember(enumItem.ToString()).FirstOrDefault();
            return enumFieldInfo?.GetCustomAttributes(typeof(EnumMapperAttribute), false).OfType<EnumMapperAttribute>().FirstOrDefault();
        }

        /// <summary>
        /// Integral types that GetValueByEnumItemOrNull converts to the enum's own underlying type;
        /// a Value of any other type is returned unchanged.
        /// </summary>
        public static Type[] AllowedEnumValuesTypes = new Type[] {
             typeof(byte),
             typeof(sbyte),
             typeof(short),
             typeof(ushort),
             typeof(int),
             typeof(uint),
             typeof(long),
             typeof(ulong)
         };

        public static bool IsEnumValueType(Type type)
        {
            return AllowedEnumValuesTypes.Contains(type);
        }

        private static bool IsEnumOrNullableEnum(Type type)
        {
            if (type == null)
                return false;
            var underlyingType = Nullable.GetUnderlyingType(type) ?? type;
            return underlyingType.IsEnum;
        }

        private static object GetValueByEnumItemOrNull(Enum enumItem)
        {
            // Hole die Attribute-Werte
            EnumMapperAttribute enumMapper = GetEnumMapperAttribute(enumItem);

            // Example: a byte-based enum whose attribute has Value = 5 (an int) returns (byte)5,
            // because ChangeType uses the enum's type code; a string Value such as "A" is returned
            // as is.
            if (enumMapper != null)
            {
                // Wenn es den Datentyp gibt, casten wir dorthin
                // Wir nehmen den Datentyp der Enumeration für die Konvertierung, da die Enumeration immer einen gültigen Datentypen definiert
                if (IsEnumValueType(enumMapper.Value?.GetType()))
                    return Convert.ChangeType(enumMapper.Value, enumItem.GetTypeCode());

                // Wenn es keinen Datentyp gibt, geben wir den Wert des Attributes unverändert zurück
                return enumMapper.Value;
            }

            return null;
        }

        /// <summary>
        /// Compares by ToString, so an int 5 and a string "5" match the same attribute Value. The
        /// first member in Enum.GetValues order wins, and a null value matches the first attributed
        /// member whose Value is null.
        /// </summary>
        private static Enum GetEnumItemByValueOrNull(Type enumType, object value)
        {
            Type underlyingType = Nullable.GetUnderlyingType(enumType) ?? enumType;
            // Ermittle die EnumItems die dem Type der Enumeration entsprechen
            foreach (var enumItem in Enum.GetValues(underlyingType))
            {
                // Holen von Mapper Daten
                EnumMapperAttribute enumMapper = GetEnumMapperAttribute((Enum)enumItem);

                // Prüfe den Wert aus dem Mapper gegen den übergebenen Wert
                if (enumMapper != null && value?.ToString() == enumMapper.Value?.ToString())
                    return ((Enum)enumItem);
            }
            // No member's attribute Value matched; the public forms treat this as a failure.
            return null;
        }

        private static object GetIndexByEnumItemOrNull(Enum enumItem)
        {
            // Undefined values are rejected; the result is the boxed underlying number, for
            // example (int)2 for a member declared as 2.
            if (enumItem != null && Enum.IsDefined(enumItem.GetType(), enumItem))
                return Convert.ChangeType(enumItem, enumItem.GetTypeCode());
            return null;
        }

        /// <summary>
        /// Enum.Parse accepts a member name or a number in text. A number with no member, such as
        /// "99", parses but fails IsDefined and gives null. A null index throws, which only the Try
        /// form catches.
        /// </summary>
        private static Enum GetEnumItemByIndexOrNull(Type enumType, object index)
        {
            Type underlyingType = Nullable.GetUnderlyingType(enumType) ?? enumType;
            // Hole aus der Enum Sammlung, die Values anhand id
            Enum enumItem = (Enum)Enum.Parse(underlyingType, index.ToString());
            // Wenn Enumeration gefunden, gebe diesen zurück
            if (Enum.IsDefined(underlyingType, enumItem))
                return enumItem;

            return null;
        }
    }
}
