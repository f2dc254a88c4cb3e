/*
 * Checks that Back on the setup type page of a first installation leads to the start page.
 * NavigationRecorder only records the page types passed to NavigateTo; its other members throw
 * NotSupportedException, so a test that reaches them fails.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging.Abstractions;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Models.Runtime.Installer;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.ViewModels.Pages;
using Xunit;

namespace IxveNor.Tests.Setup.Wpf
{
    public class InstallerNavigationTests
    {
        /// <summary>
        /// Stands in for the app's AppManager, whose main window view model needs the WPF App.
        /// </summary>
        private class NavigationRecorder : IAppManager
        {
            /// <summary>
            /// Calls are kept in order, so comparing the whole list also checks how many
            /// navigations happened.
            /// </summary>
            public List<Type> Pages { get; } = new List<Type>();

            public void NavigateTo<T>() where T : BaseViewModel => Pages.Add(typeof(T));

            public void NavigateToPreviousView() => throw new NotSupportedException();

            public void CanCloseApp(bool canCloseApp) => throw new NotSupportedException();
        }

        [Fact]
        public void BackOnTheSetupTypeOfAFirstInstallationGoesToTheStartPage()
        {
            var appManager = new NavigationRecorder();
            // No installation found: the installation choice skipped itself.
            var configuration = new SetupRuntimeConfiguration(NullLogger.Instance, null, null, null, null, null, null, null, null, null);

            // Back is expected to record exactly one navigation, to StartPageViewModel, and
            // nothing else.
            new SetupTypeViewModel(appManager, NullLogger.Instance, configuration).BackCommand.Execute(null);

            Assert.Equal(new[] { typeof(StartPageViewModel) }, appManager.Pages);
        }
    }
}
