/*
 * Each search type has an alias: KeyExists equals Exists (0) and KeyValue equals Value (1).
 */
namespace IxveNor.Setup.Models.Enums.XmlVariables
{
    public enum RegistryKeySearchType
    {
        Exists,
        Value,
        KeyExists = Exists,
        KeyValue = Value
    }
}
