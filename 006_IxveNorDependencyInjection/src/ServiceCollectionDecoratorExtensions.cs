/*
 * Wraps every existing registration of a service type in a decorator of type T. Each original
 * descriptor is replaced by a factory that first builds the inner instance from that descriptor
 * and then passes it to T's constructor. Inner instances built outside the container are handed to
 * a transient tracker, so the container disposes them along with the tracker.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace IxveNor.DependencyInjection;

/// <summary>
/// Erweitert die <see cref="IServiceCollection"/> um die Mögichkeit Services zu spezialisieren.
/// </summary>
public static class ServiceCollectionDecoratorExtensions
{
    public static IServiceCollection ReplaceWithDecorator<I, T>(this IServiceCollection services, ServiceLifetime? serviceLifetime = null)
        where T : class, I
    {
        Type interfaceType = typeof(I);

        // ToList takes a snapshot so the collection can be changed inside the loop below.
        var serviceDescriptors = services.Where(x => x.ServiceType == interfaceType).ToList();
        if(!serviceDescriptors.Any())
        {
            throw new ArgumentNullException($"Keine registrierten Services für Type '{interfaceType}' gefunden.");
        }

        services.TryAddTransient<DisposalTracker>();

        foreach (var originalProviderDescriptor in serviceDescriptors)
        {
            services.Add(new ServiceDescriptor(
                interfaceType,
                serviceProvider => ActivatorUtilities.CreateInstance<T>(serviceProvider, CreateInstance(serviceProvider, originalProviderDescriptor)),
                serviceLifetime ?? originalProviderDescriptor.Lifetime));
            services.Remove(originalProviderDescriptor);
        }

        return services;
    }

    public static object CreateInstance(this IServiceProvider serviceProvider, ServiceDescriptor descriptor)
    {
        if (descriptor.ImplementationInstance is not null)
        {
            return descriptor.ImplementationInstance;
        }
        if (descriptor.ImplementationFactory is not null)
        {
            return Track(serviceProvider, descriptor.ImplementationFactory(serviceProvider));
        }
        // If the implementation type is registered itself, the container's instance is used and
        // not tracked, because the container already owns it.
        return serviceProvider.GetService(descriptor.ImplementationType!)
            ?? Track(serviceProvider, ActivatorUtilities.CreateInstance(serviceProvider, descriptor.ImplementationType!));
    }

    private static object Track(IServiceProvider serviceProvider, object instance)
    {
        // Each resolution of the transient tracker yields a new tracker holding just this one
        // instance.
        if (instance is IDisposable or IAsyncDisposable
            && serviceProvider.GetService(typeof(DisposalTracker)) is DisposalTracker tracker)
        {
            tracker.Instance = instance;
        }
        return instance;
    }

    private sealed class DisposalTracker : IDisposable, IAsyncDisposable
    {
        public object? Instance { get; set; }

        public void Dispose() => (Instance as IDisposable)?.Dispose();

        /// <summary>
        /// Prefers async disposal and falls back to Dispose only when the instance lacks
        /// IAsyncDisposable.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            if (Instance is IAsyncDisposable asyncDisposable)
            {
                return asyncDisposable.DisposeAsync();
            }
            Dispose();
            return default;
        }
    }
}
