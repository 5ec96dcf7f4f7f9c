/*
 * Drives the pointer tool on the raster shape area by selecting shape parts on mouse presses and
 * dragging the selected contours while the left button is held. A left press records the grid
 * position under the mouse as the drag anchor, sets the selection (Ctrl keeps what is already
 * selected) and marks the tool active. Mouse moves with the button held build the move actions
 * once, on the first move, from the selected movable contour visuals, then give each of them the
 * total offset from the anchor. Mouse moves without the button only hit-test, open tooltips and
 * pick a cursor. Releasing the button completes the actions, clears their dragging flags and
 * empties the list, then hands the moved contour models and the final offset to the view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.RasterShapeDrawingTools.MoveActions;
using Phx.Components.UI.RasterViews.Common.DrawingTools.Utils;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.PinVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.RasterShapeVisuals;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
using Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.Models.RasterShapeModels;
using Phx.Components.UI.RasterViews.ViewModels.RasterShape;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.RasterShapeDrawingTools;

/// <summary>
///     A pointer drawing tool for the raster shape area.
/// </summary>
public class RasterShapePointerDrawingTool : DrawingToolNdAreaBase
{
    private int clickCount;
    /// <summary>
    /// True only when Control is the sole modifier held at the last press; when true, the existing
    /// selection is kept and the click adds to it.
    /// </summary>
    private bool isAdditive;
    /// <summary>
    /// Set only on left press and not updated while dragging, so every delta computed in
    /// HandleMoveActions is the total offset from the press point, not the step since the last
    /// move.
    /// </summary>
    private Position<int> lastPositionRowColumnIndex;

    /// <summary>
    /// Empty means no drag is in progress; it is filled on the first drag move and cleared in
    /// MoveActionCompleted.
    /// </summary>
    private IList<MoveRasterShapeActionBase>
        moveActions = new List<MoveRasterShapeActionBase>();

    private readonly IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    /// <summary>
    /// Hands the move-shape view model and the arrow cursor to the base tool.
    /// </summary>
    public RasterShapePointerDrawingTool([NotNull] DrawingViewViewModelBase drawingViewViewModelBase) : base(
        drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaMoveShapeViewModel,
        Cursors.Arrow)
    {
    }

    /// <summary>
    /// Set on left press, cleared on release and in Reset; the move handler only drags while the
    /// left button is pressed and this is true.
    /// </summary>
    public virtual bool IsActive { get; protected set; }

    /// <summary>
    /// Casts the base view model, so the tool needs a DesignViewViewModel; any other view model
    /// throws InvalidCastException on first use.
    /// </summary>
    private RasterShapeViewModel RasterShapeViewModel => ((DesignViewViewModel)DrawingViewViewModelBase).RasterShapeViewModel;

    /// <summary>
    /// Events from hosts other than RasterShapeVisualHost return true without changing state.
    /// </summary>
    public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender,
        MouseButtonEventArgs mouseButtonEventArgs)
    {
        if (visualHostBase is not RasterShapeVisualHost rasterShapeVisualHost)
            return true;

        // The anchor is captured before any selection change, so a drag that follows this press
        // measures its offset from here.
        lastPositionRowColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

        IsActive = true;

        // Check and set isAdditive to true or false.
        CheckAndSetAdditiveMode();

        clickCount = mouseButtonEventArgs.ClickCount;
        var drawingVisual = HitTestAndHighlightingNew(rasterShapeVisualHost,
            mouseButtonEventArgs.GetPosition(rasterShapeVisualHost)) as RasterShapeVisualBase;

        // Pressing on a part that is already selected, without Ctrl, keeps the whole selection and
        // returns early, so the drag that follows moves every selected part and not just this one.
        if (IsDrawingVisualSelected(rasterShapeVisualHost, drawingVisual) && !isAdditive)
            return false;

        // A plain press on empty space clears the selection; a Ctrl press never clears.
        if (!isAdditive)
            RasterShapeViewModel.ClearRasterShapePartSelection();

        if (drawingVisual != null)
            DoMouseClickSelection(drawingVisual);

        return true;
    }

    public override bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender,
        MouseButtonEventArgs mouseButtonEventArgs)
    {
        IsActive = false;

        // Closes the info popup that HandleMoveActions opens during a drag.
        DrawingToolInfoPopupController.Close();

        // Changes are committed only when a drag actually created move actions; a click without
        // movement commits nothing.
        if (visualHostBase is RasterShapeVisualHost rasterShapeVisualHost && moveActions.Any())
            MoveActionCompleted(rasterShapeVisualHost);

        return base.OnPreviewMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs);
    }

    public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender,
        MouseEventArgs mouseEventArgs)
    {
        if (visualHostBase is not RasterShapeVisualHost rasterShapeVisualHost)
            return false;

        var currentPositionRowColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

        // Drag branch when the button is held and a press started on this tool; otherwise hover
        // handling.
        if (mouseEventArgs.LeftButton == MouseButtonState.Pressed && IsActive)
        {
            HandleMoveActions(rasterShapeVisualHost, currentPositionRowColumnIndex);
        }
        else
        {
            HandleHitTest(rasterShapeVisualHost, mouseEventArgs);
            var moveableItemUnderMouse = rasterShapeVisualHost.DrawingVisualUnderMouse as IMoveableItem;
            // Fixed items and empty space get the arrow; Rows gives a vertical-move cursor,
            // Columns a horizontal one, and any other direction value leaves the cursor as it was.
            if (moveableItemUnderMouse is { IsMovingFixed: false })
            {
                switch (moveableItemUnderMouse.MovingFixedDirectionType)
                {
                    case FixedDirectionType.Both:
                        DrawingViewViewModelBase.DrawingToolCursorNdArea = CursorResources.Move;
                        break;
                    case FixedDirectionType.Rows:
                        DrawingViewViewModelBase.DrawingToolCursorNdArea = CursorResources.MoveVertical;
                        break;
                    case FixedDirectionType.Columns:
                        DrawingViewViewModelBase.DrawingToolCursorNdArea = CursorResources.MoveHorizontal;
                        break;
                }
            }
            else
            {
                DrawingViewViewModelBase.DrawingToolCursorNdArea = Cursors.Arrow;
            }
        }

        return false;
    }


    /// <summary>
    /// A right press on a part that is not selected selects it first, so the context menu opens for
    /// that part; a part that is already selected keeps the current selection.
    /// </summary>
    public override bool OnPreviewMouseRightButtonDownFromHost(VisualHostBase visualHostBase, object sender,
        MouseButtonEventArgs mouseButtonEventArgs)
    {
        if (visualHostBase is not RasterShapeVisualHost rasterShapeVisualHost)
            return false;

        // Hit test
        var drawingVisual = HitTestAndHighlightingNew(rasterShapeVisualHost,
            mouseButtonEventArgs.GetPosition(rasterShapeVisualHost)) as RasterShapeVisualBase;

        if (drawingVisual == null)
            return false;

        if (IsDrawingVisualSelected(rasterShapeVisualHost, drawingVisual))
            return false;

        CheckAndSetAdditiveMode();

        if (!isAdditive)
            RasterShapeViewModel.ClearRasterShapePartSelection();

        DoMouseClickSelection(drawingVisual);
        return false;
    }

    /// <summary>
    /// Fills the menu from the part model's action ribbon commands; a visual without a model passes
    /// null commands to the helper.
    /// </summary>
    internal override void CreateContextMenu(ContextMenu contextMenu, DrawingVisualBase drawingVisualBase)
    {
        if (drawingVisualBase is RasterShapeVisualBase rasterShapeVisualBase)
        {
            var actionRibbonCommands = rasterShapeVisualBase.RasterShapePartModel?.ActionRibbonCommands;
            ContextMenuHelper.CreateContextMenuOfActionRibbonCommands(contextMenu, actionRibbonCommands);
        }
    }

    internal override void Reset()
    {
        base.Reset();
        IsActive = false;
    }

    /// <summary>
    /// Equals against Control alone means that Ctrl+Shift, for example, does not count as additive.
    /// </summary>
    private void CheckAndSetAdditiveMode() => isAdditive = Keyboard.Modifiers.Equals(ModifierKeys.Control);

    /// <summary>
    /// Replaces moveActions only when at least one selected visual is movable. If none is, the list
    /// stays empty, and creation is tried again on every drag move.
    /// </summary>
    private void CreateMoveActions(RasterShapeVisualHost rasterShapeVisualHost,
        IMoveableItem moveableItemUnderMouse)
    {
        // Add selected Drawing visuals to raster shape move actions.
        var selectedDrawingVisuals = GetCurrentSelectedRasterShapeVisuals(rasterShapeVisualHost).ToList();
        if (selectedDrawingVisuals.Any())
        {
            var filteredMoveableSelectedDrawingVisuals =
                selectedDrawingVisuals.OfType<IMoveableItem>().ToList();
            if (filteredMoveableSelectedDrawingVisuals.Any())
            {
                var moveActionsTaken = CreateMoveActions(rasterShapeVisualHost,
                    filteredMoveableSelectedDrawingVisuals);
                if (moveActionsTaken != null)
                    moveActions = moveActionsTaken.ToList();
            }
        }
    }

    /// <summary>
    /// Only RasterShapeContourVisual items produce actions; other movable types in the list are
    /// ignored. The status offset set here is overwritten with the real delta by HandleMoveActions
    /// right after this returns.
    /// </summary>
    private IEnumerable<MoveRasterShapeActionBase> CreateMoveActions(RasterShapeVisualHost rasterShapeVisualHost,
        IList<IMoveableItem> interestedMoveableItems)
    {
        if (rasterShapeVisualHost == null)
            return null;
        if (!interestedMoveableItems.Any())
            return null; // Checks should be made before this call.
        var newMoveActions = new List<MoveRasterShapeActionBase>();
        IsActive = true;
        RasterShapeViewModel.StatusInfoDeltaMovementRowsColumns =
            lastPositionRowColumnIndex.ToPoint(); // Set to the previous mouse position.

        // Contours....................
        var rasterShapeContourVisuals =
            interestedMoveableItems.OfType<RasterShapeContourVisual>().ToList();
        if (rasterShapeContourVisuals.Any())
            foreach (var rasterShapeContourVisual in rasterShapeContourVisuals)
                newMoveActions.Add(new MoveRasterShapeContourAction(rasterShapeVisualHost, rasterShapeContourVisual));

        // Set IsDragging to true for the moved items.
        foreach (var newMoveAction in newMoveActions)
            newMoveAction.DrawingVisual.DrawingVisualState.IsDragging = true;

        // The IsDragging flags set just above are cleared again in MoveActionCompleted.
        return newMoveActions;
    }

    /// <summary>
    /// Wraps the clicked part's model in a one-element sequence so that single clicks use the same
    /// selection path as SetSelection.
    /// </summary>
    private void DoMouseClickSelection(RasterShapeVisualBase drawingPartVisualViewModeled)
    {
        IEnumerable<RasterShapePartModel> toSelect = new[]
        {
            drawingPartVisualViewModeled.RasterShapePartModel
        };

        SetSelection(toSelect);
    }

    /// <summary>
    ///     Returns the currently selected raster shape contour models (See RasterShapeViewModel.SelectedRasterShapeContourModels).
    /// </summary>
    [NotNull]
    private IEnumerable<RasterShapePartModel> GetCurrentSelectedRasterShapeModels(
        RasterShapeVisualHost rasterShapeVisualHost)
    {
        // Only the selected contour models make up the selection here; the host parameter is not
        // used.
        var currentSelectedRasterShapePartModels = Enumerable.Empty<RasterShapePartModel>()
            .Concat(RasterShapeViewModel.SelectedRasterShapeContourModels);
        return currentSelectedRasterShapePartModels;
    }

    /// <summary>
    ///     Returns the currently selected <see cref="RasterShapeVisualBase" /> (See <see cref="GetCurrentSelectedRasterShapeModels" />).
    /// </summary>
    private IEnumerable<RasterShapeVisualBase> GetCurrentSelectedRasterShapeVisuals(
        RasterShapeVisualHost rasterShapeVisualHost)
    {
        // Filter on user selection
        var currentSelectedRasterShapePartModels =
            GetCurrentSelectedRasterShapeModels(rasterShapeVisualHost).ToList();
        // Look for the DrawingVisuals which are equivalent to the current selected models and return them.
        var rasterShapePartVisuals = rasterShapeVisualHost.VisualCollection.OfType<RasterShapeVisualBase>()
            .Where(item => currentSelectedRasterShapePartModels.Contains(item.RasterShapePartModel)).ToList();
        // Visuals are matched to the selection through Contains on their models, so visuals whose
        // model is not selected are left out.
        return rasterShapePartVisuals;
    }

    /// <summary>
    ///     Performs the hit test at the mouse position and opens the tool tip for the drawing visual under the mouse.
    /// </summary>
    private void HandleHitTest(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs)
    {
        var drawingVisualBaseUnderMouse =
            HitTestAndHighlightingNew(visualHostBase,
                mouseEventArgs.GetPosition(visualHostBase));
        if (drawingVisualBaseUnderMouse != null)
        {
            DrawingViewViewModelBase.DebugOutputViewModel.TraceDebugOutput("\n " +
                                                                     visualHostBase.DrawingVisualUnderMouse
                                                                         .GetType().Name);
            // Because && binds tighter than ||, the tooltip opens for a raster shape visual only
            // when it has a description, and for a pin reference mark in every case.
            if (visualHostBase.DrawingVisualToolTip.Description != null && drawingVisualBaseUnderMouse
                is RasterShapeVisualBase || drawingVisualBaseUnderMouse
                is NeedlePinReferenceMarkVisual)
            { 
                visualHostBase.DrawingVisualToolTip.IsOpen = true;
                DrawingViewViewModelBase.NeedleDataToolTipViewModel.DrawingVisualScreenTipViewModel.SyncWithDrawingVisualToolTip(visualHostBase
                    .DrawingVisualToolTip);
            }
        }
    }

    private void HandleMoveActions(RasterShapeVisualHost rasterShapeVisualHost,
        Position<int> currentPositionRowColumnIndex)
    {
        // Handle tooltip
        rasterShapeVisualHost.DrawingVisualToolTip.IsOpen = false;

        // Create moveactions if needed
        var moveableItemUnderMouse = rasterShapeVisualHost.DrawingVisualUnderMouse as IMoveableItem;
        // A drag that starts on a fixed item does nothing at all, not even the popup. A drag over
        // empty space still shows the popup and updates the status offset, but it only moves
        // actions that already exist.
        if (
            !moveActions.Any()
            && moveableItemUnderMouse is { IsMovingFixed: true })
            return;

        if (!DrawingToolInfoPopupController.IsOpen)
            DrawingToolInfoPopupController.Show(RasterShapeViewModel);

        if (!moveActions.Any() && moveableItemUnderMouse is { IsMovingFixed: false })
            CreateMoveActions(rasterShapeVisualHost, moveableItemUnderMouse);

        // Calculate target position
        var deltaRowsColumns = currentPositionRowColumnIndex.Subtract(lastPositionRowColumnIndex);

        // In the Kw state each component is rounded toward zero to an even number, because C# %
        // keeps the sign of the dividend: X=3 gives 2, X=-3 gives -2, and X=4 stays 4.
        if (DrawingViewViewModelBase.StateData.IsStateKw)
        {
            var modColumns = deltaRowsColumns.X % 2;
            if (modColumns < 0)
                deltaRowsColumns.X++;

            if (modColumns > 0)
                deltaRowsColumns.X--;

            var modRows = deltaRowsColumns.Y % 2;
            if (modRows < 0)
                deltaRowsColumns.Y++;

            if (modRows > 0)
                deltaRowsColumns.Y--;
        }

        // This status value also serves as the final offset that MoveActionCompleted commits.
        RasterShapeViewModel.StatusInfoDeltaMovementRowsColumns = deltaRowsColumns.ToPoint();
        DrawingToolInfoPopupController.SetWindowToMousePosition();

        // Do the move action
        moveActions.ForEach(d => d.MoveDelta(deltaRowsColumns));
    }

    private bool IsDrawingVisualSelected(RasterShapeVisualHost rasterShapeVisualHost,
        RasterShapeVisualBase drawingVisualToCheckSelection)
    {
        var rasterShapePartModel = drawingVisualToCheckSelection?.RasterShapePartModel;
        if (rasterShapePartModel == null)
            return false;

        // Concat selection possibilities
        var currentSelection = GetCurrentSelectedRasterShapeModels(rasterShapeVisualHost).ToList();

        var isSelected = currentSelection.Contains(
            rasterShapePartModel);

        return isSelected;
    }

    /// <summary>
    /// The contour models are collected before the list is cleared, because they are still needed
    /// for the commit that follows it.
    /// </summary>
    private void MoveActionCompleted(RasterShapeVisualHost rasterShapeVisualHost)
    {
        if (rasterShapeVisualHost == null)
            return;

        var singleShapePartModelsToMove = moveActions.OfType<MoveRasterShapeContourAction>()
            .Select(action => action.RasterShapeContourVisual.RasterShapeContourModel).ToList();

        moveActions.ForEach(action => action.MoveCompleted());

        // Set backed off drag state.
        moveActions.ForEach(d => d.DrawingVisual.DrawingVisualState.IsDragging = false);

        // Clear
        moveActions.Clear();

        if (singleShapePartModelsToMove.Any())
            RasterShapeViewModel.MoveRasterShapeContourModels(RasterShapeViewModel.StatusInfoDeltaMovementRowsColumns,
                singleShapePartModelsToMove);
    }

    /// <summary>
    /// Only contour models are passed on; isAdditive from the last press decides whether they
    /// replace the global selection or are added to it.
    /// </summary>
    private void SetSelection(IEnumerable<RasterShapePartModel> toSelect)
    {
        var toSelectList = toSelect.ToList();

        RasterShapeViewModel.SetInGlobalStatus(
            toSelectList.OfType<RasterShapeContourModel>().ToList(), isAdditive);
    }
}
