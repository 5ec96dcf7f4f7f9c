/*
 * Needle-area tool that deletes rows. A click over the needle-bar area, or over the needle search
 * area of a CaMa view, does not start it.
 */
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using System.Windows.Input;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
  public class DrawingToolDeleteRows : DrawingToolClickMoveBase
  {
    public DrawingToolDeleteRows(DrawingViewViewModelBase drawingViewViewModelBase)
      : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaDeleteRowsViewModel, Resources.Cursors.CursorResources.DeleteRows)
    {
    }

    internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
    {
      if (this.DrawingViewViewModelBase.IsMouseOverNdBarArea == true)
      {
        return false;
      }

      // Only a CaMaViewViewModel is tested for the search area; other view types skip this check.
      var camaDrawingViewViewModelBase = this.DrawingViewViewModelBase as CaMaViewViewModel;
      if ((camaDrawingViewViewModelBase != null) && camaDrawingViewViewModelBase.IsMouseOverNdSearchArea)
      {
        return false;
      }

      // A previous deletion still in Finalized mode is applied before the new action begins.
      if (this.WorkingMode == WorkingModeKind.Finalized)
      {
        this.CallHitPointApply();
      }

      this.StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, false);
      return true;
    }
  }
}
