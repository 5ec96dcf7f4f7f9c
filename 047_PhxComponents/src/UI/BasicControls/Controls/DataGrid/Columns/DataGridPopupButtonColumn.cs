using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  /// <summary>
  /// Column whose cells show a DataGridPopupButton: ContentBinding gives the shown content, and
  /// the popup shows PopupContentBinding of the row item in PopupTemplate.
  /// </summary>
  public class DataGridPopupButtonColumn : DataGridColumnBase
  {
    /// <summary>
    /// Gets or sets the binding to the shown content of the item.
    /// </summary>
    public BindingBase ContentBinding
    {
      get { return contentBinding; }
      set
      {
        if (!Equals(contentBinding, value))
        {
          contentBinding = value;
          NotifyPropertyChanged("ContentBinding");
        }
      }
    }
    private BindingBase contentBinding;

    /// <summary>
    /// Gets or sets the binding to the popup content of the item.
    /// </summary>
    public BindingBase PopupContentBinding
    {
      get { return popupContentBinding; }
      set
      {
        if (!Equals(popupContentBinding, value))
        {
          popupContentBinding = value;
          NotifyPropertyChanged("PopupContentBinding");
        }
      }
    }
    private BindingBase popupContentBinding;

    /// <summary>
    /// Gets or sets the binding to the open state of the popup.
    /// </summary>
    public BindingBase IsDropDownOpenBinding
    {
      get { return isDropDownOpenBinding; }
      set
      {
        if (!Equals(isDropDownOpenBinding, value))
        {
          isDropDownOpenBinding = value;
          NotifyPropertyChanged("IsDropDownOpenBinding");
        }
      }
    }
    private BindingBase isDropDownOpenBinding;

    /// <summary>
    /// Gets or sets the template of the shown content.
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
    /// Gets or sets the template selector of the shown content.
    /// </summary>
    public DataTemplateSelector ContentTemplateSelector
    {
      get { return contentTemplateSelector; }
      set
      {
        if (!Equals(contentTemplateSelector, value))
        {
          contentTemplateSelector = value;
          NotifyPropertyChanged("ContentTemplateSelector");
        }
      }
    }
    private DataTemplateSelector contentTemplateSelector;

    /// <summary>
    /// Gets or sets the template of the popup content.
    /// </summary>
    public DataTemplate PopupTemplate
    {
      get { return popupTemplate; }
      set
      {
        if (!Equals(popupTemplate, value))
        {
          popupTemplate = value;
          NotifyPropertyChanged("PopupTemplate");
        }
      }
    }
    private DataTemplate popupTemplate;

    /// <summary>
    /// Gets or sets whether the popup shows a close button.
    /// </summary>
    public bool IsCloseButtonVisible
    {
      get { return isCloseButtonVisible; }
      set
      {
        if (!Equals(isCloseButtonVisible, value))
        {
          isCloseButtonVisible = value;
          NotifyPropertyChanged("IsCloseButtonVisible");
        }
      }
    }
    private bool isCloseButtonVisible;

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      return GeneratePopupButton(cell, false);
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      return GeneratePopupButton(cell, true);
    }

    private DataGridPopupButton GeneratePopupButton(DataGridCell cell, bool isEditing)
    {
      var button = cell?.Content as DataGridPopupButton ?? new DataGridPopupButton();
      button.SetParentDataGridColumn(this);

      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Selected", OnIsSelectedChanged);
      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Unselected", OnIsSelectedChanged);

      if (ContentTemplate != null)
        button.ContentTemplate = ContentTemplate;
      if (ContentTemplateSelector != null)
        button.ContentTemplateSelector = ContentTemplateSelector;
      if (PopupTemplate != null)
        button.PopupTemplate = PopupTemplate;
      button.IsCloseButtonVisible = IsCloseButtonVisible;

      ApplyStyle(isEditing, true, button);
      ApplyBaseBindings(button);
      ApplyBinding(button, ContentControl.ContentProperty, ContentBinding);
      ApplyBinding(button, DataGridPopupButton.PopupContentProperty, PopupContentBinding);
      if (IsDropDownOpenBinding != null)
        ApplyBinding(button, DataGridPopupButton.IsDropDownOpenProperty, IsDropDownOpenBinding);
      ApplyBinding(button, DataGridPopupButton.IsDefaultValueProperty, IsDefaultBinding);

      return button;
    }

    private static void OnIsSelectedChanged(object sender, EventArgs e)
    {
      var cell = sender as DataGridCell;
      if (cell?.Content is DataGridPopupButton content)
        content.IsSelected = cell.IsSelected;
    }
  }
}
