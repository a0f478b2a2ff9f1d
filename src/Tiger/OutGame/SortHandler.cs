/*
 * Base for sortable list data: sorter and filter lookups by name return null unless a subclass
 * overrides them.
 */
using System;

namespace Tiger.OutGame
{
    public class SortHandler<T>
    {
        public virtual Comparison<T> GetSorter(string sortName, bool isDescending)
        {
            return null;
        }

        public virtual Predicate<T> GetFilter(string filterName, string[] filterValues)
        {
            return null;
        }
    }
}
