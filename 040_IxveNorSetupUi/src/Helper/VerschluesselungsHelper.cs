/*
 * Encrypts the SQL user name and password from the engine's installation options with the
 * project's TripleDES class. The results go into the matching ...Verschluesselt properties, which
 * SetupVariablenListe exposes as setup variables.
 */
using System;
using IxveNor.Cryptography;
using IxveNor.Setup.Ui.Models;

namespace IxveNor.Setup.Ui.Helper
{
    public static class VerschluesselungsHelper
    {
        public static void VerschluesseleSqlZugangsdaten(Engine engine)
        {
            var benutzer = engine.Installationsoptionen.SqlBenutzerName;
            var passwort = engine.Installationsoptionen.SqlPasswort;

            // The properties are cleared first, so after an exception they hold empty strings. The
            // exception is only logged, not rethrown.
            engine.Installationsoptionen.SqlBenutzerNameVerschluesselt = string.Empty;
            engine.Installationsoptionen.SqlPasswortVerschluesselt = string.Empty;

            try
            {
                TripleDES crypt = new TripleDES();
                engine.Installationsoptionen.SqlBenutzerNameVerschluesselt = crypt.EncryptText(benutzer);
                engine.Installationsoptionen.SqlPasswortVerschluesselt = crypt.EncryptText(passwort);
            }
            catch (Exception exc)
            {
                engine.Methoden.Logging.Log(
                    $"Eine Ausnahme wurde beim Schreiben einer Ini-Datei generiert.{Environment.NewLine}Ausnahme:{Environment.NewLine}{exc}");
            }
        }
    }
}
