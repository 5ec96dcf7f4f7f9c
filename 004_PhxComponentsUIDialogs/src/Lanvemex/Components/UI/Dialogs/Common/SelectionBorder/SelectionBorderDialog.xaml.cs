/*
 * Runs a dialog window that creates its own view model, applies a stored position, size and window
 * state read from the shared IInterProcessData service, and writes that state back on close;
 * document changes are forwarded to the view model.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.Data;
using System;
using System.Windows;

namespace Phx.Components.UI.Dialogs.Common.SelectionBorder
{
    /// <summary>
    /// Interaction logic for SelectionBorderDialog.xaml
    /// </summary>
    public partial class SelectionBorderDialog : IDocumentChangedInterest, ISelectionBorderDialog
    {
        public SelectionBorderDialog()
        {
            InitializeComponent();
            // ViewModel stays non-null only while DataContext keeps this instance.
            DataContext = new SelectionBorderDialogViewModel();

            // The stored bounds are applied first, so SizeToScreen and MoveIntoView adjust the
            // restored bounds.
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }
        public SelectionBorderDialogViewModel? ViewModel => DataContext as SelectionBorderDialogViewModel;

        /// <summary>
        /// If DataContext is not a SelectionBorderDialogViewModel, the notification is dropped.
        /// </summary>
        public void DocumentChanged(IDocumentWindowViewModelBase? newDocumentWindowBaseViewModel) => ViewModel?.OnDocumentChanged(newDocumentWindowBaseViewModel);

        protected override void OnClosed(EventArgs e)
        {
            // State is saved before base.OnClosed runs.
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();

            this.SetPositionSizeAndWindowsState(interProcessData.GetSelectionBorderDialog());
        }

        private void SaveDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();

            interProcessData.SetSelectionBorderDialog(this.GetPositionSizeAndWindowsState());
        }
    }
}
