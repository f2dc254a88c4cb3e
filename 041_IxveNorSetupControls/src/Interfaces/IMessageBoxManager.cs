/*
 * Async message box service built on ISimpleMessageBoxManager; SetDispatcher supplies the UI
 * dispatcher, and each result-returning prompt takes a silentResult alongside SetSilent.
 */
using IxveNor.Setup.Controls.MessageBox;
using IxveNor.Setup.Models.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace IxveNor.Setup.Controls.Interfaces
{
    public interface IMessageBoxManager : ISimpleMessageBoxManager
    {
        void SetSilent();
        void SetDispatcher(Dispatcher dispatcher);
        Task<MessageBoxResult> Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult silentResult, double? height = null);
        /// <summary>
        /// This overload returns no result; instead of a MessageBoxButton set, it can offer extra
        /// MessageBoxAdditionalButton entries.
        /// </summary>
        Task ShowMultiLineMessage(IEnumerable<string> lines, string caption, IEnumerable<MessageBoxAdditionalButton> additionalButtons = null);
        Task<MessageBoxResult> ShowMultiLineMessage(IEnumerable<string> lines, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult silentResult, double? height = null);
    }
}
