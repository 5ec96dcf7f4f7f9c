using System.Windows.Input;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.CdAreaDrawingTools
{
  /// <summary>
  /// Base for tools that set start and end graspers in the control data area, as the needle bar
  /// area tools do for columns: a position is the control data kind (column) and the row under the
  /// mouse. StartAction places the start grasper, mouse moves place the moving grasper, and
  /// EndAction places the end grasper, applies the hit point and resets.
  /// </summary>
  public class DrawingToolCdAreaBase : DrawingToolBase
  {
    public DrawingToolCdAreaBase(DrawingViewViewModelBase drawingViewViewModelBase, IDrawingCdAreaBaseViewModel drawingCdAreaBusinessViewModel, Cursor cursor = null)
      : base(drawingViewViewModelBase, drawingCdAreaBusinessViewModel, cursor)
    {
    }

    internal IDrawingCdAreaBaseViewModel DrawingBusinessCdAreaViewModel => (IDrawingCdAreaBaseViewModel)this.DrawingBusinessViewModel;

    public int StartPositionRowIndex { get; set; }

    internal bool IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed { get; set; }

    internal System.Windows.Point StartPositionMouseRelativeToVisualHost { get; set; }

    public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
    {
      // Without a control data kind under the mouse the position cannot be mapped.
      if (!this.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse.HasValue)
      {
        return false;
      }

      if ((this.WorkingMode == WorkingModeKind.Active) && this.IsActionedStateOfThisView())
      {
        this.DrawingBusinessCdAreaViewModel.SetMoveGrasper(this.GetActionedDrawingPositionOfCdArea());
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns false and keeps the action open when no control data kind is under the mouse, the
    /// tool is idle, or the global drawing attributes are invalid.
    /// </summary>
    internal bool EndAction(VisualHostBase visualHostBase)
    {
      if (!this.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse.HasValue)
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

      this.DrawingBusinessCdAreaViewModel.SetEndGrasper(this.GetActionedDrawingPositionOfCdArea());
      this.CallHitPointApply();
      this.Reset();
      return true;
    }

    internal override void Reset()
    {
      this.StartPositionRowIndex = 0;
      this.IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed = false;
      this.DrawingBusinessCdAreaViewModel.Reset();
    }

    internal virtual bool StartAction(VisualHostBase visualHostBase)
    {
      if (this.DrawingViewViewModelBase == null)
      {
        return false;
      }

      if (this.DrawingViewViewModelBase.IsMouseOverCdArea == false)
      {
        return false;
      }

      if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
      {
        return false;
      }

      // A shape still pending in the nd area tool is committed before that tool is reset.
      var currentActiveDrawingToolNdArea = this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea;
      if (currentActiveDrawingToolNdArea != null)
      {
        if (currentActiveDrawingToolNdArea.WorkingMode == WorkingModeKind.Finalized)
        {
          currentActiveDrawingToolNdArea.CallHitPointApply();
        }

        currentActiveDrawingToolNdArea.Reset();
      }

      // This tool's own pending definition is committed before a new start.
      if (this.WorkingMode == WorkingModeKind.Finalized)
      {
        this.CallHitPointApply();
      }

      if (!this.IsDrawingAttributesOfGlobalStatusValidForDrawing(visualHostBase))
      {
        return false;
      }

      this.StartPositionMouseRelativeToVisualHost = Mouse.GetPosition(visualHostBase);
      this.StartActionOf3rdPartyComponents(visualHostBase, this.GetActionedDrawingPositionOfCdArea());
      return true;
    }

    protected virtual PositionOfCdArea GetActionedDrawingPositionOfCdArea()
    {
      var yRowIndex = this.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.Y;
      return this.CreateActionedDrawingPositionOfCdAreaByVirtualRowIndex(yRowIndex);
    }

    /// <summary>
    /// X is the control data kind under the mouse and Y the row; with no kind, the default
    /// position is returned.
    /// </summary>
    protected PositionOfCdArea CreateActionedDrawingPositionOfCdAreaByVirtualRowIndex(int virtualRowIndex)
    {
      var controlDataKind = this.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse;
      if (controlDataKind.HasValue)
      {
        return new PositionOfCdArea()
        {
          X = controlDataKind.Value,
          Y = virtualRowIndex
        };
      }

      return default;
    }

    /// <summary>
    /// The tool acts for this view when the business model's active state is the view's state, or
    /// in a design view its design filter state.
    /// </summary>
    protected bool IsActionedStateOfThisView()
    {
      var drawingViewStateSelected = (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel)
        && (designViewViewModel.DesignStateData.DesignFilterState == this.DrawingBusinessCdAreaViewModel.CurrentActiveStateData);

      return (this.DrawingViewViewModelBase.StateData == this.DrawingBusinessCdAreaViewModel.CurrentActiveStateData) || drawingViewStateSelected;
    }

    private void StartActionOf3rdPartyComponents(VisualHostBase visualHostBase, PositionOfCdArea startPositionOfCdArea)
    {
      this.StartPositionRowIndex = startPositionOfCdArea.Y;
      this.DrawingViewViewModelBase.ClearErrorMessage();
      this.HandleClearStateDataSelectionBeforeStartAction();
      this.CurrentActionedVisualHost = visualHostBase;
      this.DrawingBusinessCdAreaViewModel.ResetAllGraspers();
      if (visualHostBase is DrawingViewVisualHostBase drawingViewVisualHostBase)
      {
        this.DrawingViewViewModelBase.SetGlobalStatusCurrentActiveDrawingStateAndFilter(drawingViewVisualHostBase.RasterImage.Filter, false);
        this.DrawingViewViewModelBase.UpdateViewDependentPropertiesOfDrawingTool();
      }

      // The graspers are cleared before the mode changes, so stale graspers never show with the
      // new start.
      this.WorkingMode = WorkingModeKind.Active;
      this.DrawingBusinessCdAreaViewModel.SetStartGrasper(startPositionOfCdArea);
    }
  }
}
