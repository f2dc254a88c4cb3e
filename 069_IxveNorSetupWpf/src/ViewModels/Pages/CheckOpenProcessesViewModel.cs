/*
 * Holds the installation back until the processes reported by OpenProcessesManager are closed. It
 * polls once per second and lists the current processes with their icons. The constructor skips
 * the page when the setup configuration turns the check off, and BackToOptions stops the polling
 * loop through WasCanceled.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
  public class CheckOpenProcessesViewModel : BaseViewModel
  {
    private ISetupRuntimeConfiguration RuntimeConfiguration { get; }

    private ILogger Logger { get; }

    private IOpenProcessesManager OpenProcessesManager { get; }

    /// <summary>
    /// Set only by BackToOptions and tested before each polling round, so the loop ends at most one
    /// round after cancelling.
    /// </summary>
    private bool WasCanceled { get; set; }
    public bool Searching { get; set; } = true;

    public ObservableCollection<OpenProcessViewModel> OpenProcesses { get; } = new ObservableCollection<OpenProcessViewModel>();

    public CheckOpenProcessesViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration, IOpenProcessesManager openProcessesManager)
    {
        RuntimeConfiguration = configuration;
        Logger = logger;

      OpenProcessesManager = openProcessesManager;
      // Navigates on at once when the check is turned off, while the commands below are still
      // created.
      if (!this.RuntimeConfiguration.GetSetupConfiguration().CheckOpenProcesses)
      {
        appManager.NavigateTo<InstallationProcessViewModel>();
      }

      this.BackToOptions = new RelayCommand(o =>
      {
        this.WasCanceled = true;
        appManager.NavigateTo<ProgramSelectorViewModel>();
      });
      this.GoToNextStep = new RelayCommand(o =>
        {
          appManager.NavigateTo<InstallationProcessViewModel>();
        });
    }

    public async Task<bool> SearchOpenProcesses()
    {
      // Returns true only if the first query finds nothing. Every other exit returns false: all
      // processes closed in a later round, or the user cancelled.
      var firstTry = true;
      var icons = this.RuntimeConfiguration.GetIcons();
        while (!this.WasCanceled)
      {

        var processesOpenProcesses = await OpenProcessesManager.GetOpenProcesses();

        // Rebuilds the collection from each fresh result, so processes that were closed disappear
        // from the list.
        this.OpenProcesses.Clear();
        if (processesOpenProcesses.Any())
        {
          foreach (var openProcess in processesOpenProcesses)
          {
            this.OpenProcesses.Add(new OpenProcessViewModel {Name = openProcess.Name, IconName = openProcess.IconName, Icon = icons.GetBitmapWithPath(openProcess.IconPath), Description = openProcess.Description});
          }
        }

        if (!this.OpenProcesses.Any() && firstTry)
        {
          return true;
        }

        if (firstTry)
        {
          this.Logger.LogDebug("Folgende offene Prozesse wurden gefunden");
          foreach (var openProcessViewModel in this.OpenProcesses)
          {
            this.Logger.LogDebug("  - {name}", openProcessViewModel.Name);
          }
        }

        // After the first round, Searching turns off and Waiting on. The explicit notifications
        // update the bound view.
        firstTry = false;
        this.Searching = false;
        this.Waiting = true;
        this.OnPropertyChanged(nameof(this.OpenProcesses));
        this.OnPropertyChanged(nameof(this.Searching));
        this.OnPropertyChanged(nameof(this.Waiting));
        // Leaves once every process has been closed; otherwise it waits a second and polls again.
        if (!this.OpenProcesses.Any())
        {
          break;
        }

        await Task.Delay(1000);
      }

      return false;
    }

    public bool Waiting { get; set; }

    public ICommand BackToOptions { get; }
    public ICommand GoToNextStep { get; }

  }
}
