/*
 * Exposes read-only views of internal grid state, two public suppression flags and columnHash, the
 * dictionary linking each created column to the wrapper it was built from.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Behavior;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Columns;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
    public partial class DataGridBase : System.Windows.Controls.DataGrid
    {
        public string DebuggerDisplay => typeof(DataGridBase).Name + " " + GetItemsType();

        public bool WasUnloaded => wasUnloaded;

        public bool IsOpeningContextMenuAndSelectionChanged => isOpeningContextMenuAndSelectionChanged;

        public DataGridColumnHeadersPresenter ColumnHeadersPresenter =>
            DataGridHelper.GetDataGridColumnHeadersPresenter(this);

        /// <summary>
        /// Maps each display position to a column's position in Columns.
        /// </summary>
        public IList<int> DisplayIndexMap => DataGridHelper.GetDataGridDisplayIndexMap(this);

        /// <summary>
        /// Raised around the grid's own selection changes, so OnSelectedCellsChanged skips its
        /// commit and bookkeeping.
        /// </summary>
        public bool DoIgnoreNextCellSelection { get; set; }

        /// <summary>
        /// Read by OnKeyDown: the next key-down skips the base handler and clears this flag.
        /// </summary>
        public bool DoIgnoreNextKeyDownEvent { get; set; }

        /// <summary>
        /// Returns the items type
        /// </summary>
        /// <returns>Item type name</returns>
        private string GetItemsType()
        {
            var typeName = string.Empty;

            if (ItemsSource is ListCollectionView view)
                if (view.SourceCollection is IList sourceCollection)
                    return sourceCollection[0].GetType().Name;

            return typeName;
        }


        /// <summary>
        /// Saves all properties and settings in the hash table
        /// </summary>
        private readonly Dictionary<DataGridColumnBase, ColumnPropertyWrapper> columnHash =
            new Dictionary<DataGridColumnBase, ColumnPropertyWrapper>();
    }
}
