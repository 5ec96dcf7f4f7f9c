using System;
using System.Collections.Generic;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Commands.DelegateCommand;
using Phx.Components.UI.CommonDialogs.Common.ConfirmDisplay;
using Phx.Components.UI.MainWindow.Common;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.Common;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.RasterViews.KnittingToolHelper;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;
using Phx.Components.UI.VmControls.Common.GlobalDeleteDefault;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.OpenViewService.Helper;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Extensions;
using Phx.Logging;
using EnumerableExtension = Phx.Extensions.EnumerableTExtension;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    /// <summary>
    /// Abstract base class for all other DocumentWindowViewmodels of the kind <see cref="DrawingViewViewModel"/>
    /// </summary>
    public abstract class DocumentWindowDrawingViewViewModelBase
        : DocumentWindowViewModelBase, IDocumentWindowDrawingViewViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentWindowDrawingViewViewModelBase"/> class.
        /// </summary>
        /// <param name="mainWindowViewModel">The viewmodel of the main window.</param>
        protected DocumentWindowDrawingViewViewModelBase(
            [NotNull] MainWindowViewModelBase mainWindowViewModel,
            DocumentWindowType documentWindowType)
            : base(mainWindowViewModel, documentWindowType)
        {
            // Makes this document's state the active transaction target as soon as it is built.
            // While DrawingViewViewModelBase is still null, StateData is null here, so the active
            // contract is cleared until OnActivated sets it again.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = StateData;
        }

        /// <summary>
        /// Gets or sets the <see cref="DrawingViewViewModelBase"/>.
        /// </summary>
        [CanBeNull]
        public DrawingViewViewModelBase DrawingViewViewModelBase { get; set; }

        /// <summary>
        /// Gets the need execution-area filter.
        /// </summary>
        /// <value>
        /// The need execution-area filter.
        /// </value>
        public IStateFilter NeedleExecutionAreaFilter => ((RasterViewViewModel)DrawingViewViewModelBase)?.NdExecutionAreaFilter;

        /// <summary>
        /// Gets the transaction group identifier.
        /// </summary>
        public Guid TransactionGroupId => DrawingViewViewModelBase?.TransactionGroupId ?? Guid.Empty;

        /// <summary>
        /// Gets or sets started fit view
        /// </summary>
        protected bool IsInitialActivation { get; set; }

        #region IDocumentWindowDrawingViewViewModelBase
        /// <summary>
        /// Gets the supported control data kinds for this drawing view.
        /// </summary>
        /// <returns>The supported control data kinds for this drawing view.</returns>
        public IEnumerable<ControlDataKind> GetSupportedControlDataKinds()
        {
            // With no drawing view there are no kinds, so the result is an empty array rather than
            // null.
            if (DrawingViewViewModelBase == null)
            {
                return Array.Empty<ControlDataKind>();
            }

            // The drawing view is assumed to be a RasterViewViewModel; any other subtype makes
            // this cast throw.
            return ((RasterViewViewModel)DrawingViewViewModelBase).GetSupportedControlDataKinds();
        }

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        /// <value>
        /// The open view parameter.
        /// </value>
        public new OpenStateDataViewParameterBase OpenViewParameter
        {
            // The base parameter must be an OpenStateDataViewParameterBase, or this cast throws on
            // read.
            get => (OpenStateDataViewParameterBase)base.OpenViewParameter;
            set => base.OpenViewParameter = value;
        }

        /// <summary>
        /// Gets the vm f raster view options base view model.
        /// </summary>
        /// <value>
        /// The vm f raster view options base view model.
        /// </value>
        public IVmfRasterViewBaseOptionsViewModel VmfRasterViewOptionsBaseViewModel => ((RasterViewViewModel)DrawingViewViewModelBase)?.VmfRasterViewOptionsBaseViewModel;

        /// <summary>
        /// Determines whether [is needle position inside viewport] [the specified needle position index].
        /// </summary>
        /// <param name="needlePositionIndex">Index of the needle position.</param>
        /// <returns>
        ///   <c>true</c> if [is needle position inside viewport] [the specified needle position index]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsNeedlePositionInsideViewport(Position<int> needlePositionIndex) =>
            DrawingViewViewModelBase != null && ((RasterViewViewModel)DrawingViewViewModelBase).IsNeedlePositionIndexInsideViewport(needlePositionIndex);

        /// <summary>
        /// Shows the needle position reference mark.
        /// </summary>
        /// <param name="needlePosition"></param>
        public virtual void ShowNeedlePositionReferenceMark(Position<int> needlePosition)
        {
            // Does nothing while no drawing view is attached, for example after Cleanup.
            DrawingViewViewModelBase?.ShowNeedlePositionReferenceMark(needlePosition);
        }

        /// <summary>
        /// Sets the visibility of control data kind.
        /// </summary>
        /// <param name="controlDataKind">Kind of the control data.</param>
        /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
        public void SetVisibilityOfControlDataKind(ControlDataKind controlDataKind, bool isVisible = true)
        {
            ((RasterViewViewModel)DrawingViewViewModelBase)?.SetVisibilityOfControlDataKind(controlDataKind, isVisible);
        }

        /// <summary>
        /// Centers the specified column identifier.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="rowId">The row identifier.</param>
        public void CenterView(int columnIndex, uint rowId)
        {
            ((RasterViewViewModel)DrawingViewViewModelBase)?.CenterView(rowId, columnIndex);
        }

        /// <summary>
        /// Called by an external element (e.g. pattern overview) to inform the View about the selected needle position that would need to be syncronized
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="rowId">The row identifier.</param>
        public virtual void SyncMousePosition(int columnIndex, uint rowId)
        {
            // Note the argument order: column first, then row, unlike CenterView(int, uint), which
            // passes the row id first to the raster view.
            DrawingViewViewModelBase?.SyncMousePosition(columnIndex, rowId);
        }

        /// <summary>
        /// Retrieves the current row index mapped to the current position of the mouse cursor.
        /// </summary>
        /// <param name="columnIndex">Outputs the column index.</param>
        /// <param name="rowId">Outputs the row id.</param>
        /// <returns>True, if the position of the mouse cursor could be mapped to the state, otherwise false.</returns>
        public bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
        {
            // Both the view and its state are needed to map the cursor. Otherwise the outputs are
            // zeroed and false is returned, so callers must check the result before using the
            // values.
            if (DrawingViewViewModelBase != null && StateData != null)
            {
                return DrawingViewViewModelBase.GetMouseOverStatePosition(out columnIndex, out rowId);
            }

            columnIndex = 0;
            rowId = 0u;
            return false;
        }

        /// <summary>
        /// Sets the error message.
        /// </summary>
        public void SetErrorMessage(string errorMessage)
        {
            // The error message is silently dropped when no drawing view exists.
            if (DrawingViewViewModelBase != null)
            {
                ((RasterViewViewModel)DrawingViewViewModelBase).ErrorMessage = errorMessage;
            }
        }

        /// <summary>
        /// Gets the state data being displayed in this document.
        /// </summary>
        public IStateDataBase StateData => ((RasterViewViewModel)DrawingViewViewModelBase)?.StateData;

        /// <inheritdoc />
        public virtual void CenterView(Position<int> needlePositionIndex)
        {
            // Centering before the view is initialized is ignored rather than queued.
            if (this.IsViewInitialized)
            {
                ((RasterViewViewModel)DrawingViewViewModelBase)?.CenterView(needlePositionIndex);
            }
        }

        /// <inheritdoc />
        public void CenterColumnIndexInView(int columnPositionIndex)
        {
            if (this.IsViewInitialized)
            {
                ((RasterViewViewModel)DrawingViewViewModelBase)?.CenterColumnIndexInView(columnPositionIndex);
            }
        }

        /// <inheritdoc />
        public void CenterRowIndexInView(int rowIndex)
        {
            if (this.IsViewInitialized)
            {
                ((RasterViewViewModel)DrawingViewViewModelBase)?.CenterRowIndexInView(rowIndex);
            }
        }

        /// <summary>
        /// Like the other centering calls, this does nothing until the view is initialized.
        /// </summary>
        public void CenterRowIdInView(uint rowId)
        {
            if (this.IsViewInitialized)
            {
                ((RasterViewViewModel)DrawingViewViewModelBase)?.CenterRowIdInView(rowId);
            }
        }

        /// <inheritdoc />
        public (bool Success, Position<int> Offset) CopyDrawingEchoToClipboard() =>
            DrawingViewViewModelBase?.CopyDrawingEchoToClipboard() ?? (false, Position<int>.Empty);

        /// <inheritdoc />
        public (bool Success, Position<int> Offset) CopySelectionToClipboard() =>
            DrawingViewViewModelBase?.CopySelectionToClipboard() ?? (false, Position<int>.Empty);

        /// <inheritdoc />
        public (IPatternElementData PatternElementData, Position<int> Offset) CreatePatternElementFromSelection(bool usePatternElementForRotateSelection) =>
            DrawingViewViewModelBase?.CreatePatternElementFromSelection(usePatternElementForRotateSelection) ?? (null, Position<int>.Empty);
        #endregion

        #region DocumentWindowViewModelBase

        /// <inheritdoc/>
        public override void Cleanup()
        {
            // Drops any pending transaction tasks of this view's group, while the group id is
            // still reachable through the drawing view.
            if (DrawingViewViewModelBase != null)
            {
                TransactionManagerInstance.RemoveTaskOfGroup(DrawingViewViewModelBase.TransactionGroupId);
            }

            // StateData must be read before the drawing view is released below, because afterwards
            // it is always null.
            var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            // Hands the active contract back to the pattern project only when no other view still
            // shows this state and this state is the current target. This avoids taking the
            // contract away from another live view.
            if (StateData != null && !MainWindowViewModel.ViewManagerService.IsAnyViewAlive(StateData) && transactionManager.ActiveDataContract == StateData)
            {
                transactionManager.ActiveDataContract = StateData.PatternProject;
            }

            // The drawing view is released last, because the steps above still read it.
            DrawingViewViewModelBase?.Cleanup();
            DrawingViewViewModelBase = null;
        }

        /// <inheritdoc/>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // A tool window that holds keyboard focus owns the key, even when it does not handle
            // it, and the drawing view then never sees it.
            foreach (var toolWindowViewModelBase in this.InnerToolWindowViewModelsInternal)
            {
                if (toolWindowViewModelBase.IsKeyboardFocusWithin)
                {
                    return toolWindowViewModelBase.HandleHotKey(e);
                }
            }

            // With no drawing view, even the base handler is skipped and false is returned.
            return DrawingViewViewModelBase != null && (DrawingViewViewModelBase.HandleHotKey(e) || base.HandleHotKey(e));
        }

        /// <inheritdoc/>
        public override void HandlePreviewKeyDown(KeyEventArgs e)
        {
            DrawingViewViewModelBase?.HandlePreviewKeyDown(e);
        }

        /// <inheritdoc/>
        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
            DrawingViewViewModelBase?.HandlePreviewKeyUp(e);
        }

        /// <inheritdoc/>
        public override void OnActivated()
        {
            // Each activation retargets transactions to this document's state.
            if (this.StateData != null)
            {
                DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = this.StateData;
            }

            // The stored offset centers the view only on the first activation, so later
            // activations keep the user's scroll position.
            if (!this.IsInitialActivation)
            {
                this.IsInitialActivation = true;

                if (this.OpenViewParameter.Offset != null)
                {
                    // The casts to uint assume a non-negative offset; negative values would wrap
                    // to large numbers.
                    var transpos = new Position<uint>((uint)OpenViewParameter.Offset.Value.X, (uint)OpenViewParameter.Offset.Value.Y);
                    ((RasterViewViewModel)DrawingViewViewModelBase)?.InitializeViewCenterPosition(transpos);
                }
            }

            if (DrawingViewViewModelBase != null)
            {
                // other version: the drawing view was notified before the base activation logic
                // ran (no such notification of the view here):
                // this.DrawingViewViewModelBase.View_HasBeenActivated();
            }

            base.OnActivated();
        }

        /// <inheritdoc/>
        public override void SaveLayout()
        {
            // An uninitialized view has no layout worth saving.
            if (!this.IsViewInitialized)
            {
                return;
            }

            this.InnerToolWindowViewModelsInternal.ForEach(itm => itm.SaveLayout());

            if (this.DrawingViewViewModelBase != null)
            {
                // When floating, the window frame is added, e.g. 800x600 content is stored as
                // 814x667. Docked, the plain size is stored.
                this.DrawingViewViewModelBase.SetOptionViewModelLayout();
                ((RasterViewViewModel)this.DrawingViewViewModelBase).VmfRasterViewOptionsBaseViewModel.InitialFloatingSize = this.OpenViewParameter.OpenFloating
                    ? new(this.ActualWidth + 14, this.ActualHeight + 67)
                    : new System.Windows.Size(this.ActualWidth, this.ActualHeight);

                // The document is also closed in the file options here, so SaveLayout is more than
                // a save and belongs to the close and deactivate path.
                MainWindowViewModel.FileOptionViewModel.CloseDocument(OpenViewParameter);
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Updates the state data. Should Called, when datacontract is replaced by Free-Spin.
        /// </summary>
        protected void UpdateStateData(IStateDataBase newStateData)
        {
            // Does nothing when no drawing view exists; the new state is not kept for a later
            // view.
            if (this.DrawingViewViewModelBase != null)
            {
                ((RasterViewViewModel)this.DrawingViewViewModelBase).StateData = newStateData;
            }
        }

        #region Explicit drawing handling
        /// <summary>
        /// Apply the current drawing if explicit drawing is used
        /// </summary>
        public void ApplyDrawing()
        {
            DrawingViewViewModelBase?.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.ApplyDrawing(/* force: true - other version: no force option here */);
        }

        /// <summary>
        /// Apply the current drawing as continued drawing if explicit drawing is used
        /// </summary>
        public void ApplyContinueDrawing()
        {
            DrawingViewViewModelBase?.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.ApplyContinueDrawing();
        }

        /// <summary>
        /// Reinitialise the current drawing positions if explicit drawing is used
        /// </summary>
        public void ReInitialiseDrawing()
        {
            DrawingViewViewModelBase?.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.ReInitialiseDrawing();
        }

        #endregion

        #endregion
    }
}
