using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SeltaRio.Utility
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Merges the new item into a sorted copy and then changes the collection in place, so
        /// bound views receive Add, Insert and Move events rather than a reset.
        /// </summary>
        public static void AppendAndSort<T>(this ObservableCollection<T> collection, T newItem, Func<T, string> sortProperty)
        {
            List<T> newList = new List<T>(collection)
            {
                newItem
            }; //Add the new Item to the List
            AppendAndSortBy<T>(collection, newList, sortProperty);
        }

        public static void AppendAndSort<T>(this ObservableCollection<T> collection, IEnumerable<T> newItems, Func<T, string> sortProperty)
        {
            List<T> newList = new List<T>(collection);

            newList.AddRange(newItems);
            AppendAndSortBy<T>(collection, newList, sortProperty);
        }

        private static void AppendAndSortBy<T>(this ObservableCollection<T> collection, IEnumerable<T> fullList, Func<T, string> sortProperty)
        {
            // OrderBy is stable, so items with equal keys keep their current relative order.
            List<T> OrderedNewList = fullList.OrderBy(sortProperty).ToList(); //Sort the new List in the same Order as the Main Colection

            // An empty collection is filled in sorted order with no further matching.
            if (collection.Count == 0)
            {
                OrderedNewList.ForEach(collection.Add);
                return;
            }

            for (int i = 0; i < OrderedNewList.Count; i++) //Iterate through the List
            {
                T item = OrderedNewList[i];

                // The search uses Equals and starts at i, so an item already in the collection is
                // moved, not duplicated, and an equal item already placed before i is not found again.
                int indexExistingItem = IndexOfFrom(collection, item, i); //Get the index of the current Item in the Main Collection
                if (indexExistingItem == -1) //Any Item that is not in the Main Collection
                {
                    //1)Add the Item at the End if the List otherwise it will result in an Out of Bounds exception
                    //2)Insert the Item at the Right Position and push the rest forward, as the List is already sorted
                    if (collection.Count < (i + 1))
                    {
                        collection.Add(item);
                    }
                    else
                    {
                        // Inserting at i pushes later items back, and the steps after this one
                        // move them into place.
                        collection.Insert(i, item);
                    }
                }
                else if (indexExistingItem != i) //For the existing Items, reorder them if they are not at the right Index
                {
                    if (collection.Count < (i + 1)) //1)Add the Item at the End if the List otherwise it will result in an Out of Bounds exception
                    {
                        collection.Add(item);
                    }
                    else
                    {
                        collection.Move(indexExistingItem, i); //2)Move the Item in the Main Collection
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
