/*
 * Shows a color choice in each cell of a data grid column. A ColorPickerComboBox displays the
 * value, and a plain DataGridComboBox is used for editing. Both overrides go through the private
 * GenerateElement, which applies a style, then the base bindings, then SyncProperties. The editor
 * is bound to SelectedItemBinding and ItemsSourceBinding, and the display control to IsUsedBinding
 * and ItemColorBinding. Each binding setter stores the value, re-coerces IsReadOnly and
 * SortMemberPath, and raises a column notification.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  public class DataGridColorPickerColumn : DataGridColumnBase
  {
    #region Styles -----------------------------------------------------------
    private static Style defaultEditingElementStyle;
    private static Style defaultElementStyle;

    // constructor
    static DataGridColorPickerColumn()
    {
      // Installs the lazily built styles as this column type's default ElementStyle and
      // EditingElementStyle.
      DataGridBoundColumn.ElementStyleProperty.OverrideMetadata(typeof(DataGridColorPickerColumn), new FrameworkPropertyMetadata(DefaultElementStyle));
      DataGridBoundColumn.EditingElementStyleProperty.OverrideMetadata(typeof(DataGridColorPickerColumn), new FrameworkPropertyMetadata(DefaultEditingElementStyle));
    }
    #endregion Static Constructor -----------------------------------------------

    #region Instance Constructor ----------------------------------------------

    public DataGridColorPickerColumn()
    { }

    #endregion Instance Constructor --------------------------------------------

    #region Styles -----------------------------------------------------------

    public static Style DefaultEditingElementStyle
    {
      get
      {
        if (defaultEditingElementStyle == null)
        {
          var editingStyle = new Style(typeof(DataGridComboBox));
          // With this false, a combo box's selection does not follow or move the current item of
          // its items' collection view. That view may be shared by the combo boxes in other rows.
          editingStyle.Setters.Add(new Setter(Selector.IsSynchronizedWithCurrentItemProperty, false));
          editingStyle.Seal(); // Sealing the style isn't mandatory, but allows various optimizations
          defaultEditingElementStyle = editingStyle;
        }
        return defaultEditingElementStyle;
      }
    }

    public static Style DefaultElementStyle
    {
      get
      {
        if (defaultElementStyle == null)
        {
          var editingStyle = new Style(typeof(ColorPickerComboBox));
          editingStyle.Setters.Add(new Setter(Selector.IsSynchronizedWithCurrentItemProperty, false));
          editingStyle.Seal(); // Sealing the style isn't mandatory, but allows various optimizations
          defaultElementStyle = editingStyle;
        }
        return defaultElementStyle;
      }
    }

    #endregion Styles ---------------------------------------------------------

    #region Properties ------------------------------------------------------

    /// <summary>
    /// Gets or sets the binding information used to mark the color as used
    /// </summary>
    public BindingBase IsUsedBinding
    {
      get { return isUsedBinding; }
      set
      {
        if (isUsedBinding != value)
        {
          isUsedBinding = value;
          // Re-running coercion lets the column's IsReadOnly and SortMemberPath be recomputed now
          // that a binding has changed. The same is done in each binding setter below.
          CoerceValue(IsReadOnlyProperty);
          CoerceValue(SortMemberPathProperty);

          NotifyPropertyChanged("IsUsedBinding");
        }
      }
    }
    private BindingBase isUsedBinding;

    public BindingBase ItemColorBinding
    {
      get { return itemColorBinding; }
      set
      {
        if (itemColorBinding != value)
        {
          itemColorBinding = value;
          CoerceValue(IsReadOnlyProperty);
          CoerceValue(SortMemberPathProperty);

          NotifyPropertyChanged("ItemColorBinding");
        }
      }
    }
    private BindingBase itemColorBinding;

    public BindingBase ItemsSourceBinding
    {
      get { return itemsSourceBinding; }
      set
      {
        if (itemsSourceBinding != value)
        {
          // Only a Binding has its Mode forced, here to OneWay. Other BindingBase kinds, such as
          // MultiBinding, keep their own mode. The caller's object itself is changed.
          var b = value as Binding;
          if (b != null) b.Mode = BindingMode.OneWay;

          itemsSourceBinding = value;
          CoerceValue(IsReadOnlyProperty);
          CoerceValue(SortMemberPathProperty);

          NotifyPropertyChanged("ItemsSourceBinding");
        }
      }
    }
    private BindingBase itemsSourceBinding;

    public BindingBase SelectedItemBinding
    {
      get { return selectedItemBinding; }
      set
      {
        if (selectedItemBinding != value)
        {
          var b = value as Binding;
          // TwoWay: picking an item in the editor pushes it back through this
          // binding.
          if (b != null) b.Mode = BindingMode.TwoWay;

          selectedItemBinding = value;
          CoerceValue(IsReadOnlyProperty);
          CoerceValue(SortMemberPathProperty);

          NotifyPropertyChanged("SelectedItemBinding");
        }
      }
    }
    private BindingBase selectedItemBinding;
    #endregion Properties ---------------------------------------------------

    #region Methods ---------------------------------------------------------

    /// <summary>
    /// The editing control gets the selection and items bindings, and the display control gets the
    /// used and color bindings. Each ApplyBinding clears the property when its binding is null.
    /// </summary>
    public void SyncProperties(DependencyObject comboBox, bool isEditing)
    {
      if (isEditing)
      {
        ApplyBinding(comboBox, Selector.SelectedItemProperty, SelectedItemBinding);
        ApplyBinding(comboBox, ItemsControl.ItemsSourceProperty, ItemsSourceBinding);
      }
      else
      {
        ApplyBinding(comboBox, ColorPickerComboBox.IsUsedProperty, IsUsedBinding);
        ApplyBinding(comboBox, ColorPickerComboBox.ItemColorProperty, ItemColorBinding);
      }
      
      // Copies the column's values for DataGridComboBoxColumn's SelectedValuePath and
      // DisplayMemberPath properties onto the control. Both kinds of control get these.
      DataGridHelper.SyncColumnProperty(this, comboBox, Selector.SelectedValuePathProperty, DataGridComboBoxColumn.SelectedValuePathProperty);
      DataGridHelper.SyncColumnProperty(this, comboBox, ItemsControl.DisplayMemberPathProperty, DataGridComboBoxColumn.DisplayMemberPathProperty);

      // show as popup
      comboBox.SetValue(Phx.Components.UI.BasicControls.Helpers.Attached.PhoenixProperties.ShowAsPopupConfigProperty, true);
    }


    #endregion Methods ------------------------------------------------------

    #region Base Class Overrides --------------------------------------------

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      return GenerateElement(cell, true);
    }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      return GenerateElement(cell, false);
    }

    private FrameworkElement GenerateElement(DataGridCell cell, bool isEditing)
    {
      // The conditional needs one type for both branches, so the ColorPickerComboBox is cast to
      // DataGridComboBox.
      var comboBox = isEditing ? new DataGridComboBox() : (DataGridComboBox)new ColorPickerComboBox();

      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Selected", OnIsSelectedChanged);
      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Unselected", OnIsSelectedChanged);

      // styles
      ApplyStyle(isEditing, false, comboBox);

      // bindings
      ApplyBaseBindings(comboBox);
      SyncProperties(comboBox, isEditing);

      return comboBox;
    }

    /// <summary>
    /// Mirrors cell selection onto the combo box, whether it is the editing or the display control.
    /// </summary>
    private static void OnIsSelectedChanged(object sender, EventArgs e)
    {
      var cell = sender as DataGridCell;
      var content = cell?.Content as DataGridComboBox;
      if (content != null)
        content.IsSelected = cell.IsSelected;
    }

    #endregion Base Class Overrides -----------------------------------------

  }
}
