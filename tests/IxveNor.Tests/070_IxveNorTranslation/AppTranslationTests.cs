/*
 * Checks the shared AppTranslation.Instance: pass-through of German text, switching language along
 * with the thread cultures and the LanguageChanged event, and validation of translation files in a
 * directory. The Collection attribute keeps these tests from running in parallel with others of
 * that collection, because they all change one shared instance. Each test puts the language,
 * cultures or directory back in finally.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using IxveNor.Translation;
using Xunit;

namespace IxveNor.Tests.Translation
{
    [Collection("AppTranslation")]
    public class AppTranslationTests
    {
        [Fact]
        public void TranslateReturnsGermanTextAndFallsBackWithoutContext()
        {
            Assert.Equal("Kunde", AppTranslation.Instance.Translate("Kunde"));
            // Text after "^°" is a context; with no translation the German part before it is
            // returned, and null gives an empty string.
            Assert.Equal("Kunde", AppTranslation.Instance.Translate("Kunde^°Maske.Titel"));
            Assert.Equal(string.Empty, AppTranslation.Instance.Translate(null));
        }

        [Fact]
        public void SetLanguageSwitchesThreadCultureAndRaisesLanguageChanged()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
            var raised = new List<CultureInfo>();
            AppTranslation.Instance.LanguageChanged += (sender, info) => raised.Add(info);
            try
            {
                AppTranslation.Instance.SetLanguage(StandardLanguageManager.DeutschCH);

                Assert.Equal(StandardLanguageManager.DeutschCH, AppTranslation.Instance.GetLanguageIdentifier());
                // Reading back from CurrentUICulture also gives DeutschCH, which shows that
                // SetLanguage switched the thread's UI culture.
                Assert.Equal(StandardLanguageManager.DeutschCH, AppTranslation.Instance.GetLanguageIdentifier(Thread.CurrentThread.CurrentUICulture));
                Assert.Equal("Deutsch", Assert.Single(raised).DisplayName);
                // A null identifier is refused with NotAvailable instead of throwing.
                Assert.Equal(LanguageValidationCode.NotAvailable, AppTranslation.Instance.SetLanguage(null));
            }
            finally
            {
                AppTranslation.Instance.SetLanguage(StandardLanguageManager.DeutschDE);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void ValidateLanguageReportsMissingAndForeignSignedFiles()
        {
            string directory = TestKeySignature.NewDirectory();
            try
            {
                AppTranslation.Instance.SetTranslationFileDirectory(directory);
                // In a new directory English has no file, DeutschDE needs none, and a blank
                // identifier is not a language.
                Assert.Equal(LanguageValidationCode.TranslationFileNotExists, AppTranslation.Instance.ValidateLanguage(StandardLanguageManager.Englisch));
                Assert.Equal(LanguageValidationCode.Valid, AppTranslation.Instance.ValidateLanguage(StandardLanguageManager.DeutschDE));
                Assert.Equal(LanguageValidationCode.NotAvailable, AppTranslation.Instance.ValidateLanguage(" "));

                // A file signed with any other key than the embedded one is refused.
                new TestKeySignature().WriteFile(directory, StandardLanguageManager.Englisch, "{\"German\":\"Kunde\",\"Translated\":\"Customer\"}");
                // The directory is set again after the file is written, before English is
                // validated again.
                AppTranslation.Instance.SetTranslationFileDirectory(directory);
                Assert.Equal(LanguageValidationCode.DataDoesNotMatchSignature, AppTranslation.Instance.ValidateLanguage(StandardLanguageManager.Englisch));
            }
            finally
            {
                // Null resets the directory on the shared instance.
                AppTranslation.Instance.SetTranslationFileDirectory(null);
                System.IO.Directory.Delete(directory, true);
            }
        }
    }
}
