/*
 * Extension-method shortcuts over EnumMapper for converting between objects and enum members
 * through their EnumMapperAttribute values.
 */
using System;
using System.Linq;

namespace IxveNor.EnumMapping
{
    public static class EnumMapperExtensions
    {
        /// <summary>
        /// When no member is mapped, the fallback is returned if given; otherwise an exception is
        /// thrown.
        /// </summary>
        public static T ToEnumFromValue<T>(this object value, T? fallback = null) where T : struct
        {
            if (EnumMapper.TryGetEnumItemByValue(typeof(T), value, out Enum e))
                return (T)(object)e;
            if (fallback != null)
                return fallback.Value;
            throw new ArgumentNullException($"Cannot convert from '{value}' to '{typeof(T)}' without fallback.");
        }

        public static T ToValue<T>(this Enum enumItem)
        {
            // The unboxing cast needs T to match the stored type exactly, so a byte Value read as
            // int throws InvalidCastException.
            return (T)EnumMapper.GetValueByEnumItem(enumItem);
        }

        public static object ToValue(this Enum enumItem)
        {
            return EnumMapper.GetValueByEnumItem(enumItem);
        }

        public static T ToValueSafe<T>(this Enum enumItem)
        {
            if (EnumMapper.TryGetValueByEnumItem(enumItem, out object value))
                return (T)value;
            return default(T);
        }
    }
}
