/*
 * Base for tools that mark a column range in the needle-bar area. StartAction checks the mouse
 * position and the active needle-area tool, applies pending results, and records where the press
 * happened. It then makes the tool Active with a start grasper. Mouse moves set a move grasper,
 * and EndAction sets the end grasper, applies the hit point and resets. Each position comes from
 * GetActionedDrawingPositionOfNdBarArea, which subclasses override to pick the column. Subclasses
 * decide which mouse events call StartAction and EndAction.
 */
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using System.Windows.Input;
using Phx.Components.Native.Drawing;
using Phx.Components.Native;
using Phx.Extensions.UI;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using System.Windows;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.BasicControls.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdBarAreaDrawingTools
{
  public class DrawingToolNdBarAreaBase : DrawingToolBase
  {
    public DrawingToolNdBarAreaBase(DrawingViewViewModelBase drawingViewViewModelBase, IDrawingNdBarAreaBaseViewModel drawingNdBarAreaBusinessViewModel, Cursor cursor = null)
      : base(drawingViewViewModelBase, drawingNdBarAreaBusinessViewModel, cursor)
    {
    }

    internal IDrawingNdBarAreaBaseViewModel DrawingBusinessNdBarAreaViewModel => (IDrawingNdBarAreaBaseViewModel)this.DrawingBusinessViewModel;
    /// <summary>
    /// Column where the action began. Reset sets it back to 0.
    /// </summary>
    public int StartPositionColumnIndex { get; set; }

    /// <summary>
    /// Set by the click-click subclass once a drag with the button held passes its pixel threshold.
    /// Reset clears it.
    /// </summary>
    internal bool IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed { get; set; }

    /// <summary>
    /// Mouse point taken at start, in host coordinates, from which that drag distance is measured.
    /// </summary>
    internal System.Windows.Point StartPositionMouseRelativeToVisualHost { get; set; }

    public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
    {
      // Without a column data kind the mouse is not over a column, so nothing moves and the event
      // stays unhandled.
      if (!this.DrawingViewViewModelBase.CurrentMouseColumnDataKind.HasValue)
      {
          return false;
        }

      var drawingViewStateSelected = (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel)
        && (designViewViewModel.DesignStateData.DesignFilterState == this.DrawingBusinessNdBarAreaViewModel.CurrentActiveStateData);

     // The move grasper follows the mouse only while Active, and only in the view holding the
     // drawing's active state or in a design view whose filter state is that state.
     if ((this.WorkingMode == WorkingModeKind.Active)
       && ((this.DrawingViewViewModelBase.StateData == this.DrawingBusinessNdBarAreaViewModel.CurrentActiveStateData)
           || drawingViewStateSelected))
      {
        var positionOfNdBarArea = this.GetActionedDrawingPositionOfNdBarArea();
        this.DrawingBusinessNdBarAreaViewModel.SetMoveGrasper(positionOfNdBarArea);
        return true;
      }

      return false;
    }

    internal bool EndAction(VisualHostBase visualHostBase)
    {
      // EndAction returns false and changes nothing in three cases: the mouse is off a column, the
      // tool is Idle, or the global drawing attributes do not allow drawing.
      if (!this.DrawingViewViewModelBase.CurrentMouseColumnDataKind.HasValue)
      {
        return false;
      }

      if (this.WorkingMode == WorkingModeKind.Idle)
      {
        return false;
      }

      if (!this.IsDrawingAttributesOfGlobalStatusValidForDrawing(visualHostBase))
      {
        return false;
      }

      var positionOfNdBarArea = this.GetActionedDrawingPositionOfNdBarArea();
      this.DrawingBusinessNdBarAreaViewModel.SetEndGrasper(positionOfNdBarArea);
      // The end grasper is set before CallHitPointApply, so the apply sees both ends. Reset then
      // clears this tool's fields and its view model.
      this.CallHitPointApply();
      this.Reset();
      return true;
    }

    internal override void Reset()
    {
      this.StartPositionColumnIndex = 0;
      this.IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed = false;
      this.DrawingBusinessNdBarAreaViewModel.Reset();
    }

    internal virtual bool StartAction(VisualHostBase visualHostBase)
    {
      if (this.DrawingViewViewModelBase == null)
      {
        return false;
      }

      if (this.DrawingViewViewModelBase.IsMouseOverNdBarArea == false)
      {
        return false;
      }

      if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
      {
        return false;
      }

      // The active needle-area tool has its Finalized result applied, and from here on it is reset
      // in every case.
      if (this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.WorkingMode == WorkingModeKind.Finalized)
      {
        this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.CallHitPointApply();
      }

      this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.Reset();
      // With delete-rows or insert-rows active, the bar action does not start, even though that
      // tool has already been applied and reset above.
      if ((this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolDeleteRows)
        || (this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolInsertRows))
      {
        return false;
      }

      if (this.WorkingMode == WorkingModeKind.Finalized)
      {
        this.CallHitPointApply();
      }

      if (!this.IsDrawingAttributesOfGlobalStatusValidForDrawing(visualHostBase))
      {
        return false;
      }

      // Kept in host coordinates for the click-click drag threshold.
      this.StartPositionMouseRelativeToVisualHost = Mouse.GetPosition(visualHostBase);
      var positionOfNdBarArea = this.GetActionedDrawingPositionOfNdBarArea();
      this.StartActionOf3rdPartyComponents(visualHostBase, positionOfNdBarArea);
      return true;
    }

    protected virtual PositionOfNdBarArea GetActionedDrawingPositionOfNdBarArea()
    {
      // The default uses the validated mouse column. The Kw subclasses override this to use a
      // matching Kw layer column instead.
      var xColumnIndex = this.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.X;
      return this.CreateActionedDrawingPositionOfNdBarAreaByVirtualColumnIndex(xColumnIndex);
    }

    protected PositionOfNdBarArea CreateActionedDrawingPositionOfNdBarAreaByVirtualColumnIndex(int virtualColumnIndex)
    {
      var columnDataKind = this.DrawingViewViewModelBase.CurrentMouseColumnDataKind;
      // Over the needle area the kind is forced to NeedleData, so a position is produced even when
      // the mouse column kind is empty there.
      if (this.DrawingViewViewModelBase.IsMouseOverNdArea)
      {
        columnDataKind = RasterImageColumnDataKind.NeedleData;
      }

      // When any kind is known, Y is set to NeedleData. When none is known, the type's default
      // value is returned.
      if (columnDataKind.HasValue)
      {
        return new PositionOfNdBarArea()
        {
          X = virtualColumnIndex,
          Y = RasterImageColumnDataKind.NeedleData
        };
      }
      else
      {
        return default;
      }
    }

    private void StartActionOf3rdPartyComponents(VisualHostBase visualHostBase, PositionOfNdBarArea startPositionOfNdBarArea)
    {
      // The order matters: the start column is stored and the old graspers are cleared first. The
      // global active state and filter come from the host's raster image. Only then does the tool
      // become Active and receive its start grasper.
      this.StartPositionColumnIndex = startPositionOfNdBarArea.X;
      this.DrawingViewViewModelBase.ClearErrorMessage();
      this.HandleClearStateDataSelectionBeforeStartAction();
      this.CurrentActionedVisualHost = visualHostBase;
      this.DrawingBusinessNdBarAreaViewModel.ResetAllGraspers();
      if ((this.DrawingViewViewModelBase != null) && (visualHostBase is DrawingViewVisualHostBase drawingViewVisualHostBase))
      {
        this.DrawingViewViewModelBase.SetGlobalStatusCurrentActiveDrawingStateAndFilter(drawingViewVisualHostBase.RasterImage.Filter, false);
        this.DrawingViewViewModelBase.UpdateViewDependentPropertiesOfDrawingTool();
      }

      this.WorkingMode = WorkingModeKind.Active;
      if (this.DrawingViewViewModelBase != null)
      {
        this.DrawingBusinessNdBarAreaViewModel.SetStartGrasper(startPositionOfNdBarArea);
      }
    }
  }
}
