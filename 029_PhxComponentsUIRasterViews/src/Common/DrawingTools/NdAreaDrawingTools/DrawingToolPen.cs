/*
 * Freehand pen tool: a left button press starts the action at the hotspot-corrected mouse position
 * and captures the mouse. Each mouse move while Active appends another grasper, so the stroke is
 * the sequence of points passed over. Ending the stroke is left to the base class.
 */
namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    using System.Windows.Input;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.ImageControlData;

    using Phx.Components.Native.Drawing;
    using Phx.Components.UI.RasterViews.ViewModels;
    using Phx.Components.UI.RasterViews.Common.VisualHosts;
    using Phx.Components.UI.RasterViews.Common.Helpers;
    using static Phx.Components.ViewModelFactory.ViewModel;

    public class DrawingToolPen : DrawingToolEndActionWithLeftButtonUpBase
    {
        public DrawingToolPen(DrawingViewViewModelBase drawingViewViewModelBase)
        : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaPencilViewModel, Cursors.Cross)
        {
        }

        /// <summary>
        /// The base handling runs first so that cursor and drag logic still happen; its result is
        /// used only when the tool is not Active.
        /// </summary>
        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            bool doCompletelyHandleMouseEvent = base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);

            if (this.WorkingMode == WorkingModeKind.Active)
            {
                Position<int> rowColumnIndex = this.GetActionedRowColumnIndexWithHotspot();
                // Every move while Active adds a point, and the event counts as fully handled.
                this.DrawingBusinessNdAreaViewModel.AddGrasper(ref rowColumnIndex);
                return true;
            }
            else
            {
                return doCompletelyHandleMouseEvent;
            }
        }

        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Some visuals under the mouse forbid starting; the press is then left to others.
            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
            {
                return false;
            }

            // A new stroke starts only from a cancelled or finalized state, so a press while
            // Active does nothing here. Capture is taken before StartAction and stays taken even
            // if StartAction refuses.
            if (this.WorkingMode == WorkingModeKind.CancelStateIsActive || this.WorkingMode == WorkingModeKind.Finalized)
            {
                Position<int> rowColumnIndex = this.GetActionedRowColumnIndexWithHotspot();
                Mouse.Capture(visualHostBase);
                return this.StartAction(visualHostBase, rowColumnIndex);
            }
            else
            {
                return false; // Do not completely handle the MouseEvent in DrawingViewViewModelBase
            }
        }
    }
}
