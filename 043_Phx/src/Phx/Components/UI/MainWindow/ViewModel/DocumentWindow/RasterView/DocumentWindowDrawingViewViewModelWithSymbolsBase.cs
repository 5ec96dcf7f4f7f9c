/*
 * Adds a knitting element symbols view model to the drawing-view document window base. A derived
 * class calls InitKnittingElementSymbolsViewModel to build it from the main window's pattern color
 * tool window, the ribbon's global delete-default control, the pattern project data and this
 * window's StateData. Cleanup releases it after the base cleanup has run.
 */
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    /// <summary>
    /// Class DocumentWindowDrawingViewViewModelWithSymbolsBase.
    /// Implements the <see cref="Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView.DocumentWindowDrawingViewViewModelBase" />
    /// </summary>
    /// <seealso cref="Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView.DocumentWindowDrawingViewViewModelBase" />
    public abstract class DocumentWindowDrawingViewViewModelWithSymbolsBase
        : DocumentWindowDrawingViewViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentWindowDrawingViewViewModelWithSymbolsBase"/> class.
        /// </summary>
        protected DocumentWindowDrawingViewViewModelWithSymbolsBase(MainWindowViewModelBase mainWindowViewModel, DocumentWindowType documentWindowType)
            : base(mainWindowViewModel, documentWindowType)
        {
        }

        /// <summary>
        /// Gets the knitting element symbols view model.
        /// </summary>
        /// <value>
        /// The knitting element symbols view model.
        /// </value>
        public KnittingElementSymbolsViewModel KnittingElementSymbolsViewModel { get; private set; }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            // The base cleanup runs first, so the drawing view and its transaction tasks are
            // released before the symbols view model.
            base.Cleanup();

            // The null-conditional call lets Cleanup run when the symbols view model was never
            // created. Clearing the property afterwards makes a second Cleanup a no-op.
            KnittingElementSymbolsViewModel?.Cleanup();
            KnittingElementSymbolsViewModel = null;
        }

        /// <summary>
        /// Initializes the knitting element symbols view model.
        /// </summary>
        protected void InitKnittingElementSymbolsViewModel()
        {
            // The pattern match checks both the type and null. Only a
            // ToolWindowPatternColorViewModel supplies the color selection needed here.
            if (MainWindowViewModel.ToolWindowPatternColorViewModel is ToolWindowPatternColorViewModel toolWindowPatternColorViewModel)
            {
                var colorSelectionViewModel = toolWindowPatternColorViewModel.ToolWindowContentViewModel.ColorSelectionViewModel;
                var globalDeleteDefaultControlViewModel = this.MainWindowViewModel.RibbonViewModel.GlobalDeleteDefaultControlViewModel;
                var patternProjectDataViewModel = this.MainWindowViewModel.PatternProjectDataViewModel;
                // StateData is read through DrawingViewViewModelBase, so it is null unless the
                // drawing view has been assigned before this call.
                KnittingElementSymbolsViewModel = new KnittingElementSymbolsViewModel(patternProjectDataViewModel, StateData, colorSelectionViewModel, 
                    globalDeleteDefaultControlViewModel);
                return;
            }

            // Without the color tool window, any existing symbols view model is cleaned up and
            // cleared rather than left stale.
            this.KnittingElementSymbolsViewModel?.Cleanup();
            this.KnittingElementSymbolsViewModel = null;

        }
    }
}
