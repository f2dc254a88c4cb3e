/*
 * Turns a bound value into a resource found from a target element. ResourceKeyBindingExtension
 * passes the element itself through a Self binding first and the bound key second. The key may be
 * changed by ResourceKeyConverter or, for string keys, by StringFormat, and is then looked up with
 * TryFindResource. Only the forward direction is supported.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxveNor.Setup.Ui.Controls.Helper.ResourceKeyBinding
{
    public class ResourceKeyToResourceConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
                               System.Globalization.CultureInfo culture)
        {
            // Fewer than two values gives null instead of an index error.
            if (values.Length < 2)
            {
                return null;
            }

            FrameworkElement target = values[0] as FrameworkElement;
            object resourceKey = values[1];

            if (this.ResourceKeyConverter != null)
            {
                resourceKey = this.ResourceKeyConverter.Convert(resourceKey, targetType, this.ConverterParameter, culture);
            }
            else if (this.StringFormat != null && resourceKey is string)
            {
                // A converter takes precedence over StringFormat. Example: StringFormat
                // "Icons.{0}" and key "My Tool" give "Icons.MyTool", since every space in the
                // formatted result is removed.
                resourceKey = String.Format(this.StringFormat, resourceKey).Replace(" ", String.Empty);
            }

            // This covers a target that is not a FrameworkElement and a converter that returned
            // null.
            if (target == null || resourceKey == null)
            {
                return null;
            }

            return target.TryFindResource(resourceKey);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                                     System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Muss man irendwo registrieren.
        /// </summary>
        public IValueConverter ResourceKeyConverter { get; set; }

        /// <summary>
        /// Parametr der über den Konverter hinaus gereicht wird.
        /// </summary>
        public object ConverterParameter { get; set; }

        /// <summary>
        /// String dessen Format noch vor der Suche nach em Resourcen angewand wird.
        /// </summary>
        public string StringFormat { get; set; } = null;
    }
}
