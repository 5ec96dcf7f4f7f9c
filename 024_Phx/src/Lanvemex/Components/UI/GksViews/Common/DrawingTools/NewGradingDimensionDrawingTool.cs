/*
 * Lets the user draw a grading dimension between two grading points of a Gks single shape, showing
 * a provisional echo while the end is chosen. StartAction saves the current grading-dimension
 * visibility and forces it on. It then builds a zero-length echo from the clicked point and adds
 * its visual to the host. RefreshDimensionEndPosition moves the echo end, and the IsHorizontal
 * setter reorients it. EndAction looks for an existing dimension between the same two points with
 * the same orientation, asks whether to replace it, and opens the new-dimensioning dialog; Reset
 * removes the echo, restores the saved visibility and clears the per-action state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.Dialogs;
using Phx.Components.UI.Dialogs.Shape.NewDimensioning;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Translation;

namespace Phx.Components.UI.GksViews.Common.DrawingTools
{
    internal class NewGradingDimensionDrawingTool : NewDimensionDrawingToolBase
    {
        /// <summary>
        /// View model behind the echo; CreateDimension creates it, and Reset cleans it up and
        /// clears it.
        /// </summary>
        private GradingDimensionViewModel echoDimensionViewModel;
        private bool isHorizontal;
        /// <summary>
        /// Visibility of grading dimensions captured by StartAction and written back by Reset once
        /// a host was actioned.
        /// </summary>
        private bool wasDimensionVisibleBeforeAction;

        public NewGradingDimensionDrawingTool(GksViewViewModelBase gksViewViewModelBase) :
            base(gksViewViewModelBase, MouseCursorResource.CopyDimension)
        { }

        internal override bool IsHorizontal
        {
            get
            {
                return isHorizontal;
            }
            set
            {
                // Equal values return early, so no cursor swap, target search or redraw happens
                // when the orientation does not change.
                if (value == isHorizontal)
                {
                    return;
                }
                isHorizontal = value;
                Cursor = isHorizontal ? MouseCursorResource.HorizontalDimensioning : MouseCursorResource.VerticalDimensioning;

                if (DrawingVisualDimensionEcho != null)
                {
                    // Targets are recomputed only while an action is running on a host, from the
                    // echo's start point and the new orientation; otherwise only the echo itself
                    // is updated.
                    if (CurrentActionedSingleShapeVisualHost != null && IsActive)
                    {
                        //reset the dimension on the grading point targets => set the dimension orientation
                        DrawingTargetsHelper.IdentifyTargetsForNewDimensionStep2(GksViewViewModelBase, echoDimensionViewModel.StartGradingPoint, value);
                    }
                    DrawingVisualDimensionEcho.SetIsHorizontal(value);
                    RefreshDimensionEcho(DrawingVisualDimensionEcho);
                }
            }
        }

        internal IGksGradingPoint StartGradingPoint { get; set; }

        internal override void RefreshDimensionEndPosition(SingleShapeVisualHostBase singleShapeVisualHost, Point mousePosition, DrawingVisualViewModeled drawingVisualTarget)
        {
            if (DrawingVisualDimensionEcho == null)
            {
                return;
            }
            // Without an echo, because no action has started, mouse movement has nothing to
            // update.
            RefreshDimensionEndPositionOfDimension(DrawingVisualDimensionEcho, singleShapeVisualHost, mousePosition, drawingVisualTarget);
        }

        internal override void Reset()
        {
            // Visibility is restored only when StartAction reached a Gks host, since only then was
            // it overwritten.
            if (CurrentActionedSingleShapeVisualHost != null)
            {
                if (CurrentActionedSingleShapeVisualHost.VisualCollection.Contains(DrawingVisualDimensionEcho))
                {
                    CurrentActionedSingleShapeVisualHost.VisualCollection.Remove(DrawingVisualDimensionEcho);
                }
                GksViewViewModelBase.IsGradingDimensionVisible = wasDimensionVisibleBeforeAction;
            }

            DrawingVisualDimensionEcho = null;
            // The echo view model is cleaned up before the reference is dropped, and
            // StartGradingPoint is cleared so the next action starts from a new point.
            echoDimensionViewModel?.Cleanup();
            echoDimensionViewModel = null;
            StartGradingPoint = null;
            base.Reset();
            // Runs after base.Reset, recomputing the first-step targets for a new dimension.
            DrawingTargetsHelper.IdentifyTargetsForNewDimensionStep1(GksViewViewModelBase);
        }

        internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint clickedGradingPoint)
        {
            IsActive = true;

            // IsActive is already set at this point; a host that is not a GksSingleShapeVisualHost
            // gets no echo, no visibility change and no targets.
            if (!(singleShapeVisualHostBase is GksSingleShapeVisualHost gksSingleShapeVisualHost))
            {
                return; // no grading dimension for main shape
            }

            // The current visibility is saved before it is forced on, so Reset can put it back.
            wasDimensionVisibleBeforeAction = GksViewViewModelBase.IsGradingDimensionVisible;
            GksViewViewModelBase.IsGradingDimensionVisible = true;
            CurrentActionedSingleShapeVisualHost = singleShapeVisualHostBase;
            CreateDimension(gksSingleShapeVisualHost, clickedGradingPoint);
            // CreateDimension must run first, because it assigns the DrawingVisualDimensionEcho
            // added here.
            singleShapeVisualHostBase.VisualCollection.Add(DrawingVisualDimensionEcho);

            //reset the dimension on the grading point targets => set the dimension orientation
            DrawingTargetsHelper.IdentifyTargetsForNewDimensionStep2(GksViewViewModelBase, clickedGradingPoint, IsHorizontal);
        }

        protected override void EndAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint endGradingPoint)
        {
            var gksSingleShapeViewModel = SingleShapeHelper.GetGksSingleShapeViewModel(singleShapeVisualHostBase);

            bool doReplaceDimension = false;
            var startPoint = StartGradingPoint.TableItemGradingPointViewModel;
            // The check below matches a dimension between these two points in either order, and
            // only within table items whose IsHorizontal equals the tool's. For example, an
            // existing horizontal A to B matches a new horizontal B to A, but not a vertical one.
            var endPoint = endGradingPoint.TableItemGradingPointViewModel;

            //Check if a dimension already exist between these points, warn the user
            if (gksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.Any(itm => itm.ConcreteDimensioningCollection.Any(itm2 => itm2.StartGradingPointViewModel == startPoint && itm2.EndGradingPointViewModel == endPoint || itm2.StartGradingPointViewModel == endPoint && itm2.EndGradingPointViewModel == startPoint) && itm.IsHorizontal == IsHorizontal))
            {
                // Answering No ends the action through the base class without opening the dialog,
                // while Yes passes the replace flag on to the dialog.
                var title = TranslationManager.Translation["DimensionAction_TempMessageBox"].ToString();
                if (MessageBox.Show(TranslationManager.Translation["DimensionAction_ReplaceDimension"].ToString(), title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    doReplaceDimension = true;
                }
                else
                {
                    base.EndAction(singleShapeVisualHostBase, endGradingPoint); // do the end action, since end will not be handled by new dialog
                    return;
                }
            }

            // Set to true so that a Reset after this point leaves grading dimensions visible,
            // rather than restoring the state saved in StartAction.
            wasDimensionVisibleBeforeAction = true;
            INewDimensioningDialog newDimensioningDialog = DependencyInjectionFactory.GetInstance<INewDimensioningDialog>();
            newDimensioningDialog.Init(startPoint, endPoint, IsHorizontal, doReplaceDimension);
            // The dialog is modal over the main window, so Cleanup and base.EndAction run only
            // after it closes.
            newDimensioningDialog.DoModal(Application.Current.MainWindow, false);
            newDimensioningDialog.Cleanup();

            base.EndAction(singleShapeVisualHostBase, endGradingPoint);
        }

        private void CreateDimension(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint startGradingPoint)
        {
            if (singleShapeVisualHostBase == null)
                return;

            // The start point has to be a SingleShapePartViewModel to reach its
            // GksSingleShapeViewModel; otherwise neither an echo nor StartGradingPoint is set.
            if (!(startGradingPoint is SingleShapePartViewModel endGradingPointViewModel))
            {
                return;
            }

            //Save start grading point
            StartGradingPoint = startGradingPoint;

            // The end is a second grading point view model on the same table item and at the
            // start's absolute position, so the echo starts with zero length until the mouse moves
            // it.
            var end = new GksGradingPointViewModel(endGradingPointViewModel.GksSingleShapeViewModel, startGradingPoint.TableItemGradingPointViewModel)
            {
                AbsolutePositionInCmOrStitches = startGradingPoint.AbsolutePositionInCmOrStitches
            };

            //First associated default dimension of the given shape - useful for default font style (color, size,...)
            var associatedDimensioning = endGradingPointViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.FirstOrDefault();

            // When the dimensioning table is empty, associatedDimensioning is null, and null
            // concrete and size-specific dimensionings are passed.
            echoDimensionViewModel = new GradingDimensionViewModel(endGradingPointViewModel.GksSingleShapeViewModel, associatedDimensioning?.ConcreteDimensioningCollection.FirstOrDefault(), associatedDimensioning?.SizeSpecificDimensioningCollection.FirstOrDefault(), startGradingPoint, end)
            {
                DimensionLengthInCm = 0,
                DimensionLengthInStitches = 0
            };

            //Only create visual when host is GksSingleShapeVisualHost
            if (singleShapeVisualHostBase is not GksSingleShapeVisualHost gksSingleShapeViewModel)
            {
                return;
            }

            // The visual takes the host's zoom, rescaling factor, offset and rotation plus the
            // shape's visibility flags for dimensions and correction values; IsDrawingEcho marks
            // it as the provisional echo.
            DrawingVisualDimensionEcho = new GradingDimension(singleShapeVisualHostBase.Zoom, singleShapeVisualHostBase.ZoomRescalingFactor, singleShapeVisualHostBase.VisualOffsetOfDrawingVisuals, singleShapeVisualHostBase.RotationAngle, echoDimensionViewModel, gksSingleShapeViewModel.IsGradingDimensionVisible, gksSingleShapeViewModel.IsGradingDimensionCorrectionValueVisible)
            {
                DrawingVisualState =
                {
                    IsDrawingEcho = true
                }
            };

            // Applies the orientation already chosen, since the IsHorizontal setter only updates
            // an echo that already exists.
            DrawingVisualDimensionEcho.SetIsHorizontal(IsHorizontal);
        }
    }
}
