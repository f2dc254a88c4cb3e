using System.Windows;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;

namespace IxveNor.Setup.Uninstaller.Wpf.Views
{
    /// <summary>
    /// Shows the current page of the view model beside the contact details; closing is refused
    /// while the view model does not allow it.
    /// </summary>
    public partial class UninstallerWindow : Window
    {
        public UninstallerWindow(UninstallerWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Loaded += (s, e) => viewModel.CreateKontakt(KontaktTextBlock);
            Closing += (s, e) => e.Cancel = !viewModel.CanCloseApp;
            LanguageComboBox.SelectionChanged += (s, e) =>
            {
                if (LanguageComboBox.SelectedItem is DisplayLanguage language)
                {
                    viewModel.OnLanguageChanged(language.Token);
                }
            };
        }
    }
}
