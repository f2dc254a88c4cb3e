/*
 * Registers Win32DialogService as the transient implementation of IWin32DialogService and returns
 * the same collection so registrations can be chained.
 */
using IxveNor.EDI.Client.Core;

using Microsoft.Extensions.DependencyInjection;

namespace IxveNor.EDI.UIService.Win32
{

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddEDIWin32UIDialogService(this IServiceCollection serviceCollection)
        {
            // Transient lifetime means each resolution gets a new instance.
            serviceCollection.AddTransient<IWin32DialogService, Win32DialogService>();

            return serviceCollection;
        }
    }
}
