/*
 * Shows one pattern's expanded state as a read-only document window. The constructor builds an
 * ExpandedViewViewModel from the pattern's expanded state view model and its option view model.
 * When source information is given and no offset was requested, it maps the source row and needle
 * to the expanded-view position where the view should open. The option view model is kept so that
 * SetActiveAndCreateContent can rebuild the drawing view after SetInactiveAndCleanContent has
 * cleaned it. SelectEvidenceMessage makes one evidence message the only selected item and reports
 * just the changed items.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;
using Phx.Components.UI.RasterViews.ViewModels.ToolWindow;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.OpenViewService.Helper;
using Phx.Extensions;
using Phx.Logging;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    /// <summary>
    /// Class DocumentWindowExpandedViewViewModel.
    /// Implements the <see cref="Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView.DocumentWindowPatternViewViewModel" />
    /// Implements the <see cref="Phx.Components.UI.IDocumentWindowExpandedViewViewModel" />
    /// </summary>
    /// <seealso cref="Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView.DocumentWindowPatternViewViewModel" />
    /// <seealso cref="Phx.Components.UI.IDocumentWindowExpandedViewViewModel" />
    public class DocumentWindowExpandedViewViewModel
        : DocumentWindowPatternViewViewModel, IDocumentWindowExpandedViewViewModel
    {
        /// <summary>
        /// Kept from construction. It is reused whenever the content is recreated and supplies
        /// InitialFloatingSize.
        /// </summary>
        private readonly IVmfExpandedViewOptionsViewModel viewOptionBackup;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentWindowExpandedViewViewModel" /> class.
        /// </summary>
        /// <param name="mainWindowViewModel">The main window view model.</param>
        internal DocumentWindowExpandedViewViewModel(
            [NotNull] MainWindowViewModelBase mainWindowViewModel,
            [NotNull] OpenRasterViewSinglePatternExpandedViewParameter openRasterViewSinglePatternViewParameter,
            Phx.Components.UI.MainWindow.Service.ViewManagerService.SourceInformation sourceInfos)
            : base(mainWindowViewModel, DocumentWindowType.ExpandedView, openRasterViewSinglePatternViewParameter.SinglePatternDataViewModel)
        {
            Icon16 = "SymbolViewExp16";

            this.IsReadOnly = true;

            this.OpenViewParameter = openRasterViewSinglePatternViewParameter;
            // Held so that Cleanup can dispose the token when the window goes away.
            this.UpdateExpandedStateRegisterToken = openRasterViewSinglePatternViewParameter.UpdateExpandedStateRegisterToken;

            var viewOption = MainWindowViewModel.FileOptionViewModel.GetRasterViewSinglePatternExpandedOptionViewModel(openRasterViewSinglePatternViewParameter);

            // The ExpandedViewViewModel setter writes DrawingViewViewModelBase, so StateData and
            // the other base members work from this point on.
            this.ExpandedViewViewModel = new ExpandedViewViewModel(openRasterViewSinglePatternViewParameter.SinglePatternDataViewModel.ExpandedStateViewModel, viewOption);

            if (sourceInfos.HasInformation)
            {
                // An explicit offset from the caller wins, and the source position is mapped only
                // when none was given.
                if (OpenViewParameter.Offset == null)
                {
                    // A null result means the source row no longer exists, and no offset is set.
                    var matchingRow = sourceInfos.SourceState.GetRowByIndex(sourceInfos.Row);

                    if (matchingRow != null)
                    {
                        // The first expanded row whose source rows contain the matching RowId and
                        // whose source needles contain the needle gives the offset. For example,
                        // needle index 3 in row number 12 gives (3, 12). The break stops at that
                        // first match.
                        foreach (var row in ExpandedViewViewModel.StateData.Rows)
                        {
                            if (row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).Occurrences.Contains(matchingRow.RowId))
                            {
                                var needles = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);
                                if (needles.Occurrences.Contains(sourceInfos.Needle))
                                {
                                    var index = needles.IndexOf(sourceInfos.Needle);

                                    // The base OnActivated uses this offset once, on first
                                    // activation, to set the initial view center.
                                    OpenViewParameter.Offset = new Position<ushort>((ushort)index, (ushort)row.RowNumber);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            viewOptionBackup = viewOption;
            this.InitialFloatingSize = viewOptionBackup.InitialFloatingSize;
            // The handler records the last layouts when the window closes. Cleanup unsubscribes
            // it.
            OnWindowsClosing += OnOnWindowsClosing;
        }

        /// <summary>
        /// Gets the <see cref="ExpandedViewViewModel"/>.
        /// </summary>
        /// <value>
        /// The expanded view view model.
        /// </value>
        [CanBeNull]
        public ExpandedViewViewModel ExpandedViewViewModel
        {
            // The as-cast yields null when no drawing view is set or it is of another type.
            get => DrawingViewViewModelBase as ExpandedViewViewModel;
            set => DrawingViewViewModelBase = value;
        }

        /// <summary>
        /// Gets or sets the update expanded state register token.
        /// </summary>
        /// <value>
        /// The update expanded state register token.
        /// </value>
        public IUpdateExpandedStateRegisterToken UpdateExpandedStateRegisterToken { get; set; }

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        /// <value>
        /// The open view parameter.
        /// </value>
        public new OpenRasterViewSinglePatternExpandedViewParameter OpenViewParameter
        {
            get => (OpenRasterViewSinglePatternExpandedViewParameter)base.OpenViewParameter;
            protected set => base.OpenViewParameter = value;
        }

        /// <summary>
        /// Gets the vm f raster view options base view model.
        /// </summary>
        /// <value>
        /// The vm f raster view options base view model.
        /// </value>
        [CanBeNull]
        public IVmfExpandedViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => this.ExpandedViewViewModel?.VmfRasterViewOptionsBaseViewModel;

        /// <summary>
        /// Gets the state data being displayed in this document.
        /// </summary>
        public new IExpandedStateData StateData => (IExpandedStateData)base.StateData;

        /// <summary>
        /// Finds the evidence message item whose data matches messageData and makes it the only
        /// selected item. Nothing changes if no item matches or the view isn't built.
        /// </summary>
        public void SelectEvidenceMessage(IEvidenceMessageData messageData)
        {
            // Items are matched with EvidenceMessageDataComparer rather than by reference.
            var comparer = new EvidenceMessageDataComparer();
            // search the evidence message view model to the matching evidence message data
            var evidenceMsgViewModel = this.ExpandedViewViewModel?.EvidenceMessagesViewModel?.EvidenceMessageItemViewModels.FirstOrDefault(d =>
                comparer.Equals(d.EvidenceMessageData, messageData));
            if (evidenceMsgViewModel != null)
            {
                // Only items whose selection actually changes go into these lists. If B was
                // selected and A is passed, B goes to the deselected list and A to the selected
                // list. If A was already selected, the selected list stays empty.
                var notSelectedEvidenceMessages = new List<EvidenceMessageItemViewModel>();
                var selectedEvidenceMessages = new List<EvidenceMessageItemViewModel>();
                foreach (var evidenceMsgVmModel in this.ExpandedViewViewModel.EvidenceMessagesViewModel
                    .EvidenceMessageItemViewModels)
                {
                    if (evidenceMsgVmModel == evidenceMsgViewModel)
                    {
                        if (!evidenceMsgVmModel.IsSelected)
                        {
                            selectedEvidenceMessages.Add(evidenceMsgViewModel);
                        }

                        evidenceMsgVmModel.IsSelected = true;
                    }
                    else
                    {
                        if (evidenceMsgVmModel.IsSelected)
                        {
                            notSelectedEvidenceMessages.Add(evidenceMsgVmModel);
                        }

                        evidenceMsgVmModel.IsSelected = false;
                    }
                }

                // The owning messages view model receives only the changes, not the full
                // selection.
                evidenceMsgViewModel.EvidenceMessagesViewModel.UpdateSelection(
                    notSelectedEvidenceMessages, selectedEvidenceMessages);
            }
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // The token is disposed and the handler removed before the base cleanup releases the
            // drawing view.
            this.UpdateExpandedStateRegisterToken?.Dispose();
            OnWindowsClosing -= OnOnWindowsClosing;
            base.Cleanup();
        }

        /// <inheritdoc />
        internal override void SetActiveAndCreateContent()
        {
            if (!this.IsViewInitialized)
            {
                // Only create the viewmodel if the DataViewModel has already its State.
                if (this.SinglePatternDataViewModel.ExpandedState == null)
                {
                    // With no expanded state yet, the window is marked closed and no content is
                    // created.
                    this.IsOpen = false;
                    return;
                }

                // A fresh drawing view is built from the saved options, because
                // SetInactiveAndCleanContent cleaned the previous one.
                this.ExpandedViewViewModel = new ExpandedViewViewModel(this.SinglePatternDataViewModel.ExpandedStateViewModel, viewOptionBackup);

                // Pushes the current expanded state into the newly created raster view model.
                this.UpdateStateData(this.SinglePatternDataViewModel.ExpandedState);

                this.IsViewInitialized = true;
                this.CanClose = true;
                this.RefreshOverviewWindow();
            }
        }

        /// <inheritdoc />
        internal override void SetInactiveAndCleanContent()
        {
            if (this.IsViewInitialized)
            {
                // SaveLayout returns early when the view isn't initialized, so it must run before
                // the flag is cleared.
                this.SaveLayout();
                this.IsViewInitialized = false;
                this.CanClose = false;
                // The drawing view is cleaned but not cleared. SetActiveAndCreateContent replaces
                // it on the next activation.
                this.DrawingViewViewModelBase?.Cleanup();

                this.ClearOverviewWindow();
            }
        }

        private void OnOnWindowsClosing(object sender, System.EventArgs e)
        {
            // Records the window's last active and container layouts as it closes.
            this.DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
            this.DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();
        }
    }
}
