/*
 * Adds an in-place Sort to ObservableCollection: items are ordered into a separate list, the
 * collection is cleared, then each item is added back, raising one change notification per step.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace ant.download.api
{
    public static class ObservableCollection
    {
        public static void Sort<TSource, TKey>(this ObservableCollection<TSource> source, Func<TSource, TKey> keySelector)
        {
            var sortedList = source.OrderBy(keySelector).ToList();
            source.Clear();
            foreach (var sortedItem in sortedList)
                source.Add(sortedItem);
        }
    }
}
