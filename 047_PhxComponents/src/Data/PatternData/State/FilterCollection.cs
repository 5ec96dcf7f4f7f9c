/*
 * Filters an array through an ordered list of include and exclude predicates and caches the result
 * until a filter change or Update clears it. AddFilter and ResetFilter change the list, drop the
 * cache and raise FilterCollectionChanged unless suppressed; FilteredItems rebuilds the cache
 * lazily on its next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    public class FilterCollection<T>
    {
        public event EventHandler FilterCollectionChanged;
        /// <summary>
        /// Cached result; null means stale, and FilteredItems recomputes it from whatever array it
        /// is next given.
        /// </summary>
        private List<T> filteredItems;
        private List<Filter<T>> filters;
        /// <summary>
        /// When true, AddFilter and ResetFilter skip the change event, though they still clear the
        /// cache.
        /// </summary>
        public bool DoSuppressFilterCollectionChangeEvent { get; set; }

        public void ResetFilter()
        {
            if (filters != null)
            {
                filters.Clear();
                filters = null;
            }
            ClearFilterCache();
            if (!DoSuppressFilterCollectionChangeEvent)
            {
                FireFilterCollectionChange();
            }
        }

        public void AddFilter(Filter<T> filter)
        {
            if (filters == null)
            {
                filters = new List<Filter<T>>();
            }
            filters.Add(filter);
            ClearFilterCache();
            if (!DoSuppressFilterCollectionChangeEvent)
            {
                FireFilterCollectionChange();
            }
        }

        public int CountOfCurrentFilters
        {
            get
            {
                if (this.filters == null)
                {
                    return 0;
                }
                else
                {
                    return filters.Count;
                }
            }
        }

        public int NrOfFilteredItems
        {
            get
            {
                // Before the first FilteredItems call, or after the cache is cleared, this reports
                // 0 even if items would pass.
                if (filteredItems != null && filteredItems.Count > 0)
                {
                    return filteredItems.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Once computed, the cache is returned for any later argument, even a different array,
        /// until it is cleared. Filters run in order over a set: include adds matches, exclude
        /// removes matches added so far. Example with items 1,2,3: include x&gt;1 then exclude x==3
        /// gives {2}; the reverse order gives {2,3}. With only exclude filters the result is empty;
        /// with none, all items are copied.
        /// </summary>
        public T[] FilteredItems(T[] itemsToFilter)
        {
            if (filteredItems == null)
            {
                filteredItems = new List<T>();
                if (this.filters != null && this.filters.Count > 0)
                {
                    HashSet<T> filteredItemsTmp = new HashSet<T>();
                    foreach (Filter<T> filter in this.filters)
                    {
                        if (filter.Mode == FilterMode.Include)
                        {
                            foreach (var itemToFilter in itemsToFilter)
                            {
                                if (filter.FilteredFunc(itemToFilter) && !filteredItemsTmp.Contains(itemToFilter))
                                {
                                    filteredItemsTmp.Add(itemToFilter);
                                }
                            }
                        }
                        else if (filter.Mode == FilterMode.Exclude)
                        {
                            foreach (var itemToFilter in itemsToFilter)
                            {
                                if (filter.FilteredFunc(itemToFilter) && filteredItemsTmp.Contains(itemToFilter))
                                {
                                    filteredItemsTmp.Remove(itemToFilter);
                                }
                            }
                        }
                    }

                    // Walking the input again keeps the input order, and an item listed twice that
                    // passed is added twice.
                    foreach (var itemToFilter in itemsToFilter)
                    {
                        if (filteredItemsTmp.Contains(itemToFilter))
                        {
                            filteredItems.Add(itemToFilter);
                        }
                    }
                }
                else
                {
                    foreach (var itemToFilter in itemsToFilter)
                    {
                        filteredItems.Add(itemToFilter);
                    }
                }
            }
            return filteredItems.ToArray();
        }

        public void FireFilterCollectionChange()
        {
            if (this.FilterCollectionChanged != null)
            {
                FilterCollectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the cache but, unlike AddFilter and ResetFilter, raises no
        /// FilterCollectionChanged.
        /// </summary>
        public void Update()
        {
            this.ClearFilterCache();
        }

        private void ClearFilterCache()
        {
            if (filteredItems != null)
            {
                filteredItems.Clear();
                filteredItems = null;
            }
        }
    }
}
