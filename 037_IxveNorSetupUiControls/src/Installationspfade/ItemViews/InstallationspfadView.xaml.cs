/*
 * Item view for one path entry. Its button opens a Windows Forms folder dialog at the entry's
 * current path and writes the chosen folder into TextBox.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxveNor.Setup.Ui.Controls.Installationspfade.ItemViews
{
    using System.Windows.Forms;

    public partial class InstallationspfadView : System.Windows.Controls.UserControl
    {
        public InstallationspfadView()
        {
            InitializeComponent();
        }

        private void ButtonKlick(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            if (this.DataContext is InstallationspfadeListenEintragViewModel model)
            {
                try
                {
                    // Any exception from setting SelectedPath is ignored, leaving the dialog at
                    // its default start folder.
                    folderBrowserDialog.SelectedPath = model.Pfad;
                }
                catch { }
            }

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.TextBox.Text = folderBrowserDialog.SelectedPath;
            }
        }
    }
}
