using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;
using Phx.Components.UI.BasicControls.Validation;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  /// <summary>
  /// Column whose cells show the number as text (DefaultTextBlock: the default value of the item
  /// in italics while the cell is empty) and edit it with a NumberControl that keeps the limits,
  /// decimal places and step size of the column or of the item.
  /// </summary>
  public class DataGridNumberControlColumn : DataGridColumnBase
  {
    #region Properties ------------------------------------------------------

    /// <summary>
    /// Gets or sets the binding to the default value of the item, shown while the cell has no value.
    /// </summary>
    public BindingBase DefaultValueBinding
    {
      get { return defaultValueBinding; }
      set
      {
        if (defaultValueBinding != value)
        {
          defaultValueBinding = value;
          NotifyPropertyChanged("DefaultValueBinding");
        }
      }
    }
    private BindingBase defaultValueBinding;

    /// <summary>
    /// Gets or sets the binding to a validator of the item; it replaces all limits of the column.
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
    /// Gets or sets the binding to the maximum of the item.
    /// </summary>
    public BindingBase MaximumBinding
    {
      get { return maximumBinding; }
      set
      {
        if (maximumBinding != value)
        {
          maximumBinding = value;
          NotifyPropertyChanged("MaximumBinding");
        }
      }
    }
    private BindingBase maximumBinding;

    /// <summary>
    /// Gets or sets the binding to the minimum of the item.
    /// </summary>
    public BindingBase MinimumBinding
    {
      get { return minimumBinding; }
      set
      {
        if (minimumBinding != value)
        {
          minimumBinding = value;
          NotifyPropertyChanged("MinimumBinding");
        }
      }
    }
    private BindingBase minimumBinding;

    /// <summary>
    /// Gets or sets the binding to whether the value of the item may be empty.
    /// </summary>
    public BindingBase CanBeNullBinding
    {
      get { return canBeNullBinding; }
      set
      {
        if (canBeNullBinding != value)
        {
          canBeNullBinding = value;
          NotifyPropertyChanged("CanBeNullBinding");
        }
      }
    }
    private BindingBase canBeNullBinding;

    /// <summary>
    /// Gets or sets the binding to the decimal places of the item.
    /// </summary>
    public BindingBase DecimalPlacesBinding
    {
      get { return decimalPlacesBinding; }
      set
      {
        if (decimalPlacesBinding != value)
        {
          decimalPlacesBinding = value;
          NotifyPropertyChanged("DecimalPlacesBinding");
        }
      }
    }
    private BindingBase decimalPlacesBinding;

    /// <summary>
    /// Gets or sets the binding to the step size of the item.
    /// </summary>
    public BindingBase StepSizeBinding
    {
      get { return stepSizeBinding; }
      set
      {
        if (stepSizeBinding != value)
        {
          stepSizeBinding = value;
          NotifyPropertyChanged("StepSizeBinding");
        }
      }
    }
    private BindingBase stepSizeBinding;

    /// <summary>
    /// Gets or sets the format of the shown number.
    /// </summary>
    public string StringFormat
    {
      get { return stringFormat; }
      set
      {
        if (!Equals(stringFormat, value))
        {
          stringFormat = value;
          NotifyPropertyChanged("StringFormat");
        }
      }
    }
    private string stringFormat;

    /// <summary>
    /// Gets or sets whether the default value is shown only while editing.
    /// </summary>
    public bool OnlyUseDefaultValueInEditMode
    {
      get { return onlyUseDefaultValueInEditMode; }
      set
      {
        if (!Equals(onlyUseDefaultValueInEditMode, value))
        {
          onlyUseDefaultValueInEditMode = value;
          NotifyPropertyChanged("OnlyUseDefaultValueInEditMode");
        }
      }
    }
    private bool onlyUseDefaultValueInEditMode;

    /// <summary>
    /// Gets or sets the fixed minimum (NaN: none).
    /// </summary>
    public double Minimum
    {
      get { return minimum; }
      set
      {
        if (!Equals(minimum, value))
        {
          minimum = value;
          NotifyPropertyChanged("Minimum");
        }
      }
    }
    private double minimum = double.NaN;

    /// <summary>
    /// Gets or sets the fixed maximum (NaN: none).
    /// </summary>
    public double Maximum
    {
      get { return maximum; }
      set
      {
        if (!Equals(maximum, value))
        {
          maximum = value;
          NotifyPropertyChanged("Maximum");
        }
      }
    }
    private double maximum = double.NaN;

    /// <summary>
    /// Gets or sets whether the value may be empty.
    /// </summary>
    public bool CanBeNull
    {
      get { return canBeNull; }
      set
      {
        if (!Equals(canBeNull, value))
        {
          canBeNull = value;
          NotifyPropertyChanged("CanBeNull");
        }
      }
    }
    private bool canBeNull;

    /// <summary>
    /// Gets or sets the validator of the input.
    /// </summary>
    public Validator Validation
    {
      get { return validation; }
      set
      {
        if (!Equals(validation, value))
        {
          validation = value;
          NotifyPropertyChanged("Validation");
        }
      }
    }
    private Validator validation;

    /// <summary>
    /// Gets or sets the fixed decimal places (null: those of the number control).
    /// </summary>
    public int? DecimalPlaces
    {
      get { return decimalPlaces; }
      set
      {
        if (!Equals(decimalPlaces, value))
        {
          decimalPlaces = value;
          NotifyPropertyChanged("DecimalPlaces");
        }
      }
    }
    private int? decimalPlaces;

    /// <summary>
    /// Gets or sets the fixed step size (null: that of the number control).
    /// </summary>
    public double? StepSize
    {
      get { return stepSize; }
      set
      {
        if (!Equals(stepSize, value))
        {
          stepSize = value;
          NotifyPropertyChanged("StepSize");
        }
      }
    }
    private double? stepSize;

    #endregion Properties ---------------------------------------------------

    #region Base Class Overrides --------------------------------------------

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      var textBlock = new DefaultTextBlock();

      ApplyStyle(false, false, textBlock);
      ApplyBaseBindings(textBlock);
      ApplyBinding(textBlock, DefaultTextBlock.ValueTextProperty, DataGridColumnFormat.WithStringFormat(Binding, StringFormat));
      if (!OnlyUseDefaultValueInEditMode)
        ApplyBinding(textBlock, DefaultTextBlock.DefaultValueTextProperty, DataGridColumnFormat.WithStringFormat(DefaultValueBinding, StringFormat));
      ApplyBinding(textBlock, FrameworkElement.ToolTipProperty, ValidationErrorTextBinding);

      return textBlock;
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      var numberControl = new NumberControl();

      ApplyStyle(true, false, numberControl);
      ApplyBaseBindings(numberControl);
      ApplyBinding(numberControl, NumberControl.ValueProperty);
      ApplyBinding(numberControl, NumberControl.DefaultValueProperty, DefaultValueBinding);
      ApplyBinding(numberControl, FrameworkElement.ToolTipProperty, ValidationErrorTextBinding);

      // A validator of the item replaces all limits of the column.
      if (ValidationBinding != null)
      {
        ApplyBinding(numberControl, NumberControl.ValidationProperty, ValidationBinding);
        return numberControl;
      }

      // Fixed limits first; a bound limit of the item wins over them.
      numberControl.Minimum = Minimum;
      numberControl.Maximum = Maximum;
      if (MinimumBinding != null)
        ApplyBinding(numberControl, NumberControl.MinimumProperty, MinimumBinding);
      if (MaximumBinding != null)
        ApplyBinding(numberControl, NumberControl.MaximumProperty, MaximumBinding);

      if (CanBeNullBinding != null)
        ApplyBinding(numberControl, NumberControl.CanBeNullProperty, CanBeNullBinding);
      else
        numberControl.CanBeNull = CanBeNull;

      if (Validation != null)
        numberControl.Validation = Validation;

      if (DecimalPlaces.HasValue)
        numberControl.DecimalPlaces = DecimalPlaces.Value;
      if (DecimalPlacesBinding != null)
        ApplyBinding(numberControl, NumberControl.DecimalPlacesProperty, DecimalPlacesBinding);

      if (StepSize.HasValue)
        numberControl.StepSize = StepSize.Value;
      if (StepSizeBinding != null)
        ApplyBinding(numberControl, NumberControl.StepSizeProperty, StepSizeBinding);

      return numberControl;
    }

    protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
    {
      var numberControl = editingElement as NumberControl;
      if (numberControl == null)
        return null;

      numberControl.ApplyTemplate();
      numberControl.FocusTextBlock();
      return numberControl.Value;
    }

    #endregion Base Class Overrides -----------------------------------------
  }
}
