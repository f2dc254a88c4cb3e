namespace IxveNor.Waehrung.Common.Monatskurse.Models;

/// <summary>
/// Shared monthly-rate model; the on-premise model derives from it.
/// </summary>
public class MonatskursModel
{
    public MonatskursModel() { }
}
