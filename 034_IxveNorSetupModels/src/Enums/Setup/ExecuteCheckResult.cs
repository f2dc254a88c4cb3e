namespace IxveNor.Setup.Models.Enums.Setup
{
    /// <summary>
    /// Result of a check run before the installation. The server's version being lower than the
    /// setup's is one value under both names its users give it.
    /// </summary>
    public enum ExecuteCheckResult
    {
        WrongServerVersion,
        InvalidServerVersion = WrongServerVersion
    }
}
