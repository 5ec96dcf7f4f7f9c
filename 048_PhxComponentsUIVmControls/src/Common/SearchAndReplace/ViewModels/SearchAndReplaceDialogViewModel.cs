using System;
using System.Collections.Generic;
using System.Windows.Input;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SetupEditor.ViewModels;
using Phx.Components.UI.VmControls.PatternElements.Module.ViewModels;
using Phx.Extensions;
using JetBrains.Annotations;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    /// <summary>
    /// Container for the SearchAndReplaceViewModel used by all applicable views
    /// </summary>
    public class SearchAndReplaceDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Current active view view model
        /// </summary>
        private SearchAndReplaceViewModel currentViewModel;

        /// <summary>
        /// Flag that indicates that edit pattern element is open in different window
        /// </summary>
        private bool isTemporaryPatternElementOpenedForEditing;
      
        /// <summary>
        /// All view models currently active
        /// </summary>
        private readonly Dictionary<IDocumentWindowStateDataViewModelBase, SearchAndReplaceViewModel> viewModels = new Dictionary<IDocumentWindowStateDataViewModelBase, SearchAndReplaceViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchAndReplaceDialogViewModel"/> class.
        /// </summary>
        public SearchAndReplaceDialogViewModel()
        {
            // Binds to whatever view is active when the dialog opens; isInitial is passed through
            // to the first search state created.
            IDocumentWindowViewModelBase activeView = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView();
            this.UpdateActiveView(activeView, true);
        }

        /// <summary>
        /// Gets the document name.
        /// </summary>
        /// <value>The document name.</value>
        public string TitlePart
        {
            get
            {
                // The separator is shown only when one of the three document window kinds is
                // current, so the title reads as plain dialog name otherwise.
                if (this.SinglePatternDocumentWindow == null && this.ModuleDocumentWindow == null && this.DocumentWindowPatternElementWindow == null)
                {
                    return string.Empty;
                }

                return " - ";
            }
        }

        /// <summary>
        /// Gets the DocumentWindowPatternViewViewModel if available
        /// </summary>        
        [CanBeNull]
        public IDocumentWindowPatternViewViewModelBase SinglePatternDocumentWindow =>
            this.CurrentViewModel?.DocumentWindowViewModel as IDocumentWindowPatternViewViewModelBase;

        /// <summary>
        /// Gets the IDocumentWindowModuleViewViewModel if available
        /// </summary>        
        [CanBeNull]
        public IDocumentWindowModuleViewViewModel ModuleDocumentWindow => this.CurrentViewModel?.DocumentWindowViewModel as IDocumentWindowModuleViewViewModel;

        /// <summary>
        /// Gets the DocumentWindowPatternElementWindow if available
        /// </summary>
        [CanBeNull]
        public IDocumentWindowPatternElementViewViewModelBase DocumentWindowPatternElementWindow =>
            this.CurrentViewModel?.DocumentWindowViewModel as IDocumentWindowPatternElementViewViewModelBase;

        /// <summary>
        /// Gets or sets the currently active view view model
        /// </summary>
        [CanBeNull]
        public SearchAndReplaceViewModel CurrentViewModel
        {
            get
            {
                return this.currentViewModel;
            }

            set
            {
                if (this.CurrentViewModel != value)
                {
                    this.currentViewModel = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// PRO-12318 Flag that indicates that edit pattern element is open in different window
        /// </summary>
        public bool IsTemporaryPatternElementOpenedForEditing
        {
            get
            {
                return isTemporaryPatternElementOpenedForEditing;
            }

            set
            {
                if (this.IsTemporaryPatternElementOpenedForEditing != value)
                {
                    this.isTemporaryPatternElementOpenedForEditing = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Unregister EventHandler etc.
        /// </summary>
        public override void Cleanup()
        {
            // Every per-view state is cleaned before the map is cleared; clearing first would
            // leave their handlers attached.
            this.viewModels.ForEach(itm => itm.Value.Cleanup());
            this.viewModels.Clear();

            base.Cleanup();
        }

        /// <inheritdoc/> 
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // With no current view, hotkeys are reported unhandled.
            return this.CurrentViewModel == null ? false : this.CurrentViewModel.HandleHotKey(e);
        }

        /// <summary>
        /// Ok handle for dialog button
        /// </summary>
        /// <returns>Always true</returns>
        protected override bool OnOk()
        {
            return true;
        }

        /// <summary>
        /// Gets triggered, when the active view changes
        /// </summary>
        /// <param name="activeView">Currently active view or null</param>
        /// <param name="isInitial">should the state be interrupted</param>
        internal void UpdateActiveView(IDocumentWindowViewModelBase activeView, bool isInitial = false)
        {
            // PRO-12318 Keep the current view model when the temporary pattern element is open for edit
            if (activeView is IDocumentWindowSearchAndReplacePatternElementViewViewModel temporaryPatternElementViewModel)
            {
                // While the temporary pattern element edit window is active, the current search
                // state and all others stay as they are, so the search keeps running against the
                // original view.
                return;
            }

            IDocumentWindowDrawingViewViewModelBase drawingView = activeView as IDocumentWindowDrawingViewViewModelBase;

            if (drawingView != null && this.IsViewSupported(drawingView))
            {
                // Search state is created once per view and reused, keeping hits and options when
                // the user switches back. The closing handler is attached once alongside it and
                // removed in OnViewClosing.
                if (!this.viewModels.ContainsKey(drawingView))
                {
                    this.viewModels[drawingView] = new SearchAndReplaceViewModel(this, drawingView, isInitial);
                    drawingView.OnWindowsClosing += this.OnViewClosing;
                }

                // All states, the target one included, are interrupted before the new one
                // proceeds, so at most one view's search runs at a time.
                this.viewModels.ForEach(itm => itm.Value.Interrupt());

                this.CurrentViewModel = this.viewModels[drawingView];
                this.CurrentViewModel?.Proceed();
            }
            else
            {
                // An unsupported or null view interrupts the current search and clears the current
                // state; its state stays in the map for a later return.
                this.CurrentViewModel?.Interrupt();
                this.CurrentViewModel = null;
            }

            this.UpdateTitle();
        }

        /// <summary>
        /// Cleans up any pointers that my prevents GC.
        /// </summary>
        /// <param name="sender">unused view sender</param>
        /// <param name="e">unused event args</param>
        private void OnViewClosing(object sender, EventArgs e)
        {
            IDocumentWindowStateDataViewModelBase window = sender as IDocumentWindowStateDataViewModelBase;
            // Only views registered by UpdateActiveView are handled; other senders are ignored.
            if (window != null && this.viewModels.ContainsKey(window))
            {
                SearchAndReplaceViewModel replaceViewModel = this.viewModels[window];
                // The current reference is dropped first so the dialog never points at a
                // cleaned-up state.
                if (this.CurrentViewModel == replaceViewModel)
                {
                    this.CurrentViewModel = null;
                }

                replaceViewModel.Cleanup();
                // Unsubscribing and removing the entry release the last references this dialog
                // holds to the closing view.
                window.OnWindowsClosing -= this.OnViewClosing;
                this.viewModels.Remove(window);
            }
        }

        /// <summary>
        /// Returns true if search and replace is supported for given view type
        /// </summary>
        /// <param name="view">view to decide</param>
        /// <returns>true when supported</returns>
        private bool IsViewSupported(IDocumentWindowStateDataViewModelBase view)
        {
            // A view type not listed here gets no search state and leaves the dialog with no
            // current view.
            if (view is IDocumentWindowCaViewViewModel || view is IDocumentWindowMaViewViewModel ||
                view is IDocumentWindowModuleViewViewModel || view is IDocumentWindowDesignViewViewModel || view is IDocumentWindowExpandedViewViewModel ||
                view is IDocumentWindowPatternElementViewViewModelBase || view is IDocumentWindowTechnicViewViewModel ||
                view is IDocumentWindowDesignKwViewViewModel || view is IDocumentWindowJacquardViewViewModel)
            {
                return true;
            }

            return false;
        }   
        
        /// <summary>
        /// Updates the dialog title
        /// </summary>
        private void UpdateTitle()
        {
            // The three window properties are computed from CurrentViewModel, so they and
            // TitlePart must be refreshed after every switch.
            this.OnPropertyChanged(() => this.SinglePatternDocumentWindow);
            this.OnPropertyChanged(() => this.ModuleDocumentWindow);
            this.OnPropertyChanged(() => this.DocumentWindowPatternElementWindow);
            this.OnPropertyChanged(() => this.TitlePart);
        }
    }
}
