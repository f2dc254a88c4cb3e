/*
 * Setup function read from DatenOrdnerZugriffsrechteAnpassen items, with no attributes of its own.
 */
namespace IxveNor.Setup.Models.XML.Parsing.Builder.SetupFunctions
{
    public class XmlSetDirectoryAccessRights : XmlSetupFunction
    {
    }
}
