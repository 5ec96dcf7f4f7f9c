/*
 * Base for tools that take a start point and an end point, showing a temporary grasper in between.
 * The first click while Idle or Finalized records the mouse position in host pixels and starts the
 * action, and the next click ends it. While Active, mouse moves add a temporary grasper at the
 * unvalidated virtual cell and detect a drag once the mouse travels past the system drag distance
 * with the left button held. On left button up an Active action ends when the current Cd area view
 * model is click-move or when such a drag was detected, so press, drag and release also finish the
 * action. Reset clears the drag flag and the recorded start point.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option.DrawingTool;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    public abstract class TwoPointsTemporaryGrasperDrawingToolBase : DrawingToolNdAreaBase
    {
        protected TwoPointsTemporaryGrasperDrawingToolBase(DrawingViewViewModelBase drawingViewViewModelBase,
                                                           IDrawingNdAreaBaseViewModel drawingNdAreaBusinessViewModel,
                                                           Cursor cursor = null)
            : base(drawingViewViewModelBase,
                   drawingNdAreaBusinessViewModel,
                   cursor)
        { }

        /// <summary>
        /// Mouse position in host pixels at the start click; drag distances are measured from it.
        /// </summary>
        internal Point StartPositionMouseRelativeToVisualHost { get; set; }

        #region Drag and Drop of DrawingToolOfSameType

        /// <summary>
        /// Set during a mouse move once a drag is detected; read on left button up to end the
        /// action.
        /// </summary>
        private bool IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed { get; set; }

        #endregion //Drag and Drop of DrawingToolOfSameType

        #region Publics

        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase,
            object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            #region reset

            // Cleared on each press, so a drag from an earlier press cannot end the new action on
            // button up.
            IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed = false;

            #endregion //reset

            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
                return true;

            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
                return false;

            var rowColumnIndexPosition = GetActionedRowColumnIndexWithHotspot();
            if (WorkingMode == WorkingModeKind.Idle ||
                WorkingMode == WorkingModeKind.Finalized)
            {
                // Recorded before StartAction so that later moves measure from the pixel where
                // this action began.
                StartPositionMouseRelativeToVisualHost = Mouse.GetPosition(visualHostBase);
                return StartAction(visualHostBase, rowColumnIndexPosition);
            }

            rowColumnIndexPosition = GetActionedRowColumnIndexWithoutHotspot();
            // The second click ends the action at the clicked cell without the hotspot offset.
            return EndAction(visualHostBase, mouseButtonEventArgs, rowColumnIndexPosition);
        }

        public override bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var rowColumnIndex = GetActionedRowColumnIndexWithoutHotspot();

            if (WorkingMode == WorkingModeKind.Active)
            {
                // Click-move Cd area view models end the action on release, without any drag.
                if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingCdAreaViewModel is IDrawingCdAreaClickMoveViewModel)
                    EndAction(visualHostBase, mouseButtonEventArgs, rowColumnIndex);
            }

            #region Issue 0064528 / 35598: Drawing tool Insert Sign (=line) doesn't work any more

            // After a detected drag the release ends the action, so no further confirmation
            // follows the drag.
            if (WorkingMode == WorkingModeKind.Active && IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed)
            {
                // Drag & Drop operation (=left mouse down+mouse down move+left mouse up) detected:
                // - finish drawing tool action
                // - after finishing first drawing tool action new grasper will be set (because we are in drawing tool mode):
                // - apply procedure will be done during finishing:
                //  -> that would say that ConfirmGrasper will be called twice: for Left mouse down+mouse down move and a second time on left mouse up.
                //  -> on right mouse up a third attempt is done to bring it to the end from GenericNdAreaForm to DrawingToolControllerViewModel to DrawingToolSuspendInsert
                //  -> finish drawing tool operation makes it necessary to stop also the drag & drop operation to prevent additional confirmations
                // Finishing the first drawing tool action while complete drag and drop doesn't work correctly.
                EndAction(visualHostBase, mouseButtonEventArgs, rowColumnIndex);
            }

            #endregion Issue 0064528 / 35598

            return base.OnPreviewMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs);
        }

        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase,
            object sender, MouseEventArgs mouseEventArgs)
        {
            var retValue = base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);

            var isDesignFilterTheActiveState = DrawingViewViewModelBase is DesignViewViewModel &&
                                               ((DesignViewViewModel)DrawingViewViewModelBase).DesignStateData.DesignFilterState == DrawingBusinessNdAreaViewModel.CurrentActiveStateData;

            if (WorkingMode == WorkingModeKind.Active &&
               (DrawingViewViewModelBase.StateData == DrawingBusinessNdAreaViewModel.CurrentActiveStateData || isDesignFilterTheActiveState))
            {
                #region Drag and Drop of DrawingToolsOfSameType

                var mousePositionRelativeToVisualHost = Mouse.GetPosition(visualHostBase);
                // Trace: a start at (100,50) and a mouse at (103,58) give 3 horizontally and 8
                // vertically; with both thresholds at 4, the vertical move alone counts as a drag.
                var horizontalSpaceMouseMoved = Math.Abs(StartPositionMouseRelativeToVisualHost.X - mousePositionRelativeToVisualHost.X);
                var verticalSpaceMouseMoved = Math.Abs(StartPositionMouseRelativeToVisualHost.Y - mousePositionRelativeToVisualHost.Y);
                // Only while nothing holds the capture, so the flag and the capture are set once
                // per press; after Capture the condition is false.
                if (Mouse.Captured == null && mouseEventArgs.LeftButton == MouseButtonState.Pressed)
                {
                    if (horizontalSpaceMouseMoved >= SystemParameters.MinimumHorizontalDragDistance ||
                        verticalSpaceMouseMoved >= SystemParameters.MinimumVerticalDragDistance)
                    {
                        // prevent high sensibility of drag and drop operation
                        if (DrawingViewViewModelBase.IsMouseOverNdArea)
                        {
                            IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed = true;
                            // Captures the mouse to the host, so its mouse events go to that host
                            // until the capture is released.
                            Mouse.Capture(visualHostBase);
                        }
                    }
                }

                #endregion Drag and Drop of DrawingToolsOfSameType

                // The unvalidated virtual cell is used, so the temporary grasper follows the mouse
                // on every qualifying move, drag or not, and the move counts as handled.
                var rowColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
                DrawingBusinessNdAreaViewModel.AddTemporaryGrasper(ref rowColumnIndex);
                return true;
            }

            return retValue;
        }

        #endregion Publics

        /// <summary>
        /// The base reset runs first, then the drag flag and the recorded pixel position are
        /// cleared.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();

            IsMouseMoveRangeExceedsWhileLeftMouseButtonPressed = false;
            StartPositionMouseRelativeToVisualHost = new Point();
        }
    }
}
