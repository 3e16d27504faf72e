/*
 * Adds an item to a collection only when it is not null; value-type items are therefore always
 * added.
 */
using System.Collections.Generic;

namespace GartaTro.Collector.Common.Helper
{
    public static class CollectionExtensions
    {
        public static void AddIfNotNull<T>(this ICollection<T> collection,T item) 
        {
            if (item != null)
                collection.Add(item);
        }
    }
}
