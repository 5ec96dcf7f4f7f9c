/*
 * Turns mouse input on the drawing panel into view model updates and drags of step points. A left
 * button press on a step point creates a move action and captures the mouse. Every move on the
 * panel updates the view model's mouse position and feeds the active action. The left button
 * release frees the capture and completes the action. The viewport size is pushed to the view
 * model whenever the scroll viewer is resized.
 */
using System.Windows;
using System.Windows.Input;

using Phx.Components.UI.Views;
using Phx.Components.UI.Views.Actions;
using Phx.Components.UI.Views.ShapeLineItems;

namespace Phx.Components.UI.Controls.EditorsAndViewer.ShapeLineViews;

/// <summary>
/// Reports the mouse position and the viewport to the view model and drags predefined step points
/// with MovePredefinedPointAction.
/// </summary>
public partial class ShapeLineDetailsView
{
    private MovePredefinedPointAction moveAction;

    public ShapeLineDetailsView()
    {
        InitializeComponent();
        DrawingPanel.MouseMove += OnDrawingPanelMouseMove;
        DrawingPanel.MouseLeftButtonUp += OnDrawingPanelMouseLeftButtonUp;
        StepPoints.MouseLeftButtonDown += OnStepPointMouseLeftButtonDown;
        ScrollViewer.SizeChanged += (_, _) => UpdateViewport();
    }

    private ShapeLineDetailsViewModel ViewModel => DataContext as ShapeLineDetailsViewModel;

    private void OnDrawingPanelMouseMove(object sender, MouseEventArgs e)
    {
        if (ViewModel == null)
            return;
        var position = e.GetPosition(DrawingPanel);
        ViewModel.CurrentMousePosition = position;
        moveAction?.MoveTo(position);
    }

    private void OnStepPointMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // A drag starts only when the pressed element is bound to a PredefinedStepPointViewModel;
        // other presses on StepPoints are left unhandled.
        if ((e.OriginalSource as FrameworkElement)?.DataContext is not PredefinedStepPointViewModel stepPoint)
            return;
        moveAction = new MovePredefinedPointAction(stepPoint);
        // The capture keeps move and release events coming to the panel when the pointer leaves it
        // mid-drag, so the release handler can still end the drag.
        DrawingPanel.CaptureMouse();
        e.Handled = true;
    }

    private void OnDrawingPanelMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (moveAction == null)
            return;
        DrawingPanel.ReleaseMouseCapture();
        // The field is cleared before MoveCompleted runs, so a mouse move handled from here on no
        // longer reaches the finished action.
        var action = moveAction;
        moveAction = null;
        action.MoveCompleted();
    }

    private void UpdateViewport()
    {
        if (ViewModel == null)
            return;
        ViewModel.ViewportWidthNdArea = ScrollViewer.ViewportWidth;
        ViewModel.ViewportHeightNdArea = ScrollViewer.ViewportHeight;
    }
}
