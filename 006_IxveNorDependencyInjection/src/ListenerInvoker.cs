/*
 * Resolves every registered T from a service provider and hands each one to a caller-supplied
 * delegate, either one after another or all at once. The non-scoped methods use the provider
 * injected at construction and refuse to run once Dispose has been called. The scoped methods
 * create their own async scope for each call, so they keep working after disposal.
 */
using Microsoft.Extensions.DependencyInjection;

namespace IxveNor.DependencyInjection;

internal sealed class ListenerInvoker<T>(
    IServiceScopeFactory serviceScopeFactory,
    IServiceProvider serviceProvider) : IListenerInvoker<T>, IDisposable
{
    private IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    private IServiceProvider ServiceProvider { get; } = serviceProvider;

    /// <summary>
    /// Set only by Dispose and read only by ThrowExceptionIfDisposed; nothing else is released.
    /// </summary>
    private bool IsDisposed { get; set; } = false;

    public void Dispose()
    {
        IsDisposed = true;
    }

    #region InvokeAsync

    public async Task InvokeAsync(ListenerCaller<T> listenerCaller, CancellationToken cancellationToken)
    {
        ThrowExceptionIfDisposed();
        await InvokeInternalAsync(ServiceProvider, listenerCaller, cancellationToken);
    }

    public async Task InvokeScopedAsync(ListenerCaller<T> listenerCaller, CancellationToken cancellationToken)
    {
        // The scope is disposed only after every listener has finished, so scoped listeners stay
        // alive for the whole call.
        await using AsyncServiceScope serviceScope = ServiceScopeFactory.CreateAsyncScope();
        await InvokeInternalAsync(serviceScope.ServiceProvider, listenerCaller, cancellationToken);
    }

    /// <summary>
    /// Listeners run strictly in resolution order, each awaited before the next; an exception from
    /// one stops the rest, and no registrations means nothing runs.
    /// </summary>
    private static async Task InvokeInternalAsync(IServiceProvider serviceProvider, ListenerCaller<T> listenerCaller, CancellationToken cancellationToken)
    {
        foreach (T listener in serviceProvider.GetServices<T>())
        {
            // Checked before each listener, so with three listeners and a cancellation during the
            // second, the third never starts.
            cancellationToken.ThrowIfCancellationRequested();
            await listenerCaller(listener, cancellationToken);
        }
    }

    #endregion

    #region InvokeParallelAsync

    public async Task InvokeParallelAsync(ListenerCaller<T> listenerCaller, CancellationToken cancellationToken)
    {
        ThrowExceptionIfDisposed();
        await InvokeParallelInternalAsync(ServiceProvider, listenerCaller, cancellationToken);
    }

    public async Task InvokeScopedParallelAsync(ListenerCaller<T> listenerCaller, CancellationToken cancellationToken)
    {
        await using AsyncServiceScope serviceScope = ServiceScopeFactory.CreateAsyncScope();
        await InvokeParallelInternalAsync(serviceScope.ServiceProvider, listenerCaller, cancellationToken);
    }

    /// <summary>
    /// All callers are started before any is awaited; cancellation is only passed to the callers,
    /// never checked here.
    /// </summary>
    private static Task InvokeParallelInternalAsync(IServiceProvider serviceProvider, ListenerCaller<T> listenerCaller, CancellationToken cancellationToken)
    {
        return Task.WhenAll(serviceProvider.GetServices<T>().Select(listener => listenerCaller(listener, cancellationToken)));
    }

    #endregion

    private void ThrowExceptionIfDisposed()
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException("Der Scope ist disposed, daher können die Listener, die im Scope erstellt wurden, nicht mehr aufgerufen werden. In diesen Fällen die InvokeScopedAsync oder InvokeScopedParallelAsync Methoden aufrufen, welche einen eigenen Scope bereitstellen.");
        }
    }
}
