/*
 * Installs an external product: if its condition holds, the installer file is downloaded from its
 * URL or extracted from an embedded resource, run elevated, and then removed from the temp
 * location. Every step reports progress to a shared FensterViewModel, and a modeless window shows
 * that model unless silent mode is set. The UI stays responsive because every wait loop sleeps one
 * millisecond and then calls Application.DoEvents. Each helper returns an integer code that the
 * caller passes along: 0 success, 4 download failed, 5 extraction failed, 6 process could not
 * start, 7 installer returned non-zero, 8 user cancelled the download.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IxveNor.Setup.Engine.FormModels;
using IxveNor.Setup.Engine.Forms;
using IxveNor.Setup.Share.Models.External;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Engine.Helper
{
    public static class ExternesProduktHelper
    {
        /// <summary>
        /// Installiert ein exeternes Produkt wie vom Benutzer definiert.
        /// </summary>
        /// <param name="produkt"></param>
        /// <param name="engine"></param>
        /// <param name="assembly"></param>
        /// <param name="bezeichnung"></param>
        /// <param name="silent"></param>
        /// <returns></returns>
        public static int InstalliereExternesProdukt(this Share.Models.Setup.ExternesProdukt produkt, Run engine, string bezeichnung, Assembly assembly, bool silent = false)
        {
            var exitCode = 0;
            try
            {
                // When the condition is not met, nothing is downloaded or shown and the method
                // returns 0.
                if (Share.Helper.InstallationsBedingung.BedingungErfuellt(produkt.Variablen, produkt.Bedingung, engine.Methoden))
                {
                    engine.Methoden.Logging.Log($"{bezeichnung} muss installiert werden");

                    var model = new FensterViewModel(engine);


                    var fenster = engine.FensterMethoden;

                    // The model is attached before the window opens so that Oeffnen can build the
                    // window around it; in silent mode the model is still used to carry status and
                    // download size.
                    fenster.SetModel(model);

                    //Wenn nicht im stillen Modus, dann Fenster anzeigen
                    if (!silent)
                    {
                        engine.Methoden.Logging.Log("Öffne Installationsfenster");
                        fenster.Oeffnen();
                    }
                    else
                        engine.Methoden.Logging.Log("Stille Installation ohne Installationsfenster");

                    //Model aus Fenster holen
                    model = fenster.GetModel();
                    ComparablePath fileName, zielDateiPfad;
                    //Wenn URL zum Download vorhanden, dann download versuchen
                    if (!string.IsNullOrEmpty(produkt.DownloadUrl))
                    {
                        engine.Methoden.Logging.Log($"Datei wird für Installation heruntergeladen: {produkt.DownloadUrl}");
                        // Also returns 8 if the user clicks the button during the download;
                        // DownloadFortschritt turns that click into cancelling the download.
                        exitCode = LadeDateiHerunter(engine, bezeichnung, produkt, model, out fileName, out zielDateiPfad);
                        engine.Methoden.Logging.Log($"Datei wurde nach {zielDateiPfad.NormalizedPath} heruntergeladen.");
                    }
                    //Sonst aus den Ressourcen entpacken
                    else
                    {
                        engine.Methoden.Logging.Log($"Datei ist in Setup vorhanden: {produkt.Quellpfad?.GetFileName()?.NormalizedPath}");
                        // Returns 5 when the resource is missing or extraction gives an empty
                        // path; zielDateiPfad may then be an empty path, which the cleanup below
                        // checks with Exists before deleting.
                        exitCode = ExtrahiereProdukt(produkt, bezeichnung, engine, assembly, model, out fileName, out zielDateiPfad);
                        engine.Methoden.Logging.Log($"Datei wurde nach {zielDateiPfad?.NormalizedPath} entpackt.");
                    }

                    //Bei erfolgreichem Download oder Extrahieren, dann installieren starten
                    if (exitCode == 0)
                    {
                        engine.Methoden.Logging.Log($"Starte Installation");

                        exitCode = InstalliereProdukt(produkt, bezeichnung, zielDateiPfad, engine, model);

                        engine.Methoden.Logging.Log($"Beende Installation mit ExitCode: {exitCode}");
                    }
                    //Oder Benutzer hat Download abgebrochen
                    else if (exitCode == 8)
                    {
                        engine.Methoden.Logging.Log($"Der Download der Datei {bezeichnung} wurde durch den Benutzer abgebrochen.");
                    }
                    //Bei Fehler mit weiteren Informationen zu Problem
                    else
                    {
                        engine.Methoden.Logging.Log($"Fehler beim Download oder entpacken der Datei {bezeichnung}.");
                    }

                    //Versuchen heruntergelade bzw. entpackte Datei zu entfernen
                    try
                    {
                        // Cleanup runs for every exit code, so a partial download or a failed
                        // installer is also removed; errors while deleting are swallowed so they
                        // cannot replace the installation result.
                        if (engine.Methoden.FileSystem.Exists(zielDateiPfad))
                        {
                            engine.Methoden.Logging.Log($"Entferne temporäre Datei {zielDateiPfad}");
                            engine.Methoden.FileSystem.Delete(zielDateiPfad);
                        }
                    }
                    catch
                    {
                        //ignore
                    }

                    #region UI-Handle

                    //Wenn silent, dann wohl nicht nötig
                    if (silent)
                        return exitCode;

                    //Wenn ExitCode 0 dann Fenster schliessen
                    if (exitCode == 0)
                    {
                        fenster.Zerstoeren();
                    }
                    //Statusmeldung bei non-zero exit code
                    else
                    {
                        // On failure the helpers have set AktionAbgebrochen to true; resetting it
                        // here makes the loop below wait for the user to read the status and click
                        // Schliessen, instead of closing at once.
                        model.ButtonText = "SchliessenButton".Uebersetzung();
                        model.ButtonAktiv = true;
                        model.AktionAbgebrochen = false;
                        Application.DoEvents();
                    }



                    //Warten bis Fenster geschlossen
                    while (!fenster.IstZerstoert)
                    {
                        //Wenn Benutzer auf Schliessen klickt, dann Fenster schliessen
                        if (model.AktionAbgebrochen) //Benutzer hat auf schliessen geklickt
                        {
                            fenster.Schliessen();
                        }

                        Thread.Sleep(1);
                        Application.DoEvents();
                    }

                    #endregion
                }
                else
                {
                    engine.Methoden.Logging.Log($"{produkt.Name} muss nicht installiert werden");
                }
            }
            finally
            {
                Application.DoEvents();
            }

            return exitCode;
        }

        /// <summary>
        /// Setzt UI-Objekt auf Standard Einstellungen
        /// </summary>
        /// <param name="meldung"></param>
        /// <param name="model"></param>
        private static void SetzeFensterStandard(string meldung, FensterViewModel model)
        {
            // Resets the window to a cancellable state with the given status text; callers change
            // the progress and button fields afterwards, so the order of the assignments matters.
            model.ButtonAktiv = true;
            model.AktionAbgebrochen = false;
            model.ButtonText = "AbbrechenButton".Uebersetzung();
            model.FortschrittAnzeigen = false;
            model.NurFortschrittAnimation = false;
            model.StatusText = meldung;
            Application.DoEvents();
        }

        /// <summary>
        /// Installiert heruntergelade bzw. entpackte Datei
        /// </summary>
        /// <param name="produkt"></param>
        /// <param name="bezeichnung"></param>
        /// <param name="zielDateiPfad"></param>
        /// <param name="engine"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static int InstalliereProdukt(Share.Models.Setup.ExternesProdukt produkt, string bezeichnung, ComparablePath zielDateiPfad, Run engine, FensterViewModel model)
        {
            // Shows an animated progress bar with no percentage and turns off the button, because
            // a running installer process cannot be cancelled from here.
            model.HeaderText = string.Format(UebersetzungsHelper.Uebersetzung("VoraussetzungUeberschrift"), bezeichnung);
            SetzeFensterStandard(string.Format("InstallationVoraussetzung".Uebersetzung(), bezeichnung), model);
            model.FortschrittAnzeigen = true;
            model.NurFortschrittAnimation = true;
            model.ButtonAktiv = false;
            Application.DoEvents();

            // The runas verb asks Windows to start the installer elevated; InstallCommand is
            // passed unchanged as the command line.
            var processStartInfo = new ProcessStartInfo
            {
                FileName = zielDateiPfad?.NormalizedPath,
                Arguments = produkt.InstallCommand,
                Verb = "runas"
            };

            var process = engine.Methoden.StartProcess(processStartInfo);
            if (process != null)
            {
                // Polls the process instead of blocking on it, so the window keeps repainting
                // during a long installation.
                while (!engine.Methoden.ProcessHasExited(process))
                {
                    Thread.Sleep(1);
                    Application.DoEvents();
                }

                //Installation fehlgeschlagen
                if (engine.Methoden.ProcessExitCode(process) != 0)
                {
                    SetzeFensterStandard(string.Format("InstallationErrorVoraussetzung".Uebersetzung(), bezeichnung), model);
                    model.AktionAbgebrochen = true;
                    Application.DoEvents();
                    // Code 7: the installer ran but returned a non-zero exit code. Code 6 below:
                    // StartProcess returned null, for example when the elevation prompt was
                    // refused or the file could not be run.
                    return 7;
                }
                SetzeFensterStandard(string.Format("InstallationErfolgreichVoraussetzung".Uebersetzung(), bezeichnung), model);
                return 0;
            }
            SetzeFensterStandard(string.Format("InstallationStartErrorVoraussetzung".Uebersetzung(), bezeichnung), model);
            model.AktionAbgebrochen = true;
            Application.DoEvents();
            return 6;
        }

        /// <summary>
        /// Extrahiert Datei aus den Ressourcen
        /// </summary>
        /// <param name="produkt"></param>
        /// <param name="bezeichnung"></param>
        /// <param name="engine"></param>
        /// <param name="assembly"></param>
        /// <param name="model"></param>
        /// <param name="dateiName"></param>
        /// <param name="zielDateiPfad"></param>
        /// <returns></returns>
        private static int ExtrahiereProdukt(Share.Models.Setup.ExternesProdukt produkt, string bezeichnung, Run engine, Assembly assembly, FensterViewModel model, out ComparablePath dateiName, out ComparablePath zielDateiPfad)
        {
            // Only the file name of Quellpfad is used; the resource is looked up in the given
            // assembly under the Archives prefix joined with that name.
            dateiName = new ComparablePath(produkt.Quellpfad?.GetFileInfo().Name);
            zielDateiPfad = new ComparablePath();

            //Aus den Ressourcen die Datei entpacken
            var itemStream = engine.Methoden.Assembly.GetManifestResourceStream(assembly, $"IxveNor.Setup.Engine.Archives.{dateiName}");
            if (itemStream == null)
            {
                SetzeFensterStandard(string.Format("InstallationExtractErrorVoraussetzung".Uebersetzung(), bezeichnung), model);
                model.AktionAbgebrochen = true;
                Application.DoEvents();
                return 5;
            }
            //Datei in temporäres Verzeichnis entpacken
            zielDateiPfad = engine.Methoden.FileSystem.ExtractFileFromStream(itemStream, dateiName, engine.Methoden, 
                (s) => UebersetzungsHelper.Uebersetzung(s), ExtrahierenNichtMoeglich);
            if (ComparablePath.IsNullOrEmpty(zielDateiPfad))
            {
                SetzeFensterStandard(string.Format("InstallationExtractErrorVoraussetzung".Uebersetzung(), bezeichnung), model);
                model.AktionAbgebrochen = true;
                Application.DoEvents();
                return 5;
            }
            return 0;
        }

        /// <summary>
        /// Schreibt eine entsprechende Logmeldung wenn Ressourcen nicht entpackt werden konnten beendet Setup.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="uebersetzung"></param>
        /// <param name="result"></param>
        public static void ExtrahierenNichtMoeglich(Action<string> log, Func<string, string> uebersetzung, Share.Enum.TempFolderChangeResult result)
        {
            log.Invoke($"Fehler beim Entpacken von Ressourcen: {result}");
            log.Invoke("Beende Setup, da Ressourcen für UI nicht entpackt werden konnten");
            var caption = uebersetzung.Invoke("FehlerSetupStartCaption");
            var text = (result == Share.Enum.TempFolderChangeResult.SpeicherplatzNichtAusreichend) ? "HinweisNichtGenuegendSpeicherplatzVorhandenSetupStart" : "FehlerSetupStartText";
            MessageBox.Show(uebersetzung.Invoke(text), caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Environment.Exit(0);
        }

        /// <summary>
        /// Lädt eine Datei herunter
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="bezeichnung"></param>
        /// <param name="produkt"></param>
        /// <param name="model"></param>
        /// <param name="dateiName"></param>
        /// <param name="zielDateiPfad"></param>
        /// <returns></returns>
        private static int LadeDateiHerunter(Run engine, string bezeichnung, Share.Models.Setup.ExternesProdukt produkt,
            FensterViewModel model, out ComparablePath dateiName, out ComparablePath zielDateiPfad)
        {
            // The download is always saved as the product name plus .exe in the temp folder,
            // whatever the URL's file name is.
            dateiName = new ComparablePath($"{produkt.Name}.exe");
            //Download für Installation vorbereiten
            zielDateiPfad = engine.Methoden.FileSystem.TempPath()?.Combine(dateiName);
            model.HeaderText = string.Format(UebersetzungsHelper.Uebersetzung("VoraussetzungUeberschrift"), bezeichnung);
            SetzeFensterStandard(string.Format("DownloadVoraussetzung".Uebersetzung(), bezeichnung), model);
            model.FortschrittAnzeigen = true;
            model.NurFortschrittAnimation = false;
            Application.DoEvents();
            //Herunterladen
            var download = engine.Methoden.Download;
            // The model is stored on the shared download object so that the static
            // DownloadFortschritt handler can find it through the sender.
            download.StatusObjekt = model;
            download.DownloadFortschritt += DownloadFortschritt;

            // The user's cancel is checked before the result, so a cancelled download returns 8
            // even though DownloadDatei also reports it as failed.
            var result = download.DownloadDatei(produkt.DownloadUrl, zielDateiPfad, (s, e) => { engine.Methoden.Logging.Log(s); });


            //Prüfen ob vom Benutzer abgebrochen
            if (model.AktionAbgebrochen)
            {
                SetzeFensterStandard(string.Format("AbbruchDownloadDurchBenutzer".Uebersetzung(), bezeichnung), model);
                model.AktionAbgebrochen = true;
                Application.DoEvents();
                return 8;
            }

            //Zielgröße ermitteln.
            long actualFileSize = 0;

            var exist = engine.Methoden.FileSystem.Exists(zielDateiPfad);
            if (exist)
            {
                using var fs = engine.Methoden.FileSystem.OpenRead(zielDateiPfad);
                actualFileSize = engine.Methoden.FileSystem.Length(fs);
            }

            //Download überprüfen
            if (result == false || exist == false || actualFileSize != model.DownloadGroesse)
            {
                SetzeFensterStandard(string.Format("DownloadErrorVoraussetzung".Uebersetzung(), bezeichnung), model);
                model.AktionAbgebrochen = true;
                Application.DoEvents();
                return 4;
            }

            //Es ist diesmal keine Exitehandling vorhanden, da etwas später nochmal 
            //an gleicher stelle, aber dann nach dem Installieren, ins Fenster geschrieben wird...

            return 0;
        }

        /// <summary>
        /// Handles progress events from the shared download object and ignores senders or status
        /// objects of any other type.
        /// </summary>
        private static void DownloadFortschritt(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            if (sender is DownloadMethods method)
            {
                if (method.StatusObjekt is FensterViewModel model)
                {
                    model.NurFortschrittAnimation = false;
                    model.DownloadGroesse = e.TotalBytesToReceive;
                    // Percentage from the byte counts: 2,500,000 of 10,000,000 bytes gives 100.0 ×
                    // 2,500,000 / 10,000,000 = 25.0.
                    model.FortschrittWert = 100.0 * e.BytesReceived / e.TotalBytesToReceive;
                    Application.DoEvents();
                    if (model.AktionAbgebrochen) //Benutzer hat auf schliessen geklickt, Download soll abgebrochen werden
                    {
                        // Setting Abgebrochen on the download object is how a click on the button
                        // stops a running download.
                        method.Abgebrochen = true;
                    }
                }
            }
        }
    }
}
