using Microsoft.Extensions.DependencyInjection;

namespace IxveNor.DependencyInjection;

/// <summary>
/// Erweitert <see cref="IServiceCollection"/> um die Methoden, welche für das
/// <see cref="IListenerInvoker{T}"/> benötigt werden.
/// </summary>
public static class ListenerInvokerExtensions
{
    /// <summary>
    /// Fügt <see cref="IListenerInvoker{T}"/> zur Kollektion <see cref="IServiceCollection"/> hinzu.
    /// </summary>
    public static IServiceCollection AddListenerInvoker<T>(this IServiceCollection services)
    {
        // Listeners of type T must be registered separately; this call only adds the invoker.
        services.AddTransient<IListenerInvoker<T>, ListenerInvoker<T>>();
        return services;
    }
}
