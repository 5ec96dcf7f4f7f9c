/*
 * Column-deletion tool that refuses to start while the design filter state is folded or collapsed,
 * and shows a translated error when it refuses. In every other case it defers to the plain
 * column-deletion start.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.ViewModels;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
  public class DrawingToolDeleteColumnsKw : DrawingToolDeleteColumns
  {
    public DrawingToolDeleteColumnsKw(DrawingViewViewModelBase drawingViewViewModelBase, DrawingKwPropertiesViewModel drawingKwPropertiesViewModel)
      : base(drawingViewViewModelBase)
    {
      this.DrawingKwPropertiesViewModel = drawingKwPropertiesViewModel;
    }

    public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel { get; set; }

    internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
    {
      if (this.DrawingViewViewModelBase.StateData is IDesignStateData designStateData)
      {
        var designFilterState = designStateData.DesignFilterState;

        // The mask test is true if IsFolded or IsCollapsed is set, alone or together. A view whose
        // StateData is not IDesignStateData, or that has no filter state, skips the check.
        if ((designFilterState != null) &&
          ((designFilterState.DesignFilterStateKind & (DesignFilterStateKind.IsFolded | DesignFilterStateKind.IsCollapsed)) != 0))
        {
          // The error is set and false is returned, so the base checks and the Finalized apply
          // never run.
          this.DrawingViewViewModelBase.ErrorMessage = this.DrawingViewViewModelBase.Translation["RasterView_Error_Message_NoSizeChangeWhenFoldedInOrCollapsed"].ToString();
          return false;
        }
      }
      return base.StartAction(visualHostBase, startPositionRowColumnIndex, isExternalTriggeringAllowed);
    }
  }
}
