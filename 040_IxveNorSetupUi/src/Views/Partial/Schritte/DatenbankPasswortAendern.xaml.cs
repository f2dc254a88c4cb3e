/*
 * Code-behind for a step that asks for a new database password twice. Each change in either
 * password box copies its SecureString into the view model. On Weiter, matching entries are
 * validated by SqlHelper against the engine, the error text is set from the result, and only a
 * password meeting the rules is passed on as plain text through WeiterKlickEvent. Model is
 * assigned in Loaded, so the handlers expect the control to have loaded with this step current.
 */
using System;
using System.Windows;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.ViewModels;

namespace IxveNor.Setup.Ui.Views.Partial.Schritte
{
    public partial class DatenbankPasswortAendern
    {
        /// <summary>
        /// Hands the accepted password to subscribers as a plain string.
        /// </summary>
        public class PasswortAendernEventArgs : EventArgs
        {
            public string NeuesPasswort { get; set; }
        }

        public delegate void WeiterKlick(object sender, PasswortAendernEventArgs args);
        public event WeiterKlick WeiterKlickEvent;

        public delegate void ZurueckKlick();
        public event ZurueckKlick ZurueckKlickEvent;

        private DatenbankPasswortAendernViewModel Model { get; set; }

        public DatenbankPasswortAendern()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
                      {
                          // Model stays null when the current step is another view model, which
                          // makes ButtonWeiterKlick return early.
                          Model = (DataContext as FensterViewModel).AktuellerSetupSchritt as DatenbankPasswortAendernViewModel;
                      };
        }

        private void ButtonWeiterKlick(object sender, RoutedEventArgs e)
        {
            // Before Loaded, or with a non-matching step, Weiter does nothing.
            if(Model == null)
            {
                return;
            }

            if(Model.EingabenStimmenUeberein())
            {
                // The one validation result drives both the error text and the decision to
                // proceed.
                var returnWert = SqlHelper.ValidatePassword(Model.Engine, Model.PasswortEingabePassword);
                // Set even when validation passes, so any earlier message is replaced by whatever
                // ErmittleFehlermeldung returns for that result.
                Model.PasswortFehlerText = Model.ErmittleFehlermeldung(returnWert);

                if(SqlHelper.PasswortEntsprichtRichtlinien(returnWert))
                {
                    WeiterKlickEvent?.Invoke(this, new PasswortAendernEventArgs
                                                   {
                                                       NeuesPasswort = SqlHelper.SecureStringToString(Model.PasswortEingabePassword)
                                                   });
                }
            }
            else
            {
                try
                {
                    // The mismatch path stores this fixed key and skips SqlHelper, so no policy
                    // check runs until both entries agree.
                    Model.PasswortFehlerText = "PasswortAendernFehlerPasswoerterUngleich";
                }
                catch(Exception ){}
            }
        }

        private void ButtonBackKlick(object sender, RoutedEventArgs e)
        {
            ZurueckKlickEvent?.Invoke();
        }

        private void PasswordBoxPasswordEingabeChanged(object sender, RoutedEventArgs e)
        {
            // Replaces the stored SecureString with the box's current one on every change; Model
            // must already be set.
            Model.PasswortEingabePassword = PasswortEingabe.SecurePassword;
        }

        private void PasswordBoxPasswordWiederholungChanged(object sender, RoutedEventArgs e)
        {
            Model.PasswortEingabeWiederholungPassword = PasswortEingabeWiederholung.SecurePassword;
        }
    }
}
