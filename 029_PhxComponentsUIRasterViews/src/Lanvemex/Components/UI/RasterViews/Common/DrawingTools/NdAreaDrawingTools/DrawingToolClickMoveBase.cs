/*
 * Base for needle-area tools whose shape follows the mouse. While the tool is Active, and the view
 * holds the state the drawing belongs to, each mouse move places a temporary grasper at the mouse
 * cell.
 */
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using System.Windows.Input;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
  public abstract class DrawingToolClickMoveBase : DrawingToolEndActionWithLeftButtonUpBase
  {
    protected DrawingToolClickMoveBase(DrawingViewViewModelBase drawingViewViewModelBase, IDrawingNdAreaBaseViewModel drawingNdAreaBusinessViewModel, Cursor cursor = null)
      : base(drawingViewViewModelBase, drawingNdAreaBusinessViewModel, cursor)
    {
    }

    public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
    {
      var result = base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);

      // True when a design view's filter state is the drawing's active state. This lets the
      // grasper follow the mouse in a design view whose own StateData differs.
      var drawingViewStateSelected = (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel)
        && (designViewViewModel.DesignStateData.DesignFilterState == this.DrawingBusinessNdAreaViewModel.CurrentActiveStateData);

      if ((this.WorkingMode == WorkingModeKind.Active)
        && ((this.DrawingViewViewModelBase.StateData == this.DrawingBusinessNdAreaViewModel.CurrentActiveStateData)
            || drawingViewStateSelected))
      {
        var virtualRowColumnIndex = this.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_Validated;
        // The validated virtual row/column index goes to the globally active needle-area view
        // model, not to this tool's own. True marks the move as handled; in any other case the
        // base result passes through.
        this.DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.AddTemporaryGrasper(ref virtualRowColumnIndex);
        return true;
      }
      else
      {
        return result;
      }
    }
  }
}
