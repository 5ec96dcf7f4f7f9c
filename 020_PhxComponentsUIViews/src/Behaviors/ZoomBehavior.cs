/*
 * Zooms a ScrollViewer's content with Ctrl plus mouse wheel or the plus/minus keys, keeping a
 * point of the ZoomPanelTarget panel at the same screen spot. ChangeZoom multiplies or divides the
 * bindable Zoom value and first records the mouse position on the panel. A Zoom change arriving by
 * other means records the panel point under the viewport centre instead. When the scroll extent
 * next changes, the scroll handler compares the recorded point with where that viewport spot now
 * maps. It then shifts the offsets by the difference, scaled from panel units to extent units.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

using Phx.Components.Infrastructure;
using Phx.Components.UI.Views.Helpers;

#endregion

namespace Phx.Components.UI.Views.Behaviors;

public class ZoomBehavior : Behavior<ScrollViewer>
{
    #region Constants

    /// <summary>
    /// Panel whose coordinates the anchors use. Its Width and Height are divided into the extent,
    /// so unset (NaN) sizes lead to skipped scrolls.
    /// </summary>
    public static readonly DependencyProperty ZoomPanelTargetProperty = DependencyProperty.Register(nameof(ZoomPanelTarget), typeof(Panel), typeof(ZoomBehavior), new PropertyMetadata());

    #endregion

    #region Dependency Properties

    /// <summary>
    /// Defaults to 0; per the change callback, a change away from 0 records no centre anchor.
    /// </summary>
    public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(nameof(Zoom), typeof(double), typeof(ZoomBehavior), new FrameworkPropertyMetadata(0.0d, ZoomPropertyChangedCallback));

    #endregion

    /// <summary>
    /// True while a wheel zoom is queued. Further wheel ticks before it runs are swallowed rather
    /// than queued; ChangeZoom clears it.
    /// </summary>
    private bool isTriggered;

    private Point? lastCenterPositionOnTarget;
    private Point? lastMousePositionOnTarget;

    #region Properties

    public Panel ZoomPanelTarget
    {
        get => (Panel)GetValue(ZoomPanelTargetProperty);
        set => SetValue(ZoomPanelTargetProperty, value);
    }

    public double Zoom
    {
        get => (double)GetValue(ZoomProperty);
        set => SetValue(ZoomProperty, value);
    }

    #endregion

    #region Methods

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.SizeChanged += OnScrollViewerSizeChanged;
        AssociatedObject.ScrollChanged += OnScrollViewerScrollChanged;
        AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;
        AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
    }

    private void OnScrollViewerSizeChanged(object sender, SizeChangedEventArgs e)
    {
        var previousSize = e.PreviousSize;

        if (previousSize.Equals(default))
            return;

        if (AssociatedObject.DataContext is not ShapeLineDetailsViewModel shapeLineDetailsVm)
            return;

        if (AssociatedObject.Content is not Canvas)
            return;
    }

    private void AssociatedObject_LayoutUpdated(object sender, EventArgs e)
    {
        if (AssociatedObject.DataContext is not ShapeLineDetailsViewModel shapeLineDetailsVm)
            return;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.SizeChanged -= OnScrollViewerSizeChanged;
        AssociatedObject.ScrollChanged -= OnScrollViewerScrollChanged;
        AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;
        AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        AssociatedObject.LayoutUpdated -= AssociatedObject_LayoutUpdated;
    }

    private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            // Both main-keyboard and numpad plus/minus keys zoom; other keys pass through
            // unhandled.
            case Key.OemPlus:
            case Key.Add:
                ChangeZoom(zoomIn: true);
                e.Handled = true;
                return;

            case Key.OemMinus:
            case Key.Subtract:
                ChangeZoom(zoomIn: false);
                e.Handled = true;
                return;
        }
    }

    private static void ZoomPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (dependencyObject is not ZoomBehavior zoomBehavior)
            return;

        if (zoomBehavior.AssociatedObject is null)
            return;

        // No centre anchor is recorded when Zoom starts from 0, such as on its first assignment,
        // so that change causes no re-centring scroll.
        if (Convert.ToDouble(dependencyPropertyChangedEventArgs.OldValue).Equals(0d))
            return;

        //Vor Vergrößerung rechnen und merken
        //Der Punkt, der gerade in der Bildschirmmitte ist (Ist bei keiner Änderung immer die Mitte des Modells)
        var point = new Point(zoomBehavior.AssociatedObject.ViewportWidth / 2d, zoomBehavior.AssociatedObject.ViewportHeight / 2d);
        // Stored in panel coordinates so the scroll handler can compare it after the extent
        // changes.
        zoomBehavior.lastCenterPositionOnTarget = zoomBehavior.AssociatedObject.TranslatePoint(point, zoomBehavior.ZoomPanelTarget);
    }

    private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs mouseWheelEventArgs)
    {
        // Only Ctrl alone qualifies; with any other modifier combination the wheel scrolls
        // normally.
        if (Keyboard.Modifiers != ModifierKeys.Control)
            return;

        if (!isTriggered)
        {
            isTriggered = true;
            // The direction comes from the first tick's Delta, where a positive value zooms in.
            // The zoom itself is queued through JobEngine.
            JobEngine.Add(() => ChangeZoom(mouseWheelEventArgs.Delta > 0));
        }

        // Handled even while a zoom is pending, so the ScrollViewer does not scroll on Ctrl plus
        // wheel.
        mouseWheelEventArgs.Handled = true;
    }

    private void ChangeZoom(bool zoomIn)
    {
        isTriggered = false;

        if (AssociatedObject.DataContext is not ShapeLineDetailsViewModel shapeLineDetailsVm)
            return;

        // Recorded before Zoom changes, so keyboard zooms also anchor on the current mouse
        // position. The scroll handler prefers this anchor over the centre one.
        lastMousePositionOnTarget = Mouse.GetPosition(ZoomPanelTarget);
        // Multiplying and dividing by the same factor keeps steps symmetric: one step in then one
        // step out returns Zoom to its previous value.
        if (zoomIn)
            Zoom *= ShapeLineDetailsHelper.ZoomChangeFactor;

        else
            Zoom /= ShapeLineDetailsHelper.ZoomChangeFactor;
    }

    private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Only extent changes, as a zoom causes, trigger re-anchoring; plain scrolling is ignored.
        if (!e.ExtentHeightChange.Equals(0) || !e.ExtentWidthChange.Equals(0))
        {
            Point? targetBefore = null;
            Point? targetNow = null;

            // The mouse anchor takes precedence. The centre anchor applies only when Zoom changed
            // without ChangeZoom, and it is consumed once.
            if (!lastMousePositionOnTarget.HasValue)
            {
                if (lastCenterPositionOnTarget.HasValue)
                {
                    var centerOfViewport = new Point(AssociatedObject.ViewportWidth / 2d, AssociatedObject.ViewportHeight / 2d);
                    var centerOfTargetNow = AssociatedObject.TranslatePoint(centerOfViewport, ZoomPanelTarget);

                    targetBefore = lastCenterPositionOnTarget;
                    targetNow = centerOfTargetNow;
                    lastCenterPositionOnTarget = null;
                }
            }
            else
            {
                targetBefore = lastMousePositionOnTarget;
                targetNow = Mouse.GetPosition(ZoomPanelTarget);

                // Both anchors belong to this zoom change and are used once.
                lastMousePositionOnTarget = null;
                lastCenterPositionOnTarget = null;
            }

            if (targetBefore.HasValue)
            {
                // targetNow is assigned in every branch that assigns targetBefore.
                var dXInTargetPixels = targetNow!.Value.X - targetBefore.Value.X;
                var dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                // Converts panel units to extent units. An extent of 2000 over a panel width of
                // 1000 gives 2, so an anchor drift of 15 units moves HorizontalOffset by 30.
                var multiplicatorX = e.ExtentWidth / ZoomPanelTarget.Width;
                var multiplicatorY = e.ExtentHeight / ZoomPanelTarget.Height;

                // Subtracting the drift moves the content so the anchor returns under the same
                // viewport spot.
                var newOffsetX = AssociatedObject.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                var newOffsetY = AssociatedObject.VerticalOffset - dYInTargetPixels * multiplicatorY;

                // NaN appears when the panel's Width or Height is unset. The scroll is skipped,
                // and both anchors are already cleared.
                if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                    return;

                AssociatedObject.ScrollToHorizontalOffset(newOffsetX);
                AssociatedObject.ScrollToVerticalOffset(newOffsetY);
            }
        }
    }

    #endregion
}
