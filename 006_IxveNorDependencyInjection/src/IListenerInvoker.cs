using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.DependencyInjection;

/// <summary>
/// This delegate is contravariant in T, so a caller written for a base type can be passed where a
/// derived listener type is expected.
/// </summary>
public delegate Task ListenerCaller<in T>(T listener, CancellationToken cancellationToken);

/// <summary>
/// The contract is covariant in T, so an invoker of derived listeners can be used as an invoker of
/// a base listener type. Each method passes every listener to the caller together with the token.
/// </summary>
public interface IListenerInvoker<out T>
{
    /// <summary>
    /// Call each listener sequentially in a singleton fashion
    /// </summary>
    public Task InvokeAsync(ListenerCaller<T> listenerCaller, CancellationToken cancellationToken);
    
    /// <summary>
    /// Call each listener sequentially in a scoped fashion
    /// </summary>
    public Task InvokeScopedAsync(ListenerCaller<T> listenerCaller, CancellationToken cancellationToken);
    
    /// <summary>
    /// Call all listeners in parallel in a singleton fashion
    /// </summary>
    public Task InvokeParallelAsync(ListenerCaller<T> listenerCaller, CancellationToken cancellationToken);
    
    /// <summary>
    /// Call all listeners in parallel in a scoped fashion
    /// </summary>
    public Task InvokeScopedParallelAsync(ListenerCaller<T> listenerCaller, CancellationToken cancellationToken);
}
