/*
 * Serves as the abstract base for document windows that show one single pattern in a drawing view.
 * It keeps the pattern's view model and the main window's ribbon, status and overview tool window
 * in step with the window's lifecycle. Activation, deactivation, selection and closing each push a
 * flag or status change to the single-pattern view model before handing over to the base class.
 * Derived windows such as the technic view call the overview helpers when they tear down or
 * rebuild their drawing view.
 */
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    public abstract class DocumentWindowPatternViewViewModel : DocumentWindowDrawingViewViewModelBase, IDocumentWindowPatternViewViewModelBase
    {
        [NotNull]
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        [CanBeNull]
        public new PatternViewViewModel PatternViewViewModel
        {
            // Reads through the shared drawing view slot, so it yields null while that slot holds
            // no view or holds a view of another type.
            get => DrawingViewViewModelBase as PatternViewViewModel;
            set => DrawingViewViewModelBase = value;
        }

        protected DocumentWindowPatternViewViewModel([NotNull] MainWindow.MainWindowViewModelBase mainWindowViewModel, DocumentWindowType documentWindowType, [NotNull] ISinglePatternDataViewModel singlePatternDataViewModel) : base(mainWindowViewModel, documentWindowType)
        {
            SinglePatternDataViewModel = singlePatternDataViewModel;
        }

        /// <inheritdoc/>
        public override void SyncMousePosition(int columnIndex, uint rowId)
        {
            // Mouse sync is ignored until the view is initialized, and the drawing view is also
            // null-checked.
            if (IsViewInitialized)
            {
                DrawingViewViewModelBase?.SyncMousePosition(columnIndex, rowId);
            }
        }

        [NotNull]
        public new Data.PatternData.State.ISinglePatternStateDataBase StateData => (Data.PatternData.State.ISinglePatternStateDataBase)base.StateData;

        [CanBeNull]
        public new OpenRasterViewSinglePatternViewParameterBase OpenViewParameter
        {
            get => (OpenRasterViewSinglePatternViewParameterBase)base.OpenViewParameter;
            protected set => base.OpenViewParameter = value;
        }

        public void ClearOverviewWindow()
        {
            // Detaches the overview only while it is synchronized to this window's drawing view,
            // so an overview that follows another document window is left alone.
            if (MainWindowViewModel.ToolWindowOverviewViewModel != null && ((IToolWindowViewModel)MainWindowViewModel.ToolWindowOverviewViewModel).ContentViewModel is OverviewViewModel overviewViewModel && overviewViewModel.SourceViewViewModelToSynchronize == DrawingViewViewModelBase)
            {
                overviewViewModel.SourceViewViewModelToSynchronize = null;
            }
        }

        /// <inheritdoc/>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Short-circuits when the view is not initialized: the base handler is not called and
            // false is returned, so hotkeys do nothing on an unbuilt view.
            return IsViewInitialized && base.HandleHotKey(e);
        }

        /// <inheritdoc/>
        public override void OnActivated()
        {
            // Ribbon form border and form mark commands are refreshed first. Then the status view,
            // the focus flag and the collection's current pattern are pointed at this pattern, and
            // only after that does the base activation run.
            MainWindowViewModel.RibbonViewModel.UpdateLabelFormBorderAndFormMarkCommands();
            MainWindowViewModel.RibbonViewModel.UpdateIsOpenFormBorderAndFormMark();
            MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetSinglePatternActive(SinglePatternDataViewModel.SinglePattern);
            SinglePatternDataViewModel?.SetDocumentFocus(true);
            SinglePatternDataViewModel?.OrderDataViewModel.PatternCollectionViewModel.SetCurrentSinglePattern(SinglePatternDataViewModel);
            base.OnActivated();
        }

        /// <inheritdoc/>
        public override void OnDeactivated()
        {
            MainWindowViewModel.RibbonViewModel.UpdateLabelFormBorderAndFormMarkCommands();
            MainWindowViewModel.RibbonViewModel.UpdateIsOpenFormBorderAndFormMark();
            SinglePatternDataViewModel?.SetDocumentFocus(false);
            base.OnDeactivated();
        }

        /// <inheritdoc/>
        public override void OnDeselected()
        {
            SinglePatternDataViewModel?.SetDocumentSelection(false);
            base.OnDeselected();
        }

        /// <inheritdoc/>
        public override void OnSelected()
        {
            SinglePatternDataViewModel?.SetDocumentSelection(true);
            base.OnSelected();
        }

        /// <inheritdoc/>
        public override void OnClosed()
        {
            // Mirrors the status activation in OnActivated, so the status view stops treating this
            // pattern as active once its window closes.
            MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetSinglePatternInactive(SinglePatternDataViewModel.SinglePattern);
            base.OnClosed();
        }

        public void RefreshOverviewWindow()
        {
            // Only the concrete overview tool window type can update its content from this window;
            // any other or missing tool window is skipped.
            if (MainWindowViewModel.ToolWindowOverviewViewModel is ToolWindowOverviewViewModel toolWindowOverviewViewModel)
            {
                toolWindowOverviewViewModel.UpdateOverviewContent(this);
            }
        }
    }
}
