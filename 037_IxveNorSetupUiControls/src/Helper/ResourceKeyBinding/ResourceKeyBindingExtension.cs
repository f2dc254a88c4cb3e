using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxveNor.Setup.Ui.Controls.Helper.ResourceKeyBinding
{
    /// <summary>
    /// Binds a resource key instead of a value. The bound value is treated as a key, and the
    /// resource found for it from the target element becomes the property value.
    /// </summary>
    public class ResourceKeyBindingExtension : MarkupExtension
    {
        public ResourceKeyBindingExtension()
        {
        }

        // Summary:
        //     When implemented in a derived class, returns an object that is provided as the
        //     value of the target property for this markup extension.
        //
        // Parameters:
        //   serviceProvider:
        //     A service provider helper that can provide services for the markup extension.
        //
        // Returns:
        //     The object value to set on the property where the extension is applied.
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Always OneWay, because the converter's ConvertBack throws.
            Binding targetBinding = new Binding()
            {
                BindsDirectlyToSource = this.BindsDirectlyToSource,
                Mode = BindingMode.OneWay,
                Path = this.Path,
                XPath = this.XPath
            };

            // Only one source is applied, in the order ElementName, RelativeSource, Source. With
            // none set, the binding resolves against the DataContext.
            if (this.ElementName != null)
            {
                targetBinding.ElementName = this.ElementName;
            }
            else if (this.RelativeSource != null)
            {
                targetBinding.RelativeSource = this.RelativeSource;
            }
            else if (this.Source != null)
            {
                targetBinding.Source = this.Source;
            }

            // Binding to Self supplies the target element, so the converter can search resources
            // starting from that element's place in the tree.
            var resourceKeyBinding = new Binding()
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.Self)
            };

            // The order of the bindings matters: the converter expects the element at index 0 and
            // the key at index 1.
            var multiBinding = new MultiBinding()
            {
                Mode = BindingMode.OneWay,
                Bindings =
                {
                    resourceKeyBinding,
                    targetBinding
                },
                Converter = new ResourceKeyToResourceConverter()
                {
                    ResourceKeyConverter = this.Converter,
                    ConverterParameter = this.ConverterParameter,
                    StringFormat = this.StringFormat
                }
            };

            // Returns what the MultiBinding itself provides, so the target property ends up as if
            // the MultiBinding had been written directly.
            return multiBinding.ProvideValue(serviceProvider);
        }

        [DefaultValue("")]
        public Object AsyncState { get; set; }

        [DefaultValue(false)]
        public bool BindsDirectlyToSource { get; set; }
        //
        // Summary:
        //     A user-defined callback used to convert values as they pass from the binding
        //     source object to the binding target, and optionally back from the target to
        //     the source. The default value is null.
        [DefaultValue("")]
        public IValueConverter Converter { get; set; }

        [DefaultValue("")]
        [TypeConverter(typeof(CultureInfoIetfLanguageTagConverter))]
        public CultureInfo ConverterCulture { get; set; }
        //
        // Summary:
        //     A parameter to pass to the converter. The default value is null.
        [DefaultValue("")]
        public object ConverterParameter { get; set; }
        //
        // Summary:
        //     The name of the element to use as the binding source. The default value is null.
        [DefaultValue("")]
        public String ElementName { get; set; }
        //
        // Summary:
        //     The path to the binding source property. The default value is null.
        [DefaultValue("")]
        public PropertyPath Path { get; set; }
        //
        // Summary:
        //     A value that is used to locate the role of the binding source object if the
        //     binding source is not determined by the other DependencyObject properties (Source,
        //     RelativeSource, and ElementName).
        [DefaultValue("")]
        public RelativeSource RelativeSource { get; set; }
        //
        // Summary:
        //     The object to use as the binding source. The default value is null.
        [DefaultValue("")]
        public object Source { get; set; }
        //
        // Summary:
        //     A value that can be used to identify the XML node to use as the binding source.
        [DefaultValue("")]
        public String XPath { get; set; }

        /// <summary>
        /// Applied to the key inside the converter, and only when no Converter is set.
        /// </summary>
        [DefaultValue("")]
        public string StringFormat { get; set; }
    }
}
