using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace velridex.VelteLin.Extensions
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Removes every item that matches the predicate; returns how many were removed.
        /// </summary>
        public static int Remove(this ObservableCollection<KeyValuePair<string, string>> collection, Func<KeyValuePair<string, string>, bool> predicate)
        {
            var matches = collection.Where(predicate).ToList();
            foreach (var item in matches) collection.Remove(item);
            return matches.Count;
        }
    }
}
