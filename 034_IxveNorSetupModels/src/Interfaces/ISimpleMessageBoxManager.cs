/*
 * Exposes a single check of whether a message box awaits interaction.
 */
namespace IxveNor.Setup.Models.Interfaces
{
    public interface ISimpleMessageBoxManager
    {
        bool IsWaitingForInteraction();
    }
}
