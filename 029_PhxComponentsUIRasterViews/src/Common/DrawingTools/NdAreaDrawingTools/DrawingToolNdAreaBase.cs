/*
 * Shared behaviour for the drawing tools that work in the Nd area of a raster drawing view:
 * starting a drawing action, dragging graspers or the whole shape with the left button held, and
 * finishing or applying the drawing. StartAction runs the gate checks in CanStartActionInNdArea
 * and IsEnvironmentValidForStartDrawing, then StartActionOf3rdPartyComponents records the start
 * point, switches WorkingMode to Active and adds the first grasper. EndAction adds the closing
 * grasper and either applies and resets at once or, in echo mode, leaves the tool Finalized so
 * that ApplyDrawing or the next StartAction applies it. Outside the Active mode, mouse moves
 * either drag graspers and hit spans or hit-test to choose the cursor. Mouse capture taken for a
 * drag is released on left button up.
 */
namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Phx.Components.Data;
    using Phx.Components.Business;
    using Phx.Components.Native.Drawing;
    using Phx.Components.UI.RasterViews.ViewModels;
    using Phx.Components.ViewModelFactory.Drawing;
    using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
    using Phx.Components.UI.BasicControls.Contracts;
    using Phx.Components.UI.RasterViews.Common.Pens;
    using Phx.Components.UI.RasterViews.Common.Interfaces;
    using Phx.Components.UI.RasterViews.Common.Helpers;
    using Phx.Components.UI.RasterViews.Common.VisualHosts;
    using Phx.Components.UI.RasterViews.Common.Extensions;
    using Phx.Components.UI.RasterViews.Common.DrawingTools.CdAreaDrawingTools;
    using Phx.Components.UI.RasterViews.Common.DrawingTools.NdBarAreaDrawingTools;
    using Phx.Components.UI.Dialogs.Common;
    using Phx.Components.UI.Dialogs.Common.Notification;
    using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
    using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
    using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

    using Phx.Extensions.UI;

    /// <summary>
    /// Every concrete tool passes its business view model as IDrawingNdAreaBaseViewModel, and the
    /// members below read it back through DrawingBusinessNdAreaViewModel.
    /// </summary>
    public abstract class DrawingToolNdAreaBase : DrawingToolBase
    {
        /// <summary>
        /// Scratch value for a hit-span drag step; only the anchor in
        /// DrawingToolLastActionedMousePositionRowColumnIndex carries over between steps.
        /// </summary>
        private Position<int> currentPositionRowColumnIndex;

        protected DrawingToolNdAreaBase(DrawingViewViewModelBase drawingViewViewModelBase, IDrawingNdAreaBaseViewModel drawingNdAreaBusinessViewModel, Cursor cursor = null)
        : base(drawingViewViewModelBase, drawingNdAreaBusinessViewModel, cursor)
        {
            // Nd-area tools start with design filter state support switched on; the internal
            // setter can turn it off.
            this.IsSupportingDesignFilterState = true;
        }

        /// <summary>
        /// Drag anchor: it is set from the validated mouse position on preview left button down and
        /// advanced on every hit-span drag step, so each step moves the shape only by the distance
        /// since the previous step.
        /// </summary>
        public Position<int> DrawingToolLastActionedMousePositionRowColumnIndex { get; set; }

        public virtual Position<int> StartPositionRowColumnIndex { get; set; }

        /// <summary>
        /// The base class keeps the view model under its general type; this property restores the
        /// Nd-area interface that the constructor was given.
        /// </summary>
        internal IDrawingNdAreaBaseViewModel DrawingBusinessNdAreaViewModel => (IDrawingNdAreaBaseViewModel)this.DrawingBusinessViewModel;

        /// <summary>
        /// Set while a grasper is being dragged (AdjustGraspers) and cleared on preview left button
        /// up; derived tools use it so that Shift still acts during a grasper drag.
        /// </summary>
        internal bool IsMovingGrasperActive { get; set; }

        internal bool IsSupportingDesignFilterState { get; set; }

        /// <summary>
        /// Returns true when something was done. Layer visibility is fixed first so the layer that
        /// receives the data is shown.
        /// </summary>
        public override bool ApplyDrawing(bool doCascadeEcho = true)
        {
            this.SetLayerVisibility();

            switch (this.WorkingMode)
            {
                case WorkingModeKind.Active:
                {
                    // An Active drawing is closed as if the button were released at the current
                    // unvalidated mouse position; no host or event arguments exist here, so null
                    // is passed on to EndAction.
                    this.EndAction(null, null, this.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated);
                    break;
                }

                case WorkingModeKind.Finalized:
                {
                    // A Finalized drawing is checked against the host that was stored when the
                    // action started.
                    if (this.IsDrawingAttributesOfGlobalStatusValidForDrawing((VisualHostBase)this.CurrentActionedVisualHost) == false)
                    {
                        return false;
                    }

                    // Only a Finalized drawing is applied here; the Active branch applies through
                    // EndAction, and only when echo mode is off.
                    this.CallHitPointApply();

                    // In echo mode the applied shape stays in place and is moved by one unit in X
                    // and in Y, ready to be applied again at that offset. Passing doCascadeEcho as
                    // false applies the shape without moving it.
                    if (this.DrawingViewViewModelBase.GlobalStatus.IsDrawingToolEchoModeActive == true && doCascadeEcho == true)
                    {
                        Position<int> startRowColumnIndex = new Position<int>(1, 1);
                        this.DrawingBusinessNdAreaViewModel.MoveHitSpansAndGraspers(startRowColumnIndex.X, startRowColumnIndex.Y);
                    }

                    break;
                }

                default:
                {
                    // Any other working mode, such as a cancelled state, has nothing to apply.
                    return false;
                }
            }

            return true;
        }

        /// <remarks>Must be the same as where drawing data were applied to.</remarks>
        public override void CallHitPointApply()
        {
            // After the base apply, a small non-modal notice on the main window reports that
            // control data went along with the drawing.
            base.CallHitPointApply();

            if (this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.HasControlData)
            {
                INotificationDialog notificationDialogViewModel = DependencyInjectionFactory.GetInstance<INotificationDialog>();
                notificationDialogViewModel.NotificationDialogSize = NotificationDialogSize.Small;
                notificationDialogViewModel.Message = "Control data applied...";
                ((IDialogBase)notificationDialogViewModel).DoNonModal(System.Windows.Application.Current.MainWindow, true);
            }
        }

        /// <summary>
        /// Capture is released only if this host holds it, so capture owned by another element is
        /// left alone. Returning false leaves the event to the view model as well.
        /// </summary>
        public override bool OnMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (Mouse.Captured == visualHostBase)
            {
                Mouse.Capture(null);
            }

            return false;
        }

        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Anchor for a possible hit-span drag that starts with this press.
            this.DrawingToolLastActionedMousePositionRowColumnIndex = visualHostBase.CurrentMousePositionInVirtualRowColumnIndex_Validated;

            // Overrule the translated cursor from XmlTranslator. The latter may set a value which must NOT be valid for this special cursor state.
            if (visualHostBase.DrawingVisualUnderMouse is IMoveableItem)
            {
                // While the button is held on a movable item the cursor becomes a hand; preview
                // left button up switches it back to the move cursor.
                this.DrawingViewViewModelBase.DrawingToolCursorNdArea = Cursors.Hand;
            }

            return false;
        }

        public override bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Overrule the translated cursor from XmlTranslator. The latter may set a value which must NOT be valid for this special cursor state.
            // For DrawingToolDelete is no GrasperVisual and no IMoveableItem under mouse. So first check for DrawingToolKind ensures right cursor.
            if (visualHostBase.DrawingVisualUnderMouse is IMoveableItem && this.DrawingBusinessViewModel.ToolKind != DrawingToolKind.Delete)
            {
                this.DrawingViewViewModelBase.DrawingToolCursorNdArea = CursorResources.Move;
            }

            // Ends any grasper drag started in AdjustGraspers.
            this.IsMovingGrasperActive = false;

            return false;
        }

        /// <summary>
        /// While a Cd-area or Nd-bar-area tool is Active this tool ignores the move, so it cannot
        /// take over their cursor or drag state. When this tool is itself Active, the &amp;&amp;
        /// short-circuits and the move is left to the derived tool's override.
        /// </summary>
        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            // Without this check delete action + weeding would overrriden with current DrawingTool's sate
            DrawingToolCdAreaBase currentActiveDrawingToolCdArea = this.DrawingViewViewModelBase.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea;
            if (currentActiveDrawingToolCdArea != null && currentActiveDrawingToolCdArea.WorkingMode == WorkingModeKind.Active)
            {
                return false;
            }

            DrawingToolNdBarAreaBase currentActiveDrawingToolNdBarArea = this.DrawingViewViewModelBase.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea;
            if (currentActiveDrawingToolNdBarArea != null && currentActiveDrawingToolNdBarArea.WorkingMode == WorkingModeKind.Active)
            {
                return false;
            }

            return this.WorkingMode != WorkingModeKind.Active && this.HandleMouseMoveIfDrawingStateNotActive(visualHostBase, mouseEventArgs);
        }

        /// <summary>
        /// Checks run in this order: the loading/cloning flag, mouse over another area (skipped for
        /// external triggers), another area's Active tool, and a locked layer in the design view.
        /// The first failing check returns false.
        /// </summary>
        protected bool CanStartActionInNdArea(bool isExternalTriggeringAllowed = false)
        {
            // sometimes IsLoadingOrCloningActive isn't switch off properly (Hotfix: 12641）
            if (Infrastructure.IoStatus.IsLoadingOrCloningActive)
            {
                // See: Order.LockForExpandedStates
                if (this.DrawingViewViewModelBase.StateDataBaseViewModel.State is Data.PatternData.State.ISinglePatternStateDataBase iSinglePatternStateDataBase)
                {
                    // TryEnterWriteLock waits at most one millisecond. If the lock is free it is
                    // released at once and the check goes on; if another holder keeps it, the
                    // start is refused. For states that are not single-pattern the lock is not
                    // tried at all.
                    if (iSinglePatternStateDataBase.SinglePattern.Order.LockForExpandedStates.TryEnterWriteLock(1))
                        iSinglePatternStateDataBase.SinglePattern.Order.LockForExpandedStates.ExitWriteLock();
                    else
                        return false;
                }

                // Yes clears the flag. With No the flag stays set, and in both cases the remaining
                // checks still decide whether the start goes ahead.
                if (PhxMessageBox.Show("IsLoadingOrCloningActive prevents start drawing.\n Fix it?", "Phx.Components.Data.PatternData.IoStatus.IsLoadingOrCloningActive failed", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    Infrastructure.IoStatus.IsLoadingOrCloningActive = false;
            }

            // Overrules cutting mode.
            if (isExternalTriggeringAllowed == false)
            {
                // Because NdArea changes but CdArea not, cutting condition must check for mouse over here, too.
                if (this.DrawingViewViewModelBase.IsMouseOverCdArea)
                {
                    // The mouse over the Cd area blocks a start here unless the caller allows
                    // external triggering.
                    return false;
                }

                // Because NdArea changes but NdArea not, cutting condition must check for mouse over here, too.
                if (this.DrawingViewViewModelBase.IsMouseOverNdBarArea)
                {
                    return false;
                }
            }
            
            // Same rule as in OnPreviewMouseMoveFromHost: an Active tool in the Cd area or Nd bar
            // area blocks starting here.
            DrawingToolCdAreaBase currentActiveDrawingToolCdArea = this.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea;
            if (currentActiveDrawingToolCdArea != null && currentActiveDrawingToolCdArea.WorkingMode == WorkingModeKind.Active)
            {
                return false;
            }

            DrawingToolNdBarAreaBase currentActiveDrawingToolNdBarArea = this.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea;
            if (currentActiveDrawingToolNdBarArea != null && currentActiveDrawingToolNdBarArea.WorkingMode == WorkingModeKind.Active)
            {
                return false;
            }

            // Not for PLA!
            if (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel)
            {
                // Only the design view has a layer switcher; other views skip the lock checks. The
                // error message tells the user why nothing started.
                if (designViewViewModel.LayerSwitcherViewModel.IsBaseLayerSelected && designViewViewModel.LayerSwitcherViewModel.IsBaseLayerLocked)
                {
                    this.DrawingViewViewModelBase.ErrorMessage = "Base Layer is locked!";
                    return false;
                }

                if (designViewViewModel.LayerSwitcherViewModel.IsFinishingLayerSelected && designViewViewModel.LayerSwitcherViewModel.IsFinishingLayerLocked)
                {
                    this.DrawingViewViewModelBase.ErrorMessage = "Finishing Layer is locked!";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the raw mouse position, which is not checked against the page, so it may lie
        /// outside it.
        /// </summary>
        protected Position<int> GetActionedRowColumnIndexWithoutHotspot()
        {
            // Set MouseOver Position of ViewModel
            Position<int> actionedRowColumnIndex = this.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
            return actionedRowColumnIndex;
        }

        /// <summary>
        /// The hotspot offset from the tools controller is removed, so the point matches the
        /// cursor's hotspot and not the pointer position.
        /// </summary>
        protected Position<int> GetActionedRowColumnIndexWithHotspot()
        {
            // Subtract HotspotOffset
            Position<int> actionedRowColumnIndex = this.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Subtract(this.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex);
            return actionedRowColumnIndex;
        }

        /// <summary>
        /// Returns true when a drag step was handled. A grasper under the mouse moves alone; the
        /// bounding rectangle of the hit points moves all hit spans and graspers together; any
        /// other visual is not handled.
        /// </summary>
        protected virtual bool HandleVisualUnderMouseMoveAction(VisualHostBase visualHostBase)
        {
            if (visualHostBase.DrawingVisualUnderMouse is GrasperVisualBase grasperVisualBase)
            {
                // The grasper's index in the source array tells the business view model which
                // point to move.
                this.AdjustGraspers(grasperVisualBase.GrasperModel.IndexInSourceArray, visualHostBase);
                return true;
            }

            if (visualHostBase.DrawingVisualUnderMouse is HitPointsBoundingRectVisualBase)
            {
                //// Do not restrict HitSpanLoction to Page
                this.currentPositionRowColumnIndex = this.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
                // Subtract gives the offset from the previous drag position to the current one.
                Position<int> delta = this.currentPositionRowColumnIndex.Subtract(this.DrawingToolLastActionedMousePositionRowColumnIndex);

                // The anchor is advanced before moving. Otherwise the next step would add the
                // whole distance from the press again and the shape would run away from the mouse.
                this.DrawingToolLastActionedMousePositionRowColumnIndex = this.currentPositionRowColumnIndex;
                this.DrawingBusinessNdAreaViewModel.MoveHitSpansAndGraspers(delta.X, delta.Y);

                // Capture keeps the drag receiving moves when the pointer leaves the host;
                // OnMouseLeftButtonUpFromHost releases it.
                Mouse.Capture(visualHostBase);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Derived tools can add checks. When the attributes pass, the selected layer is also made
        /// visible before drawing starts.
        /// </summary>
        protected virtual bool IsEnvironmentValidForStartDrawing(VisualHostBase actionedVisualHostBase)
        {
            if (this.IsDrawingAttributesOfGlobalStatusValidForDrawing(actionedVisualHostBase) == false)
            {
                return false;
            }

            this.SetLayerVisibility();

            return true;
        }

        /// <remarks>Don't check for value of drawing attributes here. Because EraserDrawingTool is allowed to start without drawing attributes.
        /// Use checks for drawing attributes only on calling the related methods.</remarks>
        protected bool HandleMouseMoveIfDrawingStateNotActive(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs)
        {
            // handle local grasper and hit span
            if (mouseEventArgs.LeftButton == MouseButtonState.Pressed)
            {
                // With the button pressed, a drag step on a grasper or the bounding rectangle may
                // be fully handled here.
                return this.HandleVisualUnderMouseMoveAction(visualHostBase);
            }
            else
            {
                // Without a pressed button only the hover state is refreshed, and the event is
                // always left unhandled.
                this.HandleHitTest(visualHostBase, mouseEventArgs);
            }

            return false; // Do not completely handle the MouseEvent in DrawingViewViewModelBase
        }

        protected void HandleHitTest(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs)
        {
            // do color highlighting
            // note: visual highlighting of cursor will be handled by this.HandleCursorVisualPositioning();
            if (this.HitTestAndHighlightingNew(visualHostBase, mouseEventArgs.GetPosition(visualHostBase), null) != null)
            {
                // The type name of the visual under the mouse goes to the debug output whenever
                // the hit test finds something.
                this.DrawingViewViewModelBase.DebugOutputViewModel.TraceDebugOutput("\n " + visualHostBase.DrawingVisualUnderMouse.GetType().Name);
            }

            // A grasper visual brings its own cursor for the Nd area.
            if (visualHostBase.DrawingVisualUnderMouse is GrasperVisual hitTest)
            {
                this.DrawingViewViewModelBase.DrawingToolCursorNdArea = hitTest.Cursor;
                this.DrawingViewViewModelBase.IsMouseOverAnyVisual = true;
            }
            else if (visualHostBase.DrawingVisualUnderMouse is IMoveableItem)
            {
                // Movable items show the move cursor in both the Nd and Cd areas.
                this.DrawingViewViewModelBase.DrawingToolCursorNdArea = CursorResources.Move;
                this.DrawingViewViewModelBase.DrawingToolCursorCdArea = CursorResources.Move;
                this.DrawingViewViewModelBase.IsMouseOverAnyVisual = true;
            }
            else
            {
                // Over empty space the Nd area falls back to this tool's own cursor.
                this.DrawingViewViewModelBase.DrawingToolCursorNdArea = this.Cursor;
                // Restores the CdArea cursor from the active CdArea tool, or clears it when no
                // CdArea tool is active.
                this.DrawingViewViewModelBase.DrawingToolCursorCdArea = this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea?.Cursor;

                this.DrawingViewViewModelBase.IsMouseOverAnyVisual = false;
            }
        }

        /// <summary>
        /// A hidden selected layer is switched visible, but only when drawing attributes exist. The
        /// base layer check comes first; the finishing layer is looked at only when the base-layer
        /// condition does not match.
        /// </summary>
        protected void SetLayerVisibility()
        {
            if (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel)
            {
                if (designViewViewModel.LayerSwitcherViewModel.IsBaseLayerSelected && designViewViewModel.LayerSwitcherViewModel.IsBaseLayerVisible == false)
                {
                    if (this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.Any())
                    {
                        designViewViewModel.LayerSwitcherViewModel.IsBaseLayerVisible = true;
                    }
                }
                else if (designViewViewModel.LayerSwitcherViewModel.IsFinishingLayerSelected && designViewViewModel.LayerSwitcherViewModel.IsFinishingLayerVisible == false)
                {
                    if (this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.Any())
                    {
                        designViewViewModel.LayerSwitcherViewModel.IsFinishingLayerVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, with nothing changed, when a cancel is active or the drawing attributes
        /// are invalid. Otherwise the closing grasper is added and the drawing is either applied
        /// and reset, or kept Finalized when echo mode is on.
        /// </summary>
        internal virtual bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<int> rowColumnIndex)
        {
            if (this.WorkingMode == WorkingModeKind.CancelStateIsActive)
            {
                return false;
            }

            if (this.IsDrawingAttributesOfGlobalStatusValidForDrawing(visualHostBase) == false)
            {
                return false;
            }

            // The position is passed by ref, so the business view model may adjust it; it is not
            // read again here.
            this.DrawingBusinessNdAreaViewModel.AddGrasper(ref rowColumnIndex);

            if (this.DrawingViewViewModelBase.GlobalStatus.IsDrawingToolEchoModeActive == false)
            {
                this.CallHitPointApply();
                this.Reset();
            }
            else
            {
                this.WorkingMode = WorkingModeKind.Finalized;
            }

            return true;
        }

        /// <summary>
        /// Local state, the business view model and the info box texts are cleared before the base
        /// reset runs.
        /// </summary>
        internal override void Reset()
        {
            this.StartPositionRowColumnIndex = default(Position<int>);

            ((IDrawingBaseViewModel)this.DrawingBusinessNdAreaViewModel).Reset();

            this.DrawingViewViewModelBase.DrawingToolInfoBoxHeader = string.Empty;
            this.DrawingViewViewModelBase.DrawingToolInfoBoxDescription = string.Empty;

            base.Reset();
        }

        /// <summary>
        /// The order matters. A Finalized drawing is applied only after CanStartActionInNdArea
        /// passes, but before IsEnvironmentValidForStartDrawing. So a start refused by the
        /// environment check still applies the pending drawing, while a start refused by the first
        /// check leaves it pending.
        /// </summary>
        internal virtual bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
        {
            // prevent start action in various cutting conditions
            if (this.CanStartActionInNdArea(isExternalTriggeringAllowed) == false)
            {
                return false;
            }

            // Only when starting a new one.
            if (this.WorkingMode == WorkingModeKind.Finalized)
            {
                this.CallHitPointApply();
            }

            // prevent start action in wrong tool case
            if (this.IsEnvironmentValidForStartDrawing(visualHostBase) == false)
            {
                return false;
            }

            // Assure also for external triggering that the right visual host is selected for input.
            // Without this check a wrong RowColumn (e.g. 0, 0) would sended to ViewModel in IsMouseOverAnyVisual.
            this.CurrentActionedVisualHost = visualHostBase;

            // All checks are done here; the shared start-up below does the setup.
            this.StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex);
            return true;
        }

        /// <summary>
        /// This can be called without StartAction's gate checks. doPreventClearStateDataSelection
        /// lets the caller keep the current state data selection. Graspers are cleared before the
        /// mode becomes Active, and the start point becomes the first grasper last, after the
        /// business view model has the current filter, scale and visible control data.
        /// </summary>
        internal void StartActionOf3rdPartyComponents(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool doPreventClearStateDataSelection = false)
        {
            this.StartPositionRowColumnIndex = startPositionRowColumnIndex;
            this.DrawingViewViewModelBase.ClearErrorMessage();

            if (doPreventClearStateDataSelection == false)
            {
                this.HandleClearStateDataSelectionBeforeStartAction();
            }

            this.DrawingViewViewModelBase.CdHeaderManagementViewModel.SetGlobalStatusItemVisible();
            // The host is stored here as well, because callers that bypass StartAction still need
            // it.
            this.CurrentActionedVisualHost = visualHostBase;

            this.DrawingBusinessNdAreaViewModel.ResetAllGraspers();

            if (visualHostBase is DrawingViewVisualHostBase drawingViewVisualHostBase)
            {
                // The active drawing state and filter come from the raster image of the host that
                // was acted on.
                this.DrawingViewViewModelBase.SetGlobalStatusCurrentActiveDrawingStateAndFilter(drawingViewVisualHostBase.RasterImage.Filter, false);
                this.DrawingViewViewModelBase.UpdateViewDependentPropertiesOfDrawingTool();
            }

            // Only view models with a Y scale factor need the density refreshed, and only a design
            // view can provide it.
            if (this.DrawingBusinessNdAreaViewModel is IDrawingScaleFactorYViewModel)
            {
                // It's not a PLA!
                if (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel)
                {
                    designViewViewModel.RefreshDrawingBusinessScaleFactorYDensity();
                }
            }

            this.WorkingMode = WorkingModeKind.Active;
            // Without a raster image the visible control data kinds become null.
            this.DrawingBusinessNdAreaViewModel.VisibleControlDataKinds = this.DrawingViewViewModelBase.RasterImage?.VisibleControlData;
            this.DrawingBusinessNdAreaViewModel.AddGrasper(ref startPositionRowColumnIndex);
        }

        /// <summary>
        /// The density is refreshed in design views before each move step. The grasper is then
        /// moved to the raw mouse position, the drag is flagged for the key handlers, and capture
        /// keeps the drag alive outside the host.
        /// </summary>
        private void AdjustGraspers(int grasperIndex, VisualHostBase visualHostBase)
        {
            if (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel)
            {
                designViewViewModel.RefreshDrawingBusinessScaleFactorYDensity();
            }

            Position<int> currentMousePositionInVirtualRowColumnIndex = this.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

            this.DrawingBusinessNdAreaViewModel.MoveGrasper(grasperIndex, ref currentMousePositionInVirtualRowColumnIndex);

            this.IsMovingGrasperActive = true;
            Mouse.Capture(visualHostBase);
        }
    }
}
