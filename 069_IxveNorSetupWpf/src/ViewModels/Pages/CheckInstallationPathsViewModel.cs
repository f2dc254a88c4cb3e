/*
 * Validates the target folders of an installation before any files are written, and creates the
 * folders that are missing. CheckInstallationPaths runs each non-static path through syntax, root,
 * overlap, permission and disk-space checks. It stops at the first failure and returns one
 * translated message plus the paths that do not exist yet. For an update it also checks that there
 * is room for a backup where the setup runs from. CreateInstallationPaths takes the returned list
 * and creates the folders, and the two message-box methods present an error either as final or as
 * a yes/no question.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Translation.Text;
using System.IO;
using System.Windows;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class CheckInstallationPathsViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }

        private ILogger Logger { get; }

        private IFileSystemManager FileSystemManager { get; }

        private IRuntimeInformations RuntimeInformations { get; }

        private IMessageBoxManager MessageBoxManager { get; }

        private IAppManager AppManager { get; }

        public CheckInstallationPathsViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration, IFileSystemManager fileSystemManager, IRuntimeInformations runtimeInformations, 
            IMessageBoxManager messageBoxManager)
        {
            this.RuntimeConfiguration = configuration;
            this.Logger = logger;
            this.FileSystemManager = fileSystemManager;
            this.RuntimeInformations = runtimeInformations;
            this.MessageBoxManager = messageBoxManager;
            this.AppManager = appManager;
        }


        /// <summary>
        /// Tries every path even after a failure, so the returned list holds all folders that could
        /// not be created, in normalized form. The flag is true only when that list is empty, which
        /// includes an empty input.
        /// </summary>
        public async Task<(bool, List<string>)> CreateInstallationPaths(List<string> createPaths)
        {
            Logger.LogDebug("Erzeuge Installationspfade...");
            var errorPaths = new List<string>();
            foreach (var path in createPaths.Select(x => new ComparablePath(x)))
            {
                if (!await this.FileSystemManager.DirectoryCreateAsync(path))
                {
                    errorPaths.Add(path.NormalizedPath);
                }
            }

            return (!errorPaths.Any(), errorPaths);
        }

        /// <summary>
        /// Shows the error with a single OK button and returns true whatever the user does.
        /// </summary>
        public async Task<bool> ShowInstallationNotPossible(string error)
        {
            await MessageBoxManager.Show(error, Uebersetzung.TT("Installation nicht möglich"),
                MessageBoxButton.OK,
                MessageBoxImage.Error, MessageBoxResult.OK);
            return true;
        }

        /// <summary>
        /// Asks with Yes/No buttons and No as the default. The caller gets the raw button result
        /// and decides for itself.
        /// </summary>
        public async Task<MessageBoxResult> AskUserIfInstallationInSpiteOfErrors(string error)
        {
            var result = await MessageBoxManager.Show(error, Uebersetzung.TT("Fehler bei der Prüfung für die Installation"),
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, 250);

            return result;
        }

        /// <summary>
        /// Returns (no error, error blocks installation, folders to create, message). The first
        /// item comes only from whether the message is empty. The second is set only by the overlap
        /// check against other installations.
        /// </summary>
        public async Task<(bool, bool, List<string> createInstallationPaths, string error)> CheckInstallationPaths()
        {
            var error = string.Empty;
            var errorPreventsInstallation = false;
            var createInstallationPaths = new List<string>();
            Logger.LogInformation("Prüfe die Installationspfade");
            try
            {
                // Paths of installations already registered; a new installation's paths are
                // compared against them inside the loop.
                var otherInstallationPaths = RuntimeConfiguration.GetInstallations().Select(x => x.Installationspath);
                var installationPaths = RuntimeConfiguration.GetInstallationOptions()
                    .InstallationsPath;

                var singleInstancePackages = RuntimeConfiguration.GetSinglePackageInstallations();
                // Paths whose product name matches the id of a single-instance package. They count
                // as occupied for a new installation and are left out when the update's main path
                // is picked.
                var singleInstanceInstallationPaths = installationPaths.Where(x => singleInstancePackages.Any(y => y.Id == x.ProductName));
                // Without stored installation information this run is a new installation. That
                // turns on the overlap and space checks inside the loop and turns off the backup
                // check after it.
                var newInstallation = RuntimeConfiguration.GetInstallationInformation() == null;

                // Static paths are skipped entirely. Each failing check below sets the error and
                // leaves the loop with break, so later paths are not checked and the list of
                // folders to create stays partial once an error is found.
                foreach (var path in installationPaths.Where(x => !x.IsStatic))
                {
                    Logger.LogInformation("Prüfe Pfad: '{path}'", path.Path);
                    // IsValidPath writes its message straight into error, so breaking here returns
                    // that message.
                    if (!this.IsValidPath(path, out error))
                    {
                        break;
                    }

                    var comparablePath = new ComparablePath(path.Path);
                    // The root of the path, as FileSystemManager determines it, must exist before
                    // the overlap, permission and space checks run.
                    var rootPath = this.FileSystemManager.DirectoryRoot(comparablePath);
                    Logger.LogInformation("Prüfe ob das Rootverzeichnis ({root}) existiert.", rootPath);
                    if (!this.FileSystemManager.PathExists(rootPath))
                    {
                        error =
                            Uebersetzung.TT(
                                "Das angegebene Laufwerk bzw. der UNC-Pfad existiert nicht oder es kann nicht darauf zugegriffen werden. Wählen Sie bitte einen anderen Ordner.");

                        Logger.LogError("Das Rootverzeichnis existiert nicht.");
                        break;
                    }

                    if (newInstallation)
                    {
                        Logger.LogInformation("Prüfe ob Pfadüberlappungen mit anderen Installationen exisitieren.");
                        // A path equal, after normalization, to another installation's path or to
                        // a single-instance package's path is rejected. Only this case marks the
                        // error as one that prevents installation.
                        var normalizedPath = comparablePath.NormalizePath();
                        if (otherInstallationPaths.Any(x => x.NormalizePath().IsEqual(normalizedPath)) ||
                            singleInstanceInstallationPaths.Any(x => new ComparablePath(x.Path).IsEqual(normalizedPath)))
                        {
                            errorPreventsInstallation = true;
                            error =
                                Uebersetzung.TT(
                                    "Bitte wählen Sie ein anderes Zielverzeichnis aus. Das aktuell ausgewählte Verzeichnis wird von einer anderen IxveNor Installation verwendet.");
                        }


                        // The error can only be non-empty here when the overlap test just above
                        // set it, because every earlier failure has already left the loop.
                        if (!string.IsNullOrEmpty(error))
                        {
                            break;
                        }
                    }

                    Logger.LogInformation("Prüfe ob Schreibzugriff erlaubt ist.");
                    // Any result other than None ends the loop. The switch only turns known
                    // results into a translated message naming the path, and
                    // SpaceCouldNotBeDetermined sets no message.
                    var rightsCheck = await this.FileSystemManager.CheckRightsAsync(comparablePath);
                    switch (rightsCheck)
                    {
                        case FileSystemRightsError.DirectoryCreateNotPossible:
                            error = Uebersetzung.FormatTT("Das Verzeichnis '{0}' konnte nicht angelegt werden.",
                                path.Path);
                            break;
                        case FileSystemRightsError.FileCreateNotPossible:
                            error =
                                Uebersetzung.FormatTT(
                                    "Das Erzeugen von Dateien ist im Zielverzeichnis '{0}' nicht möglich.", path.Path);
                            break;
                        case FileSystemRightsError.FileWriteNotPossible:
                            error =
                                Uebersetzung.FormatTT(
                                    "Das Schreiben in Dateien ist im Zielverzeichnis '{0}' nicht möglich.", path.Path);
                            break;
                        case FileSystemRightsError.FileReadNotPossible:
                            error =
                                Uebersetzung.FormatTT(
                                    "Das Lesen von Dateien ist im Zielverzeichnis '{0}' nicht möglich.", path.Path);
                            break;
                        case FileSystemRightsError.FileDeleteNotPossible:
                            error =
                                Uebersetzung.FormatTT(
                                    "Das Löschen von Dateien ist im Zielverzeichnis '{0}' nicht möglich.", path.Path);
                            break;
                        case FileSystemRightsError.Undefined:
                            error = Uebersetzung.FormatTT("Unbekannter Fehler beim Testen der Dateirechte in '{0}'.",
                                path.Path);
                            break;
                        case FileSystemRightsError.SpaceCouldNotBeDetermined:
                            break;
                    }

                    if (rightsCheck != FileSystemRightsError.None)
                    {
                        Logger.LogDebug("Ergebnis: {rightsCheck}", rightsCheck);
                        break;
                    }
                    
                    // Disk space is checked only on the main path of a new installation, using the
                    // collected files of the packages being installed.
                    if (newInstallation && path.IsMainPath)
                    {
                        var collectedFiles = this.RuntimeConfiguration.GetSetupConfiguration().FileInformations;
                        Logger.LogInformation("Prüfe ob auf {path} genügend Speicherplatz vorhanden ist", path.Path);
                        var spaceCheck = await this.CheckEnoughSpaceOnDisk(comparablePath, collectedFiles);
                        switch (spaceCheck)
                        {
                            case FileSystemRightsError.NotEnoughSpace:
                                error = Uebersetzung.FormatTT(
                                    "Es ist nicht genügend Speicherplatz für die Installation nach '{0}' vorhanden.",
                                    path.Path);
                                break;
                            case FileSystemRightsError.SpaceCouldNotBeDetermined:
                                error = Uebersetzung.FormatTT(
                                    "Der verfügbare Speicherplatz in '{0}' konnte nicht ermittelt werden.",
                                    path.Path);
                                break;
                            default:
                                break;
                        }

                        if (spaceCheck != FileSystemRightsError.None)
                        {
                            Logger.LogError("Fehler bei der Speicherplatzprüfung: {spaceCheck}", spaceCheck);
                            break;
                        }
                    }

                    // Folders that pass every check but do not exist yet are collected for
                    // CreateInstallationPaths instead of being created here.
                    if (!this.FileSystemManager.PathExists(comparablePath))
                    {
                        createInstallationPaths.Add(path.Path);
                    }
                }

                // For an update, the backup size is measured from the main installation folder
                // that is not a single-instance path, and checked against the directory the setup
                // runs from. This block runs even when the loop ended with a break.
                if (!newInstallation)
                {
                    var updatePath = installationPaths.Where(x => !singleInstanceInstallationPaths.Contains(x)).First(x => x.IsMainPath)?.Path;
                    var checkPath = this.RuntimeInformations.GetExecutingDirectory();
                    Logger.LogInformation("Prüfe ob auf {updatePath} genügend Speicherplatz vorhanden ist", updatePath);
                    var spaceCheck = await this.CheckEnoughBackupSpaceOnDisk(updatePath, checkPath);
                    switch (spaceCheck)
                    {
                        case FileSystemRightsError.NotEnoughSpace:
                            error = Uebersetzung.TT("Es ist nicht genügend Speicherplatz für die Sicherung der Installation vorhanden.");
                            break;

                        case FileSystemRightsError.SpaceCouldNotBeDetermined:
                            error = Uebersetzung.FormatTT(
                                "Der verfügbare Speicherplatz für eine Sicherung der Installation nach '{0}' konnte nicht ermittelt werden.",
                                checkPath.NormalizedPath);
                            break;
                        default:
                            break;
                    }

                    // Nothing follows this check, so only the log entry is written and no break is
                    // needed.
                    if (spaceCheck != FileSystemRightsError.None)
                    {
                        Logger.LogError("Fehler bei der Speicherplatzprüfung: {spaceCheck}", spaceCheck);
                    }
                }
            }
            catch (Exception exception)
            {
                // A message already set by a check is kept. Only an exception that occurs before
                // any message was set gives the generic text pointing to the log.
                Logger.LogError(exception, "Fehler bei der Prüfung der benötigten Installationspfade");

                if (string.IsNullOrEmpty(error))
                {
                    error = "Allgemeiner Fehler bei der Prüfung der Installationspfade. Der genaue Fehler findet sich im Installationsprotokoll.";
                }
            }

            return (string.IsNullOrEmpty(error), errorPreventsInstallation, createInstallationPaths, error);
        }

        /// <summary>
        /// The backup size is the main installation folder minus its Setup subfolder. For example,
        /// 500 MB in total with 40 MB in Setup means 460 MB must be free at targetPath.
        /// </summary>
        private async Task<FileSystemRightsError> CheckEnoughBackupSpaceOnDisk(string updatePath, IComparablePath targetPath)
        {
            var neededSpace = await this.FileSystemManager.GetDirectorySize(updatePath);
            var setupSpace = await this.FileSystemManager.GetDirectorySize(Path.Combine(updatePath, "Setup"));

            neededSpace -= setupSpace;

            return await this.FileSystemManager.CheckSpaceAsync(targetPath, neededSpace);
        }

        /// <summary>
        /// Sums the sizes of all collected files that belong to at least one product type being
        /// installed. Each size is read from the last underscore-separated part of the file's hash,
        /// so "xyz_2048" counts 2048. A last part that is not a number makes long.Parse throw,
        /// which CheckInstallationPaths catches as a general error.
        /// </summary>
        private async Task<FileSystemRightsError> CheckEnoughSpaceOnDisk(IComparablePath comparablePath, List<IxveNor.Setup.Models.Installation.CollectedFile> fileInfos)
        {
            var productNames = RuntimeConfiguration.GetAllPackagesToInstall().Select(x => x.Type);
            var size = fileInfos
                .Where(x => x.ProductSettings.Any(y => productNames.Contains(y.Product)))
                .Sum(x => long.Parse(x.Hash.Split('_').Last()));
            return await this.FileSystemManager.CheckSpaceAsync(comparablePath, size);
        }


        /// <summary>
        /// Runs four checks in order and reports the first that fails. Error stays null when the
        /// path passes.
        /// </summary>
        private bool IsValidPath(IInstallationPath path, out string error)
        {
            error = null;
            var errorDefault = Uebersetzung.DoppelpunktTT("Sie müssen einen vollständigen Pfad mit einem Laufwerksbuchstaben angeben, z.B.") + Environment.NewLine + Environment.NewLine + @"C:\Beispiel" + Environment.NewLine + Environment.NewLine +
                               Uebersetzung.DoppelpunktTT("oder einen UNC-Pfad in der Form") + Environment.NewLine + Environment.NewLine + @"\\Server\Freigabe.";

            try
            {
                if (path.Path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != -1)
                {
                    error = Uebersetzung.DoppelpunktTT("Ordnernamen dürfen keine der folgenden Zeichen enthalten") + Environment.NewLine + Environment.NewLine +
                            new string(System.IO.Path.GetInvalidPathChars());
                    Logger.LogInformation("Der Pfad enthält ungültige Zeichen.");
                    return false;
                }
                else if (path.Path.Length > 260)
                {
                    error = Uebersetzung.TT("Der Ordnername/Pfad ist zu lang.");
                    Logger.LogInformation("Der Pfad ist zu lang.");
                    return false;
                }
                else if (Math.Abs(System.IO.Path.GetFullPath(path.Path).Length - path.Path.Length) > 1)
                {
                    Logger.LogInformation("Der Pfad ist ungültig.");
                    error = errorDefault;
                    return false;
                }
                else if (!System.IO.Path.IsPathRooted(path.Path))
                {
                    error = errorDefault;
                    Logger.LogInformation("Der Pfad ist nicht absolut.");
                    return false;
                }
            }
            catch (Exception e)
            {
                error = errorDefault;
                Logger.LogError(e, "Fehler bei der Pfadvalidierung");
                return false;
            }

            return true;

        }
    }
}
