/*
 * Shows the running programs that block the installation and checks again once per second until
 * none remain. The constructor builds entries from the given process names and starts a dispatcher
 * timer. Each tick asks the detection helper for open processes of the packages to install, using
 * the install and AppData paths, replaces the list and raises change notices. Dispose stops the
 * timer, which otherwise keeps ticking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using IxveNor.Setup.Share.Models.Setup;
using IxveNor.Setup.Ui.Controls.Helper;
using IxveNor.Setup.Ui.Helper;
using IxveNor.Setup.Ui.Models;

namespace IxveNor.Setup.Ui.ViewModels
{
    public class OffeneProgrammeSchliessenViewModel : ViewModelBase, IDisposable
    {
        private DispatcherTimer DispatcherTimer { get; set; }

        public OffeneProgrammeSchliessenViewModel(Engine engine, List<string> offeneProzesse) : base(engine)
        {
            engine.Methoden.Logging.Log("Öffne 'Offene Programme Schliessen'");
            DispatcherTimer = new DispatcherTimer();
            DispatcherTimer.Tick += DispatcherTimerTick;
            // Ticks run on the dispatcher thread, so the detection call and list replacement
            // happen there.
            DispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            SetPropertyChanged(nameof(OffeneProcesse));
            OffeneProcesse = offeneProzesse
                .Select(ErzeugeModel)
                .ToList();
            DispatcherTimer?.Start();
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
                // Stopping before dropping the reference ends the ticks.
                DispatcherTimer.Stop();
                DispatcherTimer = null;
            }
        }

        public List<OffeneProcessEintragViewModel> OffeneProcesse { get; private set; }

        /// <summary>
        /// A null or empty list both give true; any entry blocks continuing.
        /// </summary>
        public bool WeiterMoeglich => OffeneProcesse?.Any() != true;

        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            var offeneProgramme = OffeneProcessErkennungsHelper.HoleListeOffenerProcesseVonZuInstallierendenProgramme(
            Engine.Packages, Engine.Installationsoptionen.Installationspfad, Engine.Installationsoptionen.AppDataPfad);
            if (offeneProgramme.Any())
            {
                OffeneProcesse = offeneProgramme
                    .Select(ErzeugeModel)
                    .ToList();
                SetPropertyChanged(nameof(OffeneProcesse));
            }
            else
            {
                // An empty list replaces the old one; WeiterMoeglich is raised only here, once
                // nothing blocks installation any more.
                OffeneProcesse = new List<OffeneProcessEintragViewModel>();
                SetPropertyChanged(nameof(OffeneProcesse));
                SetPropertyChanged(nameof(WeiterMoeglich));
            }
        }

        private OffeneProcessEintragViewModel ErzeugeModel(string name)
        {
            // The process name is matched against the translated display name of each package, and
            // only packages with a setup icon match.
            var progamm = PackageHelper.ZuInstallieren(Engine.Packages, true)
                .FirstOrDefault(x => UebersetzungsHelper.HoleAnzeigename(x.Id) == name && !ComparablePath.IsNullOrEmpty(x.SetupIcon));

            // With no match the empty path is passed on to the icon helper.
            var iconPath = new ComparablePath();
            string anzeigeName = null;

            if (progamm != null)
            {
                iconPath = progamm.SetupIcon;
                anzeigeName = name;
            }

            return new OffeneProcessEintragViewModel
            {
                Anzeigename = string.IsNullOrEmpty(anzeigeName) ? name : anzeigeName,
                IconName = name,
                Icon = IconHelper.HoleKomponentenIcon(Engine.Icons, iconPath)
            };
        }
    }

    public class OffeneProcessEintragViewModel
    {
        public string Anzeigename { get; set; }

        public string IconName { get; set; }

        public BitmapImage Icon { get; set; }
    }
}
