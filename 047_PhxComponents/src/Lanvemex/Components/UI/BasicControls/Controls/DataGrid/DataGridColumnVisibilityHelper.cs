/*
 * On any weak event, brings the column's Visibility in line with ColumnProperties.IsVisible,
 * mapping true to Visible and false to Collapsed, and always reports the event handled.
 */
namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
  using System;
  using System.Windows;
  using System.Windows.Controls;

  public class DataGridColumnVisibilityHelper
    : DataGridColumnHelper
    , IWeakEventListener
  {
    public DataGridColumnVisibilityHelper(DataGridColumn column, ColumnDefinition.ColumnPropertyWrapper columnWrapper) : base(column, columnWrapper)
    {
    }

    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      // A write happens only when the states differ: a Hidden or Collapsed column becomes Visible
      // when IsVisible is true, and a Visible column becomes Collapsed when it is false, while a
      // Hidden column with IsVisible false stays Hidden.
      if (this.Column.Visibility != Visibility.Visible && this.ColumnWrapper.ColumnProperties.IsVisible)
      {
        this.Column.Visibility = this.ColumnWrapper.ColumnProperties.IsVisible ? Visibility.Visible : Visibility.Collapsed;
      }
      else if (this.Column.Visibility == Visibility.Visible && !this.ColumnWrapper.ColumnProperties.IsVisible)
      {
        this.Column.Visibility = this.ColumnWrapper.ColumnProperties.IsVisible ? Visibility.Visible : Visibility.Collapsed;
      }

      return true;
    }
  }
}
