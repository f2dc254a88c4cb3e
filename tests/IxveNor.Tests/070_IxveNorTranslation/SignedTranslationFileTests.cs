/*
 * Checks signed translation files. SignatureHash signs exact content with a private key and
 * verifies it with the public one. A TranslationManager built from a source, a reader using the
 * test key and a repository loads such files and translates with and without context. The last
 * test loads changed, short and missing files and expects each to be refused with its own code.
 */
using System.Globalization;
using System.Text;
using System.Threading;
using IxveNor.Translation;
using IxveNor.Translation.File;
using IxveNor.Translation.Signing;
using Xunit;

namespace IxveNor.Tests.Translation
{
    public class SignedTranslationFileTests
    {
        /// <summary>
        /// There are three entries: one bound to the context Menu.Datei, one without context, and
        /// one whose translation is empty.
        /// </summary>
        private const string Entries =
            "{\"German\":\"Öffnen\",\"Context\":\"Menu.Datei\",\"Translated\":\"Open\"}," +
            "{\"German\":\"Speichern\",\"Translated\":\"Save\"}," +
            "{\"German\":\"Leer\",\"Translated\":\"\"}";

        private static TranslationManager NewManager(TestKeySignature signature)
        {
            var source = new TranslationFileSource();
            // The same source instance serves both the reader and the repository.
            return new TranslationManager(new TranslationFileRepository(new TranslationFileReader(source, signature), source));
        }

        [Fact]
        public void SignatureHashVerifiesOnlyUnchangedContent()
        {
            var key = new TestKeySignature();
            byte[] signature = SignatureHash.GetSignedHashFromContent("{\"Identifier\":\"English\"}", key.PrivateKey);

            Assert.True(SignatureHash.IsContentValid("{\"Identifier\":\"English\"}", signature, key.PublicKey));
            // One changed letter in the content, a flipped low bit in the first signature byte, or
            // null content each fail verification; null gives false rather than an exception.
            Assert.False(SignatureHash.IsContentValid("{\"Identifier\":\"Englisch\"}", signature, key.PublicKey));
            signature[0] ^= 1;
            Assert.False(SignatureHash.IsContentValid("{\"Identifier\":\"English\"}", signature, key.PublicKey));
            Assert.False(SignatureHash.IsContentValid(null, signature, key.PublicKey));
        }

        [Fact]
        public void SignedFileTranslatesWithContextAndListsByPrefix()
        {
            var key = new TestKeySignature();
            string directory = TestKeySignature.NewDirectory();
            key.WriteFile(directory, "English", Entries);
            TranslationManager manager = NewManager(key);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                manager.SetTranslationFileDirectory(directory);
                // The identifier matches regardless of case.
                Assert.Equal(LanguageValidationCode.Valid, manager.SetLanguage("english"));

                Assert.Equal("Open", manager.Translate("Öffnen^°Menu.Datei"));
                // The context Dialog has no entry, so the entry without context is used; an empty
                // translation falls back to the German text.
                Assert.Equal("Save", manager.Translate("Speichern^°Dialog"));
                Assert.Equal("Leer", manager.Translate("Leer"));
                // Listing by the prefix Menu drops that prefix from the context, so "Öffnen" in
                // Menu.Datei comes back under the key "Öffnen^°Datei".
                Assert.Equal("Open", Assert.Single(manager.GetTranslations("English", "Menu")).Value);
                Assert.True(manager.GetTranslations("English", "Menu").ContainsKey("Öffnen^°Datei"));
                // Only two of the three entries are listed, because "Leer" has no translation; a
                // null identifier lists nothing.
                Assert.Equal(2, manager.GetTranslations("English").Count);
                Assert.Empty(manager.GetTranslations(null));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                System.IO.Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void ChangedOrShortFileIsNotLoaded()
        {
            var key = new TestKeySignature();
            string directory = TestKeySignature.NewDirectory();
            try
            {
                var reader = new TranslationFileReader(new TranslationFileSource(), key);
                // The entries written to the file and those in the last argument differ only by
                // "Salva" for "Save", and loading reports a signature mismatch.
                string changed = key.WriteFile(directory, "Italiano", Entries.Replace("Save", "Salva"), Entries);
                Assert.Equal(LanguageValidationCode.DataDoesNotMatchSignature, reader.LoadTranslation(changed).ValidationCode);

                string shortFile = System.IO.Path.Combine(directory, "kurz.i18n");
                System.IO.File.WriteAllText(shortFile, "{\"Identifier\":\"Français\"}\n", Encoding.UTF8);
                // A file holding only the identifier line still yields its identifier, but loading
                // it as a translation gives NotAvailable; a path that does not exist gives
                // TranslationFileNotExists.
                Assert.Equal("Français", reader.LoadTranslationIdentifier(shortFile));
                Assert.Equal(LanguageValidationCode.NotAvailable, reader.LoadTranslation(shortFile).ValidationCode);
                Assert.Equal(LanguageValidationCode.TranslationFileNotExists, reader.LoadTranslation(shortFile + ".fehlt").ValidationCode);
            }
            finally
            {
                System.IO.Directory.Delete(directory, true);
            }
        }
    }
}
