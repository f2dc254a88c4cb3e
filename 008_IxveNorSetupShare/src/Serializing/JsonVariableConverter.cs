/*
 * Lets XmlVariable and its subclasses round-trip through Json.NET. Writing adds a VariableType
 * property with the runtime type's full name, and reading uses it to pick the concrete class
 * before filling its members. Only HasDotNetMinVersionVariable and XmlVariable are recognized on
 * read.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxveNor.Setup.Share.Models.Helper;

namespace IxveNor.Setup.Share.Serializing
{
    public class JsonVariableConverter : JsonConverter
    {
        private const string VariableTypeKey = "VariableType";

        public override bool CanConvert(Type objectType)
        {
            return typeof(XmlVariable).IsAssignableFrom(objectType);
        }

        public override bool CanWrite => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonObject = Newtonsoft.Json.Linq.JObject.Load(reader);
            var target = CreateXmlVariable(jsonObject);
            // The object is created first, so its concrete type decides which members Populate
            // fills.
            serializer.Populate(jsonObject.CreateReader(), target);
            return target;
        }

        private XmlVariable CreateXmlVariable(JObject json)
        {
            var variableType = json[VariableTypeKey].Value<string>();
            if (variableType == typeof(HasDotNetMinVersionVariable).FullName)
            {
                return new HasDotNetMinVersionVariable();
            }

            if (variableType == typeof(XmlVariable).FullName)
            {
                return new XmlVariable();
            }

            // Any other type name throws ArgumentOutOfRangeException.
            throw new ArgumentOutOfRangeException(variableType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // This converter is left out of the new serializer so that FromObject does not call
            // WriteJson again for the same value. Other converters, such as the version one, still
            // apply.
            var settings = new JsonSerializerSettings();
            foreach (var converter in serializer.Converters)
            {
                if (!(converter is JsonVariableConverter))
                {
                    settings.Converters.Add(converter);
                }
            }

            var jObject = Newtonsoft.Json.Linq.JObject.FromObject(value, JsonSerializer.Create(settings));

            // Added after conversion, so ReadJson can pick the type.
            jObject.Add(VariableTypeKey, value.GetType().FullName);
            jObject.WriteTo(writer);
        }
    }
}
