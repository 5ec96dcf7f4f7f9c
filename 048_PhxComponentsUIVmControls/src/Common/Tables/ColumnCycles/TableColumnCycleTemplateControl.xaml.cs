/*
 * Code-behind for the column-cycle table template. It hands its data grid to the view model and
 * undoes the grid's first cell selection. Once loaded, it sets each column's Width to its rendered
 * ActualWidth and then keeps widths in step on later ColumnWidthChanged events.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Messaging.Ribbon;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.ColumnCycles
{
    /// <summary>
    /// This class is used for user table columncycles
    /// </summary>
  public partial class TableColumnCycleTemplateControl : TableControlBase
  {
    #region Constructors
    
    public TableColumnCycleTemplateControl()
    {
      InitializeComponent();
      DataGridControl.SelectedCellsChanged += OnDataGridSelectionChanged;
    }

    #endregion
    #region Overrides

    /// <summary>
    /// Only a TableBaseControlViewModel data context receives the grid; any other context leaves
    /// the view model without it.
    /// </summary>
    protected override void InitialDataContext()
    {
      if (DataContext is TableBaseControlViewModel viewModel)
      {
        viewModel.SetInitialDataGrid(DataGridControl);
      }
    }
    /// <summary>
    /// The handler removes itself on its first call, so only the first selection change is cleared
    /// and later user selections stay.
    /// </summary>
    private void OnDataGridSelectionChanged(object sender, SelectedCellsChangedEventArgs e)
    {
      if (sender is TableDataGridBase dataGrid)
      {
        dataGrid.SelectedCellsChanged -= OnDataGridSelectionChanged;
        dataGrid.SelectedItem = null;
        dataGrid.SelectedCells.Clear();
      }
    }

    private void OnIsLoaded(object sender, RoutedEventArgs e)
    {
      if(!IsLoaded)
      {
        return;
      }

      // Each column is passed as its own event source, and SyncColumn finds that same column by
      // DisplayIndex, so its Width becomes its current ActualWidth. The live handler is attached
      // only after this pass.
      DataGridControl.Columns.ForEach(itm => OnColumnWidthChanged(null, new DataGridBase.DataGridColumnWidthChangedEventArgs(itm)));
      DataGridControl.ColumnWidthChanged += OnColumnWidthChanged;
    }

    /// <summary>
    /// Matches by DisplayIndex, not by reference. A source column at DisplayIndex 2 with
    /// ActualWidth 80 sets Width 80 on the grid's column at index 2; if no column has that index,
    /// nothing changes.
    /// </summary>
    private void SyncColumn(DataGridBase.DataGridColumnWidthChangedEventArgs e, System.Windows.Controls.DataGrid tableDataGridBase)
    {
      var column = 
        tableDataGridBase.Columns.FirstOrDefault(col => col.DisplayIndex == e.DataGridColumn.DisplayIndex);

      if (column != null)
      {
        column.Width = e.DataGridColumn.ActualWidth;
      }
    }

    /// <summary>
    /// Width events that arrive before the control is loaded are ignored.
    /// </summary>
    private void OnColumnWidthChanged(object sender, DataGridBase.DataGridColumnWidthChangedEventArgs e)
    {
      if (!IsLoaded)
      {
        return;
      }

      SyncColumn(e, DataGridControl);
    }

    #endregion
  } // end of class TableColumnCycleTemplateControl
} // end of namespace
