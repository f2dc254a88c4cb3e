/*
 * Four outcomes, numbered 0 to 3 in declaration order.
 */
namespace IxveNor.Setup.Models.Enums.Setup
{
    public enum FileIsBlockedResult
    {
        KillProcess,
        Retry,
        CancelSetup,
        AddToSkipList
    }
}
