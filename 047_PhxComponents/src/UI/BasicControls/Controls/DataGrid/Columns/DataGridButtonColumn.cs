using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  /// <summary>
  /// Column whose cells show a DataGridButton with Binding as content that runs the command of
  /// the row item (CommandBinding) with its parameter (CommandParameterBinding).
  /// </summary>
  public class DataGridButtonColumn : DataGridColumnBase
  {
    /// <summary>
    /// Gets or sets the template of the button content.
    /// </summary>
    public DataTemplate ContentTemplate
    {
      get { return contentTemplate; }
      set
      {
        if (!Equals(contentTemplate, value))
        {
          contentTemplate = value;
          NotifyPropertyChanged("ContentTemplate");
        }
      }
    }
    private DataTemplate contentTemplate;

    /// <summary>
    /// Gets or sets the binding to the command of the item.
    /// </summary>
    public BindingBase CommandBinding
    {
      get { return commandBinding; }
      set
      {
        if (!Equals(commandBinding, value))
        {
          commandBinding = value;
          NotifyPropertyChanged("CommandBinding");
        }
      }
    }
    private BindingBase commandBinding;

    /// <summary>
    /// Gets or sets the binding to the command parameter of the item.
    /// </summary>
    public BindingBase CommandParameterBinding
    {
      get { return commandParameterBinding; }
      set
      {
        if (!Equals(commandParameterBinding, value))
        {
          commandParameterBinding = value;
          NotifyPropertyChanged("CommandParameterBinding");
        }
      }
    }
    private BindingBase commandParameterBinding;

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      return GenerateButton(cell, false);
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      return GenerateButton(cell, true);
    }

    private DataGridButton GenerateButton(DataGridCell cell, bool isEditing)
    {
      var button = cell?.Content as DataGridButton ?? new DataGridButton();

      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Selected", OnIsSelectedChanged);
      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Unselected", OnIsSelectedChanged);

      if (ContentTemplate != null)
        button.ContentTemplate = ContentTemplate;

      ApplyStyle(isEditing, true, button);
      ApplyBaseBindings(button);
      ApplyBinding(button, ContentControl.ContentProperty);
      ApplyBinding(button, System.Windows.Controls.Primitives.ButtonBase.CommandProperty, CommandBinding);
      ApplyBinding(button, System.Windows.Controls.Primitives.ButtonBase.CommandParameterProperty, CommandParameterBinding);

      return button;
    }

    private static void OnIsSelectedChanged(object sender, EventArgs e)
    {
      var cell = sender as DataGridCell;
      if (cell?.Content is DataGridButton content)
        content.IsSelected = cell.IsSelected;
    }
  }
}
