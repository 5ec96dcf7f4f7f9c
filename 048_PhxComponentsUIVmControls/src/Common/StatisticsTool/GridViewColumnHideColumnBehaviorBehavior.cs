/*
 * Hides or shows a GridViewColumn by setting its Width. When ShowColumn is false the width is 0,
 * and when it is true the width is NaN so the column sizes itself. The width is set once when the
 * behavior attaches and again on every ShowColumn change.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool;

public class GridViewColumnHideColumnBehaviorBehavior : Behavior<GridViewColumn>
{
    public static readonly DependencyProperty ShowColumnProperty =
        DependencyProperty.Register(nameof(ShowColumn), typeof(bool), typeof(GridViewColumnHideColumnBehaviorBehavior),
            new PropertyMetadata(false, PropertyChangedCallback));

    private static void PropertyChangedCallback(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is GridViewColumnHideColumnBehaviorBehavior behavior)
        {
            behavior.SetColumnWidth();
        }
    }

    public bool ShowColumn
    {
        get { return (bool)GetValue(ShowColumnProperty); }
        set { SetValue(ShowColumnProperty, value); }
    }

    protected override void OnAttached()
    {
        SetColumnWidth();
        base.OnAttached();
    }

    private void SetColumnWidth()
    {
        // NaN turns on auto-sizing, so showing the column again does not bring back an earlier
        // fixed width.
        this.AssociatedObject.Width = ShowColumn ? double.NaN : 0;
    }
}
