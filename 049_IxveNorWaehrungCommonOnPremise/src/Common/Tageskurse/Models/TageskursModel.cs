namespace IxveNor.Waehrung.Common.Tageskurse.Models;

/// <summary>
/// Shared daily-rate model; the on-premise model derives from it.
/// </summary>
public class TageskursModel
{
    public TageskursModel()
    {

    }
}
