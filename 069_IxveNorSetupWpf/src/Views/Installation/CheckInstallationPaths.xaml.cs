/*
 * On load, asks the view model to check the installation paths and, when the check passes, tries
 * to create them right away. It then navigates on the outcome. If creation succeeds, it goes to
 * the licence page. A blocking error shows a message and returns to the installation options.
 * Otherwise the user is asked whether to install anyway: Yes creates the paths, if that was not
 * yet tried, and goes to the licence page; any other answer returns to the options.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Wpf.Views.Installation;

/// <summary>
/// Interaktionslogik für CheckInstallationPaths.xaml
/// </summary>
public partial class CheckInstallationPaths : UserControl
{
    public CheckInstallationPaths()
    {
        App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(CheckInstallationPaths));
        InitializeComponent();
        Loaded += async (s, e) =>
        {
            if (DataContext is CheckInstallationPathsViewModel vm)
            {
                // Records that creation was already attempted, so a later Yes does not call
                // CreateInstallationPaths a second time.
                var tryCreateInstallationPaths = false;
                // Message from the check is the default text for the later dialogs; a failed
                // creation below replaces it.
                var (CheckedPaths, ErrorForInstallation, Paths, Message) = await vm.CheckInstallationPaths();
                if (CheckedPaths)
                {
                    // On partial failure, Message lists the uncreated paths. One path uses the
                    // singular text; several are joined with ", ", so two paths A and B read "A,
                    // B".
                    var(Done, NotCreatedPaths) = await vm.CreateInstallationPaths(Paths);
                    tryCreateInstallationPaths = true;
                    if (Done)
                    {
                        //alles fertsch
                        App.NavigateTo<LicenceViewModel>();
                        return;
                    }
                    else
                    {
                        //nicht alle Verzeichnisse wurden angelegt...
                        Message = NotCreatedPaths.Count == 1
                            ? Uebersetzung.FormatTT("Fehler beim anlegen des Verzeichnisses: {0}", NotCreatedPaths.First())
                            : Uebersetzung.FormatTT("Fehler beim anlegen der Verzeichnisse: {0}",
                                String.Join(", ", NotCreatedPaths));
                    }
                }

                // Tested after the creation attempt, so a blocking error wins over asking the
                // user, whichever message applies.
                if (ErrorForInstallation)
                {
                    await vm.ShowInstallationNotPossible(Message);
                    App.NavigateTo<InstallationOptionsViewModel>();
                    return;
                }

                // The question is appended after a CRLF, so it appears on its own line below the
                // problem text.
                var message = Message + "\r\n" + Uebersetzung.TT("Soll die Installation trotzdem ausgeführt werden?");
                var result = await vm.AskUserIfInstallationInSpiteOfErrors(message);
                if (result == MessageBoxResult.Yes)
                {
                    // Reached without creation only when the check did not pass earlier.
                    if (!tryCreateInstallationPaths)
                    {
                        await vm.CreateInstallationPaths(Paths);
                    }

                    App.NavigateTo<LicenceViewModel>();
                    return;
                }

                // Any answer other than Yes, such as No or closing the box, returns to the
                // options.
                App.NavigateTo<InstallationOptionsViewModel>();
            }
        };
    }
}
