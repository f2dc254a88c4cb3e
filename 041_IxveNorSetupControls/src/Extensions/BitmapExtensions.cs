/*
 * Turns an icon reference into a bitmap by matching the reference's file name against a list of
 * icons that carry their image data as Base64 text.
 */
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace IxveNor.Setup.Controls.Extensions
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// Exceptions are swallowed: a null or empty path, a null list, no matching Name or bad
        /// image data all return an empty BitmapImage.
        /// </summary>
        public static BitmapImage GetBitmapWithPath(this List<Icon> icons, IComparablePath path)
        {
            var returnValue = new BitmapImage();
            try
            {
                if (!ComparablePath.IsNullOrEmpty(path))
                {
                    var fileName = path?.GetFileName();
                    // Name must equal the file name's NormalizedPath exactly; if names repeat, the
                    // first match wins.
                    var icon = icons?.FirstOrDefault(x => x.Name == fileName?.NormalizedPath);
                    if (icon != null)
                    {
                        returnValue = CreateBitmapFromBase64String(icon.Base64String);
                    }
                }
            }
            catch (Exception)
            {
            }
            return returnValue;
        }

        private static BitmapImage CreateBitmapFromBase64String(string str)
        {
            var stream = new MemoryStream(Convert.FromBase64String(str));
            var returnValue = new BitmapImage();
            returnValue.BeginInit();
            returnValue.StreamSource = stream;
            returnValue.EndInit();
            return returnValue;
        }
    }
}
