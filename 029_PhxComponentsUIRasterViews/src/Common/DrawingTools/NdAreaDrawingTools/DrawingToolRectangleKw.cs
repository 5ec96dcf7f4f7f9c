/*
 * Rectangle drawing tool that keeps the drawn element on positions whose knitting layer matches
 * the layer pair stored in DrawingKwPropertiesViewModel as
 * KwLayerInfoOfFirstPositionOfDrawingElement. When that layer info is present, the start position,
 * the first grasper and whole-area drags are snapped to matching positions. When it is absent, the
 * base rectangle behaviour is used. A left-button press records the press position and clears
 * DeltaAccumulateForKw. Later mouse moves measure from that press position, so the press handler
 * must run before any drag is processed.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Utilities;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Helpers.HotSpots;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;
using Phx.Extensions;
using Phx.Extensions.UI;
using System.Linq;
using System.Windows.Input;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    /// <summary>
    /// Rectangle tool whose positioning depends on the knitting layer info kept in
    /// DrawingKwPropertiesViewModel.
    /// </summary>
    public class DrawingToolRectangleKw : DrawingToolRectangle
    {
        #region Fields

        /// <summary>
        /// Last mouse position read while dragging the bounding rectangle without layer info; each
        /// move applies only the step since this value. The layer-matching branch declares a local
        /// of the same name instead.
        /// </summary>
        private Position<int> currentPositionRowColumnIndex;

        #endregion Fields

        #region Constructor / Destructor

        /// <summary>
        /// The properties view model is shared state that supplies the layer info, the accumulated
        /// drag delta and the layer-matched mouse positions used by every override here.
        /// </summary>
        public DrawingToolRectangleKw(DrawingViewViewModelBase drawingViewViewModelBase, DrawingKwPropertiesViewModel drawingKwPropertiesViewModel) : base(drawingViewViewModelBase)
        {
            DrawingKwPropertiesViewModel = drawingKwPropertiesViewModel;
        }

        #endregion


        #region Public Properties
        /// <summary>
        /// May be replaced after construction, and every method reads it at call time.
        /// </summary>
        public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel { get; set; } 

        #endregion Public Properties

        #region Public Methos (override)


        /// <summary>
        /// Chooses the start position before the base rectangle logic runs, so the element begins
        /// on a matching layer position.
        /// </summary>
        internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
        {
            // For external triggering, or after a repetition element was resized, the given
            // position is snapped toward the bottom-left onto a position whose layers match the
            // stored info in the working state.
            if (isExternalTriggeringAllowed || DrawingViewViewModelBase.DrawingToolsControllerViewModel.RepetitionModeControllerViewModel.HasRepetitionElementBeenResizedBefore)
            {
                startPositionRowColumnIndex = DrawingKwPropertiesViewModel.GetMatchingKwLayerPositionToLeftBottom(DrawingKwPropertiesViewModel.KwLayerInfoOfFirstPositionOfDrawingElement, DrawingViewViewModelBase.DrawingWorkingState, startPositionRowColumnIndex);
            }
            else
            {
                // For an ordinary click the passed position is ignored, and the mouse position
                // with hotspot is used instead, matched to the layer when layer info exists.
                startPositionRowColumnIndex = GetMatchingKwLayerActionedRowColumnIndexWithHotspot();
            }           

            return base.StartAction(visualHostBase, startPositionRowColumnIndex, isExternalTriggeringAllowed);
        }


        /// <summary>
        /// Prepares the drag state that HandleVisualUnderMouseMoveAction relies on.
        /// </summary>
        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // The press position is the reference for later move deltas. The layer-matching drag
            // never updates it, so its deltas count from this press.
            DrawingToolLastActionedMousePositionRowColumnIndex = visualHostBase.CurrentMousePositionInVirtualRowColumnIndex_Validated;
            // Clears the steps already applied by an earlier drag, so the new drag's totals start
            // at zero.
            DrawingKwPropertiesViewModel.DeltaAccumulateForKw = Position<int>.Empty;
            // The matched press position is only meaningful with layer info; without it Empty is
            // stored.
            if (DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement)
            {
                DrawingKwPropertiesViewModel.DrawingToolMatchingKwLayerLastActionedMousePositionRowColumnIndex = DrawingKwPropertiesViewModel.MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated;
            }
            else
            {
                DrawingKwPropertiesViewModel.DrawingToolMatchingKwLayerLastActionedMousePositionRowColumnIndex = Position<int>.Empty;
            }
            return base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs);
        }


        #endregion Public Methos (override)

        #region Protected Methods

        /// <summary>
        /// Returns the layer-matched mouse position with hotspot when layer info exists, otherwise
        /// the plain hotspot position from the base tool.
        /// </summary>
        protected Position<int> GetMatchingKwLayerActionedRowColumnIndexWithHotspot()
        {
            if (DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement)
            {
                return DrawingKwPropertiesViewModel.MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot;
            }
            return GetActionedRowColumnIndexWithHotspot();
        }

        /// <summary>
        /// Handles the visual under mouse move action.
        /// </summary>
        /// <param name="visualHostBase">The visual host base.</param>
        /// <returns></returns>
        protected override bool HandleVisualUnderMouseMoveAction(VisualHostBase visualHostBase)
        {
            // A grasper under the mouse resizes through DrawGrasper and takes priority over moving
            // the whole area.
            if (visualHostBase.DrawingVisualUnderMouse is GrasperVisualBase grasperVisualBase)
            {
                DrawGrasper(grasperVisualBase.GrasperModel.IndexInSourceArray, visualHostBase);
                return true;
            }
            else if (visualHostBase.DrawingVisualUnderMouse is HitPointsBoundingRectVisualBase)
            {
                // With layer info the area moves in steps between matching positions, so it can
                // lag behind the mouse until the next matching position is reached.
                if (DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement)
                {
                    // Grasper 0 is the reference point for the step; with no graspers nothing
                    // moves, but the mouse is still captured.
                    if (DrawingBusinessNdAreaViewModel.Graspers.Any())
                    {
                        // MousePos
                        Position<int> currentPositionRowColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

                        // Mouse
                        Position<int> deltaFromMouseToMousePos = currentPositionRowColumnIndex.Subtract(DrawingToolLastActionedMousePositionRowColumnIndex);

                        // Matching
                        Position<int> deltaLeftTopToMathinMousePosAccumulate = deltaFromMouseToMousePos.Subtract(DrawingKwPropertiesViewModel.DeltaAccumulateForKw);

                        // The remaining delta is the total delta since the press minus the steps
                        // already applied. Example: press at (10,5), mouse at (13,5), accumulated
                        // (0,0) gives (3,0); grasper 0 at (20,8) gives a candidate of (23,8).
                        if (deltaLeftTopToMathinMousePosAccumulate.X != 0 || deltaLeftTopToMathinMousePosAccumulate.Y != 0)
                        {
                            Position<int> currentMatchingPositionRowColumnIndex = DrawingBusinessNdAreaViewModel.Graspers[0];
                            Position<int> currentMatchingPositionRowColumnIndex_NotValidated = new Position<int>(currentMatchingPositionRowColumnIndex.X + deltaLeftTopToMathinMousePosAccumulate.X, currentMatchingPositionRowColumnIndex.Y + deltaLeftTopToMathinMousePosAccumulate.Y);


                            // The direction comes from the total delta since the press, not from
                            // the remaining delta.
                            bool isMovingLeft = (deltaFromMouseToMousePos.X < 0);
                            bool isMovingTop = (deltaFromMouseToMousePos.Y < 0);


                            // If this returns (24,8) for the candidate (23,8), the step is (24,8)
                            // minus (20,8), which is (4,0). The area moves by 4 and the
                            // accumulated delta becomes (4,0). A later mouse at (14,5) then leaves
                            // a remaining delta of zero, and nothing moves.
                            Position<int> nextStepOfMovementLeftTopMatching = DrawingKwPropertiesViewModel.GetNextKwLayerMatchingPosition(DrawingKwPropertiesViewModel.KwLayerInfoOfFirstPositionOfDrawingElement, DrawingViewViewModelBase.DrawingWorkingState, currentMatchingPositionRowColumnIndex_NotValidated, isMovingLeft, isMovingTop);
                            Position<int> nextStepOfMovementLeftTopMatching_NotValidated = nextStepOfMovementLeftTopMatching.Subtract(currentMatchingPositionRowColumnIndex);

                            // Moves the hit spans and all graspers by the snapped step, not by the
                            // raw mouse delta.
                            DrawingBusinessNdAreaViewModel.MoveHitSpansAndGraspers(nextStepOfMovementLeftTopMatching_NotValidated.X, nextStepOfMovementLeftTopMatching_NotValidated.Y);

                            // Recording the applied step stops the same mouse offset from being
                            // applied again on the next move event.
                            DrawingKwPropertiesViewModel.DeltaAccumulateForKw = DrawingKwPropertiesViewModel.DeltaAccumulateForKw.Addition(nextStepOfMovementLeftTopMatching_NotValidated);
                        }
                    }
                }
                else
                {
                    // Without layer info the area follows the mouse directly, step by step.
                    currentPositionRowColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

                    Position<int> deltaFromCurrPositionToLast = currentPositionRowColumnIndex.Subtract(DrawingToolLastActionedMousePositionRowColumnIndex);

                    // Updating the reference first means the next event only applies the movement
                    // since this one.
                    DrawingToolLastActionedMousePositionRowColumnIndex = currentPositionRowColumnIndex;

                    DrawingBusinessNdAreaViewModel.MoveHitSpansAndGraspers(deltaFromCurrPositionToLast.X, deltaFromCurrPositionToLast.Y);
                }

                // Captures the mouse so the drag keeps receiving events when the cursor leaves the
                // host.
                Mouse.Capture(visualHostBase);

                return true;
            }

            // Nothing draggable is under the mouse, so the caller keeps its own handling.
            return false;
        }


        /// <summary>
        /// Checks whether a candidate first position lies on the stored layer pair. Positions
        /// outside the needle and row range, and any position when no layer info exists, are
        /// accepted.
        /// </summary>
        private bool IsOkWhenFirstPositionIsKnittingPositionKw(IStateDataBase checkState, Position<int> movedP1)
        {
            bool rtn = false;

            // Negative values and values at or above NrOfNeedles or NrOfRows count as outside the
            // range.
            if (movedP1.X < 0 || movedP1.Y < 0 || movedP1.X >= checkState.NrOfNeedles || movedP1.Y >= checkState.NrOfRows || (DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement == false))
            {
                return true;
            }

            IColumnData stateColumn = checkState.GetColumnByIndex(movedP1.X);
            // The row layer comes from the row's KwLayer control data, and the column layer from
            // the column's ColumnKwLayer control data.
            KwLayer? stateRowKwLayer = checkState.GetRowByIndex(movedP1.Y)?.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
            KwLayer? stateColumnKwLayer = stateColumn?.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;

            if (stateRowKwLayer.HasValue && stateColumnKwLayer.HasValue)
            {
                // The stored info's X is compared with the column layer and its Y with the row
                // layer. Both must match, and both must be present.
                if (DrawingKwPropertiesViewModel.KwLayerInfoOfFirstPositionOfDrawingElement.X == stateColumnKwLayer.Value && DrawingKwPropertiesViewModel.KwLayerInfoOfFirstPositionOfDrawingElement.Y == stateRowKwLayer.Value)
                {
                    rtn = true;
                }
            }

            return rtn;
        }

        /// <summary>
        /// Moves the grasper at grasperIndex to the mouse position, starts grasper movement and
        /// captures the mouse.
        /// </summary>
        private void DrawGrasper(int grasperIndex, VisualHostBase visualHostBase)
        {
            // In a design view the Y density scale factor is refreshed before the grasper is
            // moved.
            DesignViewViewModel designViewViewModel = DrawingViewViewModelBase as DesignViewViewModel;
            if (designViewViewModel != null)
            {
                designViewViewModel.RefreshDrawingBusinessScaleFactorYDensity();
            }

            // Only grasper 0 with layer info is snapped to the matched mouse position.
            if (grasperIndex == 0 && DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement)
            {
                Position<int> currentMatchingPositionRowColumnIndex_NotValidated = DrawingKwPropertiesViewModel.MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated;
                IStateDataBase checkState = DrawingViewViewModelBase.DrawingWorkingState;
                // If the matched position fails the layer check, the grasper stays put and grasper
                // movement is not activated.
                if (IsOkWhenFirstPositionIsKnittingPositionKw(checkState, currentMatchingPositionRowColumnIndex_NotValidated))
                {
                    DrawingBusinessNdAreaViewModel.MoveGrasper(grasperIndex, ref currentMatchingPositionRowColumnIndex_NotValidated);
                    IsMovingGrasperActive = true;
                    Mouse.Capture(visualHostBase);
                }
            }
            else
            {
                // All other graspers, and grasper 0 without layer info, follow the unmatched mouse
                // position.
                Position<int> currentPositionRowColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
                DrawingBusinessNdAreaViewModel.MoveGrasper(grasperIndex, ref currentPositionRowColumnIndex);
                IsMovingGrasperActive = true;
                Mouse.Capture(visualHostBase);
            }
        }
        #endregion Protected Methods
    }
}
