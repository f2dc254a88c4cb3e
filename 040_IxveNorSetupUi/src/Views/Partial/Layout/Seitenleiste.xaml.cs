using System.Windows;
using System.Windows.Controls;

namespace IxveNor.Setup.Ui.Views.Partial.Layout
{
    public partial class Seitenleiste
    {
        /// <summary>
        /// Layout part with no code-behind logic.
        /// </summary>
        public Seitenleiste()
        {
            InitializeComponent();
        }
    }
}
