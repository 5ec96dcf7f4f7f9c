/*
 * Hosts the search-and-replace dialog window. The constructor creates the dialog view model, which
 * picks up the currently active document view, and then restores the saved window position and
 * size. Document-change notifications go to the view model so it can switch to the search state
 * for the new view, and hotkeys run the commands of the current search view model. On activation
 * the current search target becomes the transaction manager's active data contract. On close, the
 * window geometry is stored again through the inter-process data service.
 */
using System;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;


namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Views
{
    /// <summary>
    /// Interaction logic for SearchAndReplaceDialog.xaml
    /// </summary>
    public partial class SearchAndReplaceDialog : DialogBase, IDocumentChangedInterest
    {
        public SearchAndReplaceDialog()
        {
            var viewModel = new SearchAndReplaceDialogViewModel();

            // The view model is assigned before InitializeComponent, so the bindings created there
            // find it already in place.
            DataContext = viewModel;

            InitializeComponent();
       
            // The stored geometry is applied first, so the two following calls adjust the restored
            // size and position rather than the XAML defaults.
            LoadDialogSize();
            this.SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        /// <summary>
        /// Gets the ViewModel
        /// </summary>
        public SearchAndReplaceDialogViewModel ViewModel
        {
            get
            {
                // Null when DataContext holds anything other than the dialog view model.
                return DataContext as SearchAndReplaceDialogViewModel;
            }
        }

        /// <summary>
        /// Event for initial dialog size positions
        /// </summary>
        /// <param name="e">Events args</param>
        protected override void OnClosed(EventArgs e)
        {
            // Stores the geometry that LoadDialogSize restores when the dialog is next
            // constructed.
            SaveDialogSize();

            base.OnClosed(e);
        }

        /// <summary>
        /// Loads the dialog position and size.
        /// </summary>
        private void LoadDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetSearchAndReplaceDialogPosition());
        }

        /// <summary>
        /// Saves the Dialog position and size
        /// </summary>
        private void SaveDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetSearchAndReplaceDialogPosition(this.GetPositionSizeAndWindowsState());
        }

        /// <summary>
        /// gets a mew DataContract active
        /// </summary>
        /// <param name="e">args</param>
        protected override void OnActivated(EventArgs e)
        {
            ITransactionManager transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();

            // CurrentViewModel is null when no supported view is active; in that case the active
            // data contract is left unchanged.
            if (this.ViewModel.CurrentViewModel != null)
            {
                transactionManager.ActiveDataContract = this.ViewModel.CurrentViewModel.SearchTargetStateData;
            }

            base.OnActivated(e);
        }

        /// <inheritdoc/>
        public bool HandleHotKey(HotkeyActions hotKeyAction)
        {
            // Call again for next hit
            if (this.ViewModel.CurrentViewModel == null)
            {
                return false;
            }

            // A command runs only if CanExecute allows it. True is returned only when a command
            // actually ran; otherwise control reaches the final false and the hotkey counts as
            // unhandled.
            switch (hotKeyAction)
            {
                case HotkeyActions.SearchReplaceFindNext:
                    if (this.ViewModel.CurrentViewModel.MoveToNextHitCommand.CanExecute(null))
                    {
                        this.ViewModel.CurrentViewModel.MoveToNextHitCommand.Execute();
                        return true;
                    }

                    break;

                case HotkeyActions.SearchReplaceReplaceAndFindNext:
                    if (this.ViewModel.CurrentViewModel.ReplaceAndFindNextCommand.CanExecute(null))
                    {
                        this.ViewModel.CurrentViewModel.ReplaceAndFindNextCommand.Execute();
                        return true;
                    }

                    break;

                case HotkeyActions.SearchReplaceReplaceAll:
                    if (this.ViewModel.CurrentViewModel.ReplaceAllCommand.CanExecute(null))
                    {
                        this.ViewModel.CurrentViewModel.ReplaceAllCommand.Execute();
                        return true;
                    }

                    break;
            }

            return false;
        }

        /// <inheritdoc />
        public void DocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel)
        {
            // The view model ignores the temporary pattern element edit window, and otherwise
            // switches to or drops the per-view search state.
            this.ViewModel.UpdateActiveView(newDocumentWindowBaseViewModel);
        }
    }
}
