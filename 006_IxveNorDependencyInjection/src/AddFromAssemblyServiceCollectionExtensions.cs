using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace IxveNor.DependencyInjection;

/// <summary>
/// <see cref="IServiceCollection"/> erweitern um Services aus einem Assembly hinzuzufügen.
/// </summary>
public static class AddFromAssemblyServiceCollectionExtensions
{
    private static IEnumerable<Type> GetTypesWithInterface<I>(Assembly assembly) where I : class
    {
        // GetTypes throws ReflectionTypeLoadException if any type in the assembly fails to load,
        // so one broken dependency aborts the whole scan.
        return assembly.GetTypes().
            Where(type => !type.IsAbstract && type.GetInterfaces().Contains(typeof(I)));
    }

    /// <summary>
    /// <paramref name="assembly"/> erweitern um <paramref name="serviceLifetime"/> vom Typ
    /// <typeparamref name="I"/>. Es werden dabei alle Services hinzugefügt, die vom Typ <see cref="I"/> ableiten.
    /// </summary>
    public static IServiceCollection AddFromAssembly<I>(this IServiceCollection services, ServiceLifetime serviceLifetime, Assembly assembly) where I : class
    {
        foreach (Type type in GetTypesWithInterface<I>(assembly))
        {
            services.Add<I>(serviceLifetime, provider => (I)ActivatorUtilities.CreateInstance(provider, type));
        }

        return services;
    }

    /// <summary>
    /// <paramref name="assembly"/> erweitern um <paramref name="serviceLifetime"/> vom Typ
    /// <typeparamref name="I"/> als <see cref="Lazy{T}"/>. Es werden dabei alle Services hinzugefügt, die vom
    /// Typ <see cref="I"/> ableiten.
    /// </summary>
    public static IServiceCollection AddLazyFromAssembly<I>(this IServiceCollection services, ServiceLifetime serviceLifetime, Assembly assembly) where I : class
    {
        foreach (Type type in GetTypesWithInterface<I>(assembly))
        {
            // The Lazy is created with the given lifetime, but its value is built only on first
            // access, using the provider that resolved the Lazy.
            services.Add<Lazy<I>>(serviceLifetime, provider => new Lazy<I>(() => (I)ActivatorUtilities.CreateInstance(provider, type)));
        }

        return services;
    }

    #region Singleton

    /// <summary>
    /// <paramref name="assembly"/> erweitern um <see cref="ServiceLifetime.Singleton"/> vom Typ
    /// <typeparamref name="I"/>. Es werden dabei alle Services hinzugefügt, die vom Typ <see cref="I"/> ableiten.
    /// </summary>
    public static IServiceCollection AddSingletonFromAssembly<I>(this IServiceCollection services, Assembly assembly) where I : class
    {
        return services.AddFromAssembly<I>(ServiceLifetime.Singleton, assembly);
    }

    /// <summary>
    /// <paramref name="assembly"/> erweitern um <see cref="ServiceLifetime.Singleton"/> vom Typ
    /// <typeparamref name="I"/> als <see cref="Lazy{T}"/>. Es werden dabei alle Services hinzugefügt, die vom
    /// Typ <see cref="I"/> ableiten.
    /// </summary>
    public static IServiceCollection AddLazySingletonFromAssembly<I>(this IServiceCollection services, Assembly assembly) where I : class
    {
        return services.AddLazyFromAssembly<I>(ServiceLifetime.Singleton, assembly);
    }

    #endregion

    #region Scoped

    /// <summary>
    /// <paramref name="assembly"/> erweitern um <see cref="ServiceLifetime.Scoped"/> vom Typ
    /// <typeparamref name="I"/>. Es werden dabei alle Services hinzugefügt, die vom Typ <see cref="I"/> ableiten.
    /// </summary>
    public static IServiceCollection AddScopedFromAssembly<I>(this IServiceCollection services, Assembly assembly) where I : class
    {
        return services.AddFromAssembly<I>(ServiceLifetime.Scoped, assembly);
    }

    /// <summary>
    /// <paramref name="assembly"/> erweitern um <see cref="ServiceLifetime.Scoped"/> vom Typ
    /// <typeparamref name="I"/> als <see cref="Lazy{T}"/>. Es werden dabei alle Services hinzugefügt, die vom
    /// Typ <see cref="I"/> ableiten.
    /// </summary>
    public static IServiceCollection AddLazyScopedFromAssembly<I>(this IServiceCollection services, Assembly assembly) where I : class
    {
        return services.AddLazyFromAssembly<I>(ServiceLifetime.Scoped, assembly);
    }

    #endregion

    #region Transient

    /// <summary>
    /// <paramref name="assembly"/> erweitern um <see cref="ServiceLifetime.Transient"/> vom Typ
    /// <typeparamref name="I"/>. Es werden dabei alle Services hinzugefügt, die vom Typ <see cref="I"/> ableiten.
    /// </summary>
    public static IServiceCollection AddTransientFromAssembly<I>(this IServiceCollection services, Assembly assembly) where I : class
    {
        return services.AddFromAssembly<I>(ServiceLifetime.Transient, assembly);
    }

    /// <summary>
    /// <paramref name="assembly"/> erweitern um <see cref="ServiceLifetime.Transient"/> vom Typ
    /// <typeparamref name="I"/> als <see cref="Lazy{T}"/>. Es werden dabei alle Services hinzugefügt, die
    /// vom Typ <see cref="I"/> ableiten.
    /// </summary>
    public static IServiceCollection AddLazyTransientFromAssembly<I>(this IServiceCollection services, Assembly assembly) where I : class
    {
        return services.AddLazyFromAssembly<I>(ServiceLifetime.Transient, assembly);
    }

    #endregion
}
