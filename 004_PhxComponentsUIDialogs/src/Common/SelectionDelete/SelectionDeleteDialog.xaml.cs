/*
 * Hosts the delete-selection dialog window and gives it a new SelectionDeleteDialogViewModel as
 * data context. On construction it restores the window's position, size and state from a string
 * kept in the inter-process data service, then fits the window to the screen and moves it into
 * view. On close it writes the current geometry back to the same service. Document switches
 * reported from outside are passed on to the view model.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.Dialogs.Common.SelectionDelete {
    /// <summary>
    /// Interaction logic for SelectionDeleteDialog.
    /// </summary>
    public partial class SelectionDeleteDialog : DialogBase, ISelectionDeleteDialog {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionDeleteDialog"/> class.
        /// </summary>
        public SelectionDeleteDialog() {
            InitializeComponent();
            // The view model reads the active document in its own constructor, so the dialog shows
            // the current selection state as soon as it opens.
            DataContext = new SelectionDeleteDialogViewModel();
            // Runs after InitializeComponent so the restored geometry is applied to the fully
            // built window.
            InitDialog();            
        }

        #endregion 

        #region Public Members

        public void DocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel) {
            // Null-conditional because ViewModel is an 'as' cast of DataContext and yields null if
            // DataContext holds anything else.
            ViewModel?.OnDocumentChanged(newDocumentWindowBaseViewModel);
        }

        #endregion


        #region Public Properties

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public new SelectionDeleteDialogViewModel ViewModel {
            get {
                // Returns null rather than throwing when DataContext is not a
                // SelectionDeleteDialogViewModel.
                return DataContext as SelectionDeleteDialogViewModel;
            }
        }

        #endregion Public Properties

        #region Private Methods

        private void InitDialog() {
            // Order matters: the saved geometry is applied first, then SizeToScreen and
            // MoveIntoView correct a saved size or position that no longer fits the available
            // screen.
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        protected override void OnClosed(EventArgs e) {
            // Saving on every close lets the next dialog instance reopen where this one was left.
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize() {
            IInterProcessData data = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            // The string read here is the one written by SaveDialogSize through
            // GetPositionSizeAndWindowsState, so both sides must keep the same format.
            string dialogData = data.GetSelectionDeleteDialog();
            this.SetPositionSizeAndWindowsState(dialogData);   
        }      
        
        private void SaveDialogSize() {
            IInterProcessData data = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            string dialogData = this.GetPositionSizeAndWindowsState();
            data.SetSelectionDeleteDialog(dialogData);
        }

        
        #endregion Private Methods
    }
}
