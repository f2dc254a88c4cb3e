/*
 * Tests two parts of the setup UI layer: a SetupLogger subclass whose protocol entries are fed
 * into a TranslatableTextCollection, and InstallationSelectionViewModel, which builds display
 * texts from an InstallationInformation and the setup's package settings. The logger test adds
 * entries from the test thread and from a worker thread. It then pumps the WPF dispatcher so
 * queued entries arrive, and re-translates the collection to show that each entry's text is built
 * again from its lambda. The view-model tests check the texts, which installations are offered,
 * the select command and the property-change notifications after a language change.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using Xunit;
using KeyValuePair = IxveNor.Setup.Models.XML.KeyValuePair;

namespace IxveNor.Tests.Setup.Controls
{
    public class SetupControlsTests
    {
        /// <summary>
        /// Keeps entries out of any real log: CreateLogger returns NullLogger.Instance, and the
        /// base gets null for its logging directory, which this override ignores.
        /// </summary>
        private class ProtocolLogger : SetupLogger
        {
            public ProtocolLogger() : base(null) { }

            protected override ILogger CreateLogger(IComparablePath loggingDirectory) => NullLogger.Instance;
        }

        [Fact]
        public void ProtocolEntriesReachThePageLogAndAreBuiltAgainOnReTranslate()
        {
            var log = new TranslatableTextCollection();
            var logger = new ProtocolLogger();
            // Hands the collection's Add to the logger, so each protocol entry that is shown on
            // the page goes into log.
            logger.SetAddProtocoll(log.Add);
            var language = "Deutsch";

            // The text is a lambda over the captured language variable, so it is evaluated again
            // on re-translation; setting language to English below changes this entry.
            logger.LogProtocoll(() => "Beginne Installation " + language);
            // Passing true keeps this entry out of log: it appears only in GetUserProtocoll, which
            // is why log ends with two entries while the protocol holds three.
            logger.LogProtocoll(() => "Nur im Protokoll", true);
            // An entry from a worker thread waits for the thread that owns the log.
            var worker = new Thread(() => logger.LogProtocoll(() => "Fertig"));
            worker.Start();
            worker.Join();
            // After Join only the first entry is in log; the worker's entry is added only once
            // this thread's dispatcher works through its queue.
            Assert.Single(log);
            // Pumps the dispatcher: the Background operation queued here runs after work already
            // queued at the same or a higher priority, then ends the frame so PushFrame returns
            // with the worker's entry added.
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
            language = "English";
            log.ReTranslate();

            Assert.Equal(new[] { "Beginne Installation English", "Fertig" }, log);
            Assert.Equal(3, logger.GetUserProtocoll().Count);
            // Shuts down the dispatcher that Dispatcher.CurrentDispatcher created for this test
            // thread.
            Dispatcher.CurrentDispatcher.InvokeShutdown();
        }

        [Fact]
        public void InstallationSelectionShowsTheInstallationAndSelectsIt()
        {
            // With the runtime localization set to de-DE, package names are looked up under that
            // key in DisplayNames.
            var runtime = new RuntimeInformations(null, "Deutsch-DE");
            runtime.SetLocalization("Deutsch-DE", "de-DE");
            var setup = new InstallerSetup
            {
                LanguageSettings = new LanguageSettings { Kuerzel = "DE", ConvertableTo = "CH" },
                Packages = new List<PackageSettings>
                {
                    new PackageSettings { Type = "Finanz", Configuration = new PackageConfiguration { DisplayNames = new List<KeyValuePair> { new KeyValuePair { Key = "de-DE", Value = "Finanzbuchhaltung" } } } }
                }
            };
            // A legacy server and workplace installation localized for AT; Intern leaves IsVisible
            // at its default and so is missing from PackageInformations.
            var installation = new InstallationInformation
            {
                VersionString = "24.1.3.1200", IsServerInstallation = true, IsWorkplaceInstallation = true, Localization = "AT", IsLegacyInstallation = true,
                Packages = new List<PackageInfo>
                {
                    new PackageInfo { Id = "Finanz", VersionString = "24.1.3", IsInstalled = true, IsVisible = true },
                    new PackageInfo { Id = "Lohn", VersionString = "24.1.3", IsInstalled = true, IsVisible = true },
                    new PackageInfo { Id = "Intern", IsInstalled = true }
                }
            };
            object selected = null;
            var changed = new List<string>();
            // The relay command stores whatever SelectCommand is executed with, so the test can
            // check that it is the installation.
            var viewModel = new InstallationSelectionViewModel(setup, installation, new RelayCommand(o => selected = o), true, runtime);
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The four-part VersionString 24.1.3.1200 is shown as 24.1.3, and the two installation
            // flags together give Server + Arbeitsplatz.
            Assert.Equal("IxveNor Installation 24.1.3 (Server + Arbeitsplatz)", viewModel.DisplayText);
            Assert.Equal("Installationsart: Server + Arbeitsplatzinstallation", viewModel.InstallationType);
            // Finanz takes its German display name from the setup; Lohn has no package settings
            // and is listed by its Id.
            Assert.Equal(new[] { "   - Finanzbuchhaltung 24.1.3", "   - Lohn 24.1.3" }, viewModel.PackageInformations);
            // A legacy installation is offered only in the setup's language or the one it converts to.
            Assert.False(viewModel.IsEnabled);
            // IsEnabled is read from the installation each time it is asked for, so setting
            // Localization to CH, the setup's ConvertableTo, enables it without a new view model.
            installation.Localization = "CH";
            Assert.True(viewModel.IsEnabled);

            viewModel.SelectCommand.Execute(installation);
            viewModel.OnLanguageChanged();

            Assert.Same(installation, selected);
            // Executing SelectCommand raises no PropertyChanged; OnLanguageChanged raises these
            // three names in this order.
            Assert.Equal(new[] { "AlternativeName", "DisplayText", "PackageInformations" }, changed);
        }

        [Fact]
        public void InstallationSelectionShowsAProductInstallationWithoutANameInTheLanguage()
        {
            var runtime = new RuntimeInformations(null, "Deutsch-DE");
            runtime.SetLocalization("Deutsch-DE", "de-DE");
            var setup = new InstallerSetup
            {
                Packages = new List<PackageSettings>
                {
                    new PackageSettings
                    {
                        Type = "Lohn",
                        Configuration = new PackageConfiguration { IndependentProduct = new IndependentProduct { Name = "Lohn" }, DisplayNames = new List<KeyValuePair> { new KeyValuePair { Key = "fr-CH", Value = "Salaires" } } }
                    }
                }
            };
            // The only package has a display name in fr-CH alone and none in de-DE; the view model
            // must still build DisplayText with the version in it.
            var installation = new InstallationInformation { VersionString = "24.1.3.1200", IsSingleInstanceInstallation = true, NameOfSingleInstanceInstallation = "Lohn", Packages = new List<PackageInfo>() };

            var viewModel = new InstallationSelectionViewModel(setup, installation, new RelayCommand(o => { }), true, runtime);

            Assert.Contains("24.1.3", viewModel.DisplayText);
        }
    }
}
