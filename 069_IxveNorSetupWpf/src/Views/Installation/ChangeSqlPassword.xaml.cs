using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation
{
    /// <summary>
    /// Interaktionslogik für ChangeSqlPassword.xaml
    /// </summary>
    public partial class ChangeSqlPassword : UserControl
    {
        public ChangeSqlPassword()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(ChangeSqlPassword));
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so its SecureString is handed to the view model here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is ChangeSqlPasswordViewModel vm)
            {
                vm.Password = PasswordBox.SecurePassword;
                vm.PasswordRepeat = PasswordRepeatBox.SecurePassword;
            }
        }
    }
}
