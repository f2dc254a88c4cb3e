/*
 * Adds blocking variants to IMessageBoxManager that return the result directly instead of a Task;
 * ShowSync has no height parameter.
 */
using IxveNor.Setup.Controls.MessageBox;
using IxveNor.Setup.Models.Interfaces;
using System.Collections.Generic;
using System.Windows;

namespace IxveNor.Setup.Controls.Interfaces
{
    public interface ISyncMessageBoxManager : IMessageBoxManager
    {
        MessageBoxResult ShowSync(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult silentResult);
        void ShowMultiLineMessageSync(IEnumerable<string> lines, string caption, IEnumerable<MessageBoxAdditionalButton> additionalButtons = null);
    }
}
