/*
 * Runs a suspend-insert tool on the Nd area, working on the repository's suspend-insert view
 * model. A left click starts an action only while the tool is Idle and no start position is set,
 * and SetStartupConditions can start it from an external start position instead. StartAction first
 * applies a Finalized drawing through CallHitPointApply, starts the new action, and then moves an
 * Active tool to Finalized, so each further start applies the previous one. Mouse moves show step
 * 1, 2 or 3 texts in the info box, chosen by working mode and by whether a pattern element is in
 * the global status. ApplyDrawing and the apply hotkey work only outside design-filter views and
 * only when the active document window is the one this tool and its view model belong to.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option.DrawingTool;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;
using Phx.Translation;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Messages;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    public class DrawingToolSuspendInsert : DrawingToolNdAreaBase
    {
        public DrawingToolSuspendInsert(DrawingViewViewModelBase drawingViewViewModelBase) :
            base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaSuspendInsertViewModel, Cursors.Cross)
        {
            // Works together with the check in ApplyDrawing, which refuses to apply while a design
            // filter state is set.
            IsSupportingDesignFilterState = false;
        }

        public IDrawingNdAreaSuspendInsertViewModel DrawingBusinessSuspendInsertViewModel
        {
            // A direct cast: it throws if the business view model is not a suspend-insert view
            // model, and a null stays null, which StartAction and SetStartupConditions check for.
            get { return (IDrawingNdAreaSuspendInsertViewModel)DrawingBusinessViewModel; }
        }

        public override Phx.Components.Data.Position<int> StartPositionRowColumnIndex
        {
            get { return base.StartPositionRowColumnIndex; }
            set
            {
                // Assigning a position equal to the current one returns here, so the base setter
                // does not run for it.
                if (base.StartPositionRowColumnIndex == value)
                    return;

                base.StartPositionRowColumnIndex = value;
            }
        }

        #region Publics

        public override bool ApplyDrawing(bool doCascadeEcho = true)
        {
            // In a design view with an active design filter state, an error text is set and the
            // base apply is never reached.
            if (DrawingViewViewModelBase is DesignKwViewViewModel &&
                ((DesignKwViewViewModel)DrawingViewViewModelBase).DesignStateData.DesignFilterState != null)
            {
                DrawingViewViewModelBase.ErrorMessage = DrawingViewViewModelBase.Translation[@"RasterView_ErrorMessage_InsertSuspendingOnlySupportsAllLayersView_ApplyNotExecuted"].ToString();
                return false;
            }

            var doSuspendInsertApply = base.ApplyDrawing(doCascadeEcho);

            if (doSuspendInsertApply)
            {
                // Only after a successful apply, the last active Nd area view model becomes the
                // current one again and the drawing attributes are emptied.
                DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel = DrawingViewViewModelBase.GlobalStatus.LastActiveDrawingNdAreaViewModel;
                DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.Clear();
            }

            return doSuspendInsertApply;
        }

        public override bool HandleHotKey(object sender, KeyEventArgs keyEventArgs)
        {
            var hotKeyAction = HotkeyConfiguration.GetHotKeyAction(DrawingViewViewModelBase, keyEventArgs);
            if (hotKeyAction == HotkeyActions.NdAreaApplyAction)
            {
                // KeyBindings are activated on DocumentWindows (=Editors)
                var activeView = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowDrawingViewViewModelBase;

                // The hotkey is handled here only if the active view is a document window whose
                // SerializationId matches both the raster view options and this view model's
                // DocumentWindowSerializationId; otherwise it falls through to the base handling.
                if (activeView != null &&
                    DrawingViewViewModelBase.RasterViewOptionsViewModelBase != null &&
                    DrawingViewViewModelBase.RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.SerializationId == activeView.SerializationId &&
                    DrawingBusinessSuspendInsertViewModel.DocumentWindowSerializationId == activeView.SerializationId)
                {
                    // If the first grasper still equals the start position and no rows were added,
                    // nothing was dragged, so the last drawing is checked and false is returned.
                    // An empty Graspers list yields a default position, which also lands here when
                    // the start position is still default.
                    if (DrawingBusinessSuspendInsertViewModel.Graspers.FirstOrDefault() == StartPositionRowColumnIndex &&
                        DrawingBusinessSuspendInsertViewModel.AdditionalRowsCount == 0)
                    {
                        DrawingViewViewModelBase.GlobalStatus.CheckAndSetLastDrawing();
                        return false;
                    }
                    // In Active or Finalized mode the added rows are zeroed and true is returned;
                    // in Idle mode control reaches the base handler.
                    if (WorkingMode == WorkingModeKind.Active ||
                        WorkingMode == WorkingModeKind.Finalized)
                    {
                        DrawingBusinessSuspendInsertViewModel.AdditionalRowsCount = 0;
                        // always trigger EndAction before next drawing tool action is triggered
                        return true;
                    }
                }
            }

            return base.HandleHotKey(sender, keyEventArgs);
        }

        public override void OnGlobalStatusDrawingAttributes_HasChanged(object sender, EventArgs<Business.DrawingAttributeKind> e)
        {
            // The tool resets as soon as the attributes change while no pattern element is in the
            // global status.
            if (!DrawingViewViewModelBase.GlobalStatus.IsPatternElementInGlobalStatus)
                Reset();
        }

        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
                return true;

            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
                return false;

            // A start position other than default means an action was already started, so further
            // clicks do nothing; SetStartupConditions sets it back to default to allow a new
            // start.
            if (StartPositionRowColumnIndex != default(Phx.Components.Data.Position<int>))
                return false;

            // The start uses the clicked cell without the hotspot offset, and this path returns
            // false whether or not it starts.
            if (WorkingMode == WorkingModeKind.Idle)
                StartAction(visualHostBase, GetActionedRowColumnIndexWithoutHotspot());

            return false;
        }

        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            // Outside Finalized mode, a move with the left button held is passed to
            // HandleVisualUnderMouseMoveAction; otherwise the step 1 or step 2 text is shown, a
            // hit test runs and true is returned. In Finalized mode the step 3 text is shown and
            // false is returned.
            if (WorkingMode != WorkingModeKind.Finalized)
            {
                if (mouseEventArgs.LeftButton == MouseButtonState.Pressed)
                {
                    return HandleVisualUnderMouseMoveAction(visualHostBase);
                }
                if (DrawingViewViewModelBase.GlobalStatus.IsPatternElementInGlobalStatus)
                {
                    DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation[@"DrawingToolSuspendInsert_Header_Step2"].ToString();
                    DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation[@"DrawingToolSuspendInsert_Description_Step2"].ToString();
                }
                else
                {
                    DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation[@"DrawingToolSuspendInsert_Header_Step1"].ToString();
                    DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation[@"DrawingToolSuspendInsert_Description_Step1"].ToString();
                }
                HandleHitTest(visualHostBase, mouseEventArgs);
                return true;
            }
            DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation[@"DrawingToolSuspendInsert_Header_Step3"].ToString();
            DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation[@"DrawingToolSuspendInsert_Description_Step3"].ToString();

            return false;
        }


        #endregion Publics // publics

        #region internals

        public void SetStartupConditions()
        {
            // A tool that is already working is left alone; a null view model goes on, and
            // StartAction then returns false for it.
            if (DrawingBusinessSuspendInsertViewModel != null &&
                DrawingBusinessSuspendInsertViewModel.WorkingMode != WorkingModeKind.Idle)
                return;

            var activeView = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowDrawingViewViewModelBase;

            //is fired from different editors. editor specified in viewmodel has to be active view
            if (activeView != null &&
                DrawingViewViewModelBase.RasterViewOptionsViewModelBase != null &&
                DrawingViewViewModelBase.RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.SerializationId == activeView.SerializationId)
            {
                // Clears the start position so that the check in the mouse-down handler again
                // allows a new start.
                StartPositionRowColumnIndex = new Phx.Components.Data.Position<int>();
                var viewModel = DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel as IDrawingNdAreaSuspendInsertViewModel;

                // to start the tool with the right starting point
                if (viewModel != null)
                {
                    if (viewModel.ExternalStartPosition != null)
                    {
                        // Starts on the Nd area visual host at the position given by the current
                        // active suspend-insert view model, when it provides one.
                        StartAction(DrawingToolsControllerViewModel.NdAreaVisualHost, viewModel.ExternalStartPosition.Value);
                    }
                }
            }
        }

        #endregion internals // internals

        internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Phx.Components.Data.Position<int> rowColumnIndex)
        {
            // An Idle tool has nothing to apply, so false is returned and CallHitPointApply is not
            // called.
            if (WorkingMode == WorkingModeKind.Idle)
                return false;

            // apply if drawing tool was already started
            CallHitPointApply();

            return true;
        }

        internal override bool StartAction(VisualHostBase visualHostBase, Phx.Components.Data.Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
        {
            if (DrawingBusinessSuspendInsertViewModel == null)
                return false;

            // apply if drawing tool was already started
            if (WorkingMode == WorkingModeKind.Finalized)
                CallHitPointApply();

            // Third-party start always receives false here, whatever isExternalTriggeringAllowed
            // holds.
            StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, false);

            // Trace: a first start from Idle leaves the tool Active and it becomes Finalized here;
            // the next StartAction sees Finalized, applies that drawing, then starts again.
            if (WorkingMode == WorkingModeKind.Active)
                WorkingMode = WorkingModeKind.Finalized;

            return true;
        }
    }
}
