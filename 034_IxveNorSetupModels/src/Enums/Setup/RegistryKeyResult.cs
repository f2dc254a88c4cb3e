/*
 * Five distinct values; Failed is an alias that shares Error's value 2.
 */
namespace IxveNor.Setup.Models.Enums.Setup
{
    public enum RegistryKeyResult
    {
        Created,
        Overwritten,
        Error,
        NotFound,
        Deleted,
        Failed = Error
    }
}
