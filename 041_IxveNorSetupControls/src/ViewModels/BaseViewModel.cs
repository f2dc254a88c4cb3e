using System.ComponentModel;

namespace IxveNor.Setup.Controls.ViewModels
{
    /// <summary>
    /// Base of every view model of the installer and the uninstaller: property change notification
    /// and the hook the windows call after the user switched the language.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Nothing to refresh here; view models override it to re-raise their translated texts.
        /// </summary>
        public virtual void OnLanguageChanged()
        {
        }
    }
}
