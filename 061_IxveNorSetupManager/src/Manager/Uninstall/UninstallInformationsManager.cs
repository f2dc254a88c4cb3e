/*
 * Keeps the uninstall records for installed instances by passing each request to the
 * uninstallation LiteDb manager, keyed by instance number. Saving an installation writes its
 * record, its package settings, the icons and the last setup configuration in one awaited
 * sequence. The read methods return the stored data unchanged, and removal deletes an instance's
 * record and package settings.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Manager.Uninstall;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
 using System.Collections.Generic;
 using System.Threading.Tasks;

 namespace IxveNor.Setup.Manager.Manager.Uninstall;

 public class UninstallInformationsManager : IUninstallInformationsManager
 {
     private ILogger Logger { get; set; }

     private IFileSystemManager FileSystemManager { get; set; }

     private IUninstallationLiteDbManager UninstallationLiteDbManager { get; set; }

     public UninstallInformationsManager(
         ILogger logger,
         IFileSystemManager fileSystemManager,
         IUninstallationLiteDbManager uninstallationLiteDbManager
     )
     {
         this.Logger = logger;
         this.FileSystemManager = fileSystemManager;
         this.UninstallationLiteDbManager = uninstallationLiteDbManager;
     }

     /// <summary>
     /// Replaces the stored data for info.InstanceNumber and returns true once every awaited step
     /// finishes; an exception from any step ends the sequence, leaving the earlier steps applied.
     /// </summary>
     public async Task<bool> AddOrUpdateInstallation(SetupBase setupConfig, InstallationInformation info, IEnumerable<Icon> icons, IEnumerable<PackageSettings> packages)
     {
         // Deleting first means the following insert replaces any earlier record for the same
         // instance number.
         await this.UninstallationLiteDbManager
             .DeleteInstallation(info.InstanceNumber);
         await this.UninstallationLiteDbManager
             .InsertInstallation(
                 info
             );

         // Icons are added or updated, not deleted by instance, so icons stored by earlier calls
         // are kept.
         await this.UninstallationLiteDbManager
             .AddOrUpdateIcons(icons);

         // Old package settings for the instance are removed so the inserted set replaces them
         // rather than adding to them.
         await this.UninstallationLiteDbManager
             .DeleteInstallationPackageSettings(info.InstanceNumber);
         await this.UninstallationLiteDbManager
             .InsertPackageSettings(info.InstanceNumber, packages);

         await this.UninstallationLiteDbManager
             .InsertLastInstallationConfig(setupConfig);


         return true;
     }

     public InstallerSetup GetLastInstallationConfig()
     {
         return this.UninstallationLiteDbManager
             .GetLastInstallationConfig()
             ;
     }

     public List<Icon> GetIcons()
     {
         return this.UninstallationLiteDbManager
             .GetIcons();
     }



     public async Task<IEnumerable<InstallationInformation>> LoadInstallations()
     {
         return await this.UninstallationLiteDbManager
             .GetInstallations();
     }

     public IEnumerable<PackageSettings> LoadInstallationPackageConfigurations(string instanceNumber)
     {
         return this.UninstallationLiteDbManager
             .GetInstallationInformations(instanceNumber);
     }


     public async Task<bool> RemoveFromInstalledPackages(string instanceNumber, IEnumerable<string> removedPackageIdentifiers)
     {
         return await this.UninstallationLiteDbManager
             .RemoveFromInstalledPackages(instanceNumber, removedPackageIdentifiers);
     }

     /// <summary>
     /// Deletes the instance's record and package settings; icons and the last installation
     /// configuration stay stored.
     /// </summary>
     public async Task<bool> RemoveInstallation(string instanceNumber)
     {
         await this.UninstallationLiteDbManager
             .DeleteInstallation(instanceNumber);

         await this.UninstallationLiteDbManager
             .DeleteInstallationPackageSettings(instanceNumber);

         // True is returned whatever the deletes found, so a missing instance number still reports
         // success.
         return true;
     }
 }
