/*
 * Registers the proxy and declares the two services it depends on, which this method does not
 * register itself.
 */
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Abstractions;
using IxveNor.DependencyInjection;
using IxveNor.SessionManagement.Client.Wpf.ChangePassword;

namespace IxveNor.Benutzerverwaltung.Client.Wpf
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddBenutzerverwaltungClientWpf(this IServiceCollection services)
        {
            services.RequireExternalService<ICurrentUserProvider>();
            services.RequireExternalService<ChangePasswordDialogProvider>();

            // Transient, so each resolution builds a new proxy around whatever provider instances
            // the container supplies.
            services.AddTransient<ChangePasswordDialogProviderProxy>();

            return services;
        }
    }
}
