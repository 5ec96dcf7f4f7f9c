/*
 * Static helpers and extension methods for this control's DataGrid columns and cells. Several read
 * non-public WPF members, such as the owner grid, cells presenter, display index map and binding
 * target or context elements, by name through GetPropertyInfo. The cell queries CanEdit,
 * CanBeNull, GetResetValue and CanReset combine a column's ColumnPropertyWrapper settings with
 * values read by reflection from the row item along binding paths. ValidateWithoutUpdate checks a
 * cell's bindings without writing to the source, using BindingExpressionBelongsToElement and
 * IsAncestorOf to pick the bindings inside that cell. CacheFlowDirection and RestoreFlowDirection
 * are called as a pair and share a private property stored on the cell.
 */
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows.Controls.Primitives;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Reflection;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
  public static class DataGridHelper
  {
    /// <summary>
    /// Holds, on a DataGridCell, the FlowDirection an element had set locally; written only by
    /// CacheFlowDirection and read only by RestoreFlowDirection.
    /// </summary>
    private static readonly DependencyProperty FlowDirectionCacheProperty = DependencyProperty.Register("FlowDirectionCache", typeof (FlowDirection), typeof (DataGridHelper));

    /// <summary>
    /// Gets the column properties of the supplied column.
    /// These aren't the WPF column properties, but the generated
    /// ones specific to this control.
    /// </summary>
    /// <param name="column">The column.</param>
    /// <param name="dataGrid">the data grid.</param>
    public static ColumnPropertyWrapper GetColumnPropertyWrapper(this DataGridColumn column, DataGridBase dataGrid = null)
    {
      // With no grid given, the owner is looked up from the column; if it has no DataGridBase
      // owner the result is null.
      if (dataGrid == null)
        dataGrid = column.GetDataGridParent();
      return dataGrid?.GetColumnWrapper(column);
    }

    public static void CacheFlowDirection(FrameworkElement element, DataGridCell cell)
    {
      if (element == null || cell == null)
        return;
      // ReadLocalValue returns only a locally set value, so inherited or styled flow directions
      // are not cached, and an earlier cached value on the cell is left in place.
      object localFlowDirection = element.ReadLocalValue(FrameworkElement.FlowDirectionProperty);
      if (localFlowDirection == DependencyProperty.UnsetValue)
        return;
      cell.SetValue(DataGridHelper.FlowDirectionCacheProperty, localFlowDirection);
    }

    public static bool CanResetValue(this DataGridCellInfo cellInfo)
    {
      // True only when GetResetValue yields non-null, either the column's fixed ResetValue or the
      // item's value at the ResetValueBinding path.
      return cellInfo.GetResetValue() != null;
    }

    public static object GetResetValue(this DataGridCellInfo cellInfo)
    {
      DataGridBase parent = cellInfo.Column.GetDataGridParent();
      ColumnPropertyWrapper property = DataGridHelper.GetColumnPropertyWrapper(cellInfo.Column, parent);
      object resetValue = property.ResetValue;
      // A ResetValueBinding overrides the fixed ResetValue: its path is read from the row item by
      // reflection, so each row supplies its own reset value, possibly null.
      if (property.ResetValueBinding != null)
      {
        string path = property.ResetValueBinding.Path.Path;
        resetValue = ReflectionHelper.GetProperty(cellInfo.Item, path);
      }
      return resetValue;
    }

    public static bool CanBeNull(this DataGridCellInfo cellInfo)
    {
      DataGridBase parent = cellInfo.Column.GetDataGridParent();
      ColumnPropertyWrapper property = cellInfo.Column.GetColumnPropertyWrapper(parent);
      bool canBeNull = property.CanBeNull;
      // The new-item placeholder row never accepts null, whatever the column settings; returning
      // here also means no binding path is read from the placeholder.
      if (parent.IsNewItemPlaceholder(cellInfo.Item))
        return false;
      // A CanBeNullBinding replaces the fixed CanBeNull with a per-item value read by reflection
      // along its path and cast to bool.
      if (property.CanBeNullBinding != null)
        canBeNull = (bool) ReflectionHelper.GetProperty(cellInfo.Item, ((Binding)property.CanBeNullBinding).Path.Path);
      // When null is allowed, a text or number column's validator still decides: null is accepted
      // only if validating the empty string gives ErrorState.NoError, so a validator rejecting
      // empty input makes this false.
      if (canBeNull)
      {
        Validator validation = GetValidation(property, cellInfo.Item);
        if (validation != null)
          canBeNull = validation.Validate(string.Empty) == ErrorState.NoError;
      }
      return canBeNull;
    }

    public static bool CanEdit(this DataGridCellInfo cellInfo)
    {
      ColumnPropertyWrapper property = cellInfo.Column.GetColumnPropertyWrapper();
      // Order of checks: the placeholder row is never editable; then CanUserEdit must be true;
      // then, if IsEnabledBindingPath is set, the item's bool at that path decides. Example:
      // CanUserEdit true and that property false gives false.
      bool canEdit = cellInfo.Item != CollectionView.NewItemPlaceholder;
      if (canEdit)
      {
        canEdit = property.CellProperties.CanUserEdit;
        if (canEdit && !string.IsNullOrEmpty(property.CellProperties.IsEnabledBindingPath))
          canEdit = (bool) ReflectionHelper.GetProperty(cellInfo.Item, property.CellProperties.IsEnabledBindingPath);
      }
      return canEdit;
    }

    public static bool CanReset(this DataGridCellInfo cellInfo)
    {
      // Tests the item's current bound value, not a reset value: the path is CopyPasteBindingPath
      // when set, otherwise the column's Binding, and a non-null value makes the cell resettable.
      string propertyNameFromColumn = DataGridHelper.GetBindingPropertyNameFromColumn(cellInfo.Column.GetColumnPropertyWrapper());
      return ReflectionHelper.GetProperty(cellInfo.Item, propertyNameFromColumn) != null;
    }

    public static DataGridCell GetDataGridCell(DataGridCellInfo cellInfo)
    {
      // The cell is the parent of the generated content element; if the column returns no content
      // for this item, the result is null.
      return cellInfo.Column.GetCellContent(cellInfo.Item)?.Parent as DataGridCell;
    }

    public static DataGridCellsPanel GetDataGridCellsPanel(this DataGridCellsPresenter cellsPresenter)
    {
      // InternalItemsHost is non-public, so it is found by name; a null presenter, a missing
      // property or a host that is not a DataGridCellsPanel gives null.
      PropertyInfo propertyInfo = GetPropertyInfo(typeof (DataGridCellsPresenter), "InternalItemsHost");
      if (propertyInfo != null && cellsPresenter != null)
        return (Panel) propertyInfo.GetValue(cellsPresenter) as DataGridCellsPanel;
      return null;
    }

    public static DataGridCellsPresenter GetDataGridCellsPresenter(this DataGridRow row)
    {
      // Reads the row's non-public CellsPresenter; a null row or missing property gives null.
      PropertyInfo propertyInfo = GetPropertyInfo(typeof (DataGridRow), "CellsPresenter");
      if (propertyInfo != null && row != null)
        return (DataGridCellsPresenter) propertyInfo.GetValue(row);
      return null;
    }

    public static DataGridColumnHeadersPresenter GetDataGridColumnHeadersPresenter(this System.Windows.Controls.DataGrid dataGrid)
    {
      return GetPropertyInfo(typeof (System.Windows.Controls.DataGrid), "ColumnHeadersPresenter").GetValue(dataGrid, null) as DataGridColumnHeadersPresenter;
    }

    public static IList<int> GetDataGridDisplayIndexMap(this System.Windows.Controls.DataGrid dataGrid)
    {
      return GetPropertyInfo(typeof (System.Windows.Controls.DataGrid), "DisplayIndexMap").GetValue(dataGrid, null) as IList<int>;
    }

    public static object GetDataGridNewItemsPlaceholder()
    {
      // NewItemPlaceholder is read as a static property, so no instance is passed to GetValue.
      return GetPropertyInfo(typeof (System.Windows.Controls.DataGrid), "NewItemPlaceholder").GetValue(null, null);
    }

    public static DataGridBase GetDataGridParent(this DataGridColumn column)
    {
      // The owner comes from the column's non-public DataGridOwner and is kept only if it is a
      // DataGridBase; a plain DataGrid owner, or none, yields null.
      return GetPropertyInfo(typeof(DataGridColumn), "DataGridOwner").GetValue(column, null) as DataGridBase;
    }

    /// <summary>
    /// Gets the DataGrid parent of the cell.
    /// </summary>
    /// <param name="cell">The cell.</param>
    public static DataGridBase GetDataGridParent(this DataGridCell cell)
    {
      // A cell without a column has no owner to look up.
      DataGridColumn dataGridColumn = cell.Column;
      if (dataGridColumn == null)
        return null;
      return dataGridColumn.GetDataGridParent();
    }

    public static DataGridRow GetDataGridRow(this DataGridCell cell)
    {
      PropertyInfo propertyInfo = GetPropertyInfo(typeof(DataGridCell), "RowOwner");
      if (propertyInfo != null && cell != null)
        return (DataGridRow) propertyInfo.GetValue(cell);
      return null;
    }

    public static string GetPathFromBinding(Binding binding)
    {
      if (binding != null)
      {
        // A non-empty XPath wins over Path; a null binding, or one with neither, gives null.
        if (!string.IsNullOrEmpty(binding.XPath))
          return binding.XPath;
        if (binding.Path != null)
          return binding.Path.Path;
      }
      return null;
    }

    /// <summary>
    /// Taken from System.Windows.Controls.Validation.
    /// There settles the ValidateWithoutUpdate method to private,
    /// not allowing us to use it. We therefore created the
    /// same method here and use that instead.
    /// (see BasicTextColumn.xaml.cs)
    /// </summary>
    /// <param name="element"></param>
    internal static bool ValidateWithoutUpdate(FrameworkElement element)
    {
      // Starts true and is combined with each result by the non-short-circuit &, so every matching
      // binding is validated even after one fails; with no BindingGroup or no DataGridCell parent
      // the element counts as valid.
      bool isValid = true;
      BindingGroup bindingGroup = element.BindingGroup;
      if (bindingGroup != null)
      {
        DataGridCell dataGridOwner = element.Parent as DataGridCell;
        if (dataGridOwner != null)
        {
          var bindingExpressionCollection = bindingGroup.BindingExpressions;
          BindingExpressionBase[] bindingExpressionArray = new BindingExpressionBase[bindingExpressionCollection.Count];
          bindingExpressionCollection.CopyTo(bindingExpressionArray, 0); // copy to avoid collection modifications (caused by entering into EditableColumn)
          for (int localIndex = 0; localIndex < bindingExpressionArray.Length; ++localIndex)
          {
            BindingExpressionBase beb = bindingExpressionArray[localIndex];
            // Only expressions whose target or context element lies inside this cell are
            // validated; other expressions in the group are skipped.
            if (DataGridHelper.BindingExpressionBelongsToElement(beb, dataGridOwner))
              isValid = beb.ValidateWithoutUpdate() & isValid;
          }
        }
      }
      return isValid;
    }

    public static DependencyObject GetTargetElement(this BindingExpressionBase beb)
    {
      return GetPropertyInfo(typeof(BindingExpressionBase), "TargetElement").GetValue(beb, null) as DependencyObject;
    }

    /// <summary>
    /// Taken from System.Windows.Controls.Validation.
    /// This just wraps the call since this class is private.
    /// (see BasicTextColumn.xaml.cs)
    /// </summary>
    internal static bool BindingExpressionBelongsToElement<T>(
      BindingExpressionBase beb,
      T element)
      where T : FrameworkElement
    {
      DependencyObject targetElement = beb.GetTargetElement();
      if (targetElement != null)
      {
        // A found context element replaces the target element for the ancestry check; anything
        // that is not a Visual or Visual3D cannot be walked and counts as not belonging.
        DependencyObject reference = DataGridHelper.FindContextElement(beb) ?? targetElement;
        if (reference is Visual || reference is Visual3D)
          return DataGridHelper.IsAncestorOf(element, reference, typeof (T));
      }
      return false;
    }

    public static DependencyObject GetInternalVisualParent(this Visual visual)
    {
      return GetPropertyInfo(typeof(Visual), "InternalVisualParent").GetValue(visual, null) as DependencyObject;
    }

    public static DependencyObject GetInternalVisualParent(this Visual3D visual)
    {
      return GetPropertyInfo(typeof(Visual3D), "InternalVisualParent").GetValue(visual, null) as DependencyObject;
    }

    internal static bool IsAncestorOf(
      DependencyObject ancestor,
      DependencyObject descendant,
      Type stopType)
    {
      // Nulls are rejected before EnsureVisual, which then requires both to be Visual or Visual3D
      // and the call to be on their dispatcher thread.
      if (ancestor == null)
        throw new ArgumentNullException(nameof (ancestor));
      if (descendant == null)
        throw new ArgumentNullException(nameof (descendant));
      DataGridHelper.EnsureVisual(ancestor, true);
      DataGridHelper.EnsureVisual(descendant, true);
      DependencyObject dependencyObject = descendant;
      // Walks up internal visual parents until it reaches the ancestor, an element of stopType, a
      // non-visual or the root. Example: a TextBox inside cell C walks to C and returns true for
      // C, but false for another cell D, since the walk stops at C.
      while (dependencyObject != null && dependencyObject != ancestor && !stopType.IsInstanceOfType(dependencyObject))
      {
        switch (dependencyObject)
        {
          case Visual visual:
            dependencyObject = visual.GetInternalVisualParent();
            continue;
          case Visual3D visual3D:
            dependencyObject = visual3D.GetInternalVisualParent();
            continue;
          default:
            // A non-visual ends the walk with null, so the method returns false.
            dependencyObject = null;
            continue;
        }
      }
      return dependencyObject == ancestor;
    }

    private static void EnsureVisual(DependencyObject element, bool allowNull)
    {
      if (element != null)
      {
        if (!(element is Visual) && !(element is Visual3D))
          throw new ArgumentException("Visual_NotAVisual");
        // VerifyAccess throws if the calling thread is not the element's dispatcher thread.
        element.VerifyAccess();
      }
      else
      {
        // With allowNull true a null element passes; both callers in this class pass true.
        if (!allowNull)
          throw new ArgumentNullException(nameof (element));
      }
    }

    public static DependencyObject GetContextElement(this BindingExpression bindingExpression)
    {
      return GetPropertyInfo(typeof(BindingExpression), "ContextElement").GetValue(bindingExpression, null) as DependencyObject;
    }

    private static DependencyObject FindContextElement(
      BindingExpressionBase bindingExpressionBase)
    {
      // A plain BindingExpression answers directly; multi and priority expressions are searched
      // depth first through their child expressions, returning the first context element found;
      // other kinds, or none found, give null.
      if (bindingExpressionBase is BindingExpression bindingExpression)
        return bindingExpression.GetContextElement();
      ReadOnlyCollection<BindingExpressionBase> readOnlyCollection = null;
      if (bindingExpressionBase is MultiBindingExpression multiBindingExpression)
        readOnlyCollection = multiBindingExpression.BindingExpressions;
      else if (bindingExpressionBase is PriorityBindingExpression priorityBindingExpression)
        readOnlyCollection = priorityBindingExpression.BindingExpressions;
      if (readOnlyCollection != null)
      {
        foreach (BindingExpressionBase bindingExpressionBase1 in readOnlyCollection)
        {
          DependencyObject dependencyObject = DataGridHelper.FindContextElement(bindingExpressionBase1);
          if (dependencyObject != null)
            return dependencyObject;
        }
      }
      return null;
    }

    public static Validator GetValidation(ColumnPropertyWrapper column, object item)
    {
      Validator validator = null;
      // Only text and number cell templates carry validators; any other template returns null.
      if (column.DataGridCellTemplate == DataGridCellTemplate.TextCellTemplate 
        || column.DataGridCellTemplate == DataGridCellTemplate.NumberCellTemplate)
      {
        TextColumnPropertyWrapper propertyWrapper = column as TextColumnPropertyWrapper;
        if (propertyWrapper != null)
        {
          // A ValidationBindingPath takes precedence: the validator is read from the row item, and
          // a value that is not a Validator gives null; only without a path is the fixed
          // Validation used.
          if (!string.IsNullOrEmpty(propertyWrapper.ValidationBindingPath))
            validator = ReflectionHelper.GetProperty(item, propertyWrapper.ValidationBindingPath) as Validator;
          else if (propertyWrapper.Validation != null)
            validator = propertyWrapper.Validation;
        }
        else
        {
          // The number wrapper is tried only when the column is not a TextColumnPropertyWrapper,
          // with the same path-then-fixed rule.
          NumberColumnPropertyWrapper columnWrapper = column as NumberColumnPropertyWrapper;
          if (columnWrapper != null)
          {
            if (!string.IsNullOrEmpty(columnWrapper.ValidationBindingPath))
              validator = ReflectionHelper.GetProperty(item, columnWrapper.ValidationBindingPath) as Validator;
            else if (columnWrapper.Validation != null)
              validator = columnWrapper.Validation;
          }
        }
      }
      return validator;
    }

    public static bool HasNonEscapeCharacters(TextCompositionEventArgs textArgs)
    {
      if (textArgs != null)
      {
        string text = textArgs.Text;
        int i = 0;
        for (int length = text.Length; i < length; ++i)
        {
          if ((int) text[i] != 27)
            return true;
        }
      }
      return false;
    }

    public static bool IsDefaultValue(DependencyObject d, DependencyProperty dp)
    {
      // BaseValueSource.Default means no local, style, template or inherited value supplies the
      // property, only its metadata default.
      return DependencyPropertyHelper.GetValueSource(d, dp).BaseValueSource == BaseValueSource.Default;
    }

    public static bool IsOneWay(BindingBase bindingBase)
    {
      if (bindingBase == null)
        return false;
      // A Binding or MultiBinding counts only in explicit OneWay mode, so Default mode is not
      // one-way; a PriorityBinding is one-way if any child is, checked recursively. Example:
      // TwoWay and OneWay children give true.
      switch (bindingBase)
      {
        case Binding binding:
          return binding.Mode == BindingMode.OneWay;
        case MultiBinding multiBinding:
          return multiBinding.Mode == BindingMode.OneWay;
        case PriorityBinding priorityBinding:
          Collection<BindingBase> bindings = priorityBinding.Bindings;
          int bindingCount = bindings.Count;
          for (int index = 0; index < bindingCount; ++index)
          {
            if (DataGridHelper.IsOneWay(bindings[index]))
              return true;
          }
          break;
      }
      return false;
    }

    public static void RestoreFlowDirection(FrameworkElement element, DataGridCell cell)
    {
      if (element == null || cell == null)
        return;
      // Only a value stored earlier by CacheFlowDirection on this same cell is restored; otherwise
      // the element keeps its current flow direction.
      object cachedFlowDirection = cell.ReadLocalValue(DataGridHelper.FlowDirectionCacheProperty);
      if (cachedFlowDirection == DependencyProperty.UnsetValue)
        return;
      element.SetValue(FrameworkElement.FlowDirectionProperty, cachedFlowDirection);
    }

    public static void SyncColumnProperty(DependencyObject column, DependencyObject content, DependencyProperty contentProperty, DependencyProperty columnProperty)
    {
      // A column property at its default is cleared on the content rather than copied, so the
      // content falls back to its own style or inherited value.
      if (DataGridHelper.IsDefaultValue(column, columnProperty))
        content.ClearValue(contentProperty);
      else
        content.SetValue(contentProperty, column.GetValue(columnProperty));
    }

    private static string GetBindingPropertyNameFromColumn(ColumnPropertyWrapper columnPropertyWrapper)
    {
      string bindingPath;
      // CopyPasteBindingPath, when set, takes precedence over the column's Binding path.
      if (!string.IsNullOrEmpty(columnPropertyWrapper.ColumnProperties.CopyPasteBindingPath))
        bindingPath = columnPropertyWrapper.ColumnProperties.CopyPasteBindingPath;
      else
        bindingPath = columnPropertyWrapper.Binding;
      return bindingPath;
    }

    private static PropertyInfo GetPropertyInfo(IReflect type, string propertyName)
    {
      // Searches public and non-public, static and instance properties, including inherited
      // statics, and returns the first exact case-sensitive name match, or null if none exists.
      return type
        .GetProperties(BindingFlags.FlattenHierarchy
        | BindingFlags.Instance 
        | BindingFlags.Static 
        | BindingFlags.NonPublic 
        | BindingFlags.Public)
        .FirstOrDefault(prop => prop.Name == propertyName);
    }
  }
}
