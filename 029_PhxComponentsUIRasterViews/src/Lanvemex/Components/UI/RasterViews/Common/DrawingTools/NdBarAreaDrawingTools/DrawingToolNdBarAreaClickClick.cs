/*
 * Needle-bar tool where one click starts a column range and the next click ends it. A
 * press-and-drag also works: if the button stays held and the mouse moves 12 pixels or more from
 * the press on either axis, the host captures the mouse. The button release then ends the action.
 */
using System;
using System.Windows.Input;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;
using System.Windows;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.Native.Drawing;
using Phx.Components.Native;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdBarAreaDrawingTools
{
  public class DrawingToolNdBarAreaClickClick : DrawingToolNdBarAreaBase
  {
    public DrawingToolNdBarAreaClickClick(DrawingViewViewModelBase drawingViewViewModelBase)
      : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdBarAreaClickClickViewModel, Cursors.Pen)
    {
    }

    public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      // Cleared on every press, so a drag from an earlier action cannot make this release end the
      // new one.
      this.IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed = false;
      // In Idle or Finalized a press starts a new action. While Active, the second press ends it.
      if ((this.WorkingMode == WorkingModeKind.Idle) || (this.WorkingMode == WorkingModeKind.Finalized))
      {
        return this.StartAction(visualHostBase);
      }
      else
      {
        return this.EndAction(visualHostBase);
      }
    }

    public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
    {
      // The base call moves the grasper. This override only adds drag detection and returns the
      // base result.
      var result = base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);

      if (this.DrawingViewViewModelBase.CurrentMouseColumnDataKind.HasValue)
      {
        var drawingViewStateSelected = (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel)
          && (designViewViewModel.DesignStateData.DesignFilterState == this.DrawingBusinessNdBarAreaViewModel.CurrentActiveStateData);

        if ((this.WorkingMode == WorkingModeKind.Active)
          && ((this.DrawingViewViewModelBase.StateData == this.DrawingBusinessNdBarAreaViewModel.CurrentActiveStateData)
              || drawingViewStateSelected))
        {
          var mousePositionRelativeToVisualHost = Mouse.GetPosition(visualHostBase);
          double distanceCurrentPositionOfXinPixelToStartPosition = Math.Abs(StartPositionMouseRelativeToVisualHost.X - mousePositionRelativeToVisualHost.X);
          double distanceCurrentPositionOfYinPixelToStartPosition = Math.Abs(StartPositionMouseRelativeToVisualHost.Y - mousePositionRelativeToVisualHost.Y);
          // Checked only with the left button down and no capture yet, so capture happens once per
          // drag. Example: press at (100, 50), mouse now at (105, 63): dx is 5 and dy is 13, and
          // 13 ≥ 12 starts the drag.
          if ((mouseEventArgs.LeftButton == MouseButtonState.Pressed) && Mouse.Captured == null)
          {
            if ((distanceCurrentPositionOfXinPixelToStartPosition >= 12d) || (distanceCurrentPositionOfYinPixelToStartPosition >= 12d))
            {
              this.IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed = true;
              Mouse.Capture(visualHostBase);
            }
          }
        }
      }

      return result;
    }

    public override bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      // A plain click and release leaves the action running until the second click. Only a release
      // after a detected drag ends it here.
      if ((this.WorkingMode == WorkingModeKind.Active) && this.IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed)
      {
        this.EndAction(visualHostBase);
      }

      return base.OnPreviewMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs);
    }
  }
}
