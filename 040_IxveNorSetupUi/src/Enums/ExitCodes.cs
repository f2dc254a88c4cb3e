/*
 * Numeric exit codes, each fixed explicitly; value 1 is left unused.
 */
namespace IxveNor.Setup.Ui.Enums
{
    public enum ExitCodes
	{
		OK = 0,
		NoAdmin = 2,
		NoRightsToWriteInWorkingDirectory = 3,
		ManualAbort = 4,
		AutomaticAbort = 5,
	}
}
