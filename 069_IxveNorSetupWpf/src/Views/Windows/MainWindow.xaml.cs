using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Wpf.ViewModels.Windows;

namespace IxveNor.Setup.Wpf.Views.Windows
{
    /// <summary>
    /// The installer's window: the current page, the language list and the contact sidebar.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is MainWindowViewModel vm)
            {
                vm.CreateKontakt(KontaktTextBlock);
            }
        }

        private void OnLanguageSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is MainWindowViewModel vm && LanguageComboBox.SelectedItem is DisplayLanguage language)
            {
                vm.OnLanguageChanged(language.Token);
            }
        }

        /// <summary>
        /// While the installation runs the window stays open.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (DataContext is MainWindowViewModel vm && !vm.CanCloseApp)
            {
                e.Cancel = true;
            }
        }
    }
}
