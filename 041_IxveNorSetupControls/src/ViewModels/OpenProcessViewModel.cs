using System.Windows.Media.Imaging;

namespace IxveNor.Setup.Controls.ViewModels
{
    /// <summary>
    /// One program the user still has to close before the setup goes on.
    /// </summary>
    public class OpenProcessViewModel
    {
        public string Name { get; set; }
        public string IconName { get; set; }
        public BitmapImage Icon { get; set; }
        public string Description { get; set; }
    }
}
