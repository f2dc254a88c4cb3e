/*
 * Registers the legacy Search.CH types in the dependency-injection container and names the
 * services the legacy entry depends on. It returns the same collection, so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.DependencyInjection;
using IxveNor.SearchCH.Factories;
using IxveNor.SearchCH.Legacy.Dependencies;
using IxveNor.SearchCH.Legacy.Factories;
using IxveNor.SearchCH.Manager;
using IxveNor.Wpf.Core.Interfaces;

namespace IxveNor.SearchCH.Legacy
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddSearchChLegacyTypes(this IServiceCollection services)
        {
            // Transient registrations create a new instance on every resolution, so each
            // SearchChLegacyEntry gets its own factory and initializer.
            services.AddTransient<ISearchChExtraFieldInitializer, SearchChExtraFieldInitializer>();
            services.AddTransient<IExtraFieldEntityFactory, ExtraFieldEntityFactory>();
            services.AddTransient<ISearchChLegacyEntry,SearchChLegacyEntry>();

            // Each call passes this method's name via nameof, which records AddSearchChLegacyTypes
            // as the registration requiring the service.
            services.RequireExternalService<IViewFactory>(nameof(AddSearchChLegacyTypes));
            services.RequireExternalService<ISearchChViewModelFactory>(nameof(AddSearchChLegacyTypes));
            services.RequireExternalService<IZuordnungManager>(nameof(AddSearchChLegacyTypes));
            services.RequireExternalService<IExtraFieldEntityFactory>(nameof(AddSearchChLegacyTypes));
            services.RequireExternalService<IUserInterface>(nameof(AddSearchChLegacyTypes));

            return services;
        }
    }
}
