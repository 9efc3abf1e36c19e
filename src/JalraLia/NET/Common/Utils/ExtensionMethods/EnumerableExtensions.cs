using System;
using System.Collections.Generic;

namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
                action(item);
        }

        /// <summary>
        /// Removes every item that matches, one change at a time, so an observable collection
        /// reports each removal.
        /// </summary>
        public static void Remove<T>(this ICollection<T> items, Func<T, bool> predicate)
        {
            foreach (T item in new List<T>(items))
            {
                if (predicate(item))
                    items.Remove(item);
            }
        }
    }
}
