/*
 * A XAML markup extension that turns a text key and decorator into translated text. For a
 * dependency property target it returns a Binding to a new TranslationSource's Value, so the
 * displayed text refreshes when the language changes. Any other target receives a one-off
 * translated string. In the designer the key is first cut down before translation.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxveNor.Translation.Wpf
{
    public class TTExtension : MarkupExtension
    {
        /// <summary>
        /// ConstructorArgument ties this property to the constructor parameter of that name, so
        /// XAML can pass it positionally.
        /// </summary>
        [ConstructorArgument("text")]
        public string Text { get; set; }

        [ConstructorArgument("decorator")]
        public TTDecorator Decorator { get; set;}

        public TTExtension()
        {
            // Do nothing
        }

        public TTExtension(string text) : this()
        {
            Text = text;
        }

        public TTExtension(string text, TTDecorator decorator) : this(text)
        {
            Decorator = decorator;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // If the service provider offers no IProvideValueTarget, the extension yields null.
            var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

            if (target == null)
                return null;

            // Only dependency properties can hold a Binding; any other property falls through to a
            // fixed string.
            if (target.TargetProperty is DependencyProperty)
            {
                if(target.TargetObject is DependencyObject && DesignerProperties.GetIsInDesignMode((DependencyObject)target.TargetObject))
				{
                    // Keeps only the part before the first "^°", e.g. "Save^°extra" becomes
                    // "Save"; this overwrites Text itself.
                    Text = Regex.Split(Text, @"\^°")[0];
                }
                // Each use site gets its own TranslationSource; nothing here disposes it, so its
                // language subscription stays in place.
                var translationSource = new TranslationSource(Text, Decorator);
                var bindingExtension = new Binding(nameof(TranslationSource.Value))
                                           {
                                               Source = translationSource
                                           };

                //The provider of the Binding should be the IProvideValueTarget,
                //so the owner/MarkupExtension is provided.
                return bindingExtension.ProvideValue(serviceProvider);
            }
            else
            {
                // Translated once at load time; this value does not follow later language changes.
                return TranslationSource.Translate(Text, Decorator);
            }
        }
    }
}
