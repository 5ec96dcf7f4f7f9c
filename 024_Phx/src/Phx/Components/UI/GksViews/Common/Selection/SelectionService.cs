/*
 * Tracks the selected ISelectable items in a list and keeps each item's IsSelected flag in step
 * with that list, raising SelectionChanged after changes. SelectItem and SelectItems are built
 * from ClearSelection followed by AddToSelection, so one call can raise the event twice. The event
 * carries EventArgs.Empty, so handlers read SelectedItems to learn the new state.
 */
using Phx.Components.Infrastructure.Selectable;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.GksViews.Common.Selection
{
    /// <summary>
    /// The service to be used by a <see cref="ISelectable"/> to manage the current selection state.
    /// </summary>
    public class SelectionService
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionService"/> class.
        /// </summary>
        internal SelectionService()
        {
            SelectedItems = new List<ISelectable>();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The currently selected items.
        /// </summary>
        internal ICollection<ISelectable> SelectedItems { get; }

        #endregion Properties

        #region Events

        /// <summary>
        /// Occurs when the selection changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Null and already listed items are ignored without raising the event, so this overload
        /// never lists an item twice.
        /// </summary>
        internal virtual void AddToSelection(ISelectable selectedItem)
        {
            if (selectedItem == null)
            {
                return;
            }

            if (SelectedItems.Contains(selectedItem))
            {
                return;
            }

            selectedItem.IsSelected = true;
            SelectedItems.Add(selectedItem);
            OnSelectionChanged();
        }

        /// <summary>
        /// Sets IsSelected on every item but adds only items not yet listed. It raises the event
        /// once even if all of them were already selected, while null or empty input raises
        /// nothing.
        /// </summary>
        internal virtual void AddToSelection(IReadOnlyCollection<ISelectable> selectedItem)
        {
            if (selectedItem == null || !selectedItem.Any())
            {
                return;
            }

            selectedItem.ForEach(item =>
            {
                item.IsSelected = true;
                if (!SelectedItems.Contains(item))
                {
                    SelectedItems.Add(item);
                }
            });
            OnSelectionChanged();
        }

        /// <summary>
        /// An empty selection returns early, so clearing twice raises the event only once.
        /// </summary>
        internal virtual void ClearSelection()
        {
            if (!SelectedItems.Any())
            {
                return;
            }

            foreach (var item in SelectedItems)
            {
                item.IsSelected = false;
            }

            SelectedItems.Clear();
            OnSelectionChanged();
        }

        internal virtual void RemoveFromSelection(ISelectable selectableItem)
        {
            if (selectableItem == null)
            {
                return;
            }

            if (SelectedItems.Contains(selectableItem))
            {
                selectableItem.IsSelected = false;
                SelectedItems.Remove(selectableItem);
                OnSelectionChanged();
            }
        }

        /// <summary>
        /// Unlike the single-item overload, this one marks every item unselected and raises the
        /// event once, even when none of the items was listed.
        /// </summary>
        internal virtual void RemoveFromSelection(IReadOnlyCollection<ISelectable> selectableItems)
        {
            if (selectableItems == null || !selectableItems.Any())
            {
                return;
            }

            selectableItems.ForEach(item =>
            {
                item.IsSelected = false;
                SelectedItems.Remove(item);
            });
            OnSelectionChanged();
        }

        /// <summary>
        /// For example, with {A} selected, SelectItem(A) does nothing. With {A, B} selected, it
        /// clears (one event) and then adds A (a second event). Passing null only clears.
        /// </summary>
        internal virtual void SelectItem(ISelectable selectableItem)
        {
            if (SelectedItems.Count == 1 && SelectedItems.Contains(selectableItem))
            {
                return;
            }

            ClearSelection();
            AddToSelection(selectableItem);
        }

        /// <summary>
        /// There is no early return here, so selecting the current set again still clears and
        /// re-adds it, raising up to two events.
        /// </summary>
        internal void SelectItems(IReadOnlyCollection<ISelectable> selectableItems)
        {
            ClearSelection();
            AddToSelection(selectableItems);
        }

        internal void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion Methods
    }
}
