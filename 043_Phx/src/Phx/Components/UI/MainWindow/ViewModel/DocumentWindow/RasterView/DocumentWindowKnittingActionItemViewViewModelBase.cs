/*
 * Base view model for a document window that shows one knitting action item in the raster view and
 * keeps that item in step with the window's life. The constructor rejects a null item, builds a
 * DocumentIsModifedHandler from the state data and the item, and flags the item as open in the
 * raster view. Focus and selection changes on the window are passed to the item first, then to the
 * base class. Cleanup runs the base cleanup, then clears the open flag and cleans up the modified
 * handler.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Common;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Utils;
namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    /// <summary>
    /// Base class of document windows showing a knitting action item.
    /// </summary>
    public abstract class DocumentWindowKnittingActionItemViewViewModelBase<T> : DocumentWindowDrawingViewViewModelWithSymbolsBase, IDocumentWindowKnittingActionItemViewViewModelBase
        where T : class, IKnittingActionViewModelBase, IDocumentContentInformation
    {
        protected DocumentWindowKnittingActionItemViewViewModelBase(
            MainWindowViewModelBase mainWindowViewModel,
            DocumentWindowType documentWindowType, IStateDataBase stateDataBase,
            T knittingActionViewModelBase)
            : base(mainWindowViewModel, documentWindowType)
        {
            // A null item is rejected before any state is set, so the handler, the property and
            // every override below can rely on a non-null item.
            if (knittingActionViewModelBase == null)
            {
                throw new ArgumentException();
            }

            // Initialize document is modified handler.
            this.DocumentIsModifedHandler = new DocumentIsModifedHandler(stateDataBase, knittingActionViewModelBase);

            this.KnittingActionViewModelBase = knittingActionViewModelBase;
            // The flag stays true for the whole life of the window; only Cleanup sets it back to
            // false, so each constructed window must be cleaned up to clear it.
            this.KnittingActionViewModelBase.IsOpenInRasterView = true;
        }

        public T KnittingActionViewModelBase { get; }

        #region -> IDocumentWindowKnittingActionItemViewViewModelBase Members

        /// <summary>
        /// Explicit interface implementation that exposes the typed item through the non-generic
        /// interface.
        /// </summary>
        IKnittingActionViewModelBase IDocumentWindowKnittingActionItemViewViewModelBase.KnittingActionViewModelBase => this.KnittingActionViewModelBase;

        /// <summary>
        /// Gets handler for document is modified property of pattern file, element or module object.
        /// </summary>
        public DocumentIsModifedHandler DocumentIsModifedHandler { get; }

        #endregion
        #region -> GridChartViewViewModel

        #region -> OnActivate

        public override void OnActivated()
        {
            // The item learns about the focus change before the base activation logic runs;
            // OnDeactivated mirrors this with false.
            this.KnittingActionViewModelBase?.SetDocumentFocus(true);
            base.OnActivated();
        }

        #endregion
        #region -> OnDeactivate

        public override void OnDeactivated()
        {
            this.KnittingActionViewModelBase?.SetDocumentFocus(false);
            base.OnDeactivated();
        }

        #endregion
        #region -> OnDeselected

        public override void OnDeselected()
        {
            this.KnittingActionViewModelBase?.SetDocumentSelection(false);
            base.OnDeselected();
        }

        #endregion
        #region -> OnSelected

        public override void OnSelected()
        {
            // Selection follows the same pattern as focus: the item is updated first, then the
            // base class.
            this.KnittingActionViewModelBase?.SetDocumentSelection(true);
            base.OnSelected();
        }

        #endregion

        #region -> DocumentWindowViewModelBase Members

        #region -> CleanUp

        public override void Cleanup()
        {
            base.Cleanup();
            // The open flag is cleared only after base.Cleanup has finished, so it is still true
            // while the base cleanup runs.
            this.KnittingActionViewModelBase.IsOpenInRasterView = false;
            this.DocumentIsModifedHandler.Cleanup();
        }

        #endregion

        #endregion
        #endregion
    }
}
