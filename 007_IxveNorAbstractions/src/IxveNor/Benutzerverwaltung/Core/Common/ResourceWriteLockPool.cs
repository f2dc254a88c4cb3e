/*
 * Gives exclusive async access per resource value. AcquireAsync waits on a one-slot semaphore kept
 * for that resource and returns a handle whose Dispose releases it. Entries live in a dictionary
 * guarded by locking on that dictionary. A reference count of waiters plus holders lets an entry
 * be removed once nobody uses it, so the dictionary only holds resources in use.
 */
using System.Collections.Generic;

namespace IxveNor.Benutzerverwaltung.Core.Common
{
    public class ResourceWriteLockPool<TResource>
	{
        private sealed class SemaphoreEntry
		{
            public int RefCount { get; set; }

            public System.Threading.SemaphoreSlim Semaphore { get; } = new System.Threading.SemaphoreSlim(1, 1);
        }

        private sealed class LockHandle : System.IDisposable
		{
			private readonly ResourceWriteLockPool<TResource> _pool;
			private readonly TResource _resource;
			private readonly SemaphoreEntry _entry;

			public LockHandle(ResourceWriteLockPool<TResource> pool, TResource resource, SemaphoreEntry entry)
			{
				_pool = pool;
				_resource = resource;
				_entry = entry;
			}

			public void Dispose()
			{
				_pool.Release(_resource, _entry);
			}
		}

		public async System.Threading.Tasks.Task<System.IDisposable> AcquireAsync(TResource resource, System.Threading.CancellationToken cancellationToken = default)
		{
			SemaphoreEntry entry;
			lock (_semaphores)
			{
                // does a semaphore exist yet?
                if (!_semaphores.TryGetValue(resource, out entry))
                {
					entry = new SemaphoreEntry();
                    _semaphores[resource] = entry;
                }
                // The count is raised inside the lock before waiting, so a concurrent Release
                // cannot drop the entry while this caller still waits on its semaphore. Otherwise
                // a later caller could create a fresh semaphore and enter alongside the holder.
                entry.RefCount += 1;
            }

            try
            {
				// take the semaphore
                await entry.Semaphore.WaitAsync(cancellationToken);
			}
            catch (System.Exception)
            {
                // A cancelled or failed wait never took the semaphore, so only the count is undone
                // before rethrowing.
                Dereference(resource, entry);
                throw;
            }

			// give client a reference to the semaphore
			return new LockHandle(this, resource, entry);
        }

        private void Release(TResource resource, SemaphoreEntry entry)
		{
			entry.Semaphore.Release();
			Dereference(resource, entry);
        }

        private void Dereference(TResource resource, SemaphoreEntry entry)
        {
			lock (_semaphores)
			{
				// clean up if not being used
				if (--entry.RefCount == 0)
				{
					_semaphores.Remove(resource);
				}
			}
		}


		private readonly Dictionary<TResource, SemaphoreEntry> _semaphores = new Dictionary<TResource, SemaphoreEntry>();
    }
}
