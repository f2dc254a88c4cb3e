/*
 * Drives the uninstaller step that waits for open processes to close. When the setup configuration
 * has CheckOpenProcesses off, the constructor skips the step by navigating straight to
 * UninstallProcessViewModel. The commands lead back to UninstallProgramViewModel or on to
 * UninstallProcessViewModel. SearchOpenProcesses polls IOpenProcessesManager once a second, copies
 * each result into OpenProcesses, and returns once no process is found.
 */
using Microsoft.Extensions.Logging;

using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Uninstaller.Wpf.Manager;

using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class CheckOpenProcessesViewModel : BaseViewModel
    {
        #region fields 

        #endregion


        #region properties 
        private IRuntimeConfiguration RuntimeConfiguration { get;  }
        private ILogger Logger { get; }
        private IOpenProcessesManager OpenProcessesManager { get; }
        private IAppManager AppManager { get;  }
        /// <summary>
        /// Starts true, and it is set false only after a poll that finds processes.
        /// </summary>
        public bool Searching { get; set; } = true;
        public ObservableCollection<OpenProcessViewModel> OpenProcesses { get; } = new ObservableCollection<OpenProcessViewModel>();
        public bool Waiting { get; set; }
        #endregion

        #region ctor
        public CheckOpenProcessesViewModel(IAppManager appManager, ILogger logger, IRuntimeConfiguration configuration, IOpenProcessesManager openProcessesManager)
        {
            AppManager = appManager;
            RuntimeConfiguration = configuration;
            Logger = logger;
            OpenProcessesManager = openProcessesManager;
            // This navigation happens inside the constructor, before the two commands below are
            // assigned.
            if (!RuntimeConfiguration.GetSetupConfiguration().CheckOpenProcesses)
            {
                AppManager.NavigateTo<UninstallProcessViewModel>();
            }
            BackToOptions = new RelayCommand(o =>
            {
                AppManager.NavigateTo<UninstallProgramViewModel>();
            });
            GoToNextStep = new RelayCommand(o =>
            {
                AppManager.NavigateTo<UninstallProcessViewModel>();
            });
        }
        #endregion

        #region methods 
        public async Task<bool> SearchOpenProcesses()
        {
            bool firstTry = true;
            // Icons are read once and reused for every poll.
            var icons = RuntimeConfiguration.GetIcons();
            while (true)
            {
                var processes = await OpenProcessesManager.GetOpenProcesses();
                // The collection is rebuilt on each poll, so a process that has closed disappears
                // from it on the next pass.
                OpenProcesses.Clear();
                if (processes.Any())
                {
                    foreach (var process in processes)
                    {
                        OpenProcesses.Add(new OpenProcessViewModel
                        {
                            Name = process.Name,
                            IconName = process.IconName,
                            Icon = icons.GetBitmapWithPath(process.IconPath)
                        });
                    }
                }
                
                // If nothing is open on the first poll, the method returns at once, leaving
                // Searching true and Waiting false with no notifications raised.
                if (!OpenProcesses.Any() && firstTry)
                {
                    return true;
                }
                
                // Processes are logged only on the first pass, so the log lists what was open at
                // the start and not later changes.
                if (firstTry)
                {
                    Logger.LogDebug("Folgende offene Prozesse wurden gefunden");
                    foreach (var process in OpenProcesses)
                    {
                        Logger.LogDebug("  - {name}", process.Name);
                    }
                }
                
                firstTry = false;
                Searching = false;
                Waiting = true;
                // Searching and Waiting are plain auto-properties, so these explicit notifications
                // are what tell bindings about the new values.
                OnPropertyChanged(nameof(OpenProcesses));
                OnPropertyChanged(nameof(Searching));
                OnPropertyChanged(nameof(Waiting));
                // The loop ends only when a poll finds no processes and waits one second between
                // polls until then; both exit paths return true.
                if (!OpenProcesses.Any())
                {
                    break;
                }
                await Task.Delay(1000);
            }
            return true;


        }

        
        

        #endregion

        #region events 
        public ICommand BackToOptions { get; }
        public ICommand GoToNextStep { get; }

        #endregion

        #region eventhandling 

        #endregion

        #region commands 

        #endregion
    }
}
