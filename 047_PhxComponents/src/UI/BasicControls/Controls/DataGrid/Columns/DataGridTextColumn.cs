using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Behavior;
using Phx.Components.UI.BasicControls.Validation;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  /// <summary>
  /// Column whose cells show a TextBlock while displayed and a TextBox while editing, both bound
  /// to Binding; the text box checks its input with Validation (or the validator that
  /// ValidationBinding gives per item).
  /// </summary>
  public class DataGridTextColumn : DataGridColumnBase
  {
    #region Properties ------------------------------------------------------

    public Validator Validation
    {
      get { return validation; }
      set
      {
        if (validation != value)
        {
          validation = value;
          NotifyPropertyChanged("Validation");
        }
      }
    }
    private Validator validation;

    /// <summary>
    /// Gets or sets the binding to a validator of the item; it replaces Validation.
    /// </summary>
    public BindingBase ValidationBinding
    {
      get { return validationBinding; }
      set
      {
        if (validationBinding != value)
        {
          validationBinding = value;
          NotifyPropertyChanged("ValidationBinding");
        }
      }
    }
    private BindingBase validationBinding;

    /// <summary>
    /// Gets or sets the binding to the error text of the item, shown as the tool tip of the cell.
    /// </summary>
    public BindingBase ValidationErrorTextBinding
    {
      get { return validationErrorTextBinding; }
      set
      {
        if (validationErrorTextBinding != value)
        {
          validationErrorTextBinding = value;
          NotifyPropertyChanged("ValidationErrorTextBinding");
        }
      }
    }
    private BindingBase validationErrorTextBinding;

    /// <summary>
    /// Gets or sets the format of the shown text.
    /// </summary>
    public string StringFormat
    {
      get { return stringFormat; }
      set
      {
        if (stringFormat != value)
        {
          stringFormat = value;
          NotifyPropertyChanged("StringFormat");
        }
      }
    }
    private string stringFormat;

    #endregion Properties ---------------------------------------------------

    #region Base Class Overrides --------------------------------------------

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      var textBlock = cell?.Content as TextBlock ?? new TextBlock();

      ApplyStyle(false, false, textBlock);
      ApplyBaseBindings(textBlock);
      ApplyBinding(textBlock, TextBlock.TextProperty, DataGridColumnFormat.WithStringFormat(Binding, StringFormat));
      ApplyBinding(textBlock, FrameworkElement.ToolTipProperty, ValidationErrorTextBinding);

      return textBlock;
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      var textBox = new TextBox();

      ApplyStyle(true, false, textBox);
      ApplyBaseBindings(textBox);
      ApplyBinding(textBox, TextBox.TextProperty);

      // A bound validator of the item replaces the column's own one.
      if (ValidationBinding != null)
        ApplyBinding(textBox, TextBoxBehavior.ValidationProperty, ValidationBinding);
      else if (Validation != null)
        textBox.SetValue(TextBoxBehavior.ValidationProperty, Validation);

      ApplyBinding(textBox, FrameworkElement.ToolTipProperty, ValidationErrorTextBinding);

      return textBox;
    }

    /// <summary>
    /// Selects the whole text when editing starts; returns the text present then.
    /// </summary>
    protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
    {
      var textBox = editingElement as TextBox;
      if (textBox == null)
        return null;

      textBox.Focus();
      textBox.SelectAll();
      return textBox.Text;
    }

    protected override void RefreshCellContent(FrameworkElement element, string propertyName)
    {
      var cell = element as DataGridCell;
      if (cell?.Content is TextBlock textBlock && (propertyName == "StringFormat" || propertyName == "Binding"))
        ApplyBinding(textBlock, TextBlock.TextProperty, DataGridColumnFormat.WithStringFormat(Binding, StringFormat));

      base.RefreshCellContent(element, propertyName);
    }

    #endregion Base Class Overrides -----------------------------------------
  }
}
