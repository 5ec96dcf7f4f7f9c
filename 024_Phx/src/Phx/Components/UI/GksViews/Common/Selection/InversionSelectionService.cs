using Phx.Components.Infrastructure.Selectable;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.GksViews.Common.Selection
{
    /// <summary>
    /// Provides the service to handle the inversion of the selected states.
    /// </summary>
    internal class InversionSelectionService
    {
        #region Fields

        /// <summary>
        /// Selection state of each item as it was when the inversion began; every toggle is
        /// computed against this snapshot, not the live state.
        /// </summary>
        private readonly Dictionary<ISelectable, bool> selectedItemCache;
        private readonly SelectionService selectionService;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="InversionSelectionService"/> class.
        /// </summary>
        /// <param name="selectionService">The selection service to used for changes of the selection.</param>
        /// <param name="currentItems">The already selected items.</param>
        /// <exception cref="ArgumentNullException">
        /// selectionService
        /// or
        /// currentItems
        /// </exception>
        internal InversionSelectionService(SelectionService selectionService, IEnumerable<ISelectable> currentItems)
        {
            if (selectionService == null)
            {
                throw new ArgumentNullException($"{nameof(SelectionService)} is null");
            }

            if (currentItems == null)
            {
                throw new ArgumentNullException("CurrentItems is null");
            }
            // Duplicate items in currentItems make ToDictionary throw ArgumentException; the
            // snapshot holds only the items given here.
            selectedItemCache = currentItems.ToDictionary(d => d, d => d.IsSelected);
            this.selectionService = selectionService;
        }

        /// <summary>
        /// Selects the item.
        /// </summary>
        /// <param name="selectableItem">The selectable item.</param>
        public void SelectItem(ISelectable selectableItem)
        {
            // Throws KeyNotFoundException for an item not in the snapshot. Calling this twice for
            // one item sets the same state, it does not toggle back.
            var value = selectedItemCache[selectableItem];
            UpdateSelectionService(selectableItem, !value);
        }

        /// <summary>
        /// Selects the items.
        /// </summary>
        /// <param name="selectableItems">The selectable items.</param>
        public void SelectItem(ICollection<ISelectable> selectableItems)
        {
            // Every snapshot item is reset: listed items get the inverse of their original state,
            // all others return to it. Listed items absent from the snapshot are ignored.
            foreach (var cachedItem in selectedItemCache)
            {
                var newState = selectableItems.Contains(cachedItem.Key) ? !cachedItem.Value : cachedItem.Value;
                UpdateSelectionService(cachedItem.Key, newState);
            }
        }

        /// <summary>
        /// Updates the selection service.
        /// </summary>
        /// <param name="selectedItem">The selected item.</param>
        /// <param name="isSelected">If set to <c>true</c> [is selected].</param>
        private void UpdateSelectionService(ISelectable selectedItem, bool isSelected)
        {
            // Routing through the selection service keeps the IsSelected flags, the selected list
            // and the change event consistent.
            if (isSelected)
            {
                selectionService.AddToSelection(selectedItem);
            }
            else
            {
                selectionService.RemoveFromSelection(selectedItem);
            }
        }

        #endregion Methods
    }
}
