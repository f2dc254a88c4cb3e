using System.ComponentModel;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Ui.Models;

namespace IxveNor.Setup.Ui.ViewModels
{
    /// <summary>
    /// Base of the window and of every setup step. Holds the engine and the cancel state the
    /// window and the steps share.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private bool abbrechenMoeglich = true;

        protected ViewModelBase(Engine engine)
        {
            Engine = engine;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Engine Engine { get; }

        public bool InstallationManuellAbgebrochen { get; set; }

        public bool InstallationAutomatischAbgebrochen { get; set; }

        /// <summary>
        /// Announced on change: the window mirrors the current step's value.
        /// </summary>
        public bool AbbrechenMoeglich
        {
            get => abbrechenMoeglich;
            set
            {
                abbrechenMoeglich = value;
                SetPropertyChanged(nameof(AbbrechenMoeglich));
            }
        }

        public bool IstUninstall => Engine?.LaunchAction == LaunchAction.Uninstall;

        public void SetPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
