// Replacement for the LRUCache library: items in order of use, the least recent first.
using System.Collections.Generic;

namespace LRUCache
{
	public class LRUCache<T>
	{
		readonly List<T> items = new List<T>();

		public int Count { get { return items.Count; } }

		// The least recently added item, or default when empty.
		public T Oldest { get { return items.Count > 0 ? items[0] : default(T); } }

		// Adds the item as the newest; an item already held moves to the newest place.
		public void Add(T item)
		{
			items.Remove(item);
			items.Add(item);
		}

		public bool Remove(T item)
		{
			return items.Remove(item);
		}
	}
}
