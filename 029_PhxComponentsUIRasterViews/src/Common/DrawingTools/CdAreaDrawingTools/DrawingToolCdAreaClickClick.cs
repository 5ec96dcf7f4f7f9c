/*
 * Lets the user set a control data range with two clicks or one drag: the first left press starts
 * the action, a second press ends it, and moving 12 units or more from the start while the button
 * is held turns the gesture into a drag that ends on release.
 */
using System;
using System.Windows.Input;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.CdAreaDrawingTools
{
  public class DrawingToolCdAreaClickClick : DrawingToolCdAreaBase
  {
    public DrawingToolCdAreaClickClick(DrawingViewViewModelBase drawingViewViewModelBase)
      : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingCdAreaClickClickViewModel, Cursors.Pen)
    {
    }

    public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      this.IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed = false;
      // Idle or Finalized starts a new range, and StartAction first applies a finalized one. Any
      // other mode means the start grasper is already placed, so this press is the second click.
      if ((this.WorkingMode == WorkingModeKind.Idle) || (this.WorkingMode == WorkingModeKind.Finalized))
      {
        return this.StartAction(visualHostBase);
      }

      return this.EndAction(visualHostBase);
    }

    public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
    {
      var result = base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);

      if (this.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse.HasValue
        && (this.WorkingMode == WorkingModeKind.Active) && this.IsActionedStateOfThisView()
        && (mouseEventArgs.LeftButton == MouseButtonState.Pressed) && Mouse.Captured == null)
      {
        var mousePositionRelativeToVisualHost = Mouse.GetPosition(visualHostBase);
        // Either axis alone is enough. Starting at (100, 50), the mouse at (110, 62) passes the
        // limit because Y differs by 12, while (111, 61) does not. Capture is taken only while
        // nothing holds it, so the release comes to this host.
        if ((Math.Abs(this.StartPositionMouseRelativeToVisualHost.X - mousePositionRelativeToVisualHost.X) >= 12d)
          || (Math.Abs(this.StartPositionMouseRelativeToVisualHost.Y - mousePositionRelativeToVisualHost.Y) >= 12d))
        {
          this.IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed = true;
          Mouse.Capture(visualHostBase);
        }
      }

      return result;
    }

    public override bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      // A release after a plain click leaves the action open for the second click.
      if ((this.WorkingMode == WorkingModeKind.Active) && this.IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed)
      {
        this.EndAction(visualHostBase);
      }

      return base.OnPreviewMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs);
    }
  }
}
