/*
 * Needle-area tool that deletes columns. It starts on a click outside the Cd area, and only while
 * a raster image is loaded.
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
  public class DrawingToolDeleteColumns : DrawingToolClickMoveBase
  {
    public DrawingToolDeleteColumns(DrawingViewViewModelBase drawingViewViewModelBase)
      : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaDeleteNeedlesViewModel, Resources.Cursors.CursorResources.DeleteColumns)
    {
    }

    protected IDrawingNdAreaDeleteNeedlesViewModel DrawingBusinessDeleteNeedlesViewModel => (IDrawingNdAreaDeleteNeedlesViewModel)this.DrawingBusinessViewModel;

    internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
    {
      if (this.DrawingViewViewModelBase.IsMouseOverCdArea)
      {
        return false;
      }

      if (this.DrawingViewViewModelBase.RasterImage == null)
      {
        return false;
      }

      // Copied at every start, so the value always comes from the current raster image rather than
      // from an earlier action.
      this.DrawingBusinessDeleteNeedlesViewModel.HorizontalStateOffset = this.DrawingViewViewModelBase.RasterImage.HorizontalStateOffset;

      // A previous deletion still in Finalized mode is applied before the new action starts.
      if (this.WorkingMode == WorkingModeKind.Finalized)
      {
        this.CallHitPointApply();
      }

      // A started action always returns true. Each early exit returns false with nothing changed.
      this.StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, false);
      return true;
    }
  }
}
