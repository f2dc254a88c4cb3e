using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;

namespace IxveNor.DependencyInjection;

/// <summary>
/// Erweitert die <see cref="IServiceCollection"/> um zusätzliche Funktionalität.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Prüft ob <see cref="IServiceCollection"/> ein <typeparamref name="TService"/> von einem extern gesetzten
    /// Service beinhaltet. Wird ein <typeparamref name="TService"/> nicht gefunden, wird
    /// <see cref="MissingExternalServiceException"/> geworfen.
    /// </summary>
    /// <typeparam name="TService">Erforderlicher Service.</typeparam>
    public static IServiceCollection RequireExternalService<TService>(this IServiceCollection services, [CallerMemberName] string? callerMemberName = null)
    {
        // Checks only what is already registered, so this must be called after the external
        // registrations have been added.
        Type serviceType = typeof(TService);

        // An exact match on the service type, such as a closed generic, is enough.
        if (services.Any(x => x.ServiceType == serviceType))
        {
            return services;
        }

        // A closed generic such as IFoo<Bar> also counts as registered if the open definition
        // IFoo<> is registered.
        if (serviceType.IsGenericType)
        {
            var serviceTypeDefinition = serviceType.GetGenericTypeDefinition();

            foreach (var descriptor in services)
            {
                if (descriptor.ServiceType.IsGenericTypeDefinition && descriptor.ServiceType == serviceTypeDefinition)
                {
                    return services;
                }
            }
        }

        // callerMemberName is filled in by the compiler unless the caller passes a value, and it
        // is used in the exception message.
        throw new MissingExternalServiceException(serviceType, callerMemberName!);
    }

    /// <summary>
    /// Fügt eine Factory für die Erzeugung des Typen <typeparamref name="T"/>.
    /// </summary>
    public static IServiceCollection AddFactory<T>(this IServiceCollection serviceCollection)
        => serviceCollection.AddSingleton<Func<T>>(serviceProvider => () => ActivatorUtilities.CreateInstance<T>(serviceProvider));

    /// <summary>
    /// Fügt eine Factory für die Erzeugung des Interfaces <typeparamref name="I"/> und dessen Implementation
    /// <typeparamref name="T"/>.
    /// </summary>
    public static IServiceCollection AddFactory<I, T>(this IServiceCollection serviceCollection) where I : class where T : I
        => serviceCollection.AddSingleton<Func<I>>(serviceProvider => () => ActivatorUtilities.CreateInstance<T>(serviceProvider));

    /// <summary>
    /// Fügt eine Verzögerungs-Factory für die Erzeugung des Typen <typeparamref name="T"/>.
    /// Bei jedem Aufruf der Verzögerungs-Factory wird eine neue Instanz von <typeparamref name="T"/> erzeugt.
    /// </summary>
    public static IServiceCollection AddLazyTransient<T>(this IServiceCollection services) =>
        services.AddTransient<Lazy<T>>(provider => new Lazy<T>(() => ActivatorUtilities.CreateInstance<T>(provider)));

    /// <summary>
    /// Fügt eine Verzögerungs-Factory für die Erzeugung des Interfaces <typeparamref name="I"/> und dessen
    /// Implementation <typeparamref name="T"/>.
    /// Bei jedem Aufruf der Verzögerungs-Factory wird eine neue Instanz von <typeparamref name="I"/> erzeugt.
    /// </summary>
    public static IServiceCollection AddLazyTransient<I, T>(this IServiceCollection services) where I : class where T : I =>
        services.AddTransient<Lazy<I>>(provider => new Lazy<I>(() => ActivatorUtilities.CreateInstance<T>(provider)));
}
