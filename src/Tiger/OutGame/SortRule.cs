/*
 * Keeps a sort name, a direction and named filter conditions for lists of T. The element types
 * supply the actual predicates and comparisons through GetFilter and GetSorter, taken from the
 * first non-null element. FilterAndSort applies every filter and then the sort.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.Linq;

namespace Tiger.OutGame
{
    public class SortRule<T>
        where T : SortHandler<T>
    {
        public string sortName;
        public bool isDescending;
        /// <summary>
        /// Maps a key to its condition strings. SetFilter replaces any conditions already stored
        /// for that key.
        /// </summary>
        public Dictionary<string, string[]> filterNames;

        public SortRule()
        {
            this.sortName = string.Empty;
            this.isDescending = false;
            this.filterNames = new Dictionary<string, string[]>();
        }

        public SortRule(string sortName, bool isDescending) : this()
        {
            this.sortName = sortName;
            this.isDescending = isDescending;
        }

        public override string ToString()
        {
            return string.Format("SortRule[sort={0}, {1}, filter={2}]", sortName, isDescending, filterNames.Count);
        }

        /// <summary>
        /// Returns the rule so calls can be chained, for example SetFilter("a", "x").SetFilter("b",
        /// "y").
        /// </summary>
        public SortRule<T> SetFilter(string key, params string[] value)
        {
            filterNames[key] = value;
            return this;
        }

        public string[] GetFilter(string key)
        {
            string[] filterConditions;
            if (filterNames.TryGetValue(key, out filterConditions))
            {
                return filterConditions;
            }
            // A missing key gives an empty array, never null.
            return new string[]{};
        }

        public int filterCount
        {
            get
            {
                // Counts conditions across all keys. Example: a = [x, y] and b = [z] gives 3.
                return filterNames.Sum(f => f.Value.Length);
            }
        }
		
        public List<T> Filter(List<T> list)
        {
            if (list == null)
            {
                return null;
            }
            if (list.Count == 0)
            {
                return list;
            }
            // Leading null elements are kept at the front and the rest is processed recursively.
            // Example: [null, a, b] becomes [null] followed by the filtered [a, b].
            T handler = list[0];
            if (handler == null)
            {
                // handlerが無ければ先送り
                List<T> buff = new List<T>();
                buff.Add(handler);
                buff.AddRange(Filter(list.Skip(1).ToList()));
                return buff;
            }
            foreach (var p in filterNames)
            {
                // A key whose predicate comes back null is skipped. Each other key narrows the
                // list further.
                Predicate<T> filter = handler.GetFilter(p.Key, p.Value);
                if (filter != null)
                {
                    list = list.FindAll(filter);
                }
            }
            return list;
        }

        public List<T> Sort(List<T> list)
        {
            if (list == null)
            {
                return null;
            }
            if (list.Count == 0)
            {
                return list;
            }
            T handler = list[0];
            if (handler == null)
            {
                // handlerが無ければ先送り
                List<T> buff = new List<T>();
                buff.Add(handler);
                buff.AddRange(Sort(list.Skip(1).ToList()));
                return buff;
            }
            // The sort runs in place on the given list. A null comparer leaves the order
            // unchanged.
            Comparison<T> sorter = handler.GetSorter(sortName, isDescending);
            if (sorter != null)
            {
                list.Sort(sorter);
            }
            return list;
        }

        public List<T> FilterAndSort(List<T> list)
        {
            return Sort(Filter(list));
        }
    }
}
