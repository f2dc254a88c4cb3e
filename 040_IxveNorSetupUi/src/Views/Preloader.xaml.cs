/*
 * Splash window shown while the Engine starts; it is its own DataContext so its XAML can bind to
 * Sprachkuerzel.
 */
using System.Windows;

namespace IxveNor.Setup.Ui.Views
{
    /// <summary>
    /// Interaktionslogik für Preloader.xaml
    /// </summary>
    public partial class Preloader
    {
        public string Sprachkuerzel { get; }

        public Preloader(string sprachkuerzel)
        {
            Sprachkuerzel = sprachkuerzel;

            InitializeComponent();

            this.DataContext = this;
        }
    }
}
