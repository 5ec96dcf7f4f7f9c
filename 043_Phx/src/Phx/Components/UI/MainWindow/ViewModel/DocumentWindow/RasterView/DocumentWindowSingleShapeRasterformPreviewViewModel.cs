/*
 * Shows a read-only rasterform preview of one source shape for a temporary pattern element, built
 * from stored rasterform preview options. The drawing view is created in the constructor and can
 * be dropped by SetInactiveAndCleanContent and rebuilt by SetActiveAndCreateContent, with
 * IsViewInitialized and CanClose tracking which phase the window is in. Closing removes the
 * element from the project's edit-mode element collection. Cleanup clears the preview's
 * transaction tasks, unsubscribes the closing handler and returns the temporary view model to the
 * element collection.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.SessionCollection.FileSessions;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    public class DocumentWindowSingleShapeRasterformPreviewViewModel : DocumentWindowDrawingViewViewModelBase, IDocumentWindowSingleShapeRasterformPreviewViewModel
    {
        [NotNull]
        public IPatternElementLocalTemporaryViewModel PatternElementUnmanagedViewModel { get; }

        [NotNull]
        public new SingleShapeRasterformPreviewViewModel SingleShapeRasterformPreviewViewModel
        {
            get => DrawingViewViewModelBase as SingleShapeRasterformPreviewViewModel;
            set => DrawingViewViewModelBase = value;
        }

        [NotNull]
        public new IPatternElementStateData StateData => (IPatternElementStateData)base.StateData;


        /// <inheritdoc />

        public IVmfRasterformPreviewOptionsViewModel VmfRasterViewOptionsBaseViewModel => SingleShapeRasterformPreviewViewModel?.VmfRasterformPreviewOptionsViewModel;

        [NotNull]
        public new OpenRasterViewSingleShapeRasterformPreviewParameter OpenViewParameter
        {
            get => (OpenRasterViewSingleShapeRasterformPreviewParameter)base.OpenViewParameter;
            protected set => base.OpenViewParameter = value;
        }

        /// <summary>
        /// Options captured at construction, so a later SetActiveAndCreateContent can rebuild the
        /// preview with the same settings after the view was dropped.
        /// </summary>
        private readonly IVmfRasterformPreviewOptionsViewModel rasterformPreviewOptionsViewModelBackup;

        public DocumentWindowSingleShapeRasterformPreviewViewModel([NotNull] MainWindow.MainWindowViewModelBase mainWindowViewModel, [NotNull] OpenRasterViewSingleShapeRasterformPreviewParameter openRasterViewRasterformPreviewParameter, [NotNull] IPatternElementLocalTemporaryViewModel patternElementUnmanagedViewModel) : base(mainWindowViewModel, DocumentWindowType.SingleShapeRasterformPreview)
        {
            Icon16 = "FormBorderColors16";
            IsReadOnly = true;
            OpenViewParameter = openRasterViewRasterformPreviewParameter;

            // The options are looked up from the open parameter; they also supply the initial
            // floating size below.
            rasterformPreviewOptionsViewModelBackup = MainWindowViewModel.FileOptionViewModel.GetRasterViewRasterformPreviewOptionViewModel(openRasterViewRasterformPreviewParameter);

            PatternElementUnmanagedViewModel = patternElementUnmanagedViewModel;

            SingleShapeRasterformPreviewViewModel = new SingleShapeRasterformPreviewViewModel(PatternElementUnmanagedViewModel.StateViewModel, rasterformPreviewOptionsViewModelBackup, openRasterViewRasterformPreviewParameter.SourceSingleShapeData);
            InitialFloatingSize = rasterformPreviewOptionsViewModelBackup.InitialFloatingSize;

            // Subscribed here and removed in Cleanup, so the layout helper is notified when
            // windows close for as long as this window lives.
            OnWindowsClosing += OnOnWindowsClosing;
        }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            if (SingleShapeRasterformPreviewViewModel != null)
            {
                // Transaction tasks in the preview's own group are removed, so the transaction
                // manager keeps none tied to this preview.
                TransactionManagerInstance.RemoveTaskOfGroup(SingleShapeRasterformPreviewViewModel.TransactionGroupId);
            }
            OnWindowsClosing -= OnOnWindowsClosing;
            MainWindowViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.CleanupUnmanagedPatternElementViewModel(PatternElementUnmanagedViewModel);
            base.Cleanup();
        }

        /// <inheritdoc />
        public override void OnActivated()
        {
            if (StateData != null)
            {
                MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetPatternElementActive(PatternElementUnmanagedViewModel.PatternElementData);
            }
            base.OnActivated();
        }

        /// <inheritdoc />
        public override void OnClosed()
        {
            MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetPatternElementInactive(PatternElementUnmanagedViewModel.PatternElementData);
            base.OnClosed();
        }

        /// <inheritdoc />
        protected override bool CanCloseInstance()
        {
            if (StateData != null) // other version: && MainWindowViewModel.MainWindowType != MainWindowType.Session_SingleFileMode (no such window here)
            {
                IPatternElementData element = StateData.PatternElement;
                if (element != null)
                {
                    // The element is removed from the edit-mode collection by its key before its
                    // own Cleanup runs. Closing is allowed whether or not state data or an element
                    // exists.
                    element.PatternProject.PatternElementCollectionInEditMode.RemovePatternElement(element.Key);
                    element.Cleanup();
                }
            }

            return true;
        }

        internal override void SetActiveAndCreateContent()
        {
            if (!IsViewInitialized)
            {
                // Without state data there is nothing to preview, so the window stays
                // uninitialized and CanClose is left unchanged.
                if (StateData == null) return;

                // Rebuilt from the same inputs as in the constructor: the options backup and the
                // parameter's source shape.
                SingleShapeRasterformPreviewViewModel = new SingleShapeRasterformPreviewViewModel(PatternElementUnmanagedViewModel?.StateViewModel, rasterformPreviewOptionsViewModelBackup, OpenViewParameter.SourceSingleShapeData);

                IsViewInitialized = true;
                // The flags are set only after the view exists; SetInactiveAndCleanContent resets
                // both.
                CanClose = true;
            }
        }

        internal override void SetInactiveAndCleanContent()
        {
            if (IsViewInitialized)
            {
                // SaveLayout runs while the view is still marked initialized. The flags are
                // cleared before the preview is cleaned up, so a repeated call finds
                // IsViewInitialized false and does nothing.
                SaveLayout();

                IsViewInitialized = false;
                CanClose = false;

                SingleShapeRasterformPreviewViewModel?.Cleanup();
            }
        }


        private void OnOnWindowsClosing(object sender, EventArgs e)
        {
            // Records both the last active layout and the last container layout whenever a window
            // closes.
            DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
            DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();
        }
    }
}
