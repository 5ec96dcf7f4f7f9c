/*
 * Extends GridViewColumn with a header template, a header tooltip and a cell horizontal alignment.
 * GridViewRowPresenterWithColumnSeparationLines reads CellHorizontalAlignment and GetIndex to
 * align each cell in a row. GetIndex reads GridViewColumn's non-public ActualIndex through
 * reflection.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool;

public class MyGridViewColumn : GridViewColumn
{
  public MyGridViewColumn()
  {

  }

  /// <summary>
  /// AddOwner reuses the existing GridView property identifier for this column type, adding new
  /// default metadata.
  /// </summary>
  public static readonly DependencyProperty ColumnHeaderTemplateProperty =
      GridView.ColumnHeaderTemplateProperty.AddOwner(typeof(MyGridViewColumn), new FrameworkPropertyMetadata());

  public DataTemplate ColumnHeaderTemplate
  {
    get { return (DataTemplate)GetValue(ColumnHeaderTemplateProperty); }
    set { SetValue(ColumnHeaderTemplateProperty, value); }
  }

  public static readonly DependencyProperty HeaderToolTipProperty = DependencyProperty.Register(
      name: nameof(HeaderToolTip),
      propertyType: typeof(object),
      ownerType: typeof(GridViewColumn),
      typeMetadata: new FrameworkPropertyMetadata());

  public object HeaderToolTip
  {
    get { return GetValue(HeaderToolTipProperty); }
    set { SetValue(HeaderToolTipProperty, value); }
  }

    public static readonly DependencyProperty CellHorizontalAlignmentProperty =
  DependencyProperty.Register(
      name: nameof(CellHorizontalAlignment),
      propertyType: typeof(HorizontalAlignment),
      ownerType: typeof(MyGridViewColumn),
      new PropertyMetadata(HorizontalAlignment.Stretch));

    public HorizontalAlignment CellHorizontalAlignment
    {
        get { return (HorizontalAlignment)GetValue(CellHorizontalAlignmentProperty); }
        set { SetValue(CellHorizontalAlignmentProperty, value); }
    }

    public int GetIndex()
    {
        // The property is looked up on every call. If no ActualIndex property is found, the call
        // throws instead of returning a value.
        return (int)GetPropertyInfo(typeof(GridViewColumn), "ActualIndex").GetValue(this, null)!;
    }
    private static PropertyInfo? GetPropertyInfo(IReflect type, string propertyName)
    {
        // Both visibility flags together with the instance and static flags let the search find
        // the property whatever its access level. The first property with a matching name is
        // returned.
        return type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
                   .FirstOrDefault(prop => prop.Name == propertyName);
    }

}
