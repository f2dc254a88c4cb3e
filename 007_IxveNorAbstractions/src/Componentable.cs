using System;
using System.Collections.Concurrent;
using System.Linq;

namespace IxveNor.Abstractions
{
	/// <summary>
	/// Representation of a class with dynamically registered/resolved components.
	/// </summary>
	public class Componentable : IDisposable
	{
		/// <summary>
		/// Components are keyed by the full name of the generic type argument, not the runtime
		/// type. An instance added as a base type is not found when asked for by its concrete type.
		/// </summary>
		private ConcurrentDictionary<string, object> Components { get; } = new ConcurrentDictionary<string, object>();

		/// <summary>
		/// Adds the specified instance to the underlying containter.
		/// </summary>
		/// <typeparam name="T">The component's type.</typeparam>
		/// <param name="component">The component instance.</param>
		/// <returns>True on successful add.</returns>
		public bool AddComponent<T>(T component)
		{
			// Returns false and keeps the existing instance if a component is already registered
			// under T.
			return Components.TryAdd(typeof(T).FullName, component);
		}

		/// <summary>
		/// Returns the instance of type <typeparamref name="T"/> or creates a new one when no such instance is present.
		/// </summary>
		/// <typeparam name="T">The component's type.</typeparam>
		/// <returns>The instance of <typeparamref name="T"/>.</returns>
		/// <exception cref="MissingMethodException">The registered/to-create component type has no parameterless contructor.</exception>
		public T GetOrCreateComponent<T>()
		{
			var fullName = typeof(T).FullName;
			// Under contention the factory may run more than once. Only one instance is stored;
			// any extra instances are dropped without being disposed.
			object component = Components.GetOrAdd(fullName, _ => Activator.CreateInstance<T>());
			return (T)component;
		}

		/// <summary>
		/// Returns the instance of type <typeparamref name="T"/> or null when no such instance is present.
		/// </summary>
		/// <typeparam name="T">The component's type.</typeparam>
		/// <returns>The instance of <typeparamref name="T"/> or null.</returns>
		public T GetComponentOrDefault<T>()
		{
			var fullName = typeof(T).FullName;
			if (Components.TryGetValue(fullName, out var component))
				return (T)component;
			return default(T);
		}

		/// <summary>
		/// Gets whether this instance contains a componenent of type <typeparamref name="T" />.
		/// </summary>
		/// <typeparam name="T">The component's type.</typeparam>
		/// <returns>True when an instance of <typeparamref name="T"/> is present.</returns>
		public bool HasComponent<T>()
		{
			var fullName = typeof(T).FullName;
			return Components.ContainsKey(fullName);
		}

		/// <summary>
		/// Removes the component of type <typeparamref name="T"/>.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		public void RemoveComponent<T>()
		{
			var fullName = typeof(T).FullName;
			// The removed instance is not disposed here.
			Components.TryRemove(fullName, out var _);
		}

		/// <summary>
		/// May dispose alive instances based on the <see cref="IDisposable"/> interface.
		/// </summary>
		public virtual void Dispose()
		{
			// Components that were removed earlier are not disposed. The dictionary is not
			// cleared, so a second Dispose call disposes the same instances again.
			foreach (var disposableComponent in Components.Values.OfType<IDisposable>())
			{
				disposableComponent.Dispose();
			}
		}
	}
}
