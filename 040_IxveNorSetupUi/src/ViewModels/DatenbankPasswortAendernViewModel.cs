/*
 * Handles the dialog for changing the database password. It holds both entered passwords as
 * SecureString, compares them through SqlHelper, and maps a NET_API_STATUS result to a translation
 * key. The error text is kept as a key and translated on each read. The property is re-raised on a
 * culture change, so the message follows the language.
 */
using System;
using System.Security;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.ViewModels
{
    public class DatenbankPasswortAendernViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds a translation key, not display text; the getter translates it.
        /// </summary>
        private string passwortFehlerText;

        public DatenbankPasswortAendernViewModel(Engine engine) : base(engine)
        {
            engine.Methoden.Logging.Log("Öffne 'Datenbankpasswort ändern'");

            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
                                                           {
                                                               if (args.PropertyName == "Culture")
                                                               {
                                                                   SetPropertyChanged(nameof(PasswortFehlerText));
                                                               }
                                                           };
        }

        public SecureString PasswortEingabePassword { get; set; }

        public SecureString PasswortEingabeWiederholungPassword { get; set; }

        public string PasswortFehlerText
        {
            get
            {
                var text = UebersetzungsHelper.Uebersetzung(passwortFehlerText);

                // A result starting with "Key:" (case-sensitive here) means the key has no
                // translation, and it is shown as empty rather than as the raw key.
                return text?.StartsWith("Key:") == true ? string.Empty : text;
            }
            set
            {
                passwortFehlerText = value;
                SetPropertyChanged(nameof(PasswortFehlerText));
            }
        }


        /// <summary>
        /// Both inputs are compared by SqlHelper without being turned into plain strings here.
        /// </summary>
        public bool EingabenStimmenUeberein()
        {
            return SqlHelper.SecureStringEqual(PasswortEingabePassword, PasswortEingabeWiederholungPassword);
        }

        /// <summary>
        /// Returns a translation key meant to be assigned to PasswortFehlerText. Any status not
        /// listed yields an empty string.
        /// </summary>
        public string ErmittleFehlermeldung(SqlHelper.NET_API_STATUS status)
        {
            try
            {
                switch (status)
                {
                    case SqlHelper.NET_API_STATUS.NERR_PasswordNotComplexEnough:
                        return "PasswortAendernFehlerPasswortNichtKomplexGenug";

                    case SqlHelper.NET_API_STATUS.NERR_BadPassword:
                        return "PasswortAendernFehlerPasswortUngueltig";

                    case SqlHelper.NET_API_STATUS.NERR_PasswordTooLong:
                        return "PasswortAendernFehlerPasswortZuLang";

                    case SqlHelper.NET_API_STATUS.NERR_PasswordTooShort:
                        return "PasswortAendernFehlerPasswortZuKurz";
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }
    }
}
