/*
 * Checks that TranslationSource decorates its text, raises PropertyChanged for Value when the
 * language changes, and stops doing so after Dispose.
 */
using System.Collections.Generic;
using IxveNor.Translation;
using IxveNor.Translation.Wpf;
using Xunit;

namespace IxveNor.Tests.Translation.Wpf
{
    /// <summary>
    /// Tests sharing this collection, which set the global language, do not run in parallel.
    /// </summary>
    [Collection("AppTranslation")]
    public class TranslationSourceTests
    {
        [Fact]
        public void ValueIsDecoratedAndRefreshedOnLanguageChange()
        {
            var changed = new List<string>();
            var source = new TranslationSource("Name^°Feld", TTDecorator.PostColonSpace);
            source.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // PostColonSpace appends a colon and a space to the translated text.
            Assert.Equal("Name: ", source.Value);
            Assert.Equal("Kunde...", TranslationSource.Translate("Kunde", TTDecorator.DotDotDot));

            AppTranslation.Instance.SetLanguage(StandardLanguageManager.DeutschDE);
            source.Dispose();
            // This second language change comes after Dispose and must add no notification.
            AppTranslation.Instance.SetLanguage(StandardLanguageManager.DeutschDE);

            Assert.Equal(new[] { nameof(TranslationSource.Value) }, changed);
        }
    }
}
