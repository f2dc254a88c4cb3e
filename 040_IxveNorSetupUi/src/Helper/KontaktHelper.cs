/*
 * Builds a contact block inside a WPF TextBlock from the view model's Kontaktanzeige. Each contact
 * line becomes a white label or a white hyperlink, followed by a line break. One more break
 * follows, then one social icon link per contact icon. Each icon's normal and hover images are
 * found by file name in the engine's icon list and decoded from Base64. Hyperlink navigation opens
 * the URI in the default browser.
 */
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Share.Models.Setup.Kontakt;
using IxveNor.Setup.Ui.Controls.SocialIcons;
using IxveNor.Setup.Ui.ViewModels;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using System.IO;
using System.Windows.Media.Imaging;
using IxveNor.Setup.Share.Helper;

namespace IxveNor.Setup.Ui.Helper
{
    public static class KontaktHelper
    {
        public static void ErzeugeKontakt(this TextBlock block, FensterViewModel model)
        {
            Kontakt kontakt = model?.Kontaktanzeige;

            // With no model or no contact nothing is added, so the block keeps whatever inlines it
            // already had.
            if (kontakt == null)
                return;

            foreach (Kontaktzeile linie in kontakt.Zeilen)
            {
                // A null or empty Url is the only case that gives a plain text line instead of a
                // clickable one.
                if (string.IsNullOrEmpty(linie.Url))
                    block.AddNewLine(linie.Text);
                else
                    block.AddNewHyperlink(linie.Text, linie.Url);
            }

            // This extra break separates the text lines from the icon row.
            block.Inlines.Add(new LineBreak());

            var icons = model.Engine?.Icons;

            // The text lines are already added at this point, so a missing icon list only drops
            // the icon row.
            if (icons == null)
                return;

            foreach (KontaktIcon kontaktIcon in kontakt.Icons)
            {
                block.AddSocialIconLink(icons, kontaktIcon.Pfad, kontaktIcon.HoverPfad, kontaktIcon.Url);
            }
        }

        private static void AddSocialIconLink(this TextBlock block, System.Collections.Generic.List<Icon> icons, ComparablePath pfad, ComparablePath hoverPfad, string url)
        {
            // The URL must be an absolute URI string, since new Uri throws otherwise and nothing
            // here catches it.
            var link = new SocialIconHyperlink()
            {
                LinkUrl = new Uri(url),
                BildUrl = LadeIcon(icons, pfad),
                BildHoverUrl = LadeIcon(icons, hoverPfad)
            };

            block.Inlines.Add(link);
        }

        private static BitmapImage LadeIcon(System.Collections.Generic.List<Icon> icons, ComparablePath iconPfad)
        {
            BitmapImage str;
            try
            {
                str = new BitmapImage();
                // An icon is matched when its Name equals the file-name part of the path. A
                // missing path, no match or any failure while decoding gives an empty BitmapImage.
                if (!ComparablePath.IsNullOrEmpty(iconPfad))
                {
                    var iconName = iconPfad?.GetFileName();

                    var icon = icons?.FirstOrDefault(x => x.Name == iconName?.NormalizedPath);

                    if (icon != null)
                        str = LoadImage(icon.Base64String);
                }
            }
            catch (Exception)
            {
                str = new BitmapImage();
            }

            return str;
        }

        private static BitmapImage LoadImage(string str)
        {
            MemoryStream stream = new MemoryStream(Convert.FromBase64String(str));
            BitmapImage si1 = new BitmapImage();
            si1.BeginInit();

            si1.StreamSource = stream;
            si1.EndInit();

            return si1;
        }

        private static void AddNewHyperlink(this TextBlock block, string text, string url)
        {
            var link = new Hyperlink()
            {
                Foreground = new SolidColorBrush(Colors.White),
                NavigateUri = new Uri(url),
                Inlines = { text }
            };

            // A Hyperlink inside a plain TextBlock does not navigate on its own, so this handler
            // opens the link.
            link.RequestNavigate += HyperlinkRequestNavigate;

            block.Inlines.Add(link);
            block.Inlines.Add(new LineBreak());
        }

        private static void AddNewLine(this TextBlock block, string text)
        {
            // Padding 0 removes the Label's default padding, so text lines line up with the
            // hyperlink lines.
            block.Inlines.Add(new Label()
            {
                Padding = new Thickness(0), Foreground = new SolidColorBrush(Colors.White), Content = text
            });

            block.Inlines.Add(new LineBreak());
        }

        private static void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            WebLinkHelper.OpenLinkInDefaultBrowser(e.Uri.AbsoluteUri, null);
            e.Handled = true;
        }
    }
}
