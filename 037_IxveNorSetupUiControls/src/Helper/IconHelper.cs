/*
 * Resolves the bitmap shown for a component. An engine-supplied icon whose name matches iconName
 * wins and is decoded from its Base64 data. Otherwise a BitmapImage is looked up in the
 * BitmapImages.xaml resource dictionary under "Icons." plus the name. If both give nothing, the
 * resource "Icons.Default" is used. The resource dictionary is loaded again from its pack URI on
 * each lookup.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System;
using System.IO;
using System.Collections.Generic;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Ui.Controls.Helper
{
    public static class IconHelper
    {
        public static BitmapImage HoleKomponentenIcon(List<Icon> iconsFromEngine, ComparablePath iconName)
        {
            BitmapImage iconBitmap = null;

            try
            {
                var iconFromEngine = iconsFromEngine?.FirstOrDefault(x => iconName?.IsEqual(x.Name) == true);
                if (iconFromEngine != null)
                {
                    // Invalid Base64 makes LoadImage throw; the catch below then leaves iconBitmap
                    // null, so the Default icon is returned.
                    return LoadImage(iconFromEngine.Base64String);
                }
                else
                {
                    iconBitmap = HoleIconAusResource(iconName?.NormalizedPath);
                }
            }
            catch (Exception ex) { }

            return iconBitmap ?? HoleIconAusResource("Default");
        }

        private static BitmapImage LoadImage(string str)
        {
            var ms = new MemoryStream(Convert.FromBase64String(str));
            var bi = new BitmapImage();

            bi.BeginInit();
            bi.StreamSource = ms;
            // The image is decoded at 27 by 27 pixels, whatever the size of the Base64 image.
            bi.DecodePixelHeight = 27;
            bi.DecodePixelWidth = 27;
            bi.EndInit();

            return bi;
        }

        private static BitmapImage HoleIconAusResource(string name)
        {
            var iconsResourceDict = ResourceDictionary();

            try
            {
                // Spaces are removed from the name, so "My Tool" is looked up as "Icons.MyTool"; a
                // null name throws inside the try and yields null.
                var resourceNameFuerIcon = iconsResourceDict.Keys?.Cast<string>()?.AsEnumerable()?.FirstOrDefault(x => x == $"Icons.{name.Replace(" ", string.Empty)}");
                if (resourceNameFuerIcon != null)
                {
                    return iconsResourceDict[resourceNameFuerIcon] as BitmapImage;
                }
            }
            catch (Exception ex){ }

            return null;
        }

        private static ResourceDictionary ResourceDictionary()
        {
            return new ResourceDictionary()
            {
                Source = new System.Uri("pack://application:,,,/IxveNor.Setup.Ui.Controls;component/Styles/Images/BitmapImages.xaml", UriKind.RelativeOrAbsolute)
            };
        }
    }
}
