/*
 * Code-behind for the installation choice step, whose only logic forwards the new-suite button
 * click as NeueSuiteKlickEvent.
 */
using System.Windows;

namespace IxveNor.Setup.Ui.Views.Partial.Schritte
{
    public partial class Installationsauswahl
    {
        public delegate void NeueSuiteKlick();
        public event NeueSuiteKlick NeueSuiteKlickEvent;
        
        public Installationsauswahl()
        {
            InitializeComponent();
        }

        private void ButtonNeueSuiteKlick(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click has no effect.
            NeueSuiteKlickEvent?.Invoke();
        }
    }
}
