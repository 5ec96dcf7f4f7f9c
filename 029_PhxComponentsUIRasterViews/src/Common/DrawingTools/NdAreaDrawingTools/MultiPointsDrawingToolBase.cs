/*
 * Base for tools that set any number of points with clicks. A click while Idle or Finalized starts
 * an action at the clicked cell with the hotspot offset, later single clicks add a grasper through
 * NextAction, and a double click ends the action. While Active, mouse moves add a temporary
 * grasper at the cell under the mouse, but only when the view's state data is the business view
 * model's active state or, in a design view, its design filter state.
 */
using System.Windows.Input;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option.DrawingTool;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    public abstract class MultiPointsDrawingToolBase : DrawingToolNdAreaBase
    {
        protected MultiPointsDrawingToolBase(DrawingViewViewModelBase drawingViewViewModelBase,
                                             IDrawingNdAreaBaseViewModel drawingNdAreaBusinessViewModel,
                                             Cursor cursor = null)
            : base(drawingViewViewModelBase,
                   drawingNdAreaBusinessViewModel,
                   cursor)
        { }


        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
                return true;

            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
                return false;

            var rowColumnIndexPosition = GetActionedRowColumnIndexWithHotspot();
            // Polyline, Polygon
            if (WorkingMode == WorkingModeKind.Idle ||
                WorkingMode == WorkingModeKind.Finalized)
                return StartAction(visualHostBase, rowColumnIndexPosition);

            rowColumnIndexPosition = GetActionedRowColumnIndexWithoutHotspot();
            // The first click of a double click arrives with ClickCount 1 and adds a grasper; the
            // second arrives with ClickCount 2 and ends the action at the same cell.
            if (mouseButtonEventArgs.ClickCount == 2)   //is double click while drawing tool is working?
                return EndAction(visualHostBase, mouseButtonEventArgs, rowColumnIndexPosition);

            return NextAction(rowColumnIndexPosition);
        }

        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            var retValue = base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);

            // In a design view, the design filter state also counts as the active state for
            // showing the temporary grasper.
            var isDesignFilterTheActiveState = DrawingViewViewModelBase is DesignViewViewModel &&
                                               ((DesignViewViewModel)DrawingViewViewModelBase).DesignStateData.DesignFilterState == DrawingBusinessViewModel.CurrentActiveStateData;

            if (WorkingMode == WorkingModeKind.Active &&
               (DrawingViewViewModelBase.StateData == DrawingBusinessViewModel.CurrentActiveStateData || isDesignFilterTheActiveState))
            {
                var rowColumnIndex = GetActionedRowColumnIndexWithoutHotspot();
                DrawingBusinessNdAreaViewModel.AddTemporaryGrasper(ref rowColumnIndex);
                return true;
            }

            return retValue;
        }

        /// <summary>
        /// Virtual so that derived tools can change what a middle click does; the position is
        /// passed by ref to AddGrasper, so the view model may change the local copy, and the click
        /// always counts as handled.
        /// </summary>
        internal virtual bool NextAction(Phx.Components.Data.Position<int> needlePosition)
        {
            DrawingBusinessNdAreaViewModel.AddGrasper(ref needlePosition);
            return true;
        }
    }
}
