/*
 * Turns an incoming value into an instance of a property type. A null value stays null, and a
 * value that already fits is returned as it is. Guid and the date and time types are parsed from
 * invariant-culture text, and any other type goes to Convert.ChangeType. TryConvertValue wraps
 * ConvertValue and reports any exception as false.
 */
using System;
using System.Globalization;
using IxveNor.EnumMapping;

namespace IxveNor.Converters {
    /// <summary>
    /// Converts an incoming value (e.g. read from JSON as long, double or string) to a property
    /// type. Nullable types are unwrapped; enums map back through EnumMapper, value first, then
    /// index.
    /// </summary>
    public static class ValueConverter {
        public static object ConvertValue(Type type, object value) {
            if (value == null) {
                return null;
            }

            // int? becomes int here, so a long 5 comes back from ChangeType as the int 5.
            var targetType = Nullable.GetUnderlyingType(type) ?? type;
            if (targetType.IsInstanceOfType(value)) {
                return value;
            }

            if (targetType.IsEnum) {
                Enum enumItem;
                // The value lookup goes first, so an input that matches both a value and an index
                // maps by value.
                if (EnumMapper.TryGetEnumItemByValue(targetType, value, out enumItem)
                    || EnumMapper.TryGetEnumItemByIndex(targetType, value, out enumItem)) {
                    return enumItem;
                }
                throw new InvalidCastException("Can't convert '" + value + "' to " + targetType.Name);
            }

            // Invariant culture keeps the double 1.5 as "1.5" whatever the machine's culture is.
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (targetType == typeof(Guid)) {
                return Guid.Parse(text);
            }
            if (targetType == typeof(DateTime)) {
                if (value is DateTimeOffset dateTimeOffset) {
                    return dateTimeOffset.DateTime;
                }
                // RoundtripKind makes a trailing "Z" give a UTC DateTime instead of local time.
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (targetType == typeof(DateTimeOffset)) {
                if (value is DateTime dateTime) {
                    return new DateTimeOffset(dateTime);
                }
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            }
            if (targetType == typeof(TimeSpan)) {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }

            // This needs an IConvertible value and throws on overflow, e.g. the long 3000000000 to
            // int.
            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns false instead of throwing when the value can't be converted.
        /// </summary>
        public static bool TryConvertValue(Type type, object value, out object result) {
            // Every exception counts as failure, including parse, overflow and invalid-cast
            // errors.
            try {
                result = ConvertValue(type, value);
                return true;
            }
            catch (Exception) {
                result = null;
                return false;
            }
        }
    }
}
