/*
 * Merges new items into an ObservableCollection so it ends up ordered by a string key, changing
 * the existing collection with single inserts and moves instead of replacing it. Both public
 * overloads build a combined list and share one reordering routine.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SeltaRio.Utility
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Helper for ObservableCollection to Append a new item and keep the entire collection sorted
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection">this ObservableCollection</param>
        /// <param name="newItem">Appending a new item to the end of the ObservableCollection</param>
        /// <param name="sortProperty">Sorting will favor by {property}, the function is called with a property on T that the sorting is going to be based on</param>
        public static void AppendAndSort<T>(this ObservableCollection<T> collection, T newItem, Func<T, string> sortProperty)
        {
            // The copy includes the current items, so the routine sees every item that should end
            // up in the collection.
            var newFullList = new List<T>(collection) { newItem };
            AppendAndSortBy(collection, newFullList, sortProperty);
        }

        /// <summary>
        /// Helper for ObservableCollection to Append a new item and keep the entire collection sorted
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection">this ObservableCollection</param>
        /// <param name="newItems">Appending a new items to the end of the ObservableCollection</param>
        /// <param name="sortProperty">Sorting will favor by {property}, the function is called with a property on T that the sorting is going to be based on</param>
        public static void AppendAndSort<T>(this ObservableCollection<T> collection, IEnumerable<T> newItems, Func<T, string> sortProperty)
        {
            var newFullList = new List<T>(collection);
            newFullList.AddRange(newItems);
            AppendAndSortBy(collection, newFullList, sortProperty);
        }

        private static void AppendAndSortBy<T>(this ObservableCollection<T> collection, IEnumerable<T> fullList, Func<T, string> sortProperty)
        {
            //Sort the newFullList, this is inefficient, but works for reasonable list sizes
            var sortedList = fullList.OrderBy(sortProperty).ToList();
            // OrderBy is a stable sort using the default culture-aware string comparer, so items
            // with equal keys keep their list order, with existing items ahead of new ones; an
            // empty collection simply receives the sorted list in order.
            if (collection.Count == 0)
            {
                sortedList.ForEach(collection.Add);
                return;
            }

            //The following rolls through the sorted results in order, moving items that are new or moved from their current position in the list.
            //Full recreation of the list is avoided because it would have some binding/rendering/selection issues.
            for (int i = 0; i < sortedList.Count; i++)
            {
                var sortedItem = sortedList[i];
                // The search uses equality and starts at i, so an equal item already placed before
                // i is not found again.
                var currentItemIndex = IndexOfFrom(collection, sortedItem, i);
                //If the index is ever -1, the item is new, so add it to the list
                if (currentItemIndex == -1)
                {
                    // Every position before i already holds its final item, so inserting at i
                    // shifts only unplaced items; for [b, d] plus c, the sorted list [b, c, d]
                    // gives Insert(1, c), and b and d stay put.
                    if (collection.Count < (i + 1))
                    {
                        collection.Add(sortedItem);
                    }
                    else
                    {
                        collection.Insert(i, sortedItem);
                    }
                }
                else if (currentItemIndex != i) //We need to move the item
                {
                    if (collection.Count < (i + 1))
                    {
                        collection.Add(sortedItem);
                    }
                    else
                    {
                        // Move raises one Move change notification instead of a remove and an add.
                        collection.Move(currentItemIndex, i);
                    }
                }
            }
        }

        private static int IndexOfFrom<T>(ObservableCollection<T> collection, T item, int startIndex)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int j = startIndex; j < collection.Count; j++)
            {
                if (comparer.Equals(collection[j], item))
                {
                    return j;
                }
            }
            return -1;
        }
    }
}
