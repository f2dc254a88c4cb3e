using System.Windows.Input;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;

namespace IxveNor.Setup.Wpf.ViewModels.Controls
{
    /// <summary>
    /// One choosable kind of installation on the setup type pages.
    /// </summary>
    public class SetupTypeSelectionViewModel : BaseViewModel, ISetupType
    {
        public string Icon { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string AdditionalDescription { get; set; }
        public ICommand SelectSetupTypeCommand { get; set; }
        public bool IsLastType { get; set; }
    }
}
