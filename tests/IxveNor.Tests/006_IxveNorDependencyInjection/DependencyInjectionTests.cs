/*
 * Exercises the IxveNor.DependencyInjection extensions on ServiceCollection. It covers one
 * implementation registered under two interfaces, the guard for a required external service, and a
 * listener invoker that calls all registered listeners either one after another or in parallel
 * scopes. It also covers decorator replacement and registration by assembly scanning. The small
 * interfaces and classes at the top are fixtures. Datei counts disposals in a static field, and
 * each listener appends to the shared list under a lock because the parallel path may call them at
 * the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace IxveNor.Tests.DependencyInjection
{
    public interface ILeser { string Lesen(); }
    public interface ISchreiber { }
    public interface IGeneric<T> { }

    public class Speicher : ILeser, ISchreiber
    {
        public string Lesen() => "Speicher";
    }

    public class Protokoll : ILeser
    {
        /// <summary>
        /// The wrapped service's output is nested inside this one's, so the result string shows
        /// which instance decorates which.
        /// </summary>
        private readonly ILeser _inner;
        public Protokoll(ILeser inner) { _inner = inner; }
        public string Lesen() => "Protokoll(" + _inner.Lesen() + ")";
    }

    public class Datei : ILeser, IDisposable
    {
        /// <summary>
        /// Static and shared by every test in the run; the disposal test resets it to 0 before
        /// building its provider.
        /// </summary>
        public static int Geschlossen;
        public string Lesen() => "Datei";
        public void Dispose() => Interlocked.Increment(ref Geschlossen);
    }

    /// <summary>
    /// Implements only IAsyncDisposable, not IDisposable, so its scope has to be disposed
    /// asynchronously.
    /// </summary>
    public class AsyncListener : IListener, IAsyncDisposable
    {
        public Task OnAsync(List<string> calls) { lock (calls) calls.Add("Async"); return Task.CompletedTask; }
        public ValueTask DisposeAsync() => default;
    }

    public interface IPlugin { }
    public class PluginA : IPlugin { }
    public class PluginB : IPlugin { }
    /// <summary>
    /// Abstract, so assembly scanning must skip it; the scan test expects only PluginA and PluginB.
    /// </summary>
    public abstract class PluginAbstrakt : IPlugin { }

    public interface IListener { Task OnAsync(List<string> calls); }
    public class ListenerA : IListener
    {
        public Task OnAsync(List<string> calls) { lock (calls) calls.Add("A"); return Task.CompletedTask; }
    }
    public class ListenerB : IListener
    {
        public Task OnAsync(List<string> calls) { lock (calls) calls.Add("B"); return Task.CompletedTask; }
    }

    public class DependencyInjectionTests
    {
        [Fact]
        public void OneInstanceServesSeveralInterfaces()
        {
            // As a singleton, both interfaces must resolve to the very same Speicher instance.
            using var keyed = new ServiceCollection().AddSingleton<ILeser, ISchreiber, Speicher>().BuildServiceProvider();
            Assert.Same(keyed.GetRequiredService<ILeser>(), keyed.GetRequiredService<ISchreiber>());

            // With a scoped lifetime, the sharing holds within one scope only; a second scope gets
            // its own instance.
            using var scoped = new ServiceCollection().Add<ILeser, ISchreiber, Speicher>(ServiceLifetime.Scoped).BuildServiceProvider();
            using var scope = scoped.CreateScope();
            var leser = scope.ServiceProvider.GetRequiredService<ILeser>();
            Assert.Same(leser, scope.ServiceProvider.GetRequiredService<ISchreiber>());
            using var otherScope = scoped.CreateScope();
            Assert.NotSame(leser, otherScope.ServiceProvider.GetRequiredService<ILeser>());
        }

        [Fact]
        public void RequireExternalServiceThrowsNamingTheMissingType()
        {
            var services = new ServiceCollection();

            // With nothing registered, the call throws. The message contains the type's full name
            // and the name of the calling method, here this test's name.
            var ex = Assert.Throws<MissingExternalServiceException>(() => services.RequireExternalService<ILeser>());
            Assert.Equal(typeof(ILeser), ex.ServiceType);
            Assert.Contains(typeof(ILeser).FullName, ex.Message);
            Assert.Contains(nameof(RequireExternalServiceThrowsNamingTheMissingType), ex.Message);

            services.AddSingleton<ILeser, Speicher>();
            // Open generic registration; the check below shows that it also satisfies a request
            // for the closed type IGeneric<int>.
            services.AddSingleton(typeof(IGeneric<>), typeof(List<>));
            // On success the same collection is returned, so the call can be chained.
            Assert.Same(services, services.RequireExternalService<ILeser>());
            Assert.Same(services, services.RequireExternalService<IGeneric<int>>());
        }

        [Fact]
        public async Task ListenerInvokerReachesEveryListener()
        {
            using var provider = new ServiceCollection()
                .AddListenerInvoker<IListener>()
                .AddTransient<IListener, ListenerA>()
                .AddTransient<IListener, ListenerB>()
                .BuildServiceProvider();
            var calls = new List<string>();

            var invoker = provider.GetRequiredService<IListenerInvoker<IListener>>();
            // The sequential call runs first, so its entries are the first two in the list.
            await invoker.InvokeAsync((listener, token) => listener.OnAsync(calls), CancellationToken.None);
            await invoker.InvokeScopedParallelAsync((listener, token) => listener.OnAsync(calls), CancellationToken.None);

            // Sequential invocation follows registration order: A, then B.
            Assert.Equal(new[] { "A", "B" }, calls.Take(2));
            // Parallel invocation has no fixed order, so its two entries are sorted before they
            // are compared.
            Assert.Equal(new[] { "A", "B" }, calls.Skip(2).OrderBy(x => x));

            ((IDisposable)invoker).Dispose();
            // Once disposed, the invoker refuses further calls with ObjectDisposedException.
            await Assert.ThrowsAsync<ObjectDisposedException>(() => invoker.InvokeAsync((l, t) => Task.CompletedTask, CancellationToken.None));
        }

        [Fact]
        public void ReplaceWithDecoratorWrapsTheRegisteredService()
        {
            var services = new ServiceCollection().AddSingleton<ILeser, Speicher>();

            // Wraps the existing ILeser registration in Protokoll, which receives the original
            // Speicher through its constructor.
            services.ReplaceWithDecorator<ILeser, Protokoll>();

            using var provider = services.BuildServiceProvider();
            Assert.Equal("Protokoll(Speicher)", provider.GetRequiredService<ILeser>().Lesen());
            // Only one descriptor for ILeser remains, so the inner service is not also resolvable
            // as a second ILeser.
            Assert.Single(services, d => d.ServiceType == typeof(ILeser));
            // On an empty collection there is nothing to decorate, and the call throws
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new ServiceCollection().ReplaceWithDecorator<ILeser, Protokoll>());
        }

        [Fact]
        public void ReplaceWithDecoratorDisposesTheDecoratedInstance()
        {
            var services = new ServiceCollection().AddScoped<ILeser, Datei>();
            services.ReplaceWithDecorator<ILeser, Protokoll>();
            // Reset after registration but before building, so only disposals from this provider
            // are counted.
            Datei.Geschlossen = 0;

            using (var provider = services.BuildServiceProvider())
            {
                using (var scope = provider.CreateScope())
                {
                    Assert.Equal("Protokoll(Datei)", scope.ServiceProvider.GetRequiredService<ILeser>().Lesen());
                }
                // Disposing the scope disposed the inner Datei even though callers only ever saw
                // Protokoll: the counter goes from 0 to 1.
                Assert.Equal(1, Datei.Geschlossen);
            }
        }

        [Fact]
        public async Task ScopedParallelInvokeDisposesAsyncOnlyListeners()
        {
            using var provider = new ServiceCollection()
                .AddListenerInvoker<IListener>()
                .AddScoped<IListener, AsyncListener>()
                .BuildServiceProvider();
            var calls = new List<string>();

            var invoker = provider.GetRequiredService<IListenerInvoker<IListener>>();
            // The listener is scoped and implements only IAsyncDisposable. The call completes
            // without throwing, which a synchronous scope Dispose would not allow for such a
            // service.
            await invoker.InvokeScopedParallelAsync((listener, token) => listener.OnAsync(calls), CancellationToken.None);

            Assert.Equal("Async", Assert.Single(calls));
        }

        [Fact]
        public void AddFromAssemblyRegistersEveryConcreteImplementation()
        {
            using var provider = new ServiceCollection()
                .AddSingletonFromAssembly<IPlugin>(typeof(PluginA).Assembly)
                .AddLazyTransientFromAssembly<IPlugin>(typeof(PluginA).Assembly)
                .BuildServiceProvider();

            // Lazy registrations are listed under Lazy<IPlugin>, not IPlugin, so only the two
            // singletons appear here.
            var plugins = provider.GetServices<IPlugin>().Select(p => p.GetType()).OrderBy(t => t.Name);
            Assert.Equal(new[] { typeof(PluginA), typeof(PluginB) }, plugins);
            // Two Lazy entries, one per concrete plugin, and each one resolves to an instance.
            Assert.Equal(2, provider.GetServices<Lazy<IPlugin>>().Count(l => l.Value != null));
        }
    }
}
