/*
 * Puts a CheckAbleIcon in each cell of a data grid column and binds it to the column's Binding,
 * for both display and editing. GenerateElement and GenerateEditingElement both go through
 * GenerateCheckAbleIcon. It copies IconResource onto the icon, applies a style, then the base
 * bindings, the IsChecked binding and IsEnabledBinding, in that order. PrepareCellForEdit flips
 * the check state when editing starts with a left click on the icon or the space key. A static
 * handler keeps the icon's IsSelected equal to its cell's selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  public class DataGridCheckBoxColumn : DataGridColumnBase
  {
    #region Static Constructor -----------------------------------------------

    // properties
    public static readonly DependencyProperty IconResourceProperty =
      CheckAbleIcon.IconResourceProperty.AddOwner(typeof(DataGridCheckBoxColumn), 
        new PropertyMetadata(string.Empty, NotifyPropertyChangeForRefreshContent));

    // styles
    private static Style defaultEditingElementStyle;
    private static Style defaultElementStyle;

    // constructor
    static DataGridCheckBoxColumn()
    {
      // These two getters run after the static fields are initialized, so they build and cache the
      // default styles on first use. Those styles become the metadata defaults for this column
      // type.
      DataGridBoundColumn.ElementStyleProperty.OverrideMetadata(typeof(DataGridCheckBoxColumn), new FrameworkPropertyMetadata(DefaultElementStyle));
      DataGridBoundColumn.EditingElementStyleProperty.OverrideMetadata(typeof(DataGridCheckBoxColumn), new FrameworkPropertyMetadata(DefaultEditingElementStyle));
    }

    #endregion Static Constructor -----------------------------------------------

    #region Instance Constructor ----------------------------------------------

    public DataGridCheckBoxColumn()
    { }

    #endregion Instance Constructor --------------------------------------------

    #region Styles -----------------------------------------------------------

    public static Style DefaultEditingElementStyle
    {
      get
      {
        if (defaultEditingElementStyle == null)
        {
          var editingStyle = new Style(typeof(CheckAbleIcon));
          // An alpha of 1 is almost invisible, but unlike a null brush it still paints the icon's
          // background area.
          var noBackground = new SolidColorBrush(Color.FromArgb(0x01, 0, 0, 0));
          // Freezing makes the brush immutable, so one instance can be shared by every cell that
          // uses the cached style.
          noBackground.Freeze();
          editingStyle.Setters.Add(new Setter(Control.BackgroundProperty, noBackground));
          editingStyle.Setters.Add(new Setter(UIElement.FocusableProperty, false));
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
          var editingStyle = new Style(typeof(CheckAbleIcon));
          var noBackground = new SolidColorBrush(Color.FromArgb(0x01, 0, 0, 0));
          noBackground.Freeze();
          editingStyle.Setters.Add(new Setter(Control.BackgroundProperty, noBackground));
          editingStyle.Setters.Add(new Setter(UIElement.FocusableProperty, false));
          editingStyle.Seal(); // Sealing the style isn't mandatory, but allows various optimizations
          defaultElementStyle = editingStyle;
        }
        return defaultElementStyle;
      }
    }

    #endregion Styles ---------------------------------------------------------

    #region Properties ------------------------------------------------------

    /// <summary>
    /// Gets or sets the icon resource shown in the cell
    /// </summary>
    public string IconResource
    {
      get { return (string)GetValue(IconResourceProperty); }
      set { SetValue(IconResourceProperty, value); }
    }

    /// <summary>
    /// Gets or sets the binding information used to enable or disable the cell
    /// </summary>
    public BindingBase IsEnabledBinding
    {
      get { return isEnabledBinding; }
      set
      {
        if (isEnabledBinding != value)
        {
          isEnabledBinding = value;
          NotifyPropertyChanged("IsEnabledBinding");
        }
      }
    }
    private BindingBase isEnabledBinding;
    #endregion Properties ---------------------------------------------------

    #region Methods ---------------------------------------------------------

    public void SyncProperties(DependencyObject checkAbleIcon)
    {
      DataGridHelper.SyncColumnProperty(this, checkAbleIcon, CheckAbleIcon.IconResourceProperty, IconResourceProperty);
    }

    #endregion Methods ------------------------------------------------------

    #region Base Class Overrides --------------------------------------------

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      return GenerateCheckAbleIcon(cell, true);
    }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      return GenerateCheckAbleIcon(cell, false);
    }

    /// <summary>
    /// The value returned here is the unedited value that the grid keeps for cancelling the edit. A
    /// non-CheckAbleIcon element yields false.
    /// </summary>
    protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
    {
      var checkAbleIcon = editingElement as CheckAbleIcon;
      if (checkAbleIcon == null)
        return false;

      checkAbleIcon.Focus();
      var enteredValue = checkAbleIcon.IsChecked;

      // && binds tighter than ||, so IsMouseOver only runs after IsMouseLeftButtonDown has shown
      // that the args are mouse args. Example: a left click on an icon whose IsChecked is true
      // sets it to false and returns true, so cancelling restores true.
      if (IsMouseLeftButtonDown(editingEventArgs) && IsMouseOver(checkAbleIcon, editingEventArgs) || IsSpaceKeyDown(editingEventArgs))
        checkAbleIcon.IsChecked = !enteredValue;

      return enteredValue;
    }

    protected override void RefreshCellContent(FrameworkElement element, string propertyName)
    {
      var control = (element as DataGridCell)?.Content as FrameworkElement;
      if (control != null)
        if (propertyName == "IconResourceProperty")
          DataGridHelper.SyncColumnProperty(this, control, CheckAbleIcon.IconResourceProperty, IconResourceProperty);
      
      base.RefreshCellContent(element, propertyName);
    }

    #endregion Base Class Overrides -----------------------------------------

    /// <summary>
    /// A copy of DataGridColumn.IsNewItemPlaceholder since it’s internal and therefore not accessible.
    /// </summary>
    private bool IsNewItemPlaceholder(object referenceObject)
    {
      return referenceObject == DataGridHelper.GetDataGridNewItemsPlaceholder() || referenceObject == CollectionView.NewItemPlaceholder;
    }

    private CheckAbleIcon GenerateCheckAbleIcon(DataGridCell cell, bool isEditing)
    {
      // An icon already in the cell is reused rather than replaced. A new one is made only when
      // the content is something else or null.
      var checkAbleIcon = cell.Content as CheckAbleIcon ?? new CheckAbleIcon();

      // The weak event manager holds the cell weakly, so these subscriptions don't keep the cell
      // alive. The handler is static, so no column instance is captured.
      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Selected", OnIsSelectedChanged);
      WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Unselected", OnIsSelectedChanged);

      // The new-item row gets a disabled icon. A binding set on IsEnabled later in this method
      // replaces this local value.
      if (IsNewItemPlaceholder(cell.DataContext))
        checkAbleIcon.IsEnabled = false;

      // set column properties
      SyncProperties(checkAbleIcon);

      // style
      ApplyStyle(isEditing, true, checkAbleIcon);

      // bindings
      // overwrites those from SyncColumnProperty()
      ApplyBaseBindings(checkAbleIcon);
      ApplyBinding(checkAbleIcon, IconCheckBox.IsCheckedProperty);

      // This runs after ApplyBaseBindings, so it replaces any IsEnabled binding derived from
      // IsReadOnlyBinding. When IsEnabledBinding is null, ApplyBinding clears that binding
      // instead.
      ApplyBinding(checkAbleIcon, UIElement.IsEnabledProperty, IsEnabledBinding);

      return checkAbleIcon;
    }

    private static bool IsMouseLeftButtonDown(RoutedEventArgs e)
    {
      var ea = e as MouseButtonEventArgs;
      return ea != null && ea.ChangedButton == MouseButton.Left && ea.ButtonState == MouseButtonState.Pressed;
    }
    private static bool IsMouseOver(UIElement checkAbleIcon, RoutedEventArgs e)
    {
      // The cast assumes the args are mouse args. PrepareCellForEdit guarantees this by checking
      // IsMouseLeftButtonDown first.
      return checkAbleIcon.InputHitTest(((MouseEventArgs)e).GetPosition(checkAbleIcon)) != null;
    }
    private static bool IsSpaceKeyDown(RoutedEventArgs e)
    {
      var ea = e as KeyEventArgs;
      return ea != null && ea.RoutedEvent == Keyboard.KeyDownEvent && ea.KeyStates.HasFlag(KeyStates.Down) && ea.Key == Key.Space;
    }

    /// <summary>
    /// Mirrors the cell's selection onto its icon. Cells whose content is not a CheckAbleIcon are
    /// ignored.
    /// </summary>
    private static void OnIsSelectedChanged(object sender, EventArgs e)
    {
      var cell = sender as DataGridCell;
      var content = cell?.Content as CheckAbleIcon;
      if (content != null)
        content.IsSelected = cell.IsSelected;
    }
  }
}
