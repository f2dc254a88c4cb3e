/*
 * Names of product values read from or written to the registry.
 */
namespace IxveNor.Setup.Share.Enum
{
    public enum ProduktRegistryWert
    {
        Sprachversionen,
        DisplayName,
        Version,
        Produktname
    }
}
