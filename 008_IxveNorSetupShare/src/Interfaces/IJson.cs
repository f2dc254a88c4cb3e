/*
 * JSON conversion: generic string-to-type conversion, deserializing a pipe message model, and
 * serializing objects to a string or a file.
 */
using IxveNor.Setup.Share.Models.Serialisierung;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Interfaces
{
    public interface IJson
    {
        T ConvertString<T>(string str);

        PipeModel Deserialize(string str);

        string Serialize(object objekt);

        void SerializeToFile(ComparablePath pfad, object objekt);
    }
}
