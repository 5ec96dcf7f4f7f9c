/*
 * Base for the custom bound columns. It holds optional bindings for visibility, read-only state
 * and default-value state, plus a ContextMenu whose changes trigger a column notification.
 * ApplyBinding sets a binding or clears it when there is none. ApplyStyle and PickStyle pick the
 * editing or display style. ApplyBaseBindings applies the shared bindings to a generated control,
 * and subclasses call it when building cell content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  public abstract class DataGridColumnBase : DataGridBoundColumn
  {
    public static readonly DependencyProperty ContextMenuProperty =
      FrameworkElement.ContextMenuProperty.AddOwner(typeof (DataGridColumnBase),
        new FrameworkPropertyMetadata(null, NotifyPropertyChangeForRefreshContent));

    public ContextMenu ContextMenu
    {
      get { return (ContextMenu) GetValue(ContextMenuProperty); }
      set { SetValue(ContextMenuProperty, value); }
    }
    public BindingBase IsReadOnlyBinding
    {
      get { return isReadOnlyBinding; }
      set
      {
        if (isReadOnlyBinding != value)
        {
          isReadOnlyBinding = value;
          NotifyPropertyChanged("IsReadOnlyBinding");
        }
      }
    }
    private BindingBase isReadOnlyBinding;

    public BindingBase IsVisibleBinding
    {
      get { return isVisibleBinding; }
      set
      {
        if (isVisibleBinding != value)
        {
          isVisibleBinding = value;
          NotifyPropertyChanged("IsVisibleBinding");
        }
      }
    }
    private BindingBase isVisibleBinding;

    public BindingBase IsDefaultBinding
    {
      get { return isDefaultBinding; }
      set
      {
        if (isDefaultBinding != value)
        {
          isDefaultBinding = value;
          NotifyPropertyChanged("IsDefaultBinding");
        }
      }
    }
    private BindingBase isDefaultBinding;    
    
    /// <summary>
    /// Forwards a dependency property change to the column's NotifyPropertyChanged, using the
    /// property's registered name. Derived columns receive this in RefreshCellContent.
    /// </summary>
    public static void NotifyPropertyChangeForRefreshContent(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as DataGridColumnBase)?.NotifyPropertyChanged(e.Property.Name);
    }

    /// <summary>
    /// Passing null removes a binding set earlier, so regenerating a cell after a binding was unset
    /// leaves no stale binding behind.
    /// </summary>
    public void ApplyBinding(DependencyObject target, DependencyProperty property, BindingBase binding)
    {
      if (binding != null)
        BindingOperations.SetBinding(target, property, binding);
      else
        BindingOperations.ClearBinding(target, property);
    }

    /// <summary>
    /// Uses the column's own Binding, the value binding inherited from DataGridBoundColumn.
    /// </summary>
    public void ApplyBinding(DependencyObject target, DependencyProperty property)
    {
      if (Binding != null)
        BindingOperations.SetBinding(target, property, Binding);
      else
        BindingOperations.ClearBinding(target, property);
    }

    public void ApplyStyle(bool isEditing, bool isDefaultStyleApplied, FrameworkElement element)
    {
      var s = PickStyle(isEditing, isDefaultStyleApplied);
      // A null style leaves the element's current Style unchanged.
      if (s != null)
        element.Style = s;
    }

    /// <summary>
    /// A copy of DataGridColumn.GenerateItem(cell, cell.DataContext) that takes isEditing into account
    /// </summary>
    public FrameworkElement GenerateItem(DataGridCell cell, bool isEditing)
    {
      return isEditing ? GenerateEditingElement(cell, cell.DataContext) : GenerateElement(cell, cell.DataContext);
    }

    protected void ApplyBaseBindings(DependencyObject control)
    {
      // apply binding
      ApplyBinding(control, UIElement.VisibilityProperty, IsVisibleBinding);
      ApplyBinding(control, DataGridAttachedProperties.IsCellReadOnlyProperty, IsReadOnlyBinding);
      ApplyBinding(control, DataGridAttachedProperties.IsCellDefaultValueProperty, IsDefaultBinding);

      // binding for IsEnabled in case IsReadOnly ist bound
      var ibReadOnlyCopy = IsReadOnlyBinding as Binding;
      if (ibReadOnlyCopy != null)
      {
        // Only the path string is copied. Source, Converter, Mode and the other settings of the
        // original binding are not carried over, so the new binding resolves against the control's
        // DataContext. A MultiBinding or other non-Binding value adds no IsEnabled binding.
        var ibEnabled = new Binding(ibReadOnlyCopy.Path.Path);
        ApplyBinding(control, UIElement.IsEnabledProperty, ibEnabled);
      }
    }

    /// <summary>
    /// Example: editing with fallback allowed and EditingElementStyle null gives ElementStyle.
    /// Without fallback the result is null, and ApplyStyle then leaves the element's style alone.
    /// When not editing, the result is always ElementStyle.
    /// </summary>
    private Style PickStyle(bool isEditing, bool defaultToElementStyle)
    {
      var s = isEditing ? EditingElementStyle : ElementStyle;
      if (isEditing & defaultToElementStyle && s == null)
        s = ElementStyle;
      return s;
    }
  }
}
