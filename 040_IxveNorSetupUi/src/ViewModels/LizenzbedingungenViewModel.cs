/*
 * Builds the license-terms text for the setup as a panel of text pieces and clickable links, and
 * builds it afresh each time the getter is read. The constructor listens to the shared
 * localization dictionary, and a change of culture raises a change notice for LizenzText so that
 * the view reads it again in the new language. The getter chooses a translated template by whether
 * any package to install brings its own license file. It fills in the company name and cuts the
 * template at its placeholders into the text around the main license link and, if present, a
 * second link.
 */
using System;
using System.Linq;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Controls.TextWrapPanel;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;
using IxveNor.Setup.Ui.Properties;
using WPFLocalizeExtension.Engine;

namespace IxveNor.Setup.Ui.ViewModels
{
    public class LizenzbedingungenViewModel : ViewModelBase
    {
        public LizenzbedingungenViewModel(Engine engine) : base(engine)
        {
            engine.Methoden.Logging.Log("Öffne Lizenzbedingungen");
            // Only the notice is raised here; the new panel comes from the getter being read again
            // by its bindings.
            LocalizeDictionary.Instance.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Culture")
                {
                    SetPropertyChanged(nameof(LizenzText));
                }
            };
        }

        public TextWrapPanel LizenzText
        {
            get
            {
                // Der Firmenname muss zwar aus dem alternativeren Firmennamen kommen, allerdings muss das Programm rueckwaertskompatiblel bleiben
                string firmenname = Engine.Setupinformationen.Sprachversion.AlternativerFirmenname;
                if (string.IsNullOrEmpty(firmenname))
                {
                    // When no alternative name is set, the text of the first contact-bar line is
                    // used; with no lines at all the name becomes empty, so "{firmenname}" is
                    // simply removed.
                    firmenname = Engine.Setupinformationen.Sprachversion.KontaktLeiste.Zeilen.FirstOrDefault()?.Text ?? string.Empty;
                }

                string sprachversion = Engine.Setupinformationen.Sprachversion.Kuerzel;
                // Language code and culture are captured at build time and used later by the link
                // click; a culture change rebuilds the panel, so they stay current.
                var kultur = LocalizeDictionary.CurrentCulture;
                var lizenzPanel = new TextWrapPanel();

                // Only packages that name a license file count, and the file names and display
                // names below keep the order of this list.
                var zuInstallierendeProgramme = PackageHelper.ZuInstallieren(Engine.Packages, false).Where(x => !ComparablePath.IsNullOrEmpty(x.LizenzDateiName)).ToList();
                var weitereProduktLizenzDateiname = zuInstallierendeProgramme.Select(x => x.LizenzDateiName).ToList();
                var namenDerWeiterenProdukte = zuInstallierendeProgramme.Select(x => UebersetzungsHelper.HoleAnzeigename(x.Id)).ToList();
                // The template is cut at the main link placeholder, e.g. "A {ixveNorLizenzLink} B"
                // gives "A " and " B", between which the link is placed.
                var lizenzTexte = UebersetzungsHelper.Uebersetzung((zuInstallierendeProgramme.Any()) ? "LizenzAnzeigeTextMitWeitererLizenz" : "LizenzAnzeigeTextOhneWeitererLizenz").Replace("{firmenname}", firmenname).Split(new[] { "{ixveNorLizenzLink}" }, StringSplitOptions.None);
                var ersterTeil = lizenzTexte.First();
                var zweiterTeil = lizenzTexte.Last();
                lizenzPanel.AddText(ersterTeil);
                lizenzPanel.AddLink(UebersetzungsHelper.Uebersetzung("ixveNorLizenzLinkText"), (sender, args) =>
                {
                    // The "CH" language version picks French or Italian text by culture-name
                    // prefix and Swiss German otherwise (also for a null name); every other code
                    // shows the German text.
                    if (sprachversion == "CH")
                    {
                        if (kultur.Name?.StartsWith("fr") ?? false)
                        {
                            NotepadHelper.ShowMessage(Properties.Lizenzen.lizenzbedingungen_fr_CH, UebersetzungsHelper.Uebersetzung("ixveNorLizenzNotepadFensterTitel"));
                        }
                        else if (kultur.Name?.StartsWith("it") ?? false)
                        {
                            NotepadHelper.ShowMessage(Properties.Lizenzen.lizenzbedingungen_it_CH, UebersetzungsHelper.Uebersetzung("ixveNorLizenzNotepadFensterTitel"));
                        }
                        else
                        {
                            NotepadHelper.ShowMessage(Properties.Lizenzen.lizenzbedingungen_de_CH, UebersetzungsHelper.Uebersetzung("ixveNorLizenzNotepadFensterTitel"));
                        }
                    }
                    else
                    {
                        NotepadHelper.ShowMessage(Properties.Lizenzen.lizenzbedingungen_de_DE, UebersetzungsHelper.Uebersetzung("ixveNorLizenzNotepadFensterTitel"));
                    }
                });

                // Without further license files the rest of the template is appended unchanged and
                // the panel is complete.
                if (!weitereProduktLizenzDateiname.Any())
                {
                    lizenzPanel.AddText(zweiterTeil);
                    return lizenzPanel;
                }

                var textAnHauptLinkLizenzeAnFuegen = zweiterTeil.Split(new[] { "{weitererLizenzLink}" }, StringSplitOptions.None);
                var textVorWeitererLizenz = textAnHauptLinkLizenzeAnFuegen[0];
                // If the second placeholder is missing, nothing follows the second link.
                var textNachWeitererLizenz = textAnHauptLinkLizenzeAnFuegen.Length > 1 ? textAnHauptLinkLizenzeAnFuegen[1] : string.Empty;
                lizenzPanel.AddText(textVorWeitererLizenz);
                lizenzPanel.AddLink(UebersetzungsHelper.Uebersetzung("weitererLizenzLinkText"), (sender, args) =>
                {
                    try
                    {
                        // Only the first package's license file is sent, even when several have
                        // one; any exception is swallowed so the click cannot break the dialog.
                        Engine.SendMessage("OeffneLizenzdatei", weitereProduktLizenzDateiname.First());
                    }
                    catch
                    {
                        // ignored
                    }
                });
                // Product names are joined with a bare comma, e.g. "A,B".
                lizenzPanel.AddText(textNachWeitererLizenz.Replace("{weitererProduktname}", string.Join(",", namenDerWeiterenProdukte)));
                return lizenzPanel;
            }
        }
    }
}
