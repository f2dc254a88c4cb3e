/*
 * Adapts delegates to WPF's ICommand so a view model can bind a control to an action.
 */
using System;
using System.Windows.Input;

namespace IxveNor.Setup.Ui.Controls.Helper
{
    /// <summary>
    /// Command that runs the given action; without a condition it can always run.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> ausfuehren;
        private readonly Func<object, bool> kannAusfuehren;

        public RelayCommand(Action<object> ausfuehren, Func<object, bool> kannAusfuehren = null)
        {
            this.ausfuehren = ausfuehren;
            this.kannAusfuehren = kannAusfuehren;
        }

        /// <summary>
        /// Subscribing hooks CommandManager.RequerySuggested, so WPF re-queries CanExecute on input
        /// and focus changes and this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return kannAusfuehren == null || kannAusfuehren(parameter);
        }

        public void Execute(object parameter)
        {
            // This method does not test CanExecute before running the action.
            ausfuehren(parameter);
        }
    }
}
