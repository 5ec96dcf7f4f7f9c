/*
 * Sets a control data range by dragging: a left press in Idle or Finalized mode starts the action
 * and captures the mouse, moves place the moving grasper through the base, and the release ends
 * the action at the row under the mouse.
 */
using System.Windows.Input;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.CdAreaDrawingTools
{
  public class DrawingToolCdAreaClickMove : DrawingToolCdAreaBase
  {
    public DrawingToolCdAreaClickMove(DrawingViewViewModelBase drawingViewViewModelBase)
      : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingCdAreaClickMoveViewModel, Cursors.Pen)
    {
    }

    public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      if ((this.WorkingMode == WorkingModeKind.Idle) || (this.WorkingMode == WorkingModeKind.Finalized))
      {
        var result = this.StartAction(visualHostBase);
        if (result)
        {
          // Capture makes sure the button up reaches this host even when released outside it.
          Mouse.Capture(visualHostBase);
        }

        return result;
      }

      // A press while the action is already active is not handled; the release ends it.
      return false;
    }

    public override bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      return this.EndAction(visualHostBase);
    }
  }
}
