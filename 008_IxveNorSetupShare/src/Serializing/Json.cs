/*
 * Wraps Newtonsoft.Json so every call uses the XmlVariable converter and the Version converter,
 * each created once per instance on first use. ConvertString and Deserialize(string) swallow
 * errors, print them to the console and return default.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Models.Serialisierung;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Serializing
{
    public class Json : IJson
    {
        private System.Lazy<JsonVariableConverter> VariableConverter { get; } =
            new System.Lazy<JsonVariableConverter>(() => new JsonVariableConverter());
        private System.Lazy<Newtonsoft.Json.Converters.VersionConverter> VersionConverter { get; } =
            new System.Lazy<Newtonsoft.Json.Converters.VersionConverter>(() => new Newtonsoft.Json.Converters.VersionConverter());

        public T ConvertString<T>(string str)
        {
            try
            {
                return Deserialize<T>(str);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return default(T);
        }

        public PipeModel Deserialize(string str)
        {
            return ConvertString<PipeModel>(str);
        }

        /// <summary>
        /// Both converters are passed, so XmlVariable values get their type name written.
        /// </summary>
        public string Serialize(object objekt)
        {
            return JsonConvert.SerializeObject(objekt, VariableConverter.Value, VersionConverter.Value);
        }

        /// <summary>
        /// Unlike in ConvertString, exceptions from invalid JSON propagate.
        /// </summary>
        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, VariableConverter.Value, VersionConverter.Value);
        }

        public void SerializeToFile(ComparablePath pfad, object objekt)
        {
            var str = Serialize(objekt);
            // File.WriteAllText creates the file or overwrites it.
            File.WriteAllText(pfad?.NormalizedPath, str);
        }

        /// <summary>
        /// Deep copy by round trip; only state that Json.NET serializes carries over.
        /// </summary>
        public T CopyByJson<T>(T model)
        {
            return Deserialize<T>(Serialize(model));
        }
    }
}
