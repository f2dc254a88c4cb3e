using Microsoft.Extensions.DependencyInjection;

namespace IxveNor.DependencyInjection;

/// <summary>
/// The singleton and scoped overloads register T once as a keyed service and add unkeyed factories
/// that resolve that one registration, so each interface yields the same T instance. The transient
/// overloads instead register T directly under each interface.
/// </summary>
public static class ServiceCollectionInterfaceExtension
{
    /// <summary>
    /// The key is the implementation's full type name. Two types with the same full name from
    /// different assemblies would share a key.
    /// </summary>
    private static string GetKey<T>()
    {
        return typeof(T).FullName!;
    }
    
    /// <summary>
    /// Registers multiple services for the same keyed singleton service type.
    /// </summary>
    public static IServiceCollection AddSingleton<I1, I2, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where T : class, I1, I2
    {
        // Only this keyed registration creates T. If T is registered again through another
        // overload, another keyed descriptor is added under the same key, and resolving the key
        // returns the last one added.
        services.AddKeyedSingleton<I1, T>(GetKey<T>());
        // Every factory resolves the keyed I1 entry, not its own interface, and casts through T.
        // This is why all interfaces share the singleton. Resolving I1 directly would create no
        // second instance either.
        services.AddSingleton(
            static serviceProvider =>
                (I1)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        // The keyed entry is typed as I1, so reaching I2 needs the cast through T. T is
        // constrained to implement both interfaces, so this cast cannot fail.
        services.AddSingleton(
            static serviceProvider =>
                (I2)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }
    
    
    /// <summary>
    /// Registers multiple services for the same keyed singleton service type.
    /// </summary>
    public static IServiceCollection AddSingleton<I1, I2, I3, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where T : class, I1, I2, I3
    {
        // The larger overloads build on the smaller ones. This call adds the keyed T plus the I1
        // and I2 forwards, and the line below adds only the new interface. For n interfaces, the
        // collection gains n + 1 descriptors.
        services.AddSingleton<I1, I2, T>();
        services.AddSingleton(
            static serviceProvider =>
                (I3)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for the same keyed singleton service type.
    /// </summary>
    public static IServiceCollection AddSingleton<I1, I2, I3, I4, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where T : class, I1, I2, I3, I4
    {
        services.AddSingleton<I1, I2, I3, T>();
        services.AddSingleton(
            static serviceProvider =>
                (I4)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for the same keyed singleton service type.
    /// </summary>
    public static IServiceCollection AddSingleton<I1, I2, I3, I4, I5, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where I5 : class
        where T : class, I1, I2, I3, I4, I5
    {
        services.AddSingleton<I1, I2, I3, I4, T>();
        services.AddSingleton(
            static serviceProvider =>
                (I5)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for the same keyed singleton service type.
    /// </summary>
    public static IServiceCollection AddSingleton<I1, I2, I3, I4, I5, I6, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where I5 : class
        where I6 : class
        where T : class, I1, I2, I3, I4, I5, I6
    {
        services.AddSingleton<I1, I2, I3, I4, I5, T>();
        services.AddSingleton(
            static serviceProvider =>
                (I6)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }


    /// <summary>
    /// Registers multiple services for the same keyed singleton service type.
    /// </summary>
    public static IServiceCollection AddSingleton<I1, I2, I3, I4, I5, I6, I7, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where I5 : class
        where I6 : class
        where I7 : class
        where T : class, I1, I2, I3, I4, I5, I6, I7
    {
        services.AddSingleton<I1, I2, I3, I4, I5, I6, T>();
        services.AddSingleton(
            static serviceProvider =>
                (I7)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for the same keyed scoped service type.
    /// </summary>
    public static IServiceCollection AddScoped<I1, I2, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where T : class, I1, I2
    {
        // A scoped keyed registration gives one T per scope. Inside a scope, all interfaces
        // resolve to that instance, while separate scopes get separate instances. The container
        // disposes T once when the scope ends, if T is disposable.
        services.AddKeyedScoped<I1, T>(GetKey<T>());
        // These factories are scoped too, so the provider passed in is the scope's provider. That
        // provider resolves the keyed T belonging to the current scope.
        services.AddScoped(
            static serviceProvider =>
                (I1)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        services.AddScoped(
            static serviceProvider =>
                (I2)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for the same keyed scoped service type.
    /// </summary>
    public static IServiceCollection AddScoped<I1, I2, I3, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where T : class, I1, I2, I3
    {
        // This follows the same chaining as the singleton overloads. Here the scoped keyed T and
        // the I1 and I2 forwards are registered first.
        services.AddScoped<I1, I2, T>();
        services.AddScoped(
            static serviceProvider =>
                (I3)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for the same keyed scoped service type.
    /// </summary>
    public static IServiceCollection AddScoped<I1, I2, I3, I4, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where T : class, I1, I2, I3, I4
    {
        services.AddScoped<I1, I2, I3, T>();
        services.AddScoped(
            static serviceProvider =>
                (I4)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for the same keyed scoped service type.
    /// </summary>
    public static IServiceCollection AddScoped<I1, I2, I3, I4, I5, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where I5 : class
        where T : class, I1, I2, I3, I4, I5
    {
        services.AddScoped<I1, I2, I3, I4, T>();
        services.AddScoped(
            static serviceProvider =>
                (I5)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for the same keyed scoped service type.
    /// </summary>
    public static IServiceCollection AddScoped<I1, I2, I3, I4, I5, I6, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where I5 : class
        where I6 : class
        where T : class, I1, I2, I3, I4, I5, I6
    {
        services.AddScoped<I1, I2, I3, I4, I5, T>();
        services.AddScoped(
            static serviceProvider =>
                (I6)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }


    /// <summary>
    /// Registers multiple services for the same keyed scoped service type.
    /// </summary>
    public static IServiceCollection AddScoped<I1, I2, I3, I4, I5, I6, I7, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where I5 : class
        where I6 : class
        where I7 : class
        where T : class, I1, I2, I3, I4, I5, I6, I7
    {
        services.AddScoped<I1, I2, I3, I4, I5, I6, T>();
        services.AddScoped(
            static serviceProvider =>
                (I7)(T)serviceProvider.GetRequiredKeyedService<I1>(GetKey<T>()));
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for different service types.
    /// </summary>
    public static IServiceCollection AddTransient<I1, I2, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where T : class, I1, I2
    {
        // register sub services as is
        services.AddTransient<I1, T>();
        // Each interface gets its own descriptor for T, so every resolution of any interface
        // builds a new T. No instance is shared between interfaces or between calls.
        services.AddTransient<I2, T>();
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for different service types.
    /// </summary>
    public static IServiceCollection AddTransient<I1, I2, I3, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where T : class, I1, I2, I3
    {
        // register sub services as is
        services.AddTransient<I1, I2, T>();
        // The interfaces are registered in order from I1 to In. Only the last one is new at each
        // overload level.
        services.AddTransient<I3, T>();
        return services;
    }

    /// <summary>
    /// Registers multiple services for different service types.
    /// </summary>
    public static IServiceCollection AddTransient<I1, I2, I3, I4, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where T : class, I1, I2, I3, I4
    {
        // register sub services as is
        services.AddTransient<I1, I2, I3, T>();
        services.AddTransient<I4, T>();
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for different service types.
    /// </summary>
    public static IServiceCollection AddTransient<I1, I2, I3, I4, I5, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where I5 : class
        where T : class, I1, I2, I3, I4, I5
    {
        // register sub services as is
        services.AddTransient<I1, I2, I3, I4, T>();
        services.AddTransient<I5, T>();
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for different service types.
    /// </summary>
    public static IServiceCollection AddTransient<I1, I2, I3, I4, I5, I6, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where I5 : class
        where I6 : class
        where T : class, I1, I2, I3, I4, I5, I6
    {
        // register sub services as is
        services.AddTransient<I1, I2, I3, I4, I5, T>();
        services.AddTransient<I6, T>();
        return services;
    }
    
    /// <summary>
    /// Registers multiple services for different service types.
    /// </summary>
    public static IServiceCollection AddTransient<I1, I2, I3, I4, I5, I6, I7, T>(this IServiceCollection services)
        where I1 : class
        where I2 : class
        where I3 : class
        where I4 : class
        where I5 : class
        where I6 : class
        where I7 : class
        where T : class, I1, I2, I3, I4, I5, I6, I7
    {
        // register sub services as is
        services.AddTransient<I1, I2, I3, I4, I5, I6, T>();
        services.AddTransient<I7, T>();
        return services;
    }
}
