using System;

namespace Connectivity.Request.Runtime.Services
{
	/// <summary>
	/// Defines a cache interface
	/// </summary>
	public interface IRequestCacheService
	{
		/// <summary>
		/// Determines if the given key exists in the cache.
		/// </summary>
		/// <param name="key">the key that uniquely identifies the cache item</param>
		/// <returns>true if key exists in the cache, otherwise false</returns>
		bool Contains(string key);

		/// <summary>
		/// Tries to get an item from the cache.
		/// </summary>
		/// <param name="key">The key that uniquely identifies the cache item.</param>
		/// <returns>The object associated with the given key.</returns>
		object Get(string key);

		/// <summary>
		/// Removes an item from the cache with the associated key
		/// </summary>
		/// <param name="key">the key that uniquely identifies the cache item</param>
		void Remove(string key);

		/// <summary>
		/// Tries to insert an item into the cache.  If the item already exists, the old item is replaced by the given argument.
		/// </summary>
		/// <param name="key">the key that uniquely identifies the cache item</param>
		/// <param name="current">the item to place into the cache</param>
		/// <param name="dependencyKeys">the keys this item depends on.  If these keys change, or any of the implicit dependencies change, the item's cache priority will be 'CacheItemPriority.High'.  The item will still remain in the cache, however it will expire before all other non-high priority items.</param>
		/// <param name="absoluteExpiration">value indicating the time to expire this cache item.  If 'null', cache item will not expire based on time.</param>
		/// <param name="slidingExpiration">value indicating the sliding window to expire this cache item.  If 'null', cache item will not expire by time.</param>
		void Insert(string key, object current, string[] dependencyKeys, DateTime? absoluteExpiration, TimeSpan? slidingExpiration);
	}	
}
