/*
 * Reads and writes enum values in System.Text.Json using their EnumMapperAttribute Value instead
 * of the member name.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace IxveNor.EnumMapping.Serialization
{
    internal class EnumMapperJsonConverter : JsonConverter<object>
    {
        /// <summary>
        /// typeToConvert may be Nullable, so the fallback unwraps it before listing members.
        /// </summary>
        public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            object value = null;
            switch (reader.TokenType)
            {
                case JsonTokenType.String:
                    value = reader.GetString();
                    break;
                case JsonTokenType.Number:
                    // Numbers are read as Int32; any other token type leaves value null.
                    value = reader.GetInt32();
                    break;
            }

            if (EnumMapper.TryGetEnumItemByValue(typeToConvert, value, out Enum result))
                return result;
            else
            {
                // Without a mapped Value match, the token is compared with member names; no match
                // returns null.
                return Enum.GetValues(Nullable.GetUnderlyingType(typeToConvert) ?? typeToConvert).OfType<object>().FirstOrDefault(x => x.ToString() == value?.ToString());
            }
        }

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            var item = EnumMapper.GetValueByEnumItem((Enum)value);
            // Only string, int and byte mapped values are written; GetValueByEnumItem throws when
            // a member has no attribute Value.
            switch (item)
            {
                case string s:
                    writer.WriteStringValue(s);
                    break;
                case int iv:
                    writer.WriteNumberValue(iv);
                    break;
                case byte bv:
                    writer.WriteNumberValue(bv);
                    break;
            }
        }
    }
}
