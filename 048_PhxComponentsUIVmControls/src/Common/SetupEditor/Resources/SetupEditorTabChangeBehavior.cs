/*
 * When the attached TabControl switches tabs, commits the pending row edit in the first
 * DataGridBase found below it, unless that grid selects full rows.
 */
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.Resources
{
  public class SetupEditorTabChangeBehavior : Behavior<TabControl>
  {
    protected override void OnAttached()
    {
      base.OnAttached();
      this.AssociatedObject.SelectionChanged += this.OnSelectionChanged;
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();
      this.AssociatedObject.SelectionChanged -= this.OnSelectionChanged;
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // SelectionChanged bubbles up from nested selectors such as grids or combo boxes, so only
      // the tab control's own selection changes go on.
      if (!Equals(e.OriginalSource, this.AssociatedObject))
      {
        return;
      }

      var currentDataGrid = VisualHelperClass.FindNearestChild<DataGridBase>(AssociatedObject);
      if (currentDataGrid != null && currentDataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
      {
        // Commits the whole row and leaves edit mode.
        currentDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
      }
    }
  }
}
