/*
 * String-keyed object cache with typed lookup, removal and full clearing.
 */
namespace IxveNor.Erp.Core
{
	public interface IObjectCache
	{
		bool HasKey(string key);

		object Get(string key);

		bool TryGet<T>(string key, out T result);

		void Add(string key, object entry);

		void Remove(string key);

		void ClearCache();
	}
}
