namespace IxveNor.Common.Interfaces;

/// <summary>
/// Marker for the context a call runs in (on-premise: the databases and access level).
/// </summary>
public interface IContext
{
}
