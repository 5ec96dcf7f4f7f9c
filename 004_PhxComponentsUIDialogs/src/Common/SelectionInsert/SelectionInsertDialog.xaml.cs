/*
 * The insert selection dialog window. On construction it restores its stored position, size and
 * window state from the inter-process data, then fits itself to the screen. On close it writes
 * them back. Changes of the active document are passed on to its view model.
 */
using System;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.Dialogs.Common.SelectionInsert
{
    /// <summary>
    /// The "insert selection" dialog over <see cref="SelectionInsertDialogViewModel"/>, as the
    /// selection delete dialog: it follows the active document and keeps its position.
    /// </summary>
    public partial class SelectionInsertDialog : DialogBase, ISelectionInsertDialog, IDocumentChangedInterest
    {
        public SelectionInsertDialog()
        {
            InitializeComponent();
            DataContext = new SelectionInsertDialogViewModel();
            InitViewModel();
            // The stored placement is applied first, so the two following calls correct it instead
            // of being overwritten by it.
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        /// <summary>
        /// Gives null if the data context has been replaced by another type. DocumentChanged guards
        /// against that.
        /// </summary>
        public new SelectionInsertDialogViewModel ViewModel => DataContext as SelectionInsertDialogViewModel;

        public void DocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel)
        {
            ViewModel?.OnDocumentChanged(newDocumentWindowBaseViewModel);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The placement is stored before the base close runs.
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            var data = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(data.GetSelectionInsertDialog());
        }

        private void SaveDialogSize()
        {
            var data = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            data.SetSelectionInsertDialog(this.GetPositionSizeAndWindowsState());
        }
    }
}
