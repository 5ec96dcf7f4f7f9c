using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  /// <summary>
  /// Column whose cells show a CheckAbleIcon that shows or hides the sub items of a main item:
  /// it is checked by IsShownSubItemsBinding (else Binding), shown only for main items
  /// (IsMainItemBinding) and enabled only when the item has sub items to show
  /// (HasShowAbleSubItemsBinding).
  /// </summary>
  public class DataGridShowSubItemsColumn : DataGridColumnBase
  {
    /// <summary>
    /// Gets or sets the binding to whether the item is a main item.
    /// </summary>
    public BindingBase IsMainItemBinding
    {
      get { return isMainItemBinding; }
      set
      {
        if (!Equals(isMainItemBinding, value))
        {
          isMainItemBinding = value;
          NotifyPropertyChanged("IsMainItemBinding");
        }
      }
    }
    private BindingBase isMainItemBinding;

    /// <summary>
    /// Gets or sets the binding to whether the item has sub items to show.
    /// </summary>
    public BindingBase HasShowAbleSubItemsBinding
    {
      get { return hasShowAbleSubItemsBinding; }
      set
      {
        if (!Equals(hasShowAbleSubItemsBinding, value))
        {
          hasShowAbleSubItemsBinding = value;
          NotifyPropertyChanged("HasShowAbleSubItemsBinding");
        }
      }
    }
    private BindingBase hasShowAbleSubItemsBinding;

    /// <summary>
    /// Gets or sets the binding to whether the sub items are shown.
    /// </summary>
    public BindingBase IsShownSubItemsBinding
    {
      get { return isShownSubItemsBinding; }
      set
      {
        if (!Equals(isShownSubItemsBinding, value))
        {
          isShownSubItemsBinding = value;
          NotifyPropertyChanged("IsShownSubItemsBinding");
        }
      }
    }
    private BindingBase isShownSubItemsBinding;

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      return GenerateCheckAbleIcon(cell, false);
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      return GenerateCheckAbleIcon(cell, true);
    }

    private CheckAbleIcon GenerateCheckAbleIcon(DataGridCell cell, bool isEditing)
    {
      var checkAbleIcon = cell?.Content as CheckAbleIcon ?? new CheckAbleIcon();

      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Selected", OnIsSelectedChanged);
      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Unselected", OnIsSelectedChanged);

      ApplyStyle(isEditing, true, checkAbleIcon);
      ApplyBaseBindings(checkAbleIcon);
      ApplyBinding(checkAbleIcon, IconCheckBox.IsCheckedProperty, IsShownSubItemsBinding ?? Binding);

      if (IsMainItemBinding is Binding isMainItem)
        ApplyBinding(checkAbleIcon, UIElement.VisibilityProperty,
          new Binding(isMainItem.Path.Path) { Mode = BindingMode.OneWay, Converter = new BooleanToVisibilityConverter() });

      if (HasShowAbleSubItemsBinding != null)
        ApplyBinding(checkAbleIcon, UIElement.IsEnabledProperty, HasShowAbleSubItemsBinding);

      return checkAbleIcon;
    }

    private static void OnIsSelectedChanged(object sender, EventArgs e)
    {
      var cell = sender as DataGridCell;
      if (cell?.Content is CheckAbleIcon content)
        content.IsSelected = cell.IsSelected;
    }
  }
}
