/*
 * Turns mouse input on a single-shape visual host into selection, rubber-band selection, dragging
 * of shape parts, double-click editors and context menus. A left press hit-tests the host and
 * updates the global selection, then either starts a rubber band or prepares a drag. Mouse moves
 * then grow the rubber band, or build move actions on the first drag step and feed each later
 * step's delta to them. The release commits moved grading points inside transactions and, on a
 * double click, opens the editor for the part under the mouse. The fields carry state from press
 * through moves to release, and CurrentActionedSingleShapeVisualHost ties all three events to the
 * host where the press happened.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Business.SelectionService;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.Infrastructure.Win32Helper;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Actions;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.PopupWindows.BackgroundImageOffsetEditor;
using Phx.Components.UI.GksViews.Common.PopupWindows.DimensionEditor;
using Phx.Components.UI.GksViews.Common.PopupWindows.DrawingToolInfo;
using Phx.Components.UI.GksViews.Common.PureImplementations;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Views.LineShapeView;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeElementAnchorOffsetEditor;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeMarkOffsetEditor;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions;
using Phx.Extensions.UI;
using Phx.Components.UI.RasterViews.Common.PureImplementations;

namespace Phx.Components.UI.GksViews.Common.DrawingTools
{
    internal class PointerDrawingTool : DrawingToolBase
    {
        /// <summary>
        /// Click count of the last left press, for example 2 on the second press of a double click.
        /// It is read on release to decide whether an editor opens.
        /// </summary>
        private int                                             clickCount;
        /// <summary>
        /// Move actions of the drag in progress; empty between drags. While a drag is active, an
        /// empty list tells HandleMoveActions to build the actions from the item under the mouse.
        /// MoveActionCompleted clears it after committing.
        /// </summary>
        private IList<MoveActionBase>                           moveActions = new List<MoveActionBase>();
        /// <summary>
        /// True when the current gesture toggles parts into and out of the existing selection
        /// instead of replacing it. It is set from the Ctrl key on each press and forced on while a
        /// rubber band is dragged.
        /// </summary>
        private bool                                            isAdditive;
        /// <summary>
        /// Mouse position, in the coordinates of the pressed host, at the previous step. Each drag
        /// step moves items by the difference to it and then overwrites it.
        /// </summary>
        private Point                                           lastPosition;
        /// <summary>
        /// Direction lock and rotation angle of the item the drag started on; it constrains every
        /// delta of the drag for all moved items. It is null for grasper drags, whose deltas are
        /// used as measured.
        /// </summary>
        private MoveableItem                                    masterMoveableItem;
        /// <summary>
        /// Rubber band visual. It is non-null only from a press on empty space until release, or
        /// until a move arrives without the left button held.
        /// </summary>
        private SelectionRectangle?                             selectionRectangle;
        public PointerDrawingTool(GksViewViewModelBase gksViewViewModelBase) : base(gksViewViewModelBase, Cursors.Arrow)
        {
        }

        /// <summary>
        /// Becomes true once the mouse moves with the button held and a rubber band present, and is
        /// reset on every left press. A release in this mode skips the double-click editors.
        /// </summary>
        public bool IsRubberBandMode { get; internal set; }

        /// <summary>
        /// Fills the context menu for the clicked visual in the GKS view. The first matching type
        /// wins, so the generic DrawingVisualViewModeled branch is tried last and applies only to
        /// visuals that no specific branch catches. A visual of none of the listed types adds
        /// nothing to the menu.
        /// </summary>
        internal override void CreateContextMenu_GKS(ContextMenu contextMenu, DrawingVisualBase drawingVisualBase)
        {
            if (drawingVisualBase is GradingDimension dimension)
            {
                // Grading dimensions get a dedicated menu in the GKS view, unlike the NLS variant
                // below.
                ContextMenuHelper_GKS.CreateDimensionedContextMenu_GKS(contextMenu, dimension);
            }
            else if (drawingVisualBase is AdditionalActiveShapeElement additionalShapeElement)
            {
                ContextMenuHelper_GKS.CreateAdditionalShapeElementedContextMenu_GKS(contextMenu, additionalShapeElement);
            }
            else if (drawingVisualBase is FreeShapeMark freeShapeMark)
            {
                // Free and origin shape marks share the same menu helper, each passed as its own
                // visual type.
                ContextMenuHelper_GKS.CreateShapeMarkPointedContextMenu_GKS(contextMenu, freeShapeMark);
            }
            else if (drawingVisualBase is OriginShapeMark originShapeMark)
            {
                ContextMenuHelper_GKS.CreateShapeMarkPointedContextMenu_GKS(contextMenu, originShapeMark);
            }
            else if (drawingVisualBase is MainShapeLinePointBase mainShapeLinePoint)
            {
                ContextMenuHelper_GKS.CreateMainShapeLinePointContextMenu_GKS(contextMenu, mainShapeLinePoint);
            }
            else if (drawingVisualBase is KnittingRangePlacement knittingRangePlacement)
            {
                ContextMenuHelper_GKS.CreateKnittingRangeContextMenu_GKS(contextMenu, knittingRangePlacement);
            }
            // Generic solution.
            else if (drawingVisualBase is DrawingVisualViewModeled drawingVisualViewModeled)
            {
                // Generic visuals contribute the GKS ribbon commands of their part view model as
                // menu entries.
                var actionRibbonCommands = drawingVisualViewModeled.SingleShapePartViewModelBase
                                                                   .ActionRibbonCommands_GKS;
                ContextMenuHelper.CreateContextMenuOfActionRibbonCommands(contextMenu, actionRibbonCommands);
            }
        }

        /// <summary>
        /// NLS counterpart of CreateContextMenu_GKS, with the same first-match dispatch but through
        /// the NLS helpers and commands. Grading dimensions have no dedicated branch here, so they
        /// get entries only if they are DrawingVisualViewModeled and reach the generic branch.
        /// </summary>
        internal override void CreateContextMenu_NLS(ContextMenu contextMenu, DrawingVisualBase drawingVisualBase)
        {
            if (drawingVisualBase is AdditionalActiveShapeElement additionalShapeElement)
            {
                ContextMenuHelper_NLS.CreateAdditionalShapeElementedContextMenu_NLS(contextMenu, additionalShapeElement);
            }
            else if (drawingVisualBase is FreeShapeMark freeShapeMark)
            {
                ContextMenuHelper_NLS.CreateShapeMarkPointedContextMenu_NLS(contextMenu, freeShapeMark);
            }
            else if (drawingVisualBase is OriginShapeMark originShapeMark)
            {
                ContextMenuHelper_NLS.CreateShapeMarkPointedContextMenu_NLS(contextMenu, originShapeMark);
            }
            else if (drawingVisualBase is KnittingRangePlacement knittingRangePlacement)
            {
                ContextMenuHelper_NLS.CreateKnittingRangeContextMenu_NLS(contextMenu, knittingRangePlacement);
            }
            else if (drawingVisualBase is MainShapeLinePointBase mainShapeLinePoint)
            {
                ContextMenuHelper_NLS.CreateMainShapeLinePointContextMenu_NLS(contextMenu, mainShapeLinePoint);
            }
            // Generic solution.
            else if (drawingVisualBase is DrawingVisualViewModeled drawingVisualViewModeled)
            {
                // Generic visuals contribute their NLS ribbon commands here instead of the GKS
                // ones.
                var actionRibbonCommands = drawingVisualViewModeled.SingleShapePartViewModelBase
                                                                   .ActionRibbonCommands_NLS;
                ContextMenuHelper.CreateContextMenuOfActionRibbonCommands(contextMenu, actionRibbonCommands);
            }
        }

        /// <summary>
        /// Starts a gesture. A hit on an unselected part, or any hit with Ctrl, updates the
        /// selection at once. A hit on an already selected part without Ctrl keeps the whole
        /// selection, so a following drag moves every selected part. A press on empty space clears
        /// the selection unless Ctrl is held, then begins a rubber band. Move actions are not built
        /// here but on the first drag step.
        /// </summary>
        internal override void OnMouseLeftButtonDownFromHost([CanBeNull] SingleShapeVisualHostBase singleShapeVisualHost,
                                                             MouseButtonEventArgs                mouseButtonEventArgs)
        {
            if (singleShapeVisualHost == null)
            {
                return;
            }

            // Stored so that the first drag step's delta is measured from the press point.
            lastPosition = mouseButtonEventArgs.GetPosition(singleShapeVisualHost);

            // Reset on every press, so a rubber band from an earlier gesture cannot suppress the
            // double-click editors of this one.
            IsRubberBandMode = false;
            // Remembering the host lets the release and move handlers ignore or rebase events from
            // other hosts. IsActive becomes true here and marks the press as in progress for
            // OnMouseMoveFromHost.
            CurrentActionedSingleShapeVisualHost = singleShapeVisualHost;
            if (singleShapeVisualHost.Equals(CurrentActionedSingleShapeVisualHost))
            {
                IsActive = true;
            }

            // Must run before the selection logic below, because both the early exit and the
            // clearing depend on isAdditive. For example, Ctrl alone gives additive mode;
            // Ctrl+Shift does not.
            CheckAndSetAdditiveMode();

            clickCount = mouseButtonEventArgs.ClickCount;
            var drawingVisualViewModeled = HitTestAndHighlightingNew(singleShapeVisualHost,
                                                                     mouseButtonEventArgs.GetPosition(singleShapeVisualHost));
            // Exit early only if we are not in additive mode:
            //  -   If we are not in additive mode and we do not change a selection,
            //      there is no need to update the selection set.
            if (IsDrawingVisualSelected(singleShapeVisualHost, drawingVisualViewModeled) &&
                !isAdditive)
            {
                return;
            }

            // If we are not in additive mode, clear selection.
            if (!isAdditive)
            {
                // Clearing before selecting makes a plain click replace the selection. With Ctrl
                // the clicked part is toggled instead: Ctrl-clicking a selected part passes the
                // early exit above, and MatchSelectionInAdditiveMode then removes it.
                GksViewViewModelBase.ClearSingleShapePartSelection();
            }

            if (drawingVisualViewModeled == null)
            {
                // The band starts at the press point; its end follows the mouse in
                // OnMouseMoveFromHost.
                CreateRubberBand(singleShapeVisualHost, lastPosition);

                // A left mouse button click removes the anchor view models if any exist.
                RemoveAnchorViewModels();

                return;
            }

            // Hits that are not ISelectable change nothing after the clearing above, so a plain
            // click on them still empties the selection.
            if (drawingVisualViewModeled is ISelectable)
            {
                DoMouseClickSelection(drawingVisualViewModeled);
            }
        } 

        /// <summary>
        /// Ends a gesture, but only for the host the press happened on. It removes any rubber band,
        /// ends the active state and commits a drag when move actions exist. On a double click that
        /// was not a rubber-band drag, it opens the editor that matches the visual under the mouse.
        /// The editor checks are independent ifs, each testing its own type.
        /// </summary>
        internal override void OnMouseLeftButtonUpFromHost([CanBeNull] SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (singleShapeVisualHostBase == null)
            {
                return;
            }

            // A release over a host other than the pressed one is ignored here, so neither a
            // commit nor an editor comes from it.
            if (!Equals(CurrentActionedSingleShapeVisualHost, singleShapeVisualHostBase))
            {
                return;
            }
            
            RemoveRubberBand(singleShapeVisualHostBase);
            // Clearing IsActive stops OnMouseMoveFromHost from routing further moves to
            // HandleMoveActions.
            IsActive = false;

            if (moveActions.Any())
            {
                // A plain click builds no move actions, so only real drags reach the commit.
                // CurrentActionedSingleShapeVisualHost is reset only inside MoveActionCompleted.
                MoveActionCompleted(singleShapeVisualHostBase);
            }

            // Edit dimension.
            if (!IsRubberBandMode && clickCount == 2)
            {
                // clickCount was captured at the press, so the release of the second press of a
                // WPF double click leads here.
                var drawingVisualUnderMouse = singleShapeVisualHostBase.DrawingVisualUnderMouse;

                if (drawingVisualUnderMouse is GradingDimension gradingDimensionVisual)
                {
                    // The dimension editor or the formula dialog is chosen by
                    // OpenMeasurementEditor.
                    OpenMeasurementEditor(gradingDimensionVisual.GradingDimensionViewModel);
                }

                // The as-cast yields null when the visual is not a KnittingRangePlacement, and the
                // pattern fails when its part view model is of another type. The editor therefore
                // opens only for placements with a KnittingRangePlacementViewModel.
                if ((drawingVisualUnderMouse as KnittingRangePlacement)?.SingleShapePartViewModelBase is
                    KnittingRangePlacementViewModel knittingRangePlacementViewModel)
                {
                    KnittingRangePlacementEditorController.Show(knittingRangePlacementViewModel.KnittingRangePlacementDataViewModel);
                }

                if ((drawingVisualUnderMouse as Anchor)?.SingleShapePartViewModelBase is
                    AnchorViewModelBase anchorViewModelBase)
                {
                    // Combined anchors may move in both directions, and Vertical and Horizontal
                    // anchors only in their own. Any other anchor view model type opens the editor
                    // with both directions off.
                    var isVerticalTransformationAllowed   = anchorViewModelBase is AnchorViewModelCombined ||
                                                            anchorViewModelBase is AnchorViewModelVertical;
                    var isHorizontalTransformationAllowed = anchorViewModelBase is AnchorViewModelCombined ||
                                                            anchorViewModelBase is AnchorViewModelHorizontal;
                    ShapeElementAnchorOffsetEditorController.Show(
                        anchorViewModelBase.AdditionalShapeElementViewModel.ShapeElementDataViewModel,
                        anchorViewModelBase.ShapeElementAnchorViewModel,
                        isHorizontalTransformationAllowed,
                        isVerticalTransformationAllowed);
                }

                // Additional shape elements open the same offset editor with their own anchor view
                // model and both directions enabled, but only while the view model has a
                // ShapingLineShape.
                if ((drawingVisualUnderMouse as AdditionalActiveShapeElement)?.SingleShapePartViewModelBase is
                    AdditionalShapeElementViewModel additionalShapeElementViewModel &&
                    GksViewViewModelBase.ShapingLineShape is not null)
                {
                    ShapeElementAnchorOffsetEditorController.Show(
                        additionalShapeElementViewModel.ShapeElementDataViewModel,
                        additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel,
                        true, true);
                }

                if (drawingVisualUnderMouse is FreeShapeMark freeShapeMarkViewModel)
                {
                    // Free marks are edited through their view model's table item; line-dependent
                    // marks below provide the table item directly.
                    ShapeMarkOffsetEditorController.Show(freeShapeMarkViewModel.FreeShapeMarkViewModel.TableItemShapeMarkViewModel);
                }
                
                if (drawingVisualUnderMouse is LineDependentShapeMark lineDependentShapeMarkViewModel)
                {
                    ShapeMarkOffsetEditorController.Show(lineDependentShapeMarkViewModel.TableItemShapeMarkViewModel);
                }

                // Curve parameters are edited only on a line-shape host, and only for lines whose
                // IsCompletionLine is false.
                if (singleShapeVisualHostBase is LineShapeVisualHost)
                {
                    if (drawingVisualUnderMouse is MainShapeLine
                        {
                            MainShapeLineViewModel.TableItemShapeLineViewModel.IsCompletionLine : false
                        } userDefinedShapeLine)
                    {
                        // The popup receives the window that contains the host.
                        VmControls.Shape.CurveParameter.CurveParameterPopup.CurveParameterPopupController.Show(userDefinedShapeLine.MainShapeLineViewModel.TableItemShapeLineViewModel, Window.GetWindow(singleShapeVisualHostBase));
                    }
                }

                if (drawingVisualUnderMouse is BackgroundImage backgroundImage)
                {
                    // The background image offset editor opens with null as its second argument,
                    // as the dimension editor does above.
                    BackgroundImageOffsetEditorController.Show(backgroundImage.BackgroundImageViewModel, null);
                }
            }
        }

        /// <summary>
        /// Handles hover and drag. On the pressed host, with the left button held and a rubber band
        /// present, the band is resized and the selection recomputed. With the button held and
        /// IsActive set, the step goes to HandleMoveActions. Otherwise the tool hit-tests for
        /// highlighting and sets the cursor from the hovered item's allowed move direction.
        /// </summary>
        internal override void OnMouseMoveFromHost([CanBeNull] SingleShapeVisualHostBase singleShapeVisualHostBase, MouseEventArgs e)
        {
            if (singleShapeVisualHostBase == null)
            {
                return;
            }

            if (singleShapeVisualHostBase.Equals(CurrentActionedSingleShapeVisualHost))
            {
                if (e.LeftButton == MouseButtonState.Pressed && selectionRectangle is not null)
                {
                    IsRubberBandMode        = true;
                    // The band's end point follows the mouse, and DoRubberBandSelection toggles
                    // parts by the change in the covered set.
                    selectionRectangle.EndPoint = e.GetPosition(singleShapeVisualHostBase);
                    DoRubberBandSelection(singleShapeVisualHostBase);
                    return;
                }
                else
                {
                    // Reached when the button is no longer held on the pressed host.
                    // RemoveRubberBand does nothing without a band, so this also runs on every
                    // plain hover.
                    RemoveRubberBand(singleShapeVisualHostBase);
                }
            }

            // IsActive Check
            // If we clicked on an interesting ActionItem (like point or line) and started with a move - we are active.
            // When IsActive is set to false the move operation is finished.
            Point currentPosition = IsActive
                                        ? e.GetPosition(CurrentActionedSingleShapeVisualHost)
                                        : e.GetPosition(singleShapeVisualHostBase);

            // While a drag is active, the position is taken relative to the pressed host, so the
            // delta against lastPosition stays in one coordinate space even over another host.
            // HandleMoveActions still receives the event's host.
            if (e.LeftButton == MouseButtonState.Pressed && IsActive)
            {
                HandleMoveActions(singleShapeVisualHostBase, currentPosition);
                return;
            }
            else
            {
                HitTestAndHighlightingNew(singleShapeVisualHostBase, currentPosition);

                // Only items whose move is not fixed change the cursor; fixed items and
                // non-movable visuals fall to the arrow below.
                if (singleShapeVisualHostBase.DrawingVisualUnderMouse is Interfaces.IMoveableItem { IsMovingFixed: false } movableItem)
                {
                    // Graspers supply their own cursor instead of one derived from a direction
                    // type.
                    if (movableItem is GradingPointsGroupGrasper gradingPointsGroupGrasper)
                    {
                        GksViewViewModelBase.DrawingToolCursor = gradingPointsGroupGrasper.Cursor;
                    }
                    else
                    {
                        switch (movableItem.MovingFixedDirectionType)
                        {
                            // None and unknown values leave the cursor unchanged, so it keeps
                            // whatever an earlier hover or the arrow branch set.
                            case FixedDirectionType.None:
                            default:
                                break;
                            case FixedDirectionType.All:
                                GksViewViewModelBase.DrawingToolCursor = MouseCursorResource.Move;
                                break;
                            case FixedDirectionType.Vertical:
                                GksViewViewModelBase.DrawingToolCursor = MouseCursorResource.MoveVertical;
                                break;
                            case FixedDirectionType.Horizontal:
                                GksViewViewModelBase.DrawingToolCursor = MouseCursorResource.MoveHorizontal;
                                break;
                        }
                    }
                }
                else
                {
                    GksViewViewModelBase.DrawingToolCursor = Cursors.Arrow;
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// A right press selects the part under the mouse before the context menu is built. An
        /// already selected part returns before the Ctrl check, so right-clicking inside a
        /// multi-selection keeps it and the menu applies to the whole selection. Unlike the left
        /// press, Ctrl never toggles a selected part off here.
        /// </summary>
        internal override void OnMouseRightButtonDownFromHost([CanBeNull] SingleShapeVisualHostBase singleShapeVisualHostBase,
                                                              MouseButtonEventArgs                  e)
        {
            var drawingVisualViewModeled = HitTestAndHighlightingNew(singleShapeVisualHostBase,
                                                                     e.GetPosition(singleShapeVisualHostBase));

            // We are not in additive mode:
            //  -   If we are not in additive mode and we do not change a selection,
            //      there is no need to update the selection set.
            if (IsDrawingVisualSelected(singleShapeVisualHostBase, drawingVisualViewModeled))
            {
                return;
            }
            CheckAndSetAdditiveMode();

            // If we are not in additive mode, clear selection.
            if (!isAdditive)
            {
                GksViewViewModelBase.ClearSingleShapePartSelection();
            }

            // As on a left press, a hit that is not ISelectable leaves the selection cleared in
            // non-additive mode.
            if (drawingVisualViewModeled is ISelectable)
            {
                DoMouseClickSelection(drawingVisualViewModeled);
            }
        }

        /// <summary>
        /// Opens the editor for a grading dimension. Formula-dependent dimensionings go to the
        /// shape formula editor dialog of the application service resolved from the container; all
        /// others go to the dimension editor popup.
        /// </summary>
        internal void OpenMeasurementEditor(GradingDimensionViewModel gradingDimensionViewModel)
        {
            if (gradingDimensionViewModel.ConcreteDimensioningViewModel.TableItemDimensioningViewModel.
                                          IsDependentOnFormula)
            {
                var applicationService =
                    DependencyInjectionFactory.GetInstance<IApplicationService>();
                var viewModel =
                    gradingDimensionViewModel.ConcreteDimensioningViewModel.TableItemDimensioningViewModel;

                applicationService.DialogContainerService
                                  .ShapeFormulaEditorDialogService.OpenDialog(viewModel);
            }
            else
            {
                DimensionEditorController.Show(gradingDimensionViewModel, null);
            }
        }

        /// <summary>
        /// Besides the base reset, the view model's drawing targets are cleared.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            GksViewViewModelBase.SingleShapePartDrawingTargets = null;
        }
        /// <summary>
        /// Reads the modifier keys at the time of the call. The switch compares the whole flag set,
        /// so only Ctrl alone counts: Ctrl+Shift or Ctrl+Alt select non-additively.
        /// </summary>
        private void CheckAndSetAdditiveMode()
        {
            switch (Keyboard.Modifiers)
            {
                case ModifierKeys.Control:
                    isAdditive = true;
                    break;
                default:
                    isAdditive = false;
                    break;
            }
        }

        /// <summary>
        /// Builds the move actions for the first drag step on interestedMoveableItem. That item's
        /// direction lock and the rotation of the visual under the mouse become the master
        /// constraint for every moved item. The actions are made for all selected movable visuals
        /// on this host, after mirrored grading-point partners are removed and further line points
        /// are added. When nothing qualifies, moveActions stays empty and the next step tries
        /// again.
        /// </summary>
        private void CreateMoveActions(SingleShapeVisualHostBase           singleShapeVisualHostBase,
                                       Interfaces.IMoveableItem interestedMoveableItem)
        {
            masterMoveableItem = new MoveableItem()
            {
                MovingFixedDirectionType = interestedMoveableItem.MovingFixedDirectionType,
                RotationAngle            = singleShapeVisualHostBase.DrawingVisualUnderMouse.RotationAngle,
            };

            // The selection decides what moves, not the hit item alone. The press handler has
            // already put the hit item into the selection unless Ctrl deselected it.
            var currentSelectedSingleShapePartViewModels =
                SingleShapeHelper.GetCurrentSelectedSingleShapePartViewModels(singleShapeVisualHostBase).ToList();

            if (currentSelectedSingleShapePartViewModels.Any())
            {
                // Maps the selected part view models back to their visuals on this host; parts
                // that have no visual here are left out.
                var interestedSelectedObjects = singleShapeVisualHostBase.VisualCollection
                                                                         .OfType<DrawingVisualViewModeled>()
                                                                         .Where(item =>
                                                                                    currentSelectedSingleShapePartViewModels
                                                                                    .Contains(item.SingleShapePartViewModelBase)).ToList();

                // Do we move at the left side or not?
                var moveAtLeftSide = GksViewViewModelBase.MousePositionRelatedToActiveSingleShapeOriginPoint.X < 0;
                // A mouse X below zero, relative to the shape origin, makes the left half the
                // master side. For example, X = -20 keeps the left-half grading points and drops
                // their selected right-half mirrors.
                SortOutMirroredItems(interestedSelectedObjects, moveAtLeftSide);

                // Only visuals that implement IMoveableItem go on; other selected visuals stay
                // where they are.
                var interestedMoveableItems = interestedSelectedObjects.OfType<Interfaces.IMoveableItem>().ToList();

                if (interestedMoveableItems.Any())
                {
                    // Runs before the actions are created, because it may append further line
                    // points to interestedMoveableItems, which the list overload then turns into
                    // actions.
                    HandleUserDefinedShapeLines(singleShapeVisualHostBase, interestedMoveableItems);

                    var tmp = CreateMoveActions(singleShapeVisualHostBase, interestedMoveableItems);
                    if (tmp != null)
                    {
                        // The field is replaced only with a non-null result, which the overload
                        // returns for any non-empty list on a non-null host.
                        moveActions = tmp.ToList();
                    }
                }
            }
        }

        /// <summary>
        /// Creates one move action per moved visual, grouped by visual type, and starts the drag
        /// state. That state is IsActive, a zero StatusInfoDeltaMovement that HandleMoveActions
        /// accumulates, the active host, and the info window that HandleMoveActions repositions. It
        /// returns null for a null host or an empty list and leaves that state untouched.
        /// </summary>
        private IEnumerable<MoveActionBase>? CreateMoveActions(SingleShapeVisualHostBase?          singleShapeVisualHostBase,
                                                               IList<Interfaces.IMoveableItem>    interestedMoveableItems)
        {
            if (singleShapeVisualHostBase == null)
            {
                return null;
            }

            if (!interestedMoveableItems.Any())
            {
                return null;
            }

            // Local list that shadows the field; the caller assigns the result to the field.
            var moveActions = new List<MoveActionBase>();

            IsActive                             = true;
            GksViewViewModelBase.StatusInfoDeltaMovement = new Point();
            CurrentActionedSingleShapeVisualHost = singleShapeVisualHostBase;
            DrawingToolInfoController.Show(GksViewViewModelBase);

            // We have to split them into their used classes, because different actions are created for them.
            var interestedShapeLinePoints =
                interestedMoveableItems.OfType<MainShapeLinePointMoveable>()
                                       .ToList();
            if (interestedShapeLinePoints.Any())
            {
                moveActions
                   .AddRange(interestedShapeLinePoints
                        .Select(mainShapeLinePoint => new MoveShapeLinePointAction(
                                                                                   singleShapeVisualHostBase,
                                                                                   mainShapeLinePoint)));
            }

            var interestedFreeShapeMarks = interestedMoveableItems.OfType<FreeShapeMark>()
                                                                             .ToList();
            if (interestedFreeShapeMarks.Any())
            {
                moveActions.AddRange(interestedFreeShapeMarks
                   .Select(freeShapeMark => new MoveFreeShapeMarkAction(
                                                                        singleShapeVisualHostBase,
                                                                        freeShapeMark)));
            }

            var interestedOriginShapeMarks = interestedMoveableItems.OfType<OriginShapeMark>()
                                                                             .ToList();
            if (interestedOriginShapeMarks.Any())
            {
                moveActions.AddRange(interestedOriginShapeMarks
                   .Select(originShapeMark => new MoveOriginShapeMarkAction(
                                                                        singleShapeVisualHostBase,
                                                                        originShapeMark)));
            }

            // Every DimensionBase visual uses the same MoveDimensionAction, whatever its concrete
            // dimension kind.
            var interestedDimensions = interestedMoveableItems.OfType<DimensionBase>()
                                                                        .ToList();
            if (interestedDimensions.Any())
            {
                moveActions.AddRange(interestedDimensions
                   .Select(dimension => new MoveDimensionAction(
                                                                singleShapeVisualHostBase,
                                                                dimension)));
            }

            var interestedAdditionalShapeElements =
                interestedMoveableItems.OfType<AdditionalActiveShapeElement>()
                                       .ToList();
            if (interestedAdditionalShapeElements.Any())
            {
                // Moving an additional shape element also moves its anchors. Below, every anchor
                // on the host whose AnchorViewModelBase refers to the
                // AdditionalShapeElementViewModel of a moved element gets a
                // MoveAnchorOfAdditionalShapeElementPointAction.
                moveActions
                   .AddRange(interestedAdditionalShapeElements
                        .Select(
                                additionalShapeElement => new MoveShapeElementAction(
                                                                                     singleShapeVisualHostBase,
                                                                                     additionalShapeElement)));

                // Check if there are anchors of those additional shape elements we are going to move, add
                // the anchors! We need only to move the additional shape element anchor!
                var anchors =
                    singleShapeVisualHostBase.VisualCollection.OfType<Anchor>().ToList();

                var chosenAnchors = new List<Anchor>();
                foreach (var anchor in anchors)
                {
                    // For each anchor, one entry is added per moved element that owns it. For
                    // example, moving element E alone, with anchors A1 and A2, yields A1 and A2
                    // once each; anchors of unmoved elements yield nothing.
                    chosenAnchors.AddRange(interestedAdditionalShapeElements.Where(
                                                                                   additionalShapeElement =>
                                                                                       additionalShapeElement
                                                                                          .AdditionalShapeElementViewModel
                                                                                          .Equals(
                                                                                                  anchor.AnchorViewModelBase
                                                                                                        .AdditionalShapeElementViewModel))
                                          .Select(additionalShapeElement => anchor));
                }

                moveActions
                   .AddRange(chosenAnchors
                        .Select(anchor => new MoveAnchorOfAdditionalShapeElementPointAction(
                                                                                            singleShapeVisualHostBase,
                                                                                            anchor)));
            }

            // Grading points groups selected on the host move as whole groups through their own
            // action type.
            var interestedGradingPointsGroup =
                interestedMoveableItems.OfType<GradingPointsGroup>().ToList();
            if (interestedGradingPointsGroup.Any())
            {
                moveActions.AddRange(interestedGradingPointsGroup
                   .Select(gradingPointsGroup => new MoveGradingPointsGroupsAction(
                                                                                   singleShapeVisualHostBase,
                                                                                   gradingPointsGroup)));
            }

            return moveActions;
        }

        /// <summary>
        /// Creates the rubber band with the host's zoom, rescaling factor, visual offset and
        /// rotation, so its area lines up with the drawn visuals. It is added to the host's visual
        /// collection so that it is drawn, and RemoveRubberBand takes it out again.
        /// </summary>
        private void CreateRubberBand(SingleShapeVisualHostBase singleShapeVisualHostBase,
                                      Point startPosition )
        {
            selectionRectangle = new SelectionRectangle(singleShapeVisualHostBase.Zoom,
                                                        singleShapeVisualHostBase.ZoomRescalingFactor,
                                                        singleShapeVisualHostBase.VisualOffsetOfDrawingVisuals,
                                                        singleShapeVisualHostBase.RotationAngle,
                                                        startPosition);

            singleShapeVisualHostBase.VisualCollection.Add(selectionRectangle);
        }

        /// <summary>
        /// Single-click selection goes through the same SetSelection dispatch as the rubber band,
        /// with a one-element list.
        /// </summary>
        private void DoMouseClickSelection(DrawingVisualViewModeled drawingVisualViewModeled)
        {
            IEnumerable<SingleShapePartViewModel> singleShapePartViewModels =
                new[] { drawingVisualViewModeled.SingleShapePartViewModelBase };

            SetSelection(singleShapePartViewModels);
        }

        /// <summary>
        /// Updates the selection incrementally while the band changes. CustomHitTestResultList
        /// still holds the hits of the previous pass; the band area is hit-tested again, and only
        /// the difference is toggled. For example, previous hits {A, B} and new hits {B, C} toggle
        /// A off and C on, and leave B untouched.
        /// </summary>
        private void DoRubberBandSelection(SingleShapeVisualHostBase singleShapeVisualHostBase)
        {
            // Forced on so that both SetSelection calls below toggle through
            // MatchSelectionInAdditiveMode. It stays on until the next press calls
            // CheckAndSetAdditiveMode.
            isAdditive = true;

            // Snapshot of the previous hits, taken before the list is cleared. It keeps selectable
            // visuals only and excludes additional shape elements.
            var drawingVisualViewModels = CustomHitTestResultList.OfType<DrawingVisualViewModeled>()
                                .Where(d => d is ISelectable &&
                                            d is not AdditionalActiveShapeElement).ToList();

            CustomHitTestResultList.Clear();
            // The rectangle geometry hit test fills CustomHitTestResultList, through
            // CustomHitTestResultCallback, with the visuals inside the current band area.
            VisualTreeHelper.HitTest(singleShapeVisualHostBase, null, CustomHitTestResultCallback,
                                     new GeometryHitTestParameters(new RectangleGeometry(selectionRectangle.CurrentSelectionArea)));

            var selectedDrawingVisuals = CustomHitTestResultList.OfType<DrawingVisualSelectable>()
                                                                    .ToList();

            // Visuals that were hit before but not now are toggled, which deselects them if the
            // band had selected them.
            var selectionDrawingVisualsFrom = drawingVisualViewModels.Except(selectedDrawingVisuals);
            if (selectionDrawingVisualsFrom.Any())
            {
                SetSelection(selectionDrawingVisualsFrom
                            .Select(d => d.SingleShapePartViewModelBase));
            }

            // Visuals newly inside the band are toggled, which selects them if they were not
            // selected before.
            var selectionDrawingVisualsTo = selectedDrawingVisuals.Except(drawingVisualViewModels);
            if (selectionDrawingVisualsTo.Any())
            {
                SetSelection(selectionDrawingVisualsTo
                            .Select(e => e.SingleShapePartViewModelBase));
            }
        }

        /// <summary>
        /// Applies one drag step. With no actions yet, it gives up on a fixed item, hands anchors
        /// to a dedicated anchor tool, or builds the actions. It then measures the delta since the
        /// previous step, moves the info window to the cursor, constrains and rotates the delta by
        /// the master item, accumulates the status delta and passes the delta to every action.
        /// </summary>
        private void HandleMoveActions(SingleShapeVisualHostBase singleShapeVisualHostBase,
                                       Point                     currentPosition)
        {
            singleShapeVisualHostBase.DrawingVisualToolTip.IsOpen = false;

            var interestedMoveableItem
                = singleShapeVisualHostBase.DrawingVisualUnderMouse as Interfaces.IMoveableItem;
            // Fixed items cannot start a drag. Once actions exist this check no longer applies,
            // and the drag continues whatever lies under the mouse.
            if (!moveActions.Any() &&
                interestedMoveableItem is { IsMovingFixed: true })
            {
                return;
            }

            // Anchors never get move actions here: when the item under the mouse is an anchor,
            // this returns before anything else.
            if (HandleMovingAnchor(interestedMoveableItem))
            {
                return;
            }

            if (!moveActions.Any() &&
                interestedMoveableItem is { IsMovingFixed: false })
            {
                // Special handling of a GradingPointsGroupGrasper which is itself a DrawingVisualViewModeled,
                // and at the same time moves whole grating points groups.
                if (interestedMoveableItem is GradingPointsGroupGrasper gradingPointsGroupGrasper)
                {
                    // A grasper drag uses a single grasper action and clears masterMoveableItem.
                    // Its delta is therefore neither locked nor rotated, and it is added to the
                    // status delta unchanged.
                    moveActions = new List<MoveActionBase>()
                    {
                        new MoveGradingPointsGroupGrasperAction(singleShapeVisualHostBase,
                                                                gradingPointsGroupGrasper)
                    };

                    masterMoveableItem = null;
                }
                else
                {
                    CreateMoveActions(singleShapeVisualHostBase,
                                      interestedMoveableItem);
                }
            }

            // The first step's delta starts at the press point, because lastPosition was set at
            // the press. For example, a press at (100, 50) and a first move to (104, 47) give a
            // delta of (4, -3).
            var delta = currentPosition.Subtract(lastPosition);
            lastPosition = currentPosition;

            if (CurrentActionedSingleShapeVisualHost != null &&
                PresentationSource.FromVisual(CurrentActionedSingleShapeVisualHost) is { } source)
            {
                // GetCursorPos gives the screen position in device pixels. Dividing by the device
                // transform's scale gives device-independent units for the info window: at 150
                // percent scaling M11 is 1.5, so cursor X 300 becomes 200. A failed call ends the
                // step before any movement.
                if (!Win32User32.GetCursorPos(out var mouseCursorPos))
                {
                    return;
                }

                var mousePosition = new Point();
                if (source.CompositionTarget != null)
                {
                    mousePosition.X = mouseCursorPos.X / source.CompositionTarget.TransformToDevice.M11;
                    mousePosition.Y = mouseCursorPos.Y / source.CompositionTarget.TransformToDevice.M22;
                    DrawingToolInfoController.SetWindowPosition(mousePosition);
                }
            }

            if (masterMoveableItem != null)
            {
                // The master item's lock decides the effective delta for all items. None discards
                // it, Vertical and Horizontal keep one component after rotating by the item's
                // angle, and All keeps both rotated. With angle 0 and delta (4, -3), Vertical
                // gives (0, -3) and Horizontal gives (4, 0).
                switch (masterMoveableItem.MovingFixedDirectionType)
                {
                    case FixedDirectionType.None:
                        delta = new Point();
                        break;
                    case FixedDirectionType.Vertical:
                        delta = delta.Rotate(masterMoveableItem.RotationAngle);
                        delta = new Point(0, delta.Y);
                        break;
                    case FixedDirectionType.Horizontal:
                        delta = delta.Rotate(masterMoveableItem.RotationAngle);
                        delta = new Point(delta.X, 0);
                        break;
                    case FixedDirectionType.All:
                        delta = delta.Rotate(masterMoveableItem.RotationAngle);
                        break;
                }

                // The running status delta is rotated back into unrotated axes, extended by the
                // step delta with InvertY applied, and rotated again. MoveActionCompleted later
                // applies this sum as the total grading-point movement.
                var statusInfoDelta =
                    GksViewViewModelBase.StatusInfoDeltaMovement.Rotate(-masterMoveableItem.RotationAngle)
                                        .Addition(delta.InvertY())
                                        .Rotate(masterMoveableItem.RotationAngle);
                GksViewViewModelBase.StatusInfoDeltaMovement = statusInfoDelta;
            }
            else
            {
                // Without a master item, the step delta is added exactly as measured.
                GksViewViewModelBase.StatusInfoDeltaMovement = GksViewViewModelBase.StatusInfoDeltaMovement.Addition(delta);
            }

            // Every action receives the same delta, so all selected items move together.
            moveActions.ForEach(d => d.MoveDelta(delta));
        }

        /// <summary>
        /// Switches to a dedicated anchor tool when the dragged item is an anchor. The Manhattan
        /// distance from the mouse to the anchor's point on the base shape element, and to its
        /// point on the additional element, picks which end moves. With a base point (10, 5), an
        /// additional point (30, 5) and the mouse at (12, 8), the distances are 2 + 3 = 5 against
        /// 18 + 3 = 21, so the base-element tool is chosen. Equal distances choose the
        /// additional-element tool.
        /// </summary>
        private bool HandleMovingAnchor([CanBeNull] Interfaces.IMoveableItem? interestedMoveableItem)
        {
            if (interestedMoveableItem is not Anchor anchor)
            {
                return false;
            }

            // The origin-relative mouse position is passed through InvertY before it is compared
            // with the anchor's UI points.
            var mousePos = GksViewViewModelBase.MousePositionRelatedToActiveSingleShapeOriginPoint.InvertY();

            var temp1 = anchor.UiPointBaseShapeElement.X - mousePos.X;
            var temp2 = anchor.UiPointBaseShapeElement.Y - mousePos.Y;
            var baseShape = Math.Abs(temp1)
                          + Math.Abs(temp2);

            temp1 = anchor.UiPointAdditionalShapeElement.X - mousePos.X;
            temp2 = anchor.UiPointAdditionalShapeElement.Y - mousePos.Y;
            var additionalShape = Math.Abs(temp1) + Math.Abs(temp2);

            if (Math.Abs(baseShape) < Math.Abs(additionalShape))
            {
                // Init runs only if, after the kind change, the controller's current tool has the
                // expected type; it receives the anchor and lastPosition.
                GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.MoveAnchorOfBaseShapeElement;
                (GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingTool as MoveAnchorOfBaseShapeElementPointDrawingTool)?.Init(anchor, lastPosition);
            }
            else
            {
                GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.MoveAnchorOfAdditionalShapeElement;
                (GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingTool as MoveAnchorOfAdditionalShapeElementPointDrawingTool)?.Init(anchor, lastPosition);
            }

            return true;
        }

        /// <summary>
        /// Looks at each moved main shape line point and collects further line points of the same
        /// shape element into shapeLinePoints. At the end, the collected points are appended to the
        /// caller's list without duplicates and without points already present. The caller's list
        /// is changed in place.
        /// </summary>
        private static void HandleUserDefinedShapeLines(SingleShapeVisualHostBase              singleShapeVisualHostBase,
                                                        List<Interfaces.IMoveableItem> interestedMoveableItems)
        {
            var shapeLinePoints = new List<MainShapeLinePointBase>();

            foreach (var movableItem in interestedMoveableItems)
            {
                if (movableItem is MainShapeLinePointMoveable moveable)
                {
                    var singleShapePartViewModel = moveable.SingleShapePartViewModelBase;

                    if (singleShapePartViewModel is MainShapeLinePointViewModel shapeLinePointViewModelToMove)
                    {
                        // The candidates are all moveable line points on the host that belong to
                        // the same shape element as the point being moved.
                        var usedShapeLinePoints
                            = singleShapeVisualHostBase.VisualCollection.OfType<MainShapeLinePointMoveable>()
                                                       .Where(item => ((MainShapeLinePointViewModel) item.SingleShapePartViewModelBase).ShapeElementDataViewModel.Equals(shapeLinePointViewModelToMove.ShapeElementDataViewModel))
                                                       .ToList();

                        // Calculate the shape line points which are interested in movements.
                        // Based on the starting point to move, other points may follow in the direction of the movement.
                        MainShapeLinePointMoveable? interestedMoveableItem;

                        if (false /* other version: shapeLinePointViewModelToMove.ShapeCurveTypeForMainLine == ShapeCurveType.Vario (ShapeCurveType holds no Vario) */)
                        {
                            // Check if start point is the end point of another line
                            MainShapeLinePointMoveable? foundPoint = null;
                            foreach (var usedShapeLinePoint in usedShapeLinePoints)
                            {
                                if (usedShapeLinePoint.MainShapeLinePointViewModel.NextMainShapeLineViewModel?.Equals(shapeLinePointViewModelToMove.MainShapeLineViewModel) == true)
                                {
                                    if (usedShapeLinePoint.MainShapeLinePointViewModel.IsCurrentPointLocationLeftHalf.Equals(shapeLinePointViewModelToMove.IsCurrentPointLocationLeftHalf))
                                    {
                                        foundPoint = usedShapeLinePoint;
                                        break;
                                    }
                                }
                            }

                            // If no start point was found set it normally
                            if (foundPoint == null)
                            {
                                if (!moveable.MainShapeLinePointViewModel.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.Base))
                                {
                                    foundPoint = usedShapeLinePoints.Last();
                                }
                            }

                            if (foundPoint == null)
                            {
                                continue;
                            }

                            shapeLinePoints.Add(foundPoint);

                            MainShapeLinePointMoveable? addedPoint = null;

                            do
                            {
                                if (foundPoint != null)
                                {
                                    if (foundPoint.SingleShapePartViewModelBase is MainShapeLinePointViewModel shapeLinePointViewModel)
                                    {
                                        if (false /* other version: shapeLinePointViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.Vario (ShapeCurveType holds no Vario) */)
                                        {
                                            addedPoint = null;
                                            foreach (var usedShapeLinePoint in usedShapeLinePoints)
                                            {
                                                if (usedShapeLinePoint.MainShapeLinePointViewModel.NextMainShapeLineViewModel == shapeLinePointViewModel.MainShapeLineViewModel
                                                    && usedShapeLinePoint.MainShapeLinePointViewModel.IsCurrentPointLocationLeftHalf == shapeLinePointViewModel.IsCurrentPointLocationLeftHalf)
                                                {
                                                    addedPoint = usedShapeLinePoint;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (addedPoint != null)
                                    {
                                        shapeLinePoints.Add(addedPoint);
                                    }

                                    foundPoint = addedPoint;
                                }
                            }
                            while (false /* other version: foundPoint != null && foundPoint.MainShapeLinePointViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.Vario (ShapeCurveType holds no Vario) */);
                        }

                        interestedMoveableItem = usedShapeLinePoints
                           .FirstOrDefault(d => d.MainShapeLinePointViewModel.MainShapeLineViewModel.Equals(shapeLinePointViewModelToMove.NextMainShapeLineViewModel) &&
                                                d.MainShapeLinePointViewModel.IsCurrentPointLocationLeftHalf.Equals(shapeLinePointViewModelToMove.IsCurrentPointLocationLeftHalf));

                        if (false /* other version: interestedMoveableItem != null &&
                            interestedMoveableItem.MainShapeLinePointViewModel.
                                                   TableItemShapeLineViewModel.
                                                   ShapeCurveTypeForMainLine == ShapeCurveType.Vario (ShapeCurveType holds no Vario) */)
                        {
                            shapeLinePoints.Add(interestedMoveableItem);
                        }

                        do
                        {
                            interestedMoveableItem = interestedMoveableItem switch
                            {
                                MainShapeLinePointMoveable { SingleShapePartViewModelBase   : MainShapeLinePointViewModel { /* other version: MainShapeLineViewModel.TableItemShapeLineViewModel.ShapeCurveTypeForMainLine : ShapeCurveType.Vario (ShapeCurveType holds no Vario) */ } shapeLinePointViewModel }point when false => usedShapeLinePoints
                                                                                                                                                                                                                             .FirstOrDefault(d => d.MainShapeLinePointViewModel.MainShapeLineViewModel.Equals(shapeLinePointViewModel.NextMainShapeLineViewModel) &&
                                                                                                                                                                                                                                                  d.MainShapeLinePointViewModel.IsCurrentPointLocationLeftHalf
                                                                                                                                                                                                                                                  .Equals(shapeLinePointViewModel.IsCurrentPointLocationLeftHalf)),
                                _ => null
                            };

                            if (false /* other version: interestedMoveableItem != null &&
                                interestedMoveableItem.MainShapeLinePointViewModel.
                                                       ShapeCurveTypeForMainLine == ShapeCurveType.Vario (ShapeCurveType holds no Vario) */)
                            {
                                shapeLinePoints.Add(interestedMoveableItem);
                            }
                        }
                        while (false /* other version: interestedMoveableItem != null &&
                               interestedMoveableItem.MainShapeLinePointViewModel.
                                                      ShapeCurveTypeForMainLine == ShapeCurveType.Vario (ShapeCurveType holds no Vario) */);
                    }
                }
            }

            // Add found main shape lines to the interestedMoveableItems.
            interestedMoveableItems.AddRange(shapeLinePoints.Distinct()
                                                            .Where(point => !interestedMoveableItems.Contains(point))
                                                            .ToList());
        }

        /// <summary>
        /// True only when the visual exists, has a part view model, and that view model is among
        /// the currently selected parts of this host. A null visual counts as not selected.
        /// </summary>
        private static bool IsDrawingVisualSelected(SingleShapeVisualHostBase              singleShapeVisualHostBase,
                                                    [CanBeNull] DrawingVisualViewModeled? drawingVisualToCheckSelection)
        {
            var singleShapePartViewModel = drawingVisualToCheckSelection?.SingleShapePartViewModelBase;

            if (singleShapePartViewModel == null)
            {
                return false;
            }

            var selectedSingleShapePartViewModelsViewModels
                = SingleShapeHelper.GetCurrentSelectedSingleShapePartViewModels(singleShapeVisualHostBase)
                                   .ToList();

            return selectedSingleShapePartViewModelsViewModels.Contains(singleShapePartViewModel);
        }

        /// <summary>
        /// Non-additive mode returns the new list, which replaces the selection. Additive mode
        /// starts from the current selection and toggles each requested item: selected {A, B} and
        /// requested {B, C} give {A, C}. A requested item listed twice is toggled twice and ends
        /// where it started.
        /// </summary>
        private List<T> MatchSelectionInAdditiveMode<T>(ISelectedElements<T> globalStatusEntry, List<T> viewModelsToSelect)
        {
            if (!isAdditive)
            {
                return viewModelsToSelect;
            }

            var elementsToSelectInAdditiveMode = globalStatusEntry.SelectedItems.ToList();
            foreach (var viewModel in viewModelsToSelect)
            {
                if (elementsToSelectInAdditiveMode.Contains(viewModel))
                {
                    elementsToSelectInAdditiveMode.Remove(viewModel);
                }
                else
                {
                    elementsToSelectInAdditiveMode.Add(viewModel);
                }
            }

            viewModelsToSelect = elementsToSelectInAdditiveMode;
            return viewModelsToSelect;
        }

        /// <summary>
        /// Commits a finished drag. The grading points behind moved line points, free marks and
        /// origin marks are collected before the actions complete. The accumulated status delta is
        /// then applied to them through the shaping business inside a grading-point transaction.
        /// Afterwards offsets and sizes are recalculated and the drag state is cleared, including
        /// the active host.
        /// </summary>
        private void MoveActionCompleted(SingleShapeVisualHostBase? singleShapeVisualHostBase)
        {
            // Get the IEnumerable of the Grading Points.
            var gksGradingPointViewModels = moveActions.OfType<MoveShapeLinePointAction>()
                                                       .Select(action => action.DrawingVisual.GksGradingPointViewModel)
                                                       .ToList();

            gksGradingPointViewModels
               .AddRange(moveActions.OfType<MoveFreeShapeMarkAction>()
                                    .Select(action => action.DrawingVisual.GksGradingPointViewModel)
                                    .ToList());

            gksGradingPointViewModels.AddRange(moveActions
                                              .OfType<MoveOriginShapeMarkAction>()
                                              .Select(action => action.DrawingVisual.GksGradingPointViewModel)
                                              .ToList());

            // Without a single shape view model for the host, the grading-point step is skipped,
            // but the actions still complete and the state is still cleared.
            var tableItemSingleShapeViewModel = SingleShapeHelper.GetGksSingleShapeViewModel(singleShapeVisualHostBase)
                                                                 ?.SingleShapeDataViewModel;

            // Created before the actions' MoveCompleted calls and closed after the grading-point
            // transaction, so it spans both.
            var mergedTransaction = new MergedTransaction();
            moveActions.ForEach(d => d.MoveCompleted());

            if (gksGradingPointViewModels.Any() &&
                tableItemSingleShapeViewModel != null)
            {
                // Open transaction.
                using (new TransactionUnit(TransactionId.SingleShape_MoveGradingPoint, true))
                {
                    var tableItemGradingPointViewModels = gksGradingPointViewModels
                       .Select(d => d.TableItemGradingPointViewModel).ToList();

                    // This is the total movement of the whole drag, not of the last step. Line
                    // shapes receive it rounded to whole units with Math.Round's default
                    // round-half-to-even rule, so (3.6, -2.5) becomes (4, -2); grading receives
                    // the raw values. A business that implements both interfaces gets both calls.
                    var deltaX = GksViewViewModelBase.StatusInfoDeltaMovement.X;
                    var deltaY = GksViewViewModelBase.StatusInfoDeltaMovement.Y;

                    (GksViewViewModelBase.ShapingBusiness as IShapingLineShape)?.SingleShapeBusiness.
                    MoveGradingPointsForLineShape(tableItemSingleShapeViewModel,
                                                  tableItemGradingPointViewModels,
                                                  (int)Math.Round(deltaX),
                                                  (int)Math.Round(deltaY));

                    if (GksViewViewModelBase.ShapingBusiness is
                        IShapingGrading shapingGrading)
                    {
                        shapingGrading.SingleShapeBusiness.MoveGradingPointsForGrading(tableItemSingleShapeViewModel,
                                                                                       tableItemGradingPointViewModels,
                                                                                       deltaX, deltaY, null,
                                                                                       false);
                    }
                }
            }

            // Close Transaction (Merged)
            mergedTransaction.Close();

            // Runs after every committed drag, also when no grading points were collected.
            GksViewViewModelBase.CalculateOffsetsAndSizes();

            moveActions.Clear();
            DrawingToolInfoController.Close();
            // With the host reset, a later release on any host is ignored until the next press
            // sets it again.
            CurrentActionedSingleShapeVisualHost = null;
        }

        /// <summary>
        /// Only line-shape views have their anchor view models removed here. Each one is cleaned up
        /// before the list is replaced by an empty one; other view model types are left alone.
        /// </summary>
        private void RemoveAnchorViewModels()
        {
            if (GksViewViewModelBase is LineShapeViewViewModel lineShapeViewViewModel &&
                lineShapeViewViewModel.TheOneAndOnlyGksSingleShapeViewModel.AnchorViewModels.Any())
            {
                lineShapeViewViewModel.TheOneAndOnlyGksSingleShapeViewModel
                                      .AnchorViewModels
                                      .ForEach(x => x.Cleanup());
                lineShapeViewViewModel.TheOneAndOnlyGksSingleShapeViewModel
                                      .AnchorViewModels =
                    Enumerable.Empty<AnchorViewModelBase>().ToList();
            }
        }

        /// <summary>
        /// Does nothing when there is no band, so the release and move handlers can call it whether
        /// or not a band exists.
        /// </summary>
        private void RemoveRubberBand(SingleShapeVisualHostBase singleShapeVisualHostBase)
        {
            if (selectionRectangle == null)
            {
                return;
            }

            singleShapeVisualHostBase.VisualCollection.Remove(selectionRectangle);
            selectionRectangle = null;
        }

        /// <summary>
        /// Each SetInGlobalStatus overload maps one kind of part view model to the items kept in
        /// its entry of the global selection service, and writes them through
        /// MatchSelectionInAdditiveMode. An empty list returns early and leaves that entry as it
        /// is. Clearing other kinds on a plain click is therefore done by
        /// ClearSingleShapePartSelection, not here.
        /// </summary>
        private void SetInGlobalStatus(IList<KnittingRangePlacementViewModel> knittingRangeViewModels)
        {
            if (!knittingRangeViewModels.Any())
            {
                return;
            }

            var knittingRangePlacementDataViewModels =
                knittingRangeViewModels.Select(d => d.KnittingRangePlacementDataViewModel).ToList();

            var selectedKnittingRangePlacementDataViewModels
                = DependencyInjectionFactory.GetInstance<IGlobalStatus>()
                                            .SelectionService.SelectedKnittingRangePlacementDataViewModels;

            selectedKnittingRangePlacementDataViewModels.SelectedItems =
                MatchSelectionInAdditiveMode(selectedKnittingRangePlacementDataViewModels,
                                             knittingRangePlacementDataViewModels);
        }

        /// <summary>
        /// Anchor view models are stored as they are, without mapping to another view model.
        /// </summary>
        private void SetInGlobalStatus(IList<IGksShapeElementAnchorViewModel> anchorViewModels)
        {
            if (!anchorViewModels.Any())
            {
                return;
            }

            var _anchorViewModels =
                anchorViewModels.ToList();

            var selectedShapeElementAnchorViewModels
                = DependencyInjectionFactory.GetInstance<IGlobalStatus>()
                                            .SelectionService.SelectedShapeElementAnchorViewModels;

            selectedShapeElementAnchorViewModels.SelectedItems =
                MatchSelectionInAdditiveMode(selectedShapeElementAnchorViewModels,
                                             _anchorViewModels);
        }
        
        private void SetInGlobalStatus(IList<ControlDimensionViewModel> controlDimensionViewModels)
        {
            if (!controlDimensionViewModels.Any())
            {
                return;
            }

            // Control dimensions are stored as their TableItemControlDimensioningViewModel.
            var tableItemControlDimensioningViewModels =
                controlDimensionViewModels.Select(d => d.TableItemControlDimensioningViewModel).ToList();

            var selectedControlDimensioningViewModels
                = DependencyInjectionFactory.GetInstance<IGlobalStatus>()
                                            .SelectionService.SelectedControlDimensioningViewModels;

            selectedControlDimensioningViewModels.SelectedItems =
                MatchSelectionInAdditiveMode(selectedControlDimensioningViewModels,
                                             tableItemControlDimensioningViewModels);
        }

        /// <summary>
        /// The selection is stored as the ConcreteDimensioningViewModel of each grading dimension.
        /// </summary>
        private void SetInGlobalStatus(IList<GradingDimensionViewModel> gradingDimensionViewModels)
        {
            if (!gradingDimensionViewModels.Any())
            {
                return;
            }

            var concreteDimensioningViewModels =
                gradingDimensionViewModels.ToArray();

            if (concreteDimensioningViewModels.Length == 0)
            {
                return;
            }

            var concreteDimensionViewModels =
                concreteDimensioningViewModels.Select(d => d.ConcreteDimensioningViewModel).ToList();

            var selectedConcreteDimensioningViewModels
                = DependencyInjectionFactory.GetInstance<IGlobalStatus>()
                                            .SelectionService.SelectedConcreteDimensioningViewModels;

            selectedConcreteDimensioningViewModels.SelectedItems =
                MatchSelectionInAdditiveMode(selectedConcreteDimensioningViewModels,
                                             concreteDimensionViewModels);
        }

        /// <summary>
        /// The shape line point entry is filled with the TableItemShapeLineViewModel of each point.
        /// </summary>
        private void SetInGlobalStatus(IList<MainShapeLinePointViewModel> shapeLinePointViewModels)
        {
            if (!shapeLinePointViewModels.Any())
            {
                return;
            }

            var tableItemShapeLineViewModels =
                shapeLinePointViewModels.Select(d => d.TableItemShapeLineViewModel).ToList();

            var selectedShapeLinePointViewModels
                = DependencyInjectionFactory.GetInstance<IGlobalStatus>()
                                            .SelectionService.SelectedShapeLinePointViewModels;

            selectedShapeLinePointViewModels.SelectedItems =
                MatchSelectionInAdditiveMode(selectedShapeLinePointViewModels, tableItemShapeLineViewModels);
        }

        private void SetInGlobalStatus(IList<MainShapeLineViewModel> shapeLineViewModels)
        {
            if (!shapeLineViewModels.Any())
            {
                return;
            }

            // Shape lines are stored as their TableItemShapeLineViewModel.
            var tableItemShapeLineViewModels =
                shapeLineViewModels.Select(d => d.TableItemShapeLineViewModel)
                                   .ToList();

            var selectedShapeLineViewModels  = DependencyInjectionFactory.GetInstance<IGlobalStatus>()
                                                                        .SelectionService.SelectedShapeLineViewModels;

            selectedShapeLineViewModels.SelectedItems = MatchSelectionInAdditiveMode(selectedShapeLineViewModels, tableItemShapeLineViewModels);
        }

        /// <summary>
        /// Same toggle as MatchSelectionInAdditiveMode, written out against the
        /// SelectedShapeElementViewModels entry of SelectionService rather than an entry resolved
        /// from the container.
        /// </summary>
        private void SetInGlobalStatus(IList<AdditionalShapeElementViewModel> additionalShapeElementViewModels)
        {
            if (!additionalShapeElementViewModels.Any())
            {
                return;
            }

            var shapeElementDataViewModels =
                additionalShapeElementViewModels.Select(item => item.ShapeElementDataViewModel).ToList();

            if (isAdditive)
            {
                var elementsToSelectInAdditiveMode =
                    SelectionService.SelectedShapeElementViewModels.SelectedItems.ToList();

                foreach (var viewModel in shapeElementDataViewModels)
                {
                    if (elementsToSelectInAdditiveMode.Contains(viewModel))
                    {
                        elementsToSelectInAdditiveMode.Remove(viewModel);
                    }
                    else
                    {
                        elementsToSelectInAdditiveMode.Add(viewModel);
                    }
                }

                shapeElementDataViewModels = elementsToSelectInAdditiveMode;
            }

            SelectionService.SelectedShapeElementViewModels.SelectedItems = shapeElementDataViewModels;
        }

        /// <summary>
        /// Free and origin marks share SelectedOriginOrFreeShapeMarkViewModels through the
        /// ShapeMarkViewModelBase overload. Non-additive calls come only from a single clicked
        /// part, so at most one of these two lists is non-empty then. In additive mode, the second
        /// call toggles against the selection left by the first.
        /// </summary>
        private void SetInGlobalStatus(IList<FreeShapeMarkViewModel> markPointGradingViewModels)
        {
            SetInGlobalStatus(markPointGradingViewModels.OfType<ShapeMarkViewModelBase>().ToList());
        }

        private void SetInGlobalStatus(IList<OriginShapeMarkViewModelOfAdditionalShapeElement> markPointGradingViewModels)
        {
            SetInGlobalStatus(markPointGradingViewModels.OfType<ShapeMarkViewModelBase>().ToList());
        }

        private void SetInGlobalStatus(IList<ShapeMarkViewModelBase> shapeMarkPointViewModels)
        {
            if (!shapeMarkPointViewModels.Any())
            {
                return;
            }

            // Marks are stored as their TableItemShapeMarkViewModel, the same table item the mark
            // offset editor receives on a double click.
            var tableItemShapeMarkViewModels =
                shapeMarkPointViewModels.Select(d => d.TableItemShapeMarkViewModel)
                                        .ToList();

            var selectedOriginOrFreeShapeMarkViewModels = DependencyInjectionFactory.GetInstance<IGlobalStatus>()
                                                                                    .SelectionService
                                                                                    .SelectedOriginOrFreeShapeMarkViewModels;

            selectedOriginOrFreeShapeMarkViewModels.SelectedItems =
                MatchSelectionInAdditiveMode(selectedOriginOrFreeShapeMarkViewModels, tableItemShapeMarkViewModels);
        }

        /// <summary>
        /// Line-dependent marks have their own selection entry, separate from free and origin
        /// marks.
        /// </summary>
        private void SetInGlobalStatus(IList<LineDependentShapeMarkViewModel> markPointOfLineViewModels)
        {
            if (!markPointOfLineViewModels.Any())
            {
                return;
            }

            var tableItemShapeMarkViewModels =
                markPointOfLineViewModels.Select(d => d.TableItemShapeMarkViewModel)
                                         .ToList();

            var selectedLineDependentShapeMarkViewModels = DependencyInjectionFactory.GetInstance<IGlobalStatus>()
                                                                                     .SelectionService
                                                                                     .SelectedLineDependentShapeMarkViewModels;

            selectedLineDependentShapeMarkViewModels.SelectedItems =
                MatchSelectionInAdditiveMode(selectedLineDependentShapeMarkViewModels, tableItemShapeMarkViewModels);
        }

        /// <summary>
        /// Unlike the other overloads, this one has no empty check: a null or empty input becomes
        /// an empty list. In non-additive mode, a SetSelection call without groups therefore
        /// empties the grading points group selection; in additive mode, the current groups are
        /// kept unchanged.
        /// </summary>
        private void SetInGlobalStatus(IEnumerable<GradingPointsGroupViewModel>? gradingPointsGroupViewModels)
        {
            var tableItemGradingPointGroupingViewModels =
                gradingPointsGroupViewModels?.Select(d => d.TableItemGradingPointGroupingViewModel).ToList();

            tableItemGradingPointGroupingViewModels ??= new List<ITableItemGradingPointGroupingViewModel>();

            var selectedGradingPointsGroupsViewModels = DependencyInjectionFactory.GetInstance<IGlobalStatus>()
                                                                                  .SelectionService.SelectedGradingPointsGroupsViewModels;

            selectedGradingPointsGroupsViewModels.SelectedItems =
                MatchSelectionInAdditiveMode(selectedGradingPointsGroupsViewModels, tableItemGradingPointGroupingViewModels);
        }

        /// <summary>
        /// Splits the parts by view model type and hands each group to its SetInGlobalStatus
        /// overload. The calls run in sequence, and empty groups leave their entries alone, except
        /// for grading points groups.
        /// </summary>
        private void SetSelection(IEnumerable<SingleShapePartViewModel> singleShapePartViewModels)
        {
            var singleShapePartViewModelsList = singleShapePartViewModels.ToList();
            
            SetInGlobalStatus(
                              singleShapePartViewModelsList.OfType<MainShapeLineViewModel>()
                                                           .ToList());

            SetInGlobalStatus(
                              singleShapePartViewModelsList.OfType<MainShapeLinePointViewModel>()
                                                           .ToList());


            SetInGlobalStatus(
                              singleShapePartViewModelsList
                                 .OfType<FreeShapeMarkViewModel>()
                                 .ToList());

            SetInGlobalStatus(
                              singleShapePartViewModelsList.OfType
                                  <OriginShapeMarkViewModelOfAdditionalShapeElement>()
                                                           .ToList());

            SetInGlobalStatus(
                              singleShapePartViewModelsList
                                 .OfType<LineDependentShapeMarkViewModel>()
                                 .ToList());

            SetInGlobalStatus(
                              singleShapePartViewModelsList
                                 .OfType<GradingDimensionViewModel>()
                                 .ToList());
            
            SetInGlobalStatus(
                              singleShapePartViewModelsList
                                 .OfType<ControlDimensionViewModel>()
                                 .ToList());

            SetInGlobalStatus(
                              singleShapePartViewModelsList
                                 .OfType<AdditionalShapeElementViewModel>()
                                 .ToList());

            SetInGlobalStatus(
                              singleShapePartViewModelsList
                                 .OfType<KnittingRangePlacementViewModel>()
                                 .ToList());

            SetInGlobalStatus(
                              singleShapePartViewModelsList
                                 .OfType<IGksShapeElementAnchorViewModel>()
                                 .ToList());

            SetInGlobalStatus(
                              singleShapePartViewModelsList.OfType
                                  <GradingPointsGroupViewModel>());
        }

        /// <summary>
        /// Drops selected grading points whose mirror across the vertical origin axis is also
        /// selected, keeping the one on the master side. Ordering by the comparison puts
        /// master-side points first, since false sorts before true. Each master point removes its
        /// partner before the partner is visited, and the partner's own check is skipped because it
        /// is no longer in the list.
        /// </summary>
        private void SortOutMirroredItems([JetBrains.Annotations.NotNull] IList<DrawingVisualViewModeled> interestedSelectedObjects,
                                          bool leftSideIsMaster)
        {
            // Sort out mirrored items.
            var mirroredDrawingVisualViewModels =
                interestedSelectedObjects.OfType<GradingPointBase>()
                                         .OrderBy(d => leftSideIsMaster != d.GksGradingPointViewModel.IsCurrentPointLocationLeftHalf)
                                         .ToList();

            // Without grading points in the selection, nothing is removed.
            if (!mirroredDrawingVisualViewModels.Any())
            {
                return;
            }

            foreach (var mirroredDrawingVisualViewModel in mirroredDrawingVisualViewModels)
            {
                // Check whether a DrawingVisualViewModel is in the interestedSelectedObjects list or not.
                if (interestedSelectedObjects.Contains(mirroredDrawingVisualViewModel))
                {
                    // Make a check if we've a mirrored TableItemGradingPointViewModel in the mirroredDrawingVisualViewModels list
                    var mirroredTableItemGradingPointViewModel = mirroredDrawingVisualViewModel.SingleShapePartViewModelBase
                                                                       .ShapingBase
                                                                       .GradingPointBusiness
                                                                       .GetMirroredGradingPointOfVerticalOriginAxis(
                                                                        mirroredDrawingVisualViewModel.GksGradingPointViewModel
                                                                                                      .TableItemGradingPointViewModel);
                    // If one is found then remove it from the interestedSelectedObjects list.
                    if (mirroredTableItemGradingPointViewModel != null)
                    {
                        // The partner is removed only when it is itself among the selected grading
                        // points; a mirror that is not selected is simply not found.
                        var mirroredDrawingVisual = mirroredDrawingVisualViewModels
                                                   .FirstOrDefault(d =>
                                                                       d.GksGradingPointViewModel
                                                                        .TableItemGradingPointViewModel
                                                                        .Equals(mirroredTableItemGradingPointViewModel));
                        // Safety check if we really came up with a mirrored DrawingVisualViewModel
                        if (mirroredDrawingVisual != null)
                        {
                            interestedSelectedObjects.Remove(mirroredDrawingVisual);
                        }
                    }
                }
            }
        }
    }
}
