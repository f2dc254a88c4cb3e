/*
 * Converts objects to and from JSON with Newtonsoft.Json and writes the JSON to a file;
 * Deserialize and SerializeToFile go through ConvertString and Serialize.
 */
using IxveNor.Setup.Share.Interfaces;
using System;
using IxveNor.Setup.Share.Models.Serialisierung;
using Newtonsoft.Json;
using IxveNor.Setup.Share.Models.Setup;
using System.IO;

namespace IxveNor.Setup.Share.Models.External
{
    public class JsonMethods : IJson
    {
        public T ConvertString<T>(string str)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(str);
            }
            catch (Exception x)
            {
                // A parse failure is only printed, so callers get default(T), which is null for
                // reference types like PipeModel.
                Console.WriteLine(x);
            }
            return default;
        }

        public PipeModel Deserialize(string str)
        {
            return ConvertString<PipeModel>(str);
        }

        public string Serialize(object objekt)
        {
            return JsonConvert.SerializeObject(objekt);
        }

        public void SerializeToFile(ComparablePath pfad, object objekt)
        {
            var str = Serialize(objekt);
            // A null pfad passes a null path, which File.WriteAllText rejects; an existing file is
            // overwritten.
            File.WriteAllText(pfad?.NormalizedPath, str);
        }
    }
}
