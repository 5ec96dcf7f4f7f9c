using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  /// <summary>
  /// Column whose cells show the row item through CellTemplate, and through CellEditingTemplate
  /// while editing (CellTemplate when it has none).
  /// </summary>
  public class DataGridTemplateColumn : DataGridColumnBase
  {
    /// <summary>
    /// Gets or sets the template of the shown cell.
    /// </summary>
    public DataTemplate CellTemplate
    {
      get { return cellTemplate; }
      set
      {
        if (!Equals(cellTemplate, value))
        {
          cellTemplate = value;
          NotifyPropertyChanged("CellTemplate");
        }
      }
    }
    private DataTemplate cellTemplate;

    /// <summary>
    /// Gets or sets the template of the edited cell.
    /// </summary>
    public DataTemplate CellEditingTemplate
    {
      get { return cellEditingTemplate; }
      set
      {
        if (!Equals(cellEditingTemplate, value))
        {
          cellEditingTemplate = value;
          NotifyPropertyChanged("CellEditingTemplate");
        }
      }
    }
    private DataTemplate cellEditingTemplate;

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      return GeneratePresenter(false);
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      return GeneratePresenter(true);
    }

    private ContentPresenter GeneratePresenter(bool isEditing)
    {
      var presenter = new ContentPresenter
      {
        ContentTemplate = isEditing && CellEditingTemplate != null ? CellEditingTemplate : CellTemplate
      };

      // The content is the row item itself, the data context of the cell.
      BindingOperations.SetBinding(presenter, ContentPresenter.ContentProperty, new Binding());
      ApplyStyle(isEditing, true, presenter);
      ApplyBaseBindings(presenter);

      return presenter;
    }
  }
}
