/*
 * Holds a changeable selection of items of one type and notifies subscribers when it changes.
 * Every change goes through the SelectedItems setter, including SetSelectedItems and Clear. The
 * setter compares old and new content with EnumerableEquals and fires SelectedItemsChanged through
 * the WeakEvent only when the two differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business.SelectionService
{
    public class SelectedElements<T> : ISelectedElements<T>
    {
        #region Constructors

        public SelectedElements([NotNull] IEnumerable<T> selectedItems, string collectionName = "")
        {
            this.selectedItems = selectedItems;
        }

        #endregion

        #region ISelectedElements implementation

        public event EventHandler<EventArgs<IEnumerable<T>>> SelectedItemsChanged
        {
            add { selectedItemsChanged.Add(value); }
            remove { selectedItemsChanged.Remove(value); }
        }

        [NotNull]
        public IEnumerable<T> SelectedItems {
            get { return selectedItems; }
            set
            {
                // The comparison ignores order. With the current selection {1, 2}, assigning {2,
                // 1} gives equal counts and empty Except results, so nothing is stored and no
                // event fires.
                if(EnumerableEquals(selectedItems, value) == false)
                {
                    selectedItems = value;
                    OnSelectedItemsChanged();
                }    
            }
        }

        public void SetSelectedItems(IEnumerable<T> newItems, string caller = "")
        {
            EnumerableEquals(selectedItems, newItems);
            SelectedItems = newItems;
        }

        /// <summary>
        /// Vergleicht, ob zwei Enumerables die gleichen Elemente enthalten.
        /// </summary>
        private static bool EnumerableEquals(IEnumerable<T> a, IEnumerable<T> b)
        {
            // Inputs that already implement IList are used as they are. Other sequences are
            // materialized once, so Count and Except do not enumerate a lazy source twice. A null
            // sequence makes ToList throw, so SelectedItems must not be set to null.
            var aList = a as IList<T> ?? a.ToList();
            var bList = b as IList<T> ?? b.ToList();

            if (aList.Count != bList.Count)
                return false;

            return !aList.Except(bList).Any() || !bList.Except(aList).Any();
        }

        public void Clear()
        {
            // Clearing an already empty selection raises no event, because the setter finds both
            // sides equal.
            SelectedItems = Enumerable.Empty<T>();
        }

        #endregion

        #region Private

        private IEnumerable<T> selectedItems;

        private readonly WeakEvent selectedItemsChanged = new WeakEvent("SelectedElements<T>.SelectedItemsChanged");

        private void OnSelectedItemsChanged()
        {
            // The event arguments carry the new selection, because the setter stores it before
            // calling this method.
            selectedItemsChanged.FireEvent(this, new EventArgs<IEnumerable<T>>(SelectedItems));
        }

        #endregion
    }
}
