/*
 * Builds a data grid column's combo box elements and keeps them in step with the column's
 * settings. GenerateElement and GenerateEditingElement both call GenerateComboBox, which styles
 * the new box, binds it and copies every column setting onto it through SyncProperties. When a
 * column property changes, RefreshCellContent runs SyncProperties again on the cell's combo box.
 * Shared, sealed default styles switch off current-item synchronization. Weak Selected and
 * Unselected handlers copy each cell's selection to its combo box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;
using Phx.Components.UI.BasicControls.Helpers.Attached;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  /// <summary>
  /// Column whose cells show a DataGridTextBlockComboBox while displayed and a DataGridComboBox
  /// while editing; the selection is bound through SelectedItemBinding or, with a
  /// SelectedValuePath, through SelectedValueBinding.
  /// </summary>
  public class DataGridComboBoxColumn : DataGridColumnBase
  {
    #region Static Constructor -----------------------------------------------

    /// <summary>
    /// Reuses Selector.SelectedValuePathProperty for the column, with an empty string as default,
    /// and passes each change to NotifyPropertyChangeForRefreshContent. SyncProperties hands the
    /// value to each cell through DataGridHelper.SyncColumnProperty.
    /// </summary>
    public static readonly DependencyProperty SelectedValuePathProperty =
      Selector.SelectedValuePathProperty.AddOwner(typeof(DataGridComboBoxColumn),
        new FrameworkPropertyMetadata(string.Empty, NotifyPropertyChangeForRefreshContent));

    /// <summary>
    /// Same pattern as SelectedValuePathProperty, reusing ItemsControl.DisplayMemberPathProperty
    /// with an empty default.
    /// </summary>
    public static readonly DependencyProperty DisplayMemberPathProperty =
      ItemsControl.DisplayMemberPathProperty.AddOwner(typeof(DataGridComboBoxColumn),
        new FrameworkPropertyMetadata(string.Empty, NotifyPropertyChangeForRefreshContent));

    /// <summary>
    /// Caches shared by all columns of this type. Each is built on the first read of its property
    /// and reused after that.
    /// </summary>
    private static Style defaultEditingElementStyle;
    private static Style defaultElementStyle;

    /// <summary>
    /// Makes the shared styles the defaults of ElementStyle and EditingElementStyle for this column
    /// type. Reading the two properties here builds both styles once, before any column exists.
    /// </summary>
    static DataGridComboBoxColumn()
    {
      DataGridBoundColumn.ElementStyleProperty.OverrideMetadata(typeof(DataGridComboBoxColumn), new FrameworkPropertyMetadata(DefaultElementStyle));
      DataGridBoundColumn.EditingElementStyleProperty.OverrideMetadata(typeof(DataGridComboBoxColumn), new FrameworkPropertyMetadata(DefaultEditingElementStyle));
    }

    #endregion Static Constructor -----------------------------------------------

    #region Styles -----------------------------------------------------------

    public static Style DefaultEditingElementStyle
    {
      get
      {
        if (defaultEditingElementStyle == null)
        {
          var style = new Style(typeof(DataGridComboBox));
          // Combo boxes sharing one items source must not drive each other's selection.
          style.Setters.Add(new Setter(Selector.IsSynchronizedWithCurrentItemProperty, false));
          // Sealing makes the style read-only, so one instance can serve as the default for every
          // column. Adding setters to it later throws InvalidOperationException.
          style.Seal();
          defaultEditingElementStyle = style;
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
          var style = new Style(typeof(DataGridTextBlockComboBox));
          style.Setters.Add(new Setter(Selector.IsSynchronizedWithCurrentItemProperty, false));
          style.Seal();
          defaultElementStyle = style;
        }
        return defaultElementStyle;
      }
    }

    #endregion Styles ---------------------------------------------------------

    #region Properties ------------------------------------------------------

    public string SelectedValuePath
    {
      get { return (string)GetValue(SelectedValuePathProperty); }
      set { SetValue(SelectedValuePathProperty, value); }
    }

    public string DisplayMemberPath
    {
      get { return (string)GetValue(DisplayMemberPathProperty); }
      set { SetValue(DisplayMemberPathProperty, value); }
    }

    /// <summary>
    /// Changes are detected by reference: assigning the same binding instance again raises no
    /// notification.
    /// </summary>
    public BindingBase SelectedItemBinding
    {
      get { return selectedItemBinding; }
      set
      {
        if (selectedItemBinding != value)
        {
          selectedItemBinding = value;
          NotifyPropertyChanged("SelectedItemBinding");
        }
      }
    }
    private BindingBase selectedItemBinding;

    /// <summary>
    /// SyncProperties applies SelectedItemBinding and SelectedValueBinding both, so setting both
    /// binds both SelectedItem and SelectedValue on the combo box.
    /// </summary>
    public BindingBase SelectedValueBinding
    {
      get { return selectedValueBinding; }
      set
      {
        if (selectedValueBinding != value)
        {
          selectedValueBinding = value;
          NotifyPropertyChanged("SelectedValueBinding");
        }
      }
    }
    private BindingBase selectedValueBinding;

    public BindingBase ItemsSourceBinding
    {
      get { return itemsSourceBinding; }
      set
      {
        // Only a plain Binding left at Default mode is switched to OneWay. The change is made on
        // the instance passed in, so every other user of that instance sees it too. MultiBinding,
        // PriorityBinding and any explicit mode stay as given. A Binding already in use is sealed,
        // and setting its mode then throws.
        if (itemsSourceBinding != value)
        {
          // The items source is never written back to the item.
          if (value is Binding b && b.Mode == BindingMode.Default)
            b.Mode = BindingMode.OneWay;

          itemsSourceBinding = value;
          NotifyPropertyChanged("ItemsSourceBinding");
        }
      }
    }
    private BindingBase itemsSourceBinding;

    public BindingBase IsDropDownOpenBinding
    {
      get { return isDropDownOpenBinding; }
      set
      {
        if (isDropDownOpenBinding != value)
        {
          isDropDownOpenBinding = value;
          NotifyPropertyChanged("IsDropDownOpenBinding");
        }
      }
    }
    private BindingBase isDropDownOpenBinding;

    /// <summary>
    /// SyncProperties copies this only when it is not null. A null value leaves the combo box's own
    /// selector as it is.
    /// </summary>
    public DataTemplateSelector ItemTemplateSelector
    {
      get { return itemTemplateSelector; }
      set
      {
        if (itemTemplateSelector != value)
        {
          itemTemplateSelector = value;
          NotifyPropertyChanged("ItemTemplateSelector");
        }
      }
    }
    private DataTemplateSelector itemTemplateSelector;

    public StyleSelector ItemContainerStyleSelector
    {
      get { return itemContainerStyleSelector; }
      set
      {
        if (itemContainerStyleSelector != value)
        {
          itemContainerStyleSelector = value;
          NotifyPropertyChanged("ItemContainerStyleSelector");
        }
      }
    }
    private StyleSelector itemContainerStyleSelector;

    /// <summary>
    /// Gets or sets whether the list opens as a popup configuration (PhoenixProperties.ShowAsPopupConfig).
    /// </summary>
    public bool ShowAsPopupConfig
    {
      get { return showAsPopupConfig; }
      set
      {
        if (showAsPopupConfig != value)
        {
          showAsPopupConfig = value;
          NotifyPropertyChanged("ShowAsPopupConfig");
        }
      }
    }
    private bool showAsPopupConfig;

    /// <summary>
    /// Gets or sets whether the items show on more than one line (PhoenixProperties.IsMultiLine).
    /// </summary>
    public bool ShowAsMultiLine
    {
      get { return showAsMultiLine; }
      set
      {
        if (showAsMultiLine != value)
        {
          showAsMultiLine = value;
          NotifyPropertyChanged("ShowAsMultiLine");
        }
      }
    }
    private bool showAsMultiLine;

    /// <summary>
    /// Gets or sets Selector.IsSynchronizedWithCurrentItem of the cells; null keeps the style's value.
    /// </summary>
    public bool? IsSynchronizedWithCurrentItem
    {
      get { return isSynchronizedWithCurrentItem; }
      set
      {
        if (isSynchronizedWithCurrentItem != value)
        {
          isSynchronizedWithCurrentItem = value;
          NotifyPropertyChanged("IsSynchronizedWithCurrentItem");
        }
      }
    }
    /// <summary>
    /// Nullable, so that null can mean the column sets no value. A true or false is set as a local
    /// value on the combo box and outranks the false setter of the default styles.
    /// </summary>
    private bool? isSynchronizedWithCurrentItem;

    #endregion Properties ---------------------------------------------------

    #region Methods ---------------------------------------------------------

    /// <summary>
    /// Gives the combo box of a cell the selection, items and display settings of the column.
    /// </summary>
    public void SyncProperties(ComboBox comboBox)
    {
      // SelectedItem, SelectedValue and ItemsSource always go through ApplyBinding, even when
      // their binding is null.
      ApplyBinding(comboBox, Selector.SelectedItemProperty, SelectedItemBinding);
      ApplyBinding(comboBox, Selector.SelectedValueProperty, SelectedValueBinding);
      ApplyBinding(comboBox, ItemsControl.ItemsSourceProperty, ItemsSourceBinding);
      // IsDropDownOpen is bound only when a binding is set. Otherwise the combo box keeps its own
      // drop-down state.
      if (IsDropDownOpenBinding != null)
        ApplyBinding(comboBox, ComboBox.IsDropDownOpenProperty, IsDropDownOpenBinding);

      // The two path settings are dependency properties on the column, so they go through
      // DataGridHelper.SyncColumnProperty instead of a plain assignment.
      DataGridHelper.SyncColumnProperty(this, comboBox, Selector.SelectedValuePathProperty, SelectedValuePathProperty);
      DataGridHelper.SyncColumnProperty(this, comboBox, ItemsControl.DisplayMemberPathProperty, DisplayMemberPathProperty);

      if (ItemTemplateSelector != null)
        comboBox.ItemTemplateSelector = ItemTemplateSelector;
      if (ItemContainerStyleSelector != null)
        comboBox.ItemContainerStyleSelector = ItemContainerStyleSelector;
      if (IsSynchronizedWithCurrentItem.HasValue)
        comboBox.IsSynchronizedWithCurrentItem = IsSynchronizedWithCurrentItem;

      // Both flags are always written, so false on the column is also set as a local value. It
      // replaces anything the element would get from a style or an inherited value.
      comboBox.SetValue(PhoenixProperties.ShowAsPopupConfigProperty, ShowAsPopupConfig);
      comboBox.SetValue(PhoenixProperties.IsMultiLineProperty, ShowAsMultiLine);
    }

    #endregion Methods ------------------------------------------------------

    #region Base Class Overrides --------------------------------------------

    /// <summary>
    /// dataItem is not used here. The row item reaches the combo box through the bindings that
    /// GenerateComboBox applies.
    /// </summary>
    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      return GenerateComboBox(cell, true);
    }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      return GenerateComboBox(cell, false);
    }

    /// <summary>
    /// propertyName is not checked, so any column change resyncs every setting. When the element is
    /// not a DataGridCell, or its content is not a ComboBox, only the base refresh runs.
    /// </summary>
    protected override void RefreshCellContent(FrameworkElement element, string propertyName)
    {
      if ((element as DataGridCell)?.Content is ComboBox comboBox)
        SyncProperties(comboBox);

      base.RefreshCellContent(element, propertyName);
    }

    #endregion Base Class Overrides -----------------------------------------

    private DataGridComboBox GenerateComboBox(DataGridCell cell, bool isEditing)
    {
      // isEditing picks the class: true gives a DataGridComboBox and false a
      // DataGridTextBlockComboBox, which the return type requires to convert to DataGridComboBox.
      var comboBox = isEditing ? new DataGridComboBox() : new DataGridTextBlockComboBox();

      // The cell's selection is mirrored onto the combo box, which draws itself selected.
      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Selected", OnIsSelectedChanged);
      // The weak event manager holds no strong reference to the cell, and OnIsSelectedChanged is
      // static. The subscription therefore keeps neither the cell nor a column instance alive.
      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Unselected", OnIsSelectedChanged);

      // SyncProperties runs after ApplyStyle, so the local values it sets win over the style's
      // setters. RestoreFlowDirection then runs last, on the finished box.
      ApplyStyle(isEditing, false, comboBox);
      ApplyBaseBindings(comboBox);
      SyncProperties(comboBox);
      DataGridHelper.RestoreFlowDirection(comboBox, cell);

      return comboBox;
    }

    /// <summary>
    /// Handles both Selected and Unselected by reading cell.IsSelected, so one handler serves both
    /// events. When the content is null or not a DataGridComboBox, nothing changes.
    /// </summary>
    private static void OnIsSelectedChanged(object sender, EventArgs e)
    {
      var cell = sender as DataGridCell;
      if (cell?.Content is DataGridComboBox comboBox)
        comboBox.IsSelected = cell.IsSelected;
    }
  }
}
