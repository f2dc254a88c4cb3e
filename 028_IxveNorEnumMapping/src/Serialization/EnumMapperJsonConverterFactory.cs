/*
 * Supplies EnumMapperJsonConverter for enum types whose members carry EnumMapperAttribute.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace IxveNor.EnumMapping.Serialization
{
    public class EnumMapperJsonConverterFactory : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert)
        {
            if (!typeToConvert.IsEnum || Nullable.GetUnderlyingType(typeToConvert)?.IsEnum == false)
                return false;

            // Prüfung, ob enumerierte Typen, die Mapper-Attribute nutzen
            var item = Enum.GetValues(typeToConvert).OfType<object>().First();
            // Only the first member returned by Enum.GetValues is checked, so an enum is accepted
            // or rejected on that member alone.
            return Attribute.IsDefined(typeToConvert.GetMember(item.ToString())[0], typeof(EnumMapperAttribute));
        }

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        {
            // The converter holds no fields, so one class serves every accepted enum type.
            return new EnumMapperJsonConverter();
        }
    }
}
