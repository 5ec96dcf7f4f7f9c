/*
 * On any weak event, copies ColumnProperties.Index into the column's DisplayIndex, ignoring sender
 * and arguments and always reporting the event handled.
 */
namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
  using System.Windows.Controls;
  using System;
  using System.Windows;

  public class DataGridColumnIndexHelper
    : DataGridColumnHelper
    , IWeakEventListener
  {
    public DataGridColumnIndexHelper(DataGridColumn column, ColumnDefinition.ColumnPropertyWrapper columnWrapper)
      : base(column, columnWrapper)
    {
    }

    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      this.Column.DisplayIndex = this.ColumnWrapper.ColumnProperties.Index;
      return true;
    }
  }
}
