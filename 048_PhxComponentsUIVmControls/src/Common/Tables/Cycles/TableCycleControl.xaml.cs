/*
 * Keeps the column widths of two data grids matched by column display index. Once the control is
 * loaded, each existing column of both grids is passed through the width handler to align the
 * starting widths. Only then are the handlers subscribed to width changes, and every change is
 * copied into both grids.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.Cycles
{
    using System.Linq;
    using System.Windows;

    using Phx.Components.UI.BasicControls.Controls.DataGrid;
    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Extensions;

    /// <summary>
    /// Interaction logic for TableCycleControl.xaml
    /// </summary>
    public partial class TableCycleControl : TableControlBase
    {
        public TableCycleControl()
        {
            this.InitializeComponent();
        }

        protected override void InitialDataContext()
        {
            if (this.DataContext is TableBaseControlViewModel vm)
            {
                vm.SetInitialDataGrid(this.DataGridControl);
            }
        }

        private void OnIsLoaded(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded)
            {
                // A null sender and a hand-built event argument reuse the change handler for the
                // initial alignment; the handler ignores the sender.
                this.DataGridControl.Columns.ForEach(itm => this.OnColumnWidthChanged(null, new DataGridBase.DataGridColumnWidthChangedEventArgs(itm)));
                this.DataGridControl2.Columns.ForEach(itm => this.OnColumnWidthChanged(null, new DataGridBase.DataGridColumnWidthChangedEventArgs(itm)));
                this.DataGridControl.ColumnWidthChanged += this.OnColumnWidthChanged;
                this.DataGridControl2.ColumnWidthChanged += this.OnColumnWidthChanged;
            }
        }

        private void SyncColumn(DataGridBase.DataGridColumnWidthChangedEventArgs e, System.Windows.Controls.DataGrid tableDataGridBase)
        {
            // Columns are paired by DisplayIndex rather than by instance, so a column whose
            // display index has no match in the target grid is left alone.
            var simColumn = tableDataGridBase.Columns.FirstOrDefault(col => col.DisplayIndex == e.DataGridColumn.DisplayIndex);
            if (simColumn != null)
            {
                simColumn.Width = e.DataGridColumn.ActualWidth;
            }
        }

        private void OnColumnWidthChanged(object sender, DataGridBase.DataGridColumnWidthChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                // Both grids are targets, so the source column also gets its own ActualWidth
                // written back as its Width.
                this.SyncColumn(e, this.DataGridControl);
                this.SyncColumn(e, this.DataGridControl2);
            }
        }
    }
}
