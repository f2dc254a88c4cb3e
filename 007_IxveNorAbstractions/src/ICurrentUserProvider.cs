/*
 * Exposes four string values for the current user: session id, token, name and display name.
 */
namespace IxveNor.Abstractions
{
    public interface ICurrentUserProvider
    {
        string PublicSessionId { get; }
        string UserToken { get; }
        string UserName { get; }
        string UserDisplayName { get; }
    }
}
