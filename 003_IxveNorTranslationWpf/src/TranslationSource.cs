/*
 * Holds a text key and decorator and exposes the translated, decorated string as Value. It raises
 * PropertyChanged for Value when AppTranslation.Instance reports a language change, or when a
 * weak-event manager whose type is an ITranslation delivers an event, so WPF bindings re-read it.
 * The language subscription is made in the constructor and removed only by Dispose().
 * TTDecoratorHelper performs the lookup: the key's translation followed by the decorator's suffix.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace IxveNor.Translation.Wpf
{
    public class TranslationSource : IWeakEventListener, INotifyPropertyChanged, IDisposable
    {
        public TranslationSource(string text, TTDecorator decorator)
        {
            Text = text;
            Decorator = decorator;
            // From here until Dispose, AppTranslation.Instance holds this instance through the
            // handler.
            AppTranslation.Instance.LanguageChanged += TranslationManager_DefaultLanguageChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text { get; }
        public TTDecorator Decorator { get; }

        ~TranslationSource()
        {
            // Passing false skips the unsubscribe, so finalization alone leaves the handler
            // registered.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                AppTranslation.Instance.LanguageChanged -= TranslationManager_DefaultLanguageChanged;
            }
        }

        /// <summary>
        /// Computed on every read rather than cached, so a PropertyChanged notification makes the
        /// binding fetch text in the current language.
        /// </summary>
        public object Value => Translate(Text, Decorator);

        /// <summary>
        /// Returns true only when managerType is ITranslation or assignable to it, after raising
        /// the Value change; any other manager gets false.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (typeof(ITranslation).IsAssignableFrom(managerType))
            {
                InvokePropertyChanged();
                return true;
            }

            return false;
        }

        private void TranslationManager_DefaultLanguageChanged(object sender, System.Globalization.CultureInfo cultureInfo)
        {
            InvokePropertyChanged();
        }

        private void InvokePropertyChanged()
        {
            // The name "Value" must match the Binding path that TTExtension builds, or bound
            // targets will not refresh.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }

        /// <summary>
        ///     Translate the specified key and return string in current language, followed by the decorator text.
        /// </summary>
        /// <param name="text">Keyword to be translated</param>
        /// <param name="decorator">Text appended to the translation</param>
        /// <returns>string</returns>
        public static string Translate(string text, TTDecorator decorator)
        {
            // Example: text "Name" with PostColonSpace gives the translation of "Name" followed by
            // ": ".
            return TTDecoratorHelper.TT(text, decorator);
        }
    }

    static class TTDecoratorHelper
    {
        public static string GetText(this TTDecorator decorator)
        {
            // Text, and any value not listed here, falls to the default and adds an empty string.
            switch (decorator)
            {
                case TTDecorator.PostColon:
                    return ":";
                case TTDecorator.PostColonSpace:
                    return ": ";
                case TTDecorator.DotDotDot:
                    return "...";
                case TTDecorator.Star:
                    return "*";
                default:
                    return string.Empty;
            }
        }

        public static string TT(string text, TTDecorator decorator = TTDecorator.Text)
        {
            // Example: TT("Open", DotDotDot) returns the translation of "Open" plus "...".
            return AppTranslation.Instance.Translate(text) + GetText(decorator);
        }
    }
}
