using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvodex.Commons.Collections
{
    /// <summary>
    /// Extension methods for collections.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Removes every node that follows <paramref name="node" />; a null node means nothing follows it.
        /// </summary>
        public static void RemoveAllAfter<T>(this LinkedList<T> list, LinkedListNode<T> node)
        {
            if (node == null)
            {
                return;
            }

            while (list.Last != node)
            {
                list.RemoveLast();
            }
        }

        /// <summary>
        /// Clears the collection, then adds every item of <paramref name="items" />.
        /// </summary>
        public static void ReplaceItems<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            var newItems = items.ToList();
            collection.Clear();
            collection.Add(newItems);
        }

        /// <summary>
        /// Clears the collection, then adds every item of <paramref name="items" /> converted by <paramref name="selector" />.
        /// </summary>
        public static void ReplaceItems<TSource, T>(this ICollection<T> collection, IEnumerable<TSource> items, Func<TSource, T> selector)
        {
            collection.ReplaceItems(items.Select(selector));
        }

        /// <summary>
        /// Adds every item of <paramref name="items" /> to the collection.
        /// </summary>
        public static void Add<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Returns the value stored under <paramref name="key" />, or <paramref name="defaultValue" /> when there is none.
        /// </summary>
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }
}
