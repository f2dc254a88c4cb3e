/*
 * Builds the list of existing installations the user can pick. Outside uninstall, entries are
 * filtered: a single-installation setup shows only single installations with the same name, and a
 * suite setup shows only installations that are not single installations. Each installation
 * becomes a SuiteEintragViewModel whose switch request is passed on through this class's
 * WechsleSuiteEvent. One-time installations are appended only on uninstall, and the last entry in
 * the list is flagged.
 */
using System.Collections.Generic;
using System.Linq;
using IxveNor.Setup.Share.Enum;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Packages.Instanzen;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Models;
using IxveNor.Setup.Ui.Controls.SlListBox.Interface;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;

namespace IxveNor.Setup.Ui.ViewModels
{
    public class InstallationsauswahlViewModel : ViewModelBase
    {
        public delegate void WechsleSuiteEventHandler(ComparablePath instanzInstallationsPfad, string instanznummer);

        /// <summary>
        /// Raised when any entry asks to switch, carrying that entry's installation path and
        /// instance number.
        /// </summary>
        public event WechsleSuiteEventHandler WechsleSuiteEvent;

        public InstallationsauswahlViewModel(Engine engine)
            : base(engine)
        {
            var installationen = new List<ISlListBoxItemViewModel>();

            foreach (var installation in engine.VorhandeneInstallationen)
            {
                // Example: for a single-installation setup named "A", an existing single
                // installation "B" and a suite installation are both skipped; on uninstall nothing
                // is filtered.
                if (Engine.LaunchAction != LaunchAction.Uninstall)
                {
                    if (engine.Setupinformationen.IstEinzelInstallation)
                    {
                        if (!installation.IstEinzelInstallation)
                        {
                            continue;
                        }
                        if (engine.Setupinformationen.EinzelInstallationsName != installation.EinzelInstallationsName)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (installation.IstEinzelInstallation)
                        {
                            continue;
                        }
                    }
                }

                var eintrag = new SuiteEintragViewModel(installation, engine.AnzeigeKultur, HoleNamenFuerPackagesBeiSprachwechsel);
                eintrag.WechsleSuiteEvent += WechsleSuite;

                if (Engine.LaunchAction != LaunchAction.Uninstall)
                {
                    // In a single-installation setup where a same-named installation exists that
                    // is not a suite of an old installation, entries that do belong to an old
                    // installation's suite cannot be switched to. All other cases are left to
                    // IstSuiteWechselMoeglich.
                    if (engine.Setupinformationen.IstEinzelInstallation &&
                        (engine.VorhandeneInstallationen?.Exists(x => x.EinzelInstallationsName == engine.Setupinformationen.EinzelInstallationsName &&
                                                                      !x.IstSuiteZuEinerAltenInstallation) ?? false) &&
                        installation.IstSuiteZuEinerAltenInstallation)
                    {
                        eintrag.ZuSuiteWechselnMoeglich = false;
                    }
                    else
                    {
                        eintrag.ZuSuiteWechselnMoeglich =
                            VorhandeneInstallationenHelper.IstSuiteWechselMoeglich(installation,
                                engine.Setupinformationen.Sprachversion,
                                engine.LaunchAction);
                    }
                }
                else
                {
                    eintrag.ZuSuiteWechselnMoeglich = VorhandeneInstallationenHelper.IstSuiteWechselMoeglich(installation,
                        engine.Setupinformationen.Sprachversion,
                        engine.LaunchAction);
                }

                installationen.Add(eintrag);
            }

            var einmaligeInstallationen = new List<ISlListBoxItemViewModel>();

            foreach (var installation in engine.VorhandeneEinmaligeInstallationen)
            {
                if (Engine.LaunchAction != LaunchAction.Uninstall)
                {
                    if (engine.Setupinformationen.IstEinzelInstallation)
                    {
                        if (!installation.IstEinzelInstallation)
                        {
                            continue;
                        }
                        if (engine.Setupinformationen.EinzelInstallationsName != installation.EinzelInstallationsName)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (installation.IstEinzelInstallation)
                        {
                            continue;
                        }
                    }
                }

                // One-time installations can always be switched to.
                var eintrag = new SuiteEintragViewModel(installation, engine.AnzeigeKultur, HoleNamenFuerPackagesBeiSprachwechsel) { ZuSuiteWechselnMoeglich = true };
                eintrag.WechsleSuiteEvent += WechsleSuite;

                einmaligeInstallationen.Add(eintrag);
            }

            // InstanzenListe refers to the same list object, so the additions below also extend
            // installationen.
            InstanzenListe = installationen;

            // Only on uninstall are the one-time entries appended after the regular ones;
            // otherwise they are built and subscribed but not listed.
            foreach (var item in einmaligeInstallationen)
            {
                if (item is SuiteEintragViewModel && Engine.LaunchAction == LaunchAction.Uninstall)
                {
                    InstanzenListe.Add(item);
                }
            }

            // The guard is needed because Last() throws on an empty list.
            if (InstanzenListe.Any())
            {
                InstanzenListe.Last().IstLetztesElement = true;
            }
        }

        public List<ISlListBoxItemViewModel> InstanzenListe { get; set; }

        private void WechsleSuite(ComparablePath instanzInstallationsPfad, string instanznummer)
        {
            WechsleSuiteEvent?.Invoke(instanzInstallationsPfad, instanznummer);
        }

        /// <summary>
        /// Passed to every entry so package names are mapped to the current language version,
        /// identified by its Kuerzel.
        /// </summary>
        private string HoleNamenFuerPackagesBeiSprachwechsel(string packageName)
        {
            return PackageHelper.HoleSprachwechselPackageName(packageName, Engine.Setupinformationen.Sprachversion.Kuerzel);
        }
    }
}
