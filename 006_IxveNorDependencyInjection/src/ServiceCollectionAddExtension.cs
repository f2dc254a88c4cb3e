using Microsoft.Extensions.DependencyInjection;

namespace IxveNor.DependencyInjection;

/// <summary>
/// <see cref="IServiceCollection"/> erweitern um Services einfacher hinzuzufügen.
/// </summary>
public static class ServiceCollectionAddExtension
{
    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu.
    /// </summary>
    /// <typeparam name="T">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<T>(this IServiceCollection services, ServiceLifetime lifetime)
    {
        // Registers T as its own implementation, so T must be a concrete class the container can
        // construct.
        services.Add(new ServiceDescriptor(typeof(T), typeof(T), lifetime));
        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu.
    /// </summary>
    /// <typeparam name="T">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="serviceCreator">Aktion welche den Service von Typ
    /// <typeparamref name="T"/> erzeugt <see cref="ActivatorUtilities.CreateInstance"/>. </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<T>(this IServiceCollection services, ServiceLifetime lifetime,
        Func<IServiceProvider, object> serviceCreator)
    {
        // The factory returns object and is not checked against T, so a wrong return type only
        // fails when the service is resolved.
        services.Add(new ServiceDescriptor(typeof(T), serviceCreator, lifetime));
        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu, wobei <typeparamref name="T"/> den Service
    /// <typeparamref name="I"/> implementiert.
    /// </summary>
    /// <typeparam name="I">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="T">Der Service der implementiert wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<I, T>(this IServiceCollection services, ServiceLifetime lifetime) where I : class where T : class, I
    {
        services.Add(new ServiceDescriptor(typeof(I), typeof(T), lifetime));
        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu, wobei <typeparamref name="T"/> den Service
    /// <typeparamref name="I"/> implementiert.
    /// </summary>
    /// <typeparam name="I">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="T">Der Service der implementiert wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="serviceCreator">Aktion welche den Service von Typ
    /// <typeparamref name="T"/> erzeugt <see cref="ActivatorUtilities.CreateInstance"/>. </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<I, T>(this IServiceCollection services, ServiceLifetime lifetime,
        Func<IServiceProvider, T> serviceCreator) where I : class where T : class, I
    {
        services.Add(new ServiceDescriptor(typeof(I), serviceCreator, lifetime));
        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu, wobei <typeparamref name="T"/> den Service
    /// <typeparamref name="I1"/> und <typeparamref name="I2"/> implementiert.
    /// </summary>
    /// <typeparam name="I1">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I2">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="T">Der Service der implementiert wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<I1, I2, T>(this IServiceCollection services, ServiceLifetime lifetime) where I1 : class where I2 : class where T : class, I1, I2
    {
        // Only I1 gets a real registration. The other interfaces resolve I1 and cast it, so all of
        // them share one instance within the same lifetime.
        Add<I1, T>(services, lifetime);
        // For a transient lifetime, I2 still gets a new object on every resolve, because the I1
        // registration is transient too.
        Add<I2, T>(services, lifetime, sp => (T)sp.GetRequiredService<I1>());

        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu, wobei <typeparamref name="T"/> den Service
    /// <typeparamref name="I1"/> und <typeparamref name="I2"/> implementiert.
    /// </summary>
    /// <typeparam name="I1">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I2">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="T">Der Service der implementiert wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="serviceCreator">Aktion welche den Service von Typ
    /// <typeparamref name="T"/> erzeugt <see cref="ActivatorUtilities.CreateInstance"/>. </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<I1, I2, T>(this IServiceCollection services, ServiceLifetime lifetime, Func<IServiceProvider, T> serviceCreator) where I1 : class where I2 : class where T : class, I1, I2
    {
        // The custom factory is used only for I1; I2 reaches it through I1, so the factory runs
        // once per I1 instance.
        Add<I1, T>(services, lifetime, serviceCreator);
        Add<I2, T>(services, lifetime, sp => (T)sp.GetRequiredService<I1>());

        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu, wobei <typeparamref name="T"/> den Service
    /// <typeparamref name="I1"/>, <typeparamref name="I2"/> und <typeparamref name="I3"/>
    /// implementiert.
    /// </summary>
    /// <typeparam name="I1">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I2">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I3">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="T">Der Service der implementiert wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<I1, I2, I3, T>(this IServiceCollection services, ServiceLifetime lifetime) where I1 : class where I2 : class where I3 : class where T : class, I1, I2, I3
    {
        // Builds on the two-interface overload, so I2 and I3 are both resolved through I1.
        Add<I1, I2, T>(services, lifetime);
        Add<I3, T>(services, lifetime, sp => (T)sp.GetRequiredService<I1>());

        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu, wobei <typeparamref name="T"/> den Service
    /// <typeparamref name="I1"/>, <typeparamref name="I2"/> und <typeparamref name="I3"/>
    /// implementiert.
    /// </summary>
    /// <typeparam name="I1">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I2">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I3">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="T">Der Service der implementiert wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="serviceCreator">Aktion welche den Service von Typ
    /// <typeparamref name="T"/> erzeugt <see cref="ActivatorUtilities.CreateInstance"/>. </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<I1, I2, I3, T>(this IServiceCollection services, ServiceLifetime lifetime, Func<IServiceProvider, T> serviceCreator) where I1 : class where I2 : class where I3 : class where T : class, I1, I2, I3
    {
        // serviceCreator goes down the chain to I1 only; every later interface redirects to I1.
        Add<I1, I2, T>(services, lifetime, serviceCreator);
        Add<I3, T>(services, lifetime, sp => (T)sp.GetRequiredService<I1>());

        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu, wobei <typeparamref name="T"/> den Service
    /// <typeparamref name="I1"/>, <typeparamref name="I2"/>, <typeparamref name="I3"/> und
    /// <typeparamref name="I4"/> implementiert.
    /// </summary>
    /// <typeparam name="I1">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I2">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I3">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I4">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="T">Der Service der implementiert wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<I1, I2, I3, I4, T>(this IServiceCollection services, ServiceLifetime lifetime) where I1 : class where I2 : class where I3 : class where I4 : class where T : class, I1, I2, I3, I4
    {
        // Extends the same chain: I2 to I4 all forward to the I1 registration.
        Add<I1, I2, I3, T>(services, lifetime);
        Add<I4, T>(services, lifetime, sp => (T)sp.GetRequiredService<I1>());

        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu, wobei <typeparamref name="T"/> den Service
    /// <typeparamref name="I1"/>, <typeparamref name="I2"/>, <typeparamref name="I3"/> und
    /// <typeparamref name="I4"/> implementiert.
    /// </summary>
    /// <typeparam name="I1">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I2">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I3">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I4">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="T">Der Service der implementiert wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="serviceCreator">Aktion welche den Service von Typ
    /// <typeparamref name="T"/> erzeugt <see cref="ActivatorUtilities.CreateInstance"/>. </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<I1, I2, I3, I4, T>(this IServiceCollection services, ServiceLifetime lifetime, Func<IServiceProvider, T> serviceCreator) where I1 : class where I2 : class where I3 : class where I4 : class where T : class, I1, I2, I3, I4
    {
        // Passes the factory down to I1, while I4 resolves through I1 like the others.
        Add<I1, I2, I3, T>(services, lifetime, serviceCreator);
        Add<I4, T>(services, lifetime, sp => (T)sp.GetRequiredService<I1>());

        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu, wobei <typeparamref name="T"/> den Service
    /// <typeparamref name="I1"/>, <typeparamref name="I2"/>, <typeparamref name="I3"/>,
    /// <typeparamref name="I4"/> und <typeparamref name="I5"/> implementiert.
    /// </summary>
    /// <typeparam name="I1">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I2">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I3">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I4">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I5">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="T">Der Service der implementiert wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<I1, I2, I3, I4, I5, T>(this IServiceCollection services, ServiceLifetime lifetime) where I1 : class where I2 : class where I3 : class where I4 : class where I5 : class where T : class, I1, I2, I3, I4, I5
    {
        // The last link of the chain: I5 also resolves through I1, never through I4.
        Add<I1, I2, I3, I4, T>(services, lifetime);
        Add<I5, T>(services, lifetime, sp => (T)sp.GetRequiredService<I1>());

        return services;
    }

    /// <summary>
    /// Fügt dem <see cref="IServiceCollection"/> ein neuen Service von Typ <typeparamref name="T"/> in der
    /// Lebenszeit <paramref name="lifetime"/> hinzu, wobei <typeparamref name="T"/> den Service
    /// <typeparamref name="I1"/>, <typeparamref name="I2"/>, <typeparamref name="I3"/>,
    /// <typeparamref name="I4"/> und <typeparamref name="I5"/> implementiert.
    /// </summary>
    /// <typeparam name="I1">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I2">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I3">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I4">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="I5">Der von dem Service zu <paramref name="lifetime"/> benötigt wird.</typeparam>
    /// <typeparam name="T">Der Service der implementiert wird.</typeparam>
    /// <param name="lifetime">
    /// Lifetime von Service, die den gegebenen Typen direkt sowie die Abhängigkeit Services einrichtet.
    /// </param>
    /// <param name="serviceCreator">Aktion welche den Service von Typ
    /// <typeparamref name="T"/> erzeugt <see cref="ActivatorUtilities.CreateInstance"/>.
    /// </param>
    /// <param name="services"> Der <see cref="IServiceCollection"/> in den geladen werden.</param>
    /// <returns><paramref name="services"/></returns>
    public static IServiceCollection Add<I1, I2, I3, I4, I5, T>(this IServiceCollection services, ServiceLifetime lifetime, Func<IServiceProvider, T> serviceCreator) where I1 : class where I2 : class where I3 : class where I4 : class where I5 : class where T : class, I1, I2, I3, I4, I5
    {
        // As in the other overloads, the factory is only registered for I1.
        Add<I1, I2, I3, I4, T>(services, lifetime, serviceCreator);
        Add<I5, T>(services, lifetime, sp => (T)sp.GetRequiredService<I1>());

        return services;
    }

    /// <summary>
    /// Fuegt dem <see cref="IServiceCollection"/> ein neuen Service von Typ
    /// <typeparamref name="TService"/> hinzu, wobei dieser existiernden Service
    /// <typeparamref name="TImplementation"/> in der selben Lebernszeit wie, implementiert.
    /// </summary>
    public static IServiceCollection AddWithExisting<TService, TImplementation>(this IServiceCollection services) where TService : class where TImplementation : class, TService
    {
        // Only the first matching descriptor is used for the lifetime, even if TImplementation is
        // registered more than once.
        var serviceDescriptor = services.FirstOrDefault(d => d.ServiceType == typeof(TImplementation));
        if (serviceDescriptor is null)
        {
            throw new InvalidOperationException($"Service {typeof(TImplementation).Name} wurde nicht registriert.");
        }

        // TService forwards to the TImplementation registration, so both resolve to the same
        // instance within their shared lifetime.
        services.Add(new ServiceDescriptor(typeof(TService),
            s => s.GetRequiredService<TImplementation>(),
            serviceDescriptor.Lifetime));

        return services;
    }
}
