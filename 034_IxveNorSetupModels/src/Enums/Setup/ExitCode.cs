namespace IxveNor.Setup.Models.Enums.Setup
{
    /// <summary>
    /// The installer's process exit codes, as the first generation's setup UI returns them. The
    /// value 1 is not assigned.
    /// </summary>
    public enum ExitCode
    {
        OK = 0,
        NoAdmin = 2,
        NoRightsToWriteInWorkingDirectory = 3,
        ManualAbort = 4,
        AutomaticAbort = 5
    }
}
