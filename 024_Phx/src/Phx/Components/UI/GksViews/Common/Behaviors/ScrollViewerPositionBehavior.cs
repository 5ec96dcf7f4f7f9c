/*
 * Mirrors a ScrollViewer's position to and from bindable points, where X is the horizontal offset
 * and Y is the vertical offset. Every ScrollChanged event writes the current offsets into
 * ScrollViewerCurrentOffset. Setting ScrollViewerInitialOffset scrolls the viewer to that point.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.GksViews.Common.Behaviors;

internal class ScrollViewerPositionBehavior : Behavior<ScrollViewer>
{
    /// <summary>
    /// The behavior only writes this property, on every scroll change; it never reads it.
    /// </summary>
    public static readonly DependencyProperty ScrollViewerCurrentOffsetProperty = DependencyProperty.Register(
        "ScrollViewerCurrentOffset", typeof(Point), typeof(ScrollViewerPositionBehavior),
        new PropertyMetadata(new Point()));

    /// <summary>
    /// The callback runs only when the value actually changes. A value equal to the default (0,0)
    /// therefore causes no scroll. A value set before attaching finds AssociatedObject null and is
    /// not applied later.
    /// </summary>
    public static readonly DependencyProperty ScrollViewerInitialOffsetProperty = DependencyProperty.Register(
        "ScrollViewerInitialOffset", typeof(Point), typeof(ScrollViewerPositionBehavior), new FrameworkPropertyMetadata(new Point(), InitialOffsetPropertyChangedCallback));

    public Point ScrollViewerCurrentOffset
    {
        get => (Point)GetValue(ScrollViewerCurrentOffsetProperty);
        set => SetValue(ScrollViewerCurrentOffsetProperty, value);
    }

    public Point ScrollViewerInitialOffset
    {
        get => (Point)GetValue(ScrollViewerInitialOffsetProperty);
        set => SetValue(ScrollViewerInitialOffsetProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.ScrollChanged += AssociatedObjectOnScrollChanged;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.ScrollChanged -= AssociatedObjectOnScrollChanged;
    }

    private static void InitialOffsetPropertyChangedCallback(DependencyObject dependencyObject,
                                                             DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        // Both type checks test the same type, so both calls run on every change: vertical from Y,
        // then horizontal from X. For example, (40,120) scrolls to vertical 120 and horizontal 40.
        if (dependencyObject is ScrollViewerPositionBehavior gksTextEditorViewBehavior)
        {
            gksTextEditorViewBehavior.AssociatedObject?.ScrollToVerticalOffset(((Point)dependencyPropertyChangedEventArgs.NewValue).Y);
        }

        if (dependencyObject is ScrollViewerPositionBehavior shapeSizeTreeViewBehavior)
        {
            shapeSizeTreeViewBehavior.AssociatedObject?.ScrollToHorizontalOffset(((Point)dependencyPropertyChangedEventArgs.NewValue).X);
        }
    }

    private void AssociatedObjectOnScrollChanged(object sender, ScrollChangedEventArgs scrollChangedEventArgs)
    {
        // ScrollChanged also fires for extent and viewport changes; the offsets are taken from the
        // event arguments in every case.
        ScrollViewerCurrentOffset = new Point(scrollChangedEventArgs.HorizontalOffset, scrollChangedEventArgs.VerticalOffset);
    }
}
