/*
 * Keeps the column widths of four data grids in step: left items, left completion, right items and
 * right completion. All four dependency properties share one change callback, which moves the
 * ColumnWidthChanged subscription from the old grid to the new one. When a subscribed grid reports
 * a width change, the handler walks the columns by index. It copies one width per index to all
 * four grids, taken from the right items table if that grid raised the event, otherwise from the
 * left items table.
 */
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    class OptimizeColumnWidthBehavior : Behavior<UIElement>
    {
        #region fields

        /// <summary>
        /// Each of the four registrations defaults to null and uses the same callback, so a grid is
        /// hooked only once a value is assigned to its property.
        /// </summary>
        public static readonly DependencyProperty LeftItemsTableProperty = DependencyProperty.Register("LeftItemsTable",
            typeof(DataGridBase), typeof(OptimizeColumnWidthBehavior), new PropertyMetadata(null, OnDataGridPropertyChangedCallback));

        public static readonly DependencyProperty LeftCompletionTableProperty = DependencyProperty.Register("LeftCompletionTable",
            typeof(DataGridBase), typeof(OptimizeColumnWidthBehavior), new PropertyMetadata(null, OnDataGridPropertyChangedCallback));

        public static readonly DependencyProperty RightItemsTableProperty = DependencyProperty.Register("RightItemsTable",
            typeof(DataGridBase), typeof(OptimizeColumnWidthBehavior), new PropertyMetadata(null, OnDataGridPropertyChangedCallback));

        public static readonly DependencyProperty RightCompletionTableProperty = DependencyProperty.Register("RightCompletionTable",
            typeof(DataGridBase), typeof(OptimizeColumnWidthBehavior), new PropertyMetadata(null, OnDataGridPropertyChangedCallback));

        #endregion fields

        #region properties

        public DataGridBase LeftItemsTable
        {
            get
            {
                return (DataGridBase)GetValue(LeftItemsTableProperty);
            }
            set
            {
                SetValue(LeftItemsTableProperty, value);
            }
        }

        public DataGridBase LeftCompletionTable
        {
            get
            {
                return (DataGridBase)GetValue(LeftCompletionTableProperty);
            }
            set
            {
                SetValue(LeftCompletionTableProperty, value);
            }
        }

        public DataGridBase RightItemsTable
        {
            get
            {
                return (DataGridBase)GetValue(RightItemsTableProperty);
            }
            set
            {
                SetValue(RightItemsTableProperty, value);
            }
        }

        public DataGridBase RightCompletionTable
        {
            get
            {
                return (DataGridBase)GetValue(RightCompletionTableProperty);
            }
            set
            {
                SetValue(RightCompletionTableProperty, value);
            }
        }

        #endregion properties

        #region public methods

        /// <summary>
        /// Unhooks the replaced grid before hooking the new one, so a swapped-out grid stops
        /// driving widths. A null old or new value just skips that half.
        /// </summary>
        private static void OnDataGridPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not OptimizeColumnWidthBehavior behavior)
            {
                return;
            }
            if (e.OldValue is DataGridBase oldGrid)
            {
                oldGrid.ColumnWidthChanged -= behavior.OnColumnWidthChanged;
            }
            if (e.NewValue is DataGridBase newGrid)
            {
                newGrid.ColumnWidthChanged += behavior.OnColumnWidthChanged;
            }
        }

        /// <summary>
        /// Reads all four grid properties, so every one of them must be set by the time any hooked
        /// grid raises a width change.
        /// </summary>
        private void OnColumnWidthChanged(object sender, DataGridBase.DataGridColumnWidthChangedEventArgs e)
        {
            // Only the right items table counts as a source. A change raised by the left items
            // table or by either completion table takes its widths from the left items table.
            bool conditionItemsTable = Equals(sender, RightItemsTable);

            // The bound checks only the two left grids, and the right grids are indexed with the
            // same counter. Example: with 5 left item columns and 4 left completion columns,
            // columns 0 to 3 are synced.
            for (int cntColumn = 0; cntColumn < LeftItemsTable.Columns.Count && cntColumn < LeftCompletionTable.Columns.Count; cntColumn++)
            {
                // ActualWidth is the rendered width, so the copied value is what the source grid
                // currently shows, whatever sizing mode it uses.
                double newColumnWidth = LeftItemsTable.Columns[cntColumn].ActualWidth;
                if (conditionItemsTable)
                {
                    newColumnWidth = RightItemsTable.Columns[cntColumn].ActualWidth;
                }
                // Every grid, the source included, gets a fixed pixel DataGridLength, so any star
                // or auto sizing on these columns is replaced by the measured width.
                LeftItemsTable.Columns[cntColumn].Width = new System.Windows.Controls.DataGridLength(newColumnWidth);
                LeftCompletionTable.Columns[cntColumn].Width = new System.Windows.Controls.DataGridLength(newColumnWidth);
                RightItemsTable.Columns[cntColumn].Width = new System.Windows.Controls.DataGridLength(newColumnWidth);
                RightCompletionTable.Columns[cntColumn].Width = new System.Windows.Controls.DataGridLength(newColumnWidth);
            }
        }

        #endregion public methods
    }
}
