/*
 * Runs a scaling tool in the needle-area view by moving a shared scale business view model through
 * the Idle, Active and Finalized working modes. A left click in Idle mode starts an action at the
 * clicked cell. SetStartupConditions can instead start one from the view model's stored external
 * start position, shifted by the view's horizontal state offset. StartAction first applies any
 * Finalized result, then hands the start to the third-party components and promotes Active to
 * Finalized. EndAction applies the hit point whenever the tool is not Idle. Mouse moves fill the
 * info box with step 1, 2 or 3 texts, chosen by working mode and by whether a pattern element is
 * in the global status.
 */
using System.Windows;
using System.Windows.Input;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    /// <summary>
    /// Implements a drawing tool for scaling drawings.
    /// </summary>
    public class DrawingToolScale : DrawingToolNdAreaBase
    {
        /// <summary>
        /// Initializes an instance of <see cref="DrawingToolScale"/>
        /// </summary>
        /// <param name="drawingViewViewModelBase">The <see cref="DrawingViewViewModelBase"/></param>
        public DrawingToolScale(DrawingViewViewModelBase drawingViewViewModelBase) : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaScaleViewModel, Cursors.Cross)
        {
        }

        /// <summary>
        /// Gets the <see cref="IDrawingNdAreaScaleViewModel"/> object
        /// </summary>
        public IDrawingNdAreaScaleViewModel DrawingBusinessScaleViewModel
        {
            // Casts the base's business view model. An object that does not implement
            // IDrawingNdAreaScaleViewModel throws InvalidCastException here, while null comes back
            // as null, which the null checks below rely on.
            get => (IDrawingNdAreaScaleViewModel)DrawingBusinessViewModel;
        }

        /// <inheritdoc/>
        public override Position<int> StartPositionRowColumnIndex
        {
            get => base.StartPositionRowColumnIndex;
            set
            {
                // Returns early on an equal value, so the base setter runs only when the position
                // really changes.
                if (base.StartPositionRowColumnIndex == value)
                {
                    return;
                }

                base.StartPositionRowColumnIndex = value;
            }
        }

        /// <inheritdoc/>
        public override void OnGlobalStatusDrawingAttributes_HasChanged(object sender, System.EventArgs<DrawingAttributeKind> e)
        {
            // Any change of drawing attributes resets the tool once no pattern element is left in
            // the global status.
            if (!DrawingViewViewModelBase.GlobalStatus.IsPatternElementInGlobalStatus)
            {
                Reset();
            }
        }


        /// <inheritdoc/>
        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // The base handler gets the click first, and a click it consumes is reported as
            // handled.
            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
            {
                return true;
            }

            // A visual under the mouse that forbids action blocks the start. Every path after the
            // base check returns false.
            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
            {
                return false;
            }

            // A non-default start position means an action is already under way, so a second click
            // starts nothing. SetStartupConditions clears it back to default.
            if (StartPositionRowColumnIndex != default)
            {
                return false;
            }

            // Only Idle mode starts from a click, using the cell under the mouse without the
            // hotspot offset.
            if (WorkingMode == WorkingModeKind.Idle)
            {
                StartAction(visualHostBase, GetActionedRowColumnIndexWithoutHotspot());
            }

            return false;
        }

        /// <inheritdoc/>
        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            // Every mode except Finalized shows the step 1 or step 2 texts and hit-tests.
            // Finalized shows the step 3 texts.
            if (WorkingMode != WorkingModeKind.Finalized)
            {
                // While dragging with the left button, the move goes to
                // HandleVisualUnderMouseMoveAction and its result is returned without touching the
                // info box.
                if (mouseEventArgs.LeftButton == MouseButtonState.Pressed)
                {
                    return HandleVisualUnderMouseMoveAction(visualHostBase);
                }

                // Step 2 applies once a pattern element is in the global status, and step 1
                // applies before that.
                if (DrawingViewViewModelBase.GlobalStatus.IsPatternElementInGlobalStatus)
                {
                    DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation["DrawingToolScale_Header_Step2"].ToString();
                    DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation["DrawingToolScale_Description_Step2"].ToString();
                }
                else
                {
                    DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation["DrawingToolScale_Header_Step1"].ToString();
                    DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation["DrawingToolScale_Description_Step1"].ToString();
                }

                // The move is hit-tested and reported as handled.
                HandleHitTest(visualHostBase, mouseEventArgs);
                return true;
            }
            else
            {
                DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation["DrawingToolScale_Header_Step3"].ToString();
                DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation["DrawingToolScale_Description_Step3"].ToString();
                return false;
            }
        }

        /// <summary>
        /// Sets the startup conditions.
        /// </summary>
        public void SetStartupConditions()
        {
            // A business view model that is not Idle means an action is already running, so it is
            // left alone. A null view model falls through.
            if (DrawingBusinessScaleViewModel is not null)
            {
                if (DrawingBusinessScaleViewModel.WorkingMode != WorkingModeKind.Idle)
                {
                    return;
                }
            }

            // Continues only when the active view is a drawing document whose SerializationId
            // matches this view's options, so only the tool of the active document starts.
            if (DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() is IDocumentWindowDrawingViewViewModelBase documentWindowDrawingViewViewModelBase)
            {
                if (DrawingViewViewModelBase.RasterViewOptionsViewModelBase is not null && DrawingViewViewModelBase.RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.SerializationId == documentWindowDrawingViewViewModelBase.SerializationId)
                {
                    // Clearing the start position lets a later click pass the non-default check in
                    // OnPreviewMouseLeftButtonDownFromHost.
                    StartPositionRowColumnIndex = default;

                    if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleViewModel drawingNdAreaScaleViewModel)
                    {
                        if (drawingNdAreaScaleViewModel.ExternalStartPosition.HasValue)
                        {
                            Position<int> externalStartPosition = drawingNdAreaScaleViewModel.ExternalStartPosition.Value;
                            // Stored positions exclude the horizontal offset. For example, a
                            // stored X of 5 with an offset of 3 starts the action at column 8.
                            externalStartPosition.X += DrawingViewViewModelBase.RasterImageHorizontalStateOffset;
                            StartAction(DrawingToolsControllerViewModel.NdAreaVisualHost, externalStartPosition);
                        }
                    }
                }
            }
        }

        /// <inheritdoc/>
        internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<int> rowColumnIndex)
        {
            // In Idle mode there is nothing to apply, so it returns false.
            if (WorkingMode == WorkingModeKind.Idle)
            {
                return false;
            }

            CallHitPointApply();
            return true;
        }

        /// <inheritdoc/>
        internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
        {
            // Without a scale view model no action can start, so it returns false.
            if (DrawingBusinessScaleViewModel is null)
            {
                return false;
            }

            // A Finalized result is applied before the new action begins.
            if (WorkingMode == WorkingModeKind.Finalized)
            {
                CallHitPointApply();
            }

            StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, false);

            // If the third-party start left the tool Active, it becomes Finalized. Later mouse
            // moves then show the step 3 texts, and the next StartAction or EndAction applies it.
            if (WorkingMode == WorkingModeKind.Active)
            {
                WorkingMode = WorkingModeKind.Finalized;
            }

            return true;
        }
    }
}
