/*
 * Hosts the feature-code entry window. The constructor binds a new RequestFeatureDialogViewModel,
 * subscribes to its CloseRequest event and restores the saved window placement. When the view
 * model raises CloseRequest, the handler turns the boolean into an exit state and closes the
 * window, and OnClosed stores the placement again.
 */
using System;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.RequestFeature
{
    /// <summary>
    /// Interaction logic for RequestFeatureDialog.xaml
    /// </summary>
    public partial class RequestFeatureDialog : DialogBase, IRequestFeatureDialog
    {
        public RequestFeatureDialog()
        {
            this.InitializeComponent();
            this.DataContext = new RequestFeatureDialogViewModel();
            this.ViewModel.CloseRequest += this.OnViewModelCloseRequest;
            LoadDialogSize();
            this.SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        /// <summary>
        /// Null if the DataContext is replaced with an object of another type.
        /// </summary>
        public RequestFeatureDialogViewModel ViewModel => this.DataContext as RequestFeatureDialogViewModel;

        protected override void OnClosed(EventArgs e)
        {
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            // Reads the same stored entry as RequestLicenseDialog, and SaveDialogSize writes it,
            // so both dialogs share one saved placement.
            this.SetPositionSizeAndWindowsState(interProcessData.GetRequestLicenseDialog());
        }

        private void SaveDialogSize()
        {
            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRequestLicenseDialog(this.GetPositionSizeAndWindowsState());
        }

        #region Event handler

        private void OnViewModelCloseRequest(object sender, EventArgs<bool> args)
        {
            // The exit state is set before Close, so it is already in place while the window
            // closes; true becomes Ok and false becomes Cancel.
            this.ExitState = args.Argument ? DialogExitState.Ok : DialogExitState.Cancel;
            this.Close();
        }

        #endregion

    }
}
