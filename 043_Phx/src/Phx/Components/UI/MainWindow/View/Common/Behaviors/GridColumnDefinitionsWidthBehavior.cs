/*
 * Collapses and restores a grid column through a bindable IsExpanded flag. Collapsing remembers
 * the column's actual width and shrinks Width to MinWidth. Expanding restores the remembered
 * width, or else DefaultWidth, or else Auto.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.MainWindow.View.Common.Behaviors;

public class GridColumnDefinitionsWidthBehavior : Behavior<ColumnDefinition>
{
    public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(GridColumnDefinitionsWidthBehavior), new FrameworkPropertyMetadata(false, IsExpandedPropertyChangedCallback));

    public double DefaultWidth { get; set; }

    public bool IsExpanded
    {
        get
        {
            return (bool)GetValue(IsExpandedProperty);
        }
        set
        {
            SetValue(IsExpandedProperty, value);
        }
    }

    public double PreviousWidth { get; set; }

    protected override void OnAttached()
    {
        base.OnAttached();
        // If the behavior attaches before layout, ActualWidth is 0 here, so the first expansion
        // falls back to DefaultWidth.
        PreviousWidth = AssociatedObject.ActualWidth;
    }

    private static void IsExpandedPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var behavior = d as GridColumnDefinitionsWidthBehavior;
        if (behavior != null)
        {
            if (e.NewValue is bool isExpanded)
            {
                if (isExpanded)
                {
                    // Fallback order, for example: PreviousWidth 0 with DefaultWidth 250 gives a
                    // fixed 250-pixel column; with both 0 the column sizes to its content.
                    if (behavior.PreviousWidth > 0)
                    {
                        behavior.AssociatedObject.Width = new GridLength(behavior.PreviousWidth);
                    }
                    else if (behavior.DefaultWidth > 0)
                    {
                        behavior.AssociatedObject.Width = new GridLength(behavior.DefaultWidth);
                    }
                    else
                    {
                        behavior.AssociatedObject.Width = GridLength.Auto;
                    }
                }
                else
                {
                    // Only a positive width is remembered, so collapsing a column that is already
                    // at a zero width keeps the earlier width for the next expansion.
                    if (behavior.AssociatedObject.ActualWidth > 0)
                    {
                        behavior.PreviousWidth = behavior.AssociatedObject.ActualWidth;
                    }
                    // MinWidth is 0 unless it is set, in which case the column disappears
                    // entirely.
                    behavior.AssociatedObject.Width = new GridLength(behavior.AssociatedObject.MinWidth);
                }
            }
        }
    }
}
