/*
 * Runs a tool that scales the area currently selected in the state data. The selection area,
 * source position, external start position and owning document id are kept on a shared
 * scale-selection view model. The constructor subscribes OnCurrentDocumentChanged, and Cleanup
 * unsubscribes it. Document changes and ReInitialiseDrawing run SetStartupConditions. That method
 * claims the view model for the active document, builds the selection area from the state
 * selection when none is stored, and starts an action at the external start position plus the
 * horizontal offset. StartAction promotes Active to Finalized. ApplyDrawing, EndAction and the
 * accept hotkey then apply or reset the action. Reset restarts an action from the stored start.
 */
using System;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using static Phx.Components.ViewModelFactory.ViewModel;

using Phx.Components.UI.ApplicationService;
using Phx.Components.Data.Extensions;
using Phx.Components.Data.PatternData.State;
using System.Windows.Input;
using System.Linq;
using Phx.Components.Data.PatternData.KnittingElements;
using System.Windows;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    /// <summary>
    /// Implements a drawing tool for scaling the state area with the selection.
    /// </summary>
    public class DrawingToolScaleSelection : DrawingToolNdAreaBase
    {
        /// <summary>
        /// Set by the first Finalized ApplyDrawing and cleared by Reset, so the state data
        /// selection is cleared at most once per action cycle.
        /// </summary>
        private bool isFirstApplyDone;

        /// <summary>
        /// Initializes an instance of <see cref="DrawingToolScaleSelection"/>
        /// </summary>
        /// <param name="drawingViewViewModelBase">The <see cref="DrawingViewViewModelBase"/></param>
        public DrawingToolScaleSelection(DrawingViewViewModelBase drawingViewViewModelBase) : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaScaleSelectionViewModel, Cursors.Cross)
        {
            // Cleanup removes this handler with a new delegate for the same method and instance,
            // which delegate equality matches.
            DependencyInjectionFactory.GetInstance<IApplicationService>().CurrentDocumentChanged += new EventHandler<System.EventArgs<IDocumentWindowViewModelBase>>(OnCurrentDocumentChanged);
        }

        /// <summary>
        /// Gets the <see cref="IDrawingNdAreaScaleSelectionViewModel"/> object
        /// </summary>
        public IDrawingNdAreaScaleSelectionViewModel DrawingBusinessScaleSelectionViewModel
        {
            // Casts the base's needle-area business view model. The wrong type throws
            // InvalidCastException, and null stays null.
            get => (IDrawingNdAreaScaleSelectionViewModel)DrawingBusinessNdAreaViewModel;
        }

        /// <inheritdoc/>
        public override Position<int> StartPositionRowColumnIndex
        {
            get => base.StartPositionRowColumnIndex;
            set
            {
                // Returns early on an equal value, so the base setter runs only when the position
                // changes.
                if (base.StartPositionRowColumnIndex == value)
                {
                    return;
                }

                base.StartPositionRowColumnIndex = value;
            }
        }

        /// <inheritdoc/>
        public override bool ApplyDrawing(bool doCascadeEcho = true)
        {
            // In Finalized mode the tool applies its own result and does not use the base path.
            // Drawing attributes that are invalid for the actioned visual host make it return
            // false without applying.
            if (WorkingMode == WorkingModeKind.Finalized)
            {
                if (!IsDrawingAttributesOfGlobalStatusValidForDrawing(CurrentActionedVisualHost))
                {
                    return false;
                }

                // Only the first apply after a Reset clears the state data selection. Later
                // applies in the same cycle leave it as it is.
                if (!isFirstApplyDone)
                {
                    DrawingViewViewModelBase.ClearStateDataSelection();
                    isFirstApplyDone = true;
                }

                CallHitPointApply();
                return true;
            }

            // Every other working mode uses the base ApplyDrawing.
            return base.ApplyDrawing(doCascadeEcho);
        }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            // While the shared view model is in use, its document ownership, selection area and
            // external start are released and it is reset. SetStartupConditions then treats
            // Guid.Empty as unowned and a null SelectionArea as needing to be rebuilt.
            if (DrawingBusinessScaleSelectionViewModel is not null)
            {
                if (DrawingBusinessScaleSelectionViewModel.WorkingMode != WorkingModeKind.Idle)
                {
                    if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleSelectionViewModel drawingNdAreaScaleSelectionViewModel)
                    {
                        drawingNdAreaScaleSelectionViewModel.DocumentWindowSerializationId = Guid.Empty;
                        drawingNdAreaScaleSelectionViewModel.SelectionArea = null;
                        drawingNdAreaScaleSelectionViewModel.ExternalStartPosition = default;
                        drawingNdAreaScaleSelectionViewModel.Reset();
                    }
                }
            }

            // Unsubscribes before the base cleanup, so document changes no longer reach this tool.
            DependencyInjectionFactory.GetInstance<IApplicationService>().CurrentDocumentChanged -= new EventHandler<System.EventArgs<IDocumentWindowViewModelBase>>(OnCurrentDocumentChanged);
            base.Cleanup();
        }

        /// <inheritdoc cref="DrawingToolNdAreaBase.HandleHotKey"/>
        public override bool HandleHotKey(object sender, KeyEventArgs keyEventArgs)
        {
            // The accept hotkey is handled here only for the active drawing document, and only
            // when that document matches this view and owns the shared view model. In every other
            // case it goes to the base.
            if (HotkeyConfiguration.GetHotKeyAction(DrawingViewViewModelBase, keyEventArgs) == HotkeyActions.AcceptCurrentDrawing)
            {
                if (DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() is IDocumentWindowDrawingViewViewModelBase documentWindowDrawingViewViewModelBase)
                {
                    if (DrawingViewViewModelBase.RasterViewOptionsViewModelBase is not null && DrawingViewViewModelBase.RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.SerializationId == documentWindowDrawingViewViewModelBase.SerializationId)
                    {
                        if (DrawingBusinessScaleSelectionViewModel.DocumentWindowSerializationId == documentWindowDrawingViewViewModelBase.SerializationId)
                        {
                            // If the first grasper still equals the start position and the options
                            // cannot be reset, the key is not handled. With no graspers,
                            // FirstOrDefault yields the default position, which matches a cleared
                            // start position.
                            if (DrawingBusinessScaleSelectionViewModel.Graspers.FirstOrDefault() == StartPositionRowColumnIndex && !DrawingBusinessScaleSelectionViewModel.CanResetDefaultOptions())
                            {
                                return false;
                            }

                            // An Active or Finalized action is reset, and Reset restarts it from
                            // the stored external start.
                            if (WorkingMode == WorkingModeKind.Active || WorkingMode == WorkingModeKind.Finalized)
                            {
                                Reset();
                                return true;
                            }
                        }
                    }
                }
            }

            return base.HandleHotKey(sender, keyEventArgs);
        }

        /// <inheritdoc/>
        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // A click never starts an action here. It returns true only when the base handles it,
            // and false in every other case.
            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
            {
                return true;
            }

            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
            {
                return false;
            }

            return false;
        }

        /// <inheritdoc/>
        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            // Mouse moves only refresh the info box texts and are never reported as handled.
            DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation["DrawingToolScaleSelection_Header"].ToString();
            DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation["DrawingToolScaleSelection_Description"].ToString();
            return false;
        }

        /// <inheritdoc/>
        public override bool ReInitialiseDrawing()
        {
            // Releases the shared view model in the same way as Cleanup. SetStartupConditions then
            // rebuilds the selection area from the current state selection. The method always
            // returns true.
            if (DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() is IDocumentWindowDrawingViewViewModelBase)
            {
                if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleSelectionViewModel drawingNdAreaScaleSelectionViewModel)
                {
                    drawingNdAreaScaleSelectionViewModel.DocumentWindowSerializationId = Guid.Empty;
                    drawingNdAreaScaleSelectionViewModel.SelectionArea = null;
                    drawingNdAreaScaleSelectionViewModel.ExternalStartPosition = default;
                    drawingNdAreaScaleSelectionViewModel.Reset();
                }
            }

            SetStartupConditions();
            return true;
        }

        /// <summary>
        /// Sets the startup conditions.
        /// </summary>
        public void SetStartupConditions()
        {
            // A running action keeps its view model state, so the method returns early unless the
            // view model is Idle.
            if (DrawingBusinessScaleSelectionViewModel is not null)
            {
                if (DrawingBusinessScaleSelectionViewModel.WorkingMode != WorkingModeKind.Idle)
                {
                    return;
                }
            }

            if (DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() is IDocumentWindowDrawingViewViewModelBase documentWindowDrawingViewViewModelBase)
            {
                if (DrawingViewViewModelBase.RasterViewOptionsViewModelBase is not null && DrawingViewViewModelBase.RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.SerializationId == documentWindowDrawingViewViewModelBase.SerializationId)
                {
                    // Clears any previous start before the external start is used.
                    StartPositionRowColumnIndex = default;

                    if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleSelectionViewModel drawingNdAreaScaleSelectionViewModel)
                    {
                        // Claims the view model only if it already belongs to this document or to
                        // none. An id from another document blocks the whole setup.
                        if (drawingNdAreaScaleSelectionViewModel.DocumentWindowSerializationId == documentWindowDrawingViewViewModelBase.SerializationId ||
                            drawingNdAreaScaleSelectionViewModel.DocumentWindowSerializationId == Guid.Empty)
                        {
                            drawingNdAreaScaleSelectionViewModel.DocumentWindowSerializationId = documentWindowDrawingViewViewModelBase.SerializationId;
                            // Clears an earlier error first, so only a failure from this run is
                            // shown.
                            DrawingViewViewModelBase.ClearErrorMessage();

                            if (drawingNdAreaScaleSelectionViewModel.SelectionArea is null)
                            {
                                // When no selection area is stored, one is built from the state
                                // selection. Finding no selection shows the error that no
                                // selection is in the needle area.
                                if (!DetermineAndSetSelectionAreaAndStartPositionFromState(drawingNdAreaScaleSelectionViewModel))
                                {
                                    DrawingViewViewModelBase.ErrorMessage = TranslationManager.Translation["DrawingTool_ScaleSelection_Error_NoSelectionInNeedleArea"].ToString();
                                }
                            }

                            // The external start is either set by the derivation above or kept
                            // from before. The horizontal offset is added to it, as in
                            // DrawingToolScale.
                            if (drawingNdAreaScaleSelectionViewModel.ExternalStartPosition.HasValue)
                            {
                                Position<int> externalStartPosition = drawingNdAreaScaleSelectionViewModel.ExternalStartPosition.Value;
                                externalStartPosition.X += DrawingViewViewModelBase.RasterImageHorizontalStateOffset;
                                StartAction(DrawingToolsControllerViewModel.NdAreaVisualHost, externalStartPosition);
                            }
                        }
                    }
                }
            }
        }

        /// <inheritdoc/>
        internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<int> rowColumnIndex)
        {
            // In Idle mode there is nothing to apply, so it returns false. Otherwise the hit point
            // is applied and the call is reported as handled.
            if (WorkingMode == WorkingModeKind.Idle)
            {
                return false;
            }

            CallHitPointApply();
            return true;
        }

        /// <inheritdoc/>
        internal override void Reset()
        {
            // The base reset runs first, then the first-apply flag is cleared. After that, an
            // action restarts at the stored start, so the tool comes back into a Finalized action
            // on the same selection.
            base.Reset();
            isFirstApplyDone = false;

            if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleSelectionViewModel drawingNdAreaScaleSelectionViewModel)
            {
                if (drawingNdAreaScaleSelectionViewModel.ExternalStartPosition.HasValue)
                {
                    // As in SetStartupConditions, the horizontal offset is added to the stored
                    // position.
                    Position<int> externalStartPosition = drawingNdAreaScaleSelectionViewModel.ExternalStartPosition.Value;
                    externalStartPosition.X += DrawingViewViewModelBase.RasterImageHorizontalStateOffset;
                    StartAction(DrawingToolsControllerViewModel.NdAreaVisualHost, externalStartPosition);
                }
            }
        }

        /// <inheritdoc/>
        internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
        {
            // Same sequence as DrawingToolScale.StartAction, except that true is passed to the
            // third-party start.
            if (DrawingBusinessScaleSelectionViewModel is null)
            {
                return false;
            }

            if (WorkingMode == WorkingModeKind.Finalized)
            {
                CallHitPointApply();
            }

            StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, true);

            if (WorkingMode == WorkingModeKind.Active)
            {
                WorkingMode = WorkingModeKind.Finalized;
            }

            return true;
        }

        /// <summary>
        /// Builds a pattern element from the current selection. The returned position becomes both
        /// the external start and the source position only when an element exists. A null element
        /// sets SelectionArea to null, clears ExternalStartPosition and leaves SourcePosition
        /// unchanged. Returns whether an element was built.
        /// </summary>
        private bool DetermineAndSetSelectionAreaAndStartPositionFromState(IDrawingNdAreaScaleSelectionViewModel drawingNdAreaScaleSelectionViewModel)
        {
            (IPatternElementData patternElementData, Position<int> newStartPositionRowColumnIndex) = DrawingViewViewModelBase.CreatePatternElementFromSelection(true);
            drawingNdAreaScaleSelectionViewModel.SelectionArea = patternElementData;

            drawingNdAreaScaleSelectionViewModel.ExternalStartPosition = patternElementData != null ? newStartPositionRowColumnIndex : null;

            if (patternElementData != null)
            {
                drawingNdAreaScaleSelectionViewModel.SourcePosition = newStartPositionRowColumnIndex;
            }

            return patternElementData is not null;
        }

        /// <summary>
        /// Re-runs the startup setup for the newly current document. SetStartupConditions does
        /// nothing while an action is not Idle.
        /// </summary>
        private void OnCurrentDocumentChanged(object sender, EventArgs<IDocumentWindowViewModelBase> e)
        {
            if (DrawingBusinessScaleSelectionViewModel is not null)
            {
                SetStartupConditions();
            }
        }
    }
}
