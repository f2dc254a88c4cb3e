using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using IxveNor.Setup.Models.Extensions;

namespace IxveNor.Setup.Controls.SocialIcons
{
    /// <summary>
    /// A link shown as an icon: BildUrl normally, BildHoverUrl while the mouse is over it. A click
    /// opens LinkUrl in the default browser.
    /// </summary>
    public class SocialIconHyperlink : Hyperlink
    {
        private readonly Image bild = new Image { Stretch = Stretch.None };
        private ImageSource bildUrl;

        public SocialIconHyperlink()
        {
            Inlines.Add(bild);
            MouseEnter += (sender, args) => bild.Source = BildHoverUrl ?? BildUrl;
            MouseLeave += (sender, args) => bild.Source = BildUrl;
            Click += (sender, args) => LinkUrl?.AbsoluteUri.OpenInBrowserWhenUrl();
        }

        public Uri LinkUrl { get; set; }

        public ImageSource BildUrl
        {
            get { return bildUrl; }
            set
            {
                bildUrl = value;
                bild.Source = value;
            }
        }

        public ImageSource BildHoverUrl { get; set; }
    }
}
