/*
 * Base for weak-event listeners that pair one grid column with its ColumnPropertyWrapper; both are
 * fixed at construction and read by subclasses when syncing column state.
 */
namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
  using ColumnDefinition;
  using System.Windows;
  using System.Windows.Controls;

  public abstract class DataGridColumnHelper
  {
    protected DataGridColumnHelper(DataGridColumn column, ColumnPropertyWrapper columnWrapper)
    {
      this.Column = column;
      this.ColumnWrapper = columnWrapper;
    }

    public DataGridColumn Column { get; }

    public ColumnPropertyWrapper ColumnWrapper { get; }
  }
}
