/*
 * A single value 0, reachable as ServerVersion or as its alias Server.
 */
namespace IxveNor.Setup.Models.Enums.XmlVariables
{
    public enum SetupCheckType
    {
        ServerVersion,
        Server = ServerVersion
    }
}
