/*
 * Registers the setup services shared by both apps on a Microsoft DI service collection in one
 * call. Each registration is a singleton, so every interface resolves to one instance per built
 * provider, which all its consumers share. That instance is created on first request, and its
 * constructor dependencies come from the same provider. The collection is returned so the call can
 * be chained with each app's own registrations.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Setup.Controls.Factory;
using IxveNor.Setup.Controls.Factory.Interfaces;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Manager.Uninstall;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Manager.Manager.Uninstall;

namespace IxveNor.Setup.Controls.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// The 061 managers, message boxes and contact sidebar both setup apps compose; each app
        /// adds its logger, runtime informations, runtime configuration and its own managers.
        /// </summary>
        public static IServiceCollection AddSetupManagers(this IServiceCollection services)
        {
            // For distinct interfaces the order of these lines does not change what resolves; each
            // line maps one interface to its implementation type.
            services.AddSingleton<ISystemManager, SystemManager>();
            services.AddSingleton<ICheckSumManager, CheckSumManager>();
            services.AddSingleton<IFileSystemManager, FileSystemManager>();
            services.AddSingleton<IRegistryManager, RegistryManager>();
            services.AddSingleton<ILiteDbManager, LiteDbManager>();
            services.AddSingleton<IIniFileManager, IniFileManager>();
            services.AddSingleton<IXmlManager, XmlManager>();
            services.AddSingleton<IZipManager, ZipManager>();
            services.AddSingleton<ICompressManager, CompressManager>();
            services.AddSingleton<IHttpManager, HttpManager>();
            services.AddSingleton<IServerManager, ServerManager>();
            services.AddSingleton<ISqlServerManager, SqlServerManager>();
            services.AddSingleton<IBackupManager, BackupManager>();
            services.AddSingleton<IRuntimeVariablesManager, RuntimeVariablesManager>();
            services.AddSingleton<IInstallationInformationManger, InstallationInformationManger>();
            services.AddSingleton<IUninstallationLiteDbManager, UninstallationLiteDbManager>();
            services.AddSingleton<IUninstallInformationsManager, UninstallInformationsManager>();
            services.AddSingleton<IExternProgramsManager, ExternProgramsManager>();
            services.AddSingleton<IFunctionsManager, FunctionsManager>();
            services.AddSingleton<IOpenProcessesManager, OpenProcessesManager>();
            // A later AddSingleton for one of these interfaces, made after this call, takes
            // precedence when a single service is resolved, because the container returns the last
            // registration.
            services.AddSingleton<IMessageBoxManager, MessageBoxManager>();
            services.AddSingleton<IContactFactory, ContactFactory>();
            // The same collection is returned for chaining.
            return services;
        }
    }
}
