/*
 * Rotation tool for a state data selection. It builds a pattern element from the current
 * selection, stores it and its start position in the rotate-selection view model held by the
 * global status, and starts the action at that position shifted by the raster's horizontal offset.
 * That view model is bound to one document window through DocumentWindowSerializationId, so only
 * the raster view of the bound, active document starts or cancels it. Changes of the current
 * document, re-initialisation and Reset all lead back to SetStartupConditions or StartAction.
 * Mouse clicks never start the action, and Cleanup must run to drop the document-change
 * subscription.
 */
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.PatternGenerator.State;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.ViewModelFactory.Drawing;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.DependencyInjection;
using Phx.Extensions;
using Phx.Extensions.UI;
using Phx.Observer;
using Phx.Translation;
using System;
using System.Linq;
using System.Windows.Input;
using Phx.Components.ViewModelFactory;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    /// <summary>
    /// Class DrawingToolRotateSelection.
    /// Implements the <see cref="DrawingToolNdAreaBase" />
    /// </summary>
    /// <seealso cref="DrawingToolNdAreaBase" />
    public class DrawingToolRotateSelection : DrawingToolNdAreaBase
    {
        #region Fields

        /// <summary>
        /// Makes ApplyDrawing clear the state data selection only on the first apply after each
        /// Reset, so later applies in the same session keep it.
        /// </summary>
        private bool isFirstApplyDone = false;
        #endregion Fields

        #region Constructor / Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingToolRotateSelection" /> class.
        /// </summary>
        /// <param name="drawingViewViewModelBase">The drawing view view model base.</param>
        public DrawingToolRotateSelection(DrawingViewViewModelBase drawingViewViewModelBase) : base(drawingViewViewModelBase, ViewModel.Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaRotateSelectionViewModel, Cursors.Cross)
        {
            // Subscribes to document changes on the application service. The handler is removed in
            // Cleanup, and until then the service keeps this tool alive.
            DependencyInjectionFactory.GetInstance<Components.UI.ApplicationService.IApplicationService>().CurrentDocumentChanged += OnCurrentDocumentChanged;
        }
        #endregion Constructor / Destructor

        #region Public Properties

        /// <summary>
        /// Gets the drawing business rotate view model.
        /// </summary>
        public IDrawingNdAreaRotateSelectionViewModel DrawingBusinessRotateSelectionViewModel => (IDrawingNdAreaRotateSelectionViewModel)DrawingBusinessNdAreaViewModel;

        /// <summary>
        /// Gets or sets the start position row column index.
        /// </summary>
        /// <value>The start position row column index.</value>
        public override Position<int> StartPositionRowColumnIndex
        {
            get => base.StartPositionRowColumnIndex;
            set
            {
                // The base setter runs only when the value actually changes.
                if (base.StartPositionRowColumnIndex == value)
                {
                    return;
                }
                base.StartPositionRowColumnIndex = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Applies the (cam creation) attribute values of the drawing from the globalstatus to the drawingtool.
        /// </summary>
        /// <param name="doCascadeEcho"></param>
        /// <returns></returns>
        public override bool ApplyDrawing(bool doCascadeEcho = true)
        {
            // Only a finalized rotation is applied here; every other mode goes to the base
            // implementation.
            if (WorkingMode == WorkingModeKind.Finalized)
            {
                // Invalid drawing attributes in the global status stop the apply, and the caller
                // gets false.
                if (IsDrawingAttributesOfGlobalStatusValidForDrawing(CurrentActionedVisualHost) == false)
                {
                    return false;
                }
                // The selection is cleared once, before the first apply.
                if (isFirstApplyDone == false)
                {
                    DrawingViewViewModelBase.ClearStateDataSelection();
                    isFirstApplyDone = true;
                }
                // Commits the current hit points of the rotation.
                CallHitPointApply();
                return true;

            }
            else
            {
                return base.ApplyDrawing(doCascadeEcho);
            }
        }

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public override void Cleanup()
        {
            // When a rotation is in progress, the shared view model is unbound from its document
            // and its selection and start position are cleared. A later start must then rebuild
            // them from the state.
            if ((DrawingBusinessRotateSelectionViewModel != null) && (DrawingBusinessRotateSelectionViewModel.WorkingMode != WorkingModeKind.Idle))
            {
                if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateSelectionViewModel drawingNdAreaRotateSelectionViewModel)
                {
                    drawingNdAreaRotateSelectionViewModel.DocumentWindowSerializationId = Guid.Empty;
                    drawingNdAreaRotateSelectionViewModel.SelectionArea = null;
                    drawingNdAreaRotateSelectionViewModel.ExternalStartPosition = null;
                    drawingNdAreaRotateSelectionViewModel.Reset();
                }
            }
            // Removes the handler added in the constructor, so the tool no longer reacts to
            // document changes.
            DependencyInjectionFactory.GetInstance<Components.UI.ApplicationService.IApplicationService>().CurrentDocumentChanged -= OnCurrentDocumentChanged;
            base.Cleanup();
        }

        /// <summary>
        /// Handles the hot key.
        /// </summary>
        /// <param name="sender">Sender of this message.</param>
        /// <param name="keyEventArgs">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        /// <returns>Is hot key handled.</returns>
        public override bool HandleHotKey(object sender, KeyEventArgs keyEventArgs)
        {
            // A cancel hotkey is handled here only for the active document's raster view, and only
            // when the rotate-selection view model is bound to that same document.
            if (HotkeyConfiguration.GetHotKeyAction(DrawingViewViewModelBase, keyEventArgs) == HotkeyActions.GenericRange_CancelShortcutKeys)
            {
                var documentWindowDrawingViewViewModelBase = DependencyInjectionFactory.GetInstance<Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowDrawingViewViewModelBase;

                if (documentWindowDrawingViewViewModelBase != null &&
                    DrawingViewViewModelBase.RasterViewOptionsViewModelBase != null &&
                    DrawingViewViewModelBase.RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.SerializationId == documentWindowDrawingViewViewModelBase.SerializationId &&
                    DrawingBusinessRotateSelectionViewModel.DocumentWindowSerializationId == documentWindowDrawingViewViewModelBase.SerializationId)
                {
                    // If the first grasper is still at the start position and the defaults cannot
                    // be reset, there is nothing to cancel, and false is returned without the base
                    // handler.
                    if (this.DrawingBusinessRotateSelectionViewModel.Graspers.FirstOrDefault() == StartPositionRowColumnIndex && !this.DrawingBusinessRotateSelectionViewModel.CanResetDefaultOptions())
                    {
                        return false;
                    }
                    else if (WorkingMode == WorkingModeKind.Active || WorkingMode == WorkingModeKind.Finalized)
                    {
                        // Reset restarts the action at the stored start position, so cancelling
                        // returns the rotation to its initial state and keeps the selection.
                        Reset();
                        return true;
                    }
                }
            }
            // Any other key, or a cancel key for another document, goes to the base handler.
            return base.HandleHotKey(sender, keyEventArgs);
        }

        /// <summary>
        /// Called just before a <see cref="E:System.Windows.FrameworkElement.MouseLeftButtonDown" /> event is sent from this <see cref="T:System.Windows.FrameworkElement" />.
        /// </summary>
        /// <param name="visualHostBase"></param>
        /// <param name="sender">The object that is the source of the event.</param>
        /// <param name="mouseButtonEventArgs">Data about the event.</param>
        /// <returns></returns>
        /// <remarks>
        /// The possible use cases for is method include:
        /// - enabling signalling mechanism if the action if action state is modified.
        /// - disable standard processing of event
        /// </remarks>
        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender,
            MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Filter out situations where the drawing tools is actived after a problematic change of process pharse.
            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
            {
                // The base handler consumed the press, so it is reported as handled.
                return true;
            }

            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
            {
                return false;
            }

            // A click never starts a rotation, because the action is started from
            // SetStartupConditions and Reset.
            return false;
        }

        /// <summary>
        /// Called just before a <see cref="E:System.Windows.FrameworkElement.PreviewMouseMove" /> event is sent from this <see cref="T:System.Windows.FrameworkElement" />.
        /// </summary>
        /// <param name="visualHostBase"></param>
        /// <param name="sender">The object that is the source of the event.</param>
        /// <param name="mouseEventArgs">Data about the event.</param>
        /// <returns></returns>
        /// <remarks>
        /// The possible use cases for is method include:
        /// - enabling signalling mechanism if the action if action state is modified.
        /// - disable standard processing of event
        /// </remarks>
        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            // Mouse moves only refresh the info box text; the event is not marked as handled.
            DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation["DrawingToolRotateSelection_Header"].ToString();
            DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation["DrawingToolRotateSelection_Description"].ToString(); // 15613
            return false;
        }

        /// <summary>
        /// Reinitialises the drawing.
        /// </summary>
        /// <returns></returns>
        public override bool ReInitialiseDrawing()
        {
            // Unbinds and clears the shared view model before SetStartupConditions, so the
            // selection is taken again from the current state data. This happens only when the
            // active view is a document window.
            if (DependencyInjectionFactory.GetInstance<Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetActiveView() is IDocumentWindowDrawingViewViewModelBase documentWindowDrawingViewViewModelBase)
            {
                if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateSelectionViewModel drawingNdAreaRotateSelectionViewModel)
                {
                    drawingNdAreaRotateSelectionViewModel.DocumentWindowSerializationId = Guid.Empty;
                    drawingNdAreaRotateSelectionViewModel.SelectionArea = null;
                    drawingNdAreaRotateSelectionViewModel.ExternalStartPosition = null;
                    drawingNdAreaRotateSelectionViewModel.Reset();
                }
            }
            // Runs whether or not the view model was cleared, and the method always reports true.
            SetStartupConditions();
            return true;
        }


        /// <summary>
        /// Initialises drawing action. Main purpose of this method is to provide a callable action from the main process that sets the conditions for rotation.
        /// </summary>
        public void SetStartupConditions()
        {
            // A rotation already in progress is left untouched.
            if ((DrawingBusinessRotateSelectionViewModel != null) && (DrawingBusinessRotateSelectionViewModel.WorkingMode != WorkingModeKind.Idle))
            {
                return;
            }

            var documentWindowDrawingViewViewModelBase = DependencyInjectionFactory.GetInstance<Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowDrawingViewViewModelBase;

            if (documentWindowDrawingViewViewModelBase != null)
            {
                // Only the raster view whose options carry the active document's serialization id
                // may start the rotation.
                if (DrawingViewViewModelBase.RasterViewOptionsViewModelBase != null &&
                    DrawingViewViewModelBase.RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.SerializationId ==
                    documentWindowDrawingViewViewModelBase.SerializationId)
                {
                    // Clears the start position before a new start, so the setter sees a change
                    // when StartAction sets it again.
                    StartPositionRowColumnIndex = default(Position<int>);

                    if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateSelectionViewModel drawingNdAreaRotateSelectionViewModel)
                    {
                        // The shared view model is claimed only when it is unbound (Guid.Empty) or
                        // already bound to this document; a view model bound to another document
                        // is left alone.
                        if (drawingNdAreaRotateSelectionViewModel.DocumentWindowSerializationId == documentWindowDrawingViewViewModelBase.SerializationId ||
                            drawingNdAreaRotateSelectionViewModel.DocumentWindowSerializationId == Guid.Empty)
                        {
                            drawingNdAreaRotateSelectionViewModel.DocumentWindowSerializationId =
                                    documentWindowDrawingViewViewModelBase.SerializationId;
                            // Clears any earlier error, so the error below reflects only the
                            // current attempt.
                            DrawingViewViewModelBase.ClearErrorMessage();
                            // A stored selection is reused, and only an empty one is derived from
                            // the state.
                            if (drawingNdAreaRotateSelectionViewModel.SelectionArea == null)
                            {
                                if (!DetermineAndSetSelectionAreaAndStartPositionFromState(drawingNdAreaRotateSelectionViewModel))
                                {
                                    // With no selection in the needle area, the error is shown and
                                    // ExternalStartPosition stays null, so no action starts.
                                    DrawingViewViewModelBase.ErrorMessage = TranslationManager.Translation["DrawingTool_RotateSelection_Error_NoSelectionInNeedleArea"].ToString();
                                }
                            }

                            if (drawingNdAreaRotateSelectionViewModel.ExternalStartPosition.HasValue)
                            {
                                // Position<int> sits in a Nullable, so it is a struct, and
                                // startPos is a copy; the stored start position keeps its
                                // unshifted value. Example: a stored (5,12) with offset 40 starts
                                // at (45,12).
                                Position<int> startPos = drawingNdAreaRotateSelectionViewModel.ExternalStartPosition.Value;
                                startPos.X += DrawingViewViewModelBase.RasterImageHorizontalStateOffset;
                                StartAction(DrawingToolsControllerViewModel.NdAreaVisualHost, startPos, false);
                            }
                        }
                    }
                }
            }
        }

        #endregion Public Methods

        #region Methods (override)

        /// <summary>
        /// Ending the mouse action commits the hit points unless the tool is idle.
        /// </summary>
        internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<int> rowColumnIndex)
        {
            if (WorkingMode == WorkingModeKind.Idle)
            {
                return false;
            }

            CallHitPointApply();
            return true;
        }

        /// <summary>
        /// After the base reset, the first-apply flag is cleared and the action restarts at the
        /// stored start position when one exists.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            isFirstApplyDone = false;

            if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateSelectionViewModel drawingNdAreaRotateSelectionViewModel)
            {
                if (drawingNdAreaRotateSelectionViewModel.ExternalStartPosition.HasValue)
                {
                    // As in SetStartupConditions, the horizontal offset is added to the start
                    // position here.
                    Position<int> startPos = drawingNdAreaRotateSelectionViewModel.ExternalStartPosition.Value;
                    startPos.X += DrawingViewViewModelBase.RasterImageHorizontalStateOffset;
                    StartAction(DrawingToolsControllerViewModel.NdAreaVisualHost, startPos, false);
                }
            }
        }

        /// <summary>
        /// Starts or restarts the rotation at the given position.
        /// </summary>
        internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
        {
            if (DrawingBusinessRotateSelectionViewModel == null)
            {
                return false;
            }

            // A finalized rotation is committed before the new start, so its result is not lost.
            if (WorkingMode == WorkingModeKind.Finalized)
            {
                CallHitPointApply();
            }

            StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, true);//SelectionArea is always handled as expanded

            // An active rotation is moved straight to Finalized, which is the mode ApplyDrawing
            // acts on.
            if (WorkingMode == WorkingModeKind.Active)
            {
                WorkingMode = WorkingModeKind.Finalized;
            }
            return true;
        }



        #endregion Methods (override)


        /// <summary>
        /// Builds the pattern element from the current selection, passing true to
        /// CreatePatternElementFromSelection. It stores that element as SelectionArea and its start
        /// as ExternalStartPosition, or null when there is no selection. SourcePosition is set only
        /// on success. Returns whether a selection was found.
        /// </summary>
        private bool DetermineAndSetSelectionAreaAndStartPositionFromState(IDrawingNdAreaRotateSelectionViewModel drawingNdAreaRotateSelectionViewModel)
        {
            (Data.PatternData.KnittingElements.IPatternElementData selectionArea, Position<int> startPositionPatternElementArea) = DrawingViewViewModelBase.CreatePatternElementFromSelection(true);
            drawingNdAreaRotateSelectionViewModel.SelectionArea = selectionArea;
            drawingNdAreaRotateSelectionViewModel.ExternalStartPosition = (selectionArea == null) ? (Position<int>?)null : startPositionPatternElementArea;

            if (selectionArea != null)
            {
                drawingNdAreaRotateSelectionViewModel.SourcePosition = startPositionPatternElementArea;
            }

            return selectionArea != null;
        }

        /// <summary>
        /// A change of the current document reruns the startup logic, which itself returns early
        /// while a rotation is in progress.
        /// </summary>
        private void OnCurrentDocumentChanged(object sender, EventArgs<IDocumentWindowViewModelBase> e)
        {
            if (this.DrawingBusinessRotateSelectionViewModel != null)
            {
                SetStartupConditions();
            }
        }
    }
}
