/*
 * View model for one program in a selection list: display data, selected state and option,
 * position, indent, enabled and disabled texts, and a check-changed command. IsLastProduct and
 * IsSelected are its only settable members.
 */
using IxveNor.Setup.Models.Enums;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace IxveNor.Setup.Controls.Interfaces
{
    public interface IProgramSelection
    {
        bool IsLastProduct { get; set; }
        BitmapImage Icon { get; }
        StackPanel Description { get; }
        string Name { get; }
        bool IsSelected { get; set; }
        bool PlannedActionCanBeChanged { get; }
        ProgramSelectionOptions SelectedOption { get; }
        double Position { get; }
        bool IsAlreadyInstalled { get; }
        int Indent { get; }
        string Id { get; }
        string EnabledText { get; }
        string DisabledText { get; }
        ICommand CheckedChangedCommand { get; }
        void OnLanguageChanged();
    }
}
