using System.Collections.Generic;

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
    }
}
