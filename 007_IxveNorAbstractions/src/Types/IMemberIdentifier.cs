/*
 * Contract for anything that exposes a single string Value as its identifier.
 */
namespace IxveNor.Abstractions.Types
{
    public interface IMemberIdentifier
    {
        string Value { get; }
    }
}
