/*
 * Window behavior that, once the window has loaded, moves focus to its last focusable element,
 * places the window's top-left corner at the mouse pointer and then passes the window and the
 * screen area around that point to WindowPositionHelper.MoveIntoView.
 */
#region NameSpaces

using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.BasicControls.Helpers;

#endregion

namespace Phx.Components.UI.BasicControls.Behavior;

public class PopupWindowFitWindowToScreenBehavior : Behavior<Window>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        if (AssociatedObject != null) AssociatedObject.Loaded += OnLoaded;
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null) AssociatedObject.Loaded -= OnLoaded;
        base.OnDetaching();
    }

    private void OnLoaded(object? sender, EventArgs e)
    {
        AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));

        var mousePosition = WindowPositionHelper.GetMousePositionInScreenCoordinate(AssociatedObject);

        // The pointer's screen position is converted before use, because Left and Top are in the
        // window's visual coordinates rather than screen pixels.
        var positionInVisualCoordinates =
            WindowPositionHelper.TransformScreenCoordinateToVisualCoordinate(AssociatedObject, mousePosition);

        AssociatedObject.Left = positionInVisualCoordinates.X;
        AssociatedObject.Top = positionInVisualCoordinates.Y;

        var rect = WindowPositionHelper.GetScreenSizeToPoint(AssociatedObject, mousePosition);
        WindowPositionHelper.MoveIntoView(AssociatedObject, rect);
    }
}
