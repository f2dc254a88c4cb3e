/*
 * A WPF user control whose ButtonText caption can be set or bound from XAML, and whose click is
 * passed to whoever subscribes.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxveNor.Setup.Ui.Controls.DbChecker
{
    /// <summary>
    /// The options step's button that starts the database checker: a click raises
    /// DbCheckerKlickEvent.
    /// </summary>
    public partial class DbCheckerGruppe : UserControl
    {
        /// <summary>
        /// A dependency property, so each instance stores its own caption and "DB-Checker" shows
        /// until a value is set.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
            nameof(ButtonText),
            typeof(string),
            typeof(DbCheckerGruppe),
            new PropertyMetadata("DB-Checker"));

        public DbCheckerGruppe()
        {
            // Loads the control's XAML layout.
            InitializeComponent();
        }

        public delegate void DbCheckerKlick();
        public event DbCheckerKlick DbCheckerKlickEvent;

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        private void ButtonKlick(object sender, RoutedEventArgs e)
        {
            // With no subscriber, a click does nothing.
            DbCheckerKlickEvent?.Invoke();
        }
    }
}
