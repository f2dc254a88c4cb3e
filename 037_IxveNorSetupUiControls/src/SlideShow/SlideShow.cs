/*
 * Image control that cycles through the base64-encoded images of its Bilder list. Setting Bilder
 * restarts the show at the first image, and an eight-second DispatcherTimer then moves on one
 * image per tick, wrapping round at the end. The index field holds the position shown; the timer
 * and the click handler both read it, so a click always opens the link of the current image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Controls.SlideShow
{
    /// <summary>
    /// Shows the installation progress images (Bilder, e.g. from InstallationsverlaufBilderHelper)
    /// one after another; a click opens the link of the image shown. ReleaseImages stops the show
    /// and lets go of the image.
    /// </summary>
    public class SlideShow : Image
    {
        /// <summary>
        /// The change callback runs Starte for every new value, including null, which stops the
        /// timer and clears the image.
        /// </summary>
        public static readonly DependencyProperty BilderProperty = DependencyProperty.Register(
            nameof(Bilder),
            typeof(List<InstallationsverlaufBild>),
            typeof(SlideShow),
            new PropertyMetadata(null, (sender, args) => ((SlideShow)sender).Starte()));

        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(8) };
        private int index;

        public SlideShow()
        {
            // The tick runs on the UI thread, so ZeigeBild can set Source directly.
            timer.Tick += (sender, args) => ZeigeBild(index + 1);
            MouseLeftButtonUp += (sender, args) =>
            {
                // Source is null after ReleaseImages, so clicks then do nothing; the count check
                // covers a list shorter than the stored index.
                if (Source != null && Bilder?.Count > index)
                {
                    WebLinkHelper.OpenLinkInDefaultBrowser(Bilder[index].Link);
                }
            };
        }

        public List<InstallationsverlaufBild> Bilder
        {
            get { return (List<InstallationsverlaufBild>)GetValue(BilderProperty); }
            set { SetValue(BilderProperty, value); }
        }

        public void ReleaseImages()
        {
            timer.Stop();
            Source = null;
        }

        private void Starte()
        {
            ReleaseImages();
            ZeigeBild(0);
            // A single image needs no timer and stays until Bilder changes.
            if (Bilder?.Count > 1)
            {
                timer.Start();
            }
        }

        private void ZeigeBild(int neuerIndex)
        {
            if (Bilder == null || Bilder.Count == 0)
            {
                return;
            }

            // Wraps the position round, e.g. with 3 images the tick after index 2 asks for 3, and
            // 3 % 3 gives 0, the first image.
            index = neuerIndex % Bilder.Count;
            var bild = new BitmapImage();
            using (var stream = new MemoryStream(Convert.FromBase64String(Bilder[index].Base64String)))
            {
                bild.BeginInit();
                // Read at once, so the stream can be closed here.
                bild.CacheOption = BitmapCacheOption.OnLoad;
                bild.StreamSource = stream;
                bild.EndInit();
            }

            Source = bild;
            // A null cursor falls back to the inherited one, so the hand shows only for images
            // that have a link.
            Cursor = string.IsNullOrEmpty(Bilder[index].Link) ? null : Cursors.Hand;
        }
    }
}
