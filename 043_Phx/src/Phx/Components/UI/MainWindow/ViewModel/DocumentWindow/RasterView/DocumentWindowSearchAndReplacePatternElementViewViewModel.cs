/*
 * Hosts a search-and-replace editing window for one pattern element held in a temporary, locally
 * owned view model. The constructor looks up the file's pattern element view options and builds
 * either a Kw or a standard element drawing view from them. Assigning that view also reinitializes
 * the symbols panel. Lifecycle overrides report the element as active or inactive to the project
 * status, and on cleanup the temporary view model is handed back to the pattern element
 * collection.
 */
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    public class DocumentWindowSearchAndReplacePatternElementViewViewModel : DocumentWindowDrawingViewViewModelWithSymbolsBase, IDocumentWindowSearchAndReplacePatternElementViewViewModel
    {
        [NotNull]
        public IPatternElementLocalTemporaryViewModel PatternElementLocalUnmanagedViewModel { get; }

        public DocumentWindowSearchAndReplacePatternElementViewViewModel([NotNull] MainWindow.MainWindowViewModelBase mainWindowViewModel, [NotNull] OpenSearchAndReplaceRasterViewPatternElementParameter openRasterViewSinglePatternParameter, [NotNull] IPatternElementLocalTemporaryViewModel patternElementUnmanagedViewModel) : base(mainWindowViewModel, DocumentWindowType.SearchAndReplacePatternElementView)
        {
            Icon16 = "PatternElement16";

            OpenViewParameter = openRasterViewSinglePatternParameter;

            // The options lookup expects a pattern element parameter, so one is built that carries
            // only the search-and-replace parameter's state data.
            OpenRasterViewPatternElementParameter rasterViewPatternElementParameter = new OpenRasterViewPatternElementParameter { StateData = openRasterViewSinglePatternParameter.StateData };

            IVmfPatternElementViewOptionsViewModel rasterViewOptionBackup = MainWindowViewModel.FileOptionViewModel.GetRasterViewPatternElementOptionViewModel(rasterViewPatternElementParameter);

            PatternElementLocalUnmanagedViewModel = patternElementUnmanagedViewModel;

            // The state kind selects the view model type: a Kw state gets the Kw-specific view and
            // any other state gets the standard one. Both use the same options backup.
            if (PatternElementLocalUnmanagedViewModel.StateViewModel.IsStateKw)
            {
                PatternElementViewViewModel = new PatternElementKwViewViewModel(PatternElementLocalUnmanagedViewModel.StateViewModel, rasterViewOptionBackup);
            }
            else
            {
                PatternElementViewViewModel = new PatternElementViewViewModel(PatternElementLocalUnmanagedViewModel.StateViewModel, rasterViewOptionBackup);
            }
            // The initial floating size comes from the same stored options, so a floating window
            // opens at the size recorded there.
            InitialFloatingSize = rasterViewOptionBackup.InitialFloatingSize;
        }

        /// <inheritdoc/>
        public bool PeViewSymbolsControlExpanded { get; set; }

        [CanBeNull]
        public new PatternElementViewViewModel PatternElementViewViewModel
        {
            get => DrawingViewViewModelBase as PatternElementViewViewModel;
            set
            {
                // The symbols view model is reinitialized after every assignment, null included,
                // so it always follows the current drawing view.
                DrawingViewViewModelBase = value;
                InitKnittingElementSymbolsViewModel();
            }
        }

        [NotNull]
        public new IPatternElementStateData StateData => (IPatternElementStateData)base.StateData;

        [CanBeNull]
        public IVmfPatternElementViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => PatternElementViewViewModel?.VmfRasterViewOptionsBaseViewModel;

        [NotNull]
        public new OpenSearchAndReplaceRasterViewPatternElementParameter OpenViewParameter
        {
            get => (OpenSearchAndReplaceRasterViewPatternElementParameter)base.OpenViewParameter;
            protected set => base.OpenViewParameter = value;
        }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            // The temporary element view model is returned to the element collection before base
            // cleanup runs.
            MainWindowViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.CleanupUnmanagedPatternElementViewModel(PatternElementLocalUnmanagedViewModel);
            base.Cleanup();
        }

        /// <inheritdoc />
        public override void OnActivated()
        {
            if (StateData != null)
            {
                MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetPatternElementActive(PatternElementLocalUnmanagedViewModel.PatternElementData);
            }
            base.OnActivated();
        }

        /// <inheritdoc />
        public override void OnClosed()
        {
            MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetPatternElementInactive(PatternElementLocalUnmanagedViewModel.PatternElementData);
            base.OnClosed();
        }

        /// <inheritdoc />
        protected override bool CanCloseInstance()
        {
            // The element, when present, is cleaned up, and closing is never refused.
            Data.PatternData.KnittingElements.IPatternElementData element = StateData?.PatternElement;
            element?.Cleanup();
            return true;
        }

        /// <summary>
        /// With empty overrides, activating or deactivating this window neither builds nor tears
        /// down its drawing view; that view is created once, in the constructor.
        /// </summary>
        internal override void SetActiveAndCreateContent()
        {
        }

        internal override void SetInactiveAndCleanContent()
        {
        }
    }
}
