/*
 * Hosts the license request window around a RequestLicenseDialogViewModel created in the
 * constructor. The constructor also subscribes to the view model's CloseRequest event and restores
 * the saved placement. Callers pass the reason, license code and request code through Reason, Code
 * and RequestCode, and read the entered answer back from ResponseCode. Closing turns the view
 * model's boolean into the exit state and stores the placement again.
 */
using System;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Extensions;
using System.Windows;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.RequestLicense
{
    /// <summary>
    /// Interaction logic for RequestLicenseDialog.xaml
    /// </summary>
    public partial class RequestLicenseDialog : DialogBase, IRequestLicenseDialog
    {
        public RequestLicenseDialog()
        {
            InitializeComponent();
            DataContext = new RequestLicenseDialogViewModel();
            ViewModel.CloseRequest += OnViewModelCloseRequest;
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        public string Reason { get => ViewModel.LicenseReason; set => ViewModel.LicenseReason = value; }
        /// <summary>
        /// Reading Code returns the view model's decorated form, so setting "X1" reads back as "
        /// (X1)".
        /// </summary>
        public string Code { get => ViewModel.LicenseCode; set => ViewModel.LicenseCode = value; }
        public string RequestCode { get => ViewModel.LicenseRequestCode; set => ViewModel.LicenseRequestCode = value; }
        /// <summary>
        /// Joins the seven response blocks with hyphens; unset blocks contribute empty text, so an
        /// empty dialog gives "------".
        /// </summary>
        public string ResponseCode => ViewModel.CodeBlock1 + "-" + ViewModel.CodeBlock2 + "-" + ViewModel.CodeBlock3 + "-" + ViewModel.CodeBlock4 + "-" + ViewModel.CodeBlock5 + "-" + ViewModel.CodeBlock6 + "-" + ViewModel.CodeBlock7;

        public RequestLicenseDialogViewModel ViewModel => DataContext as RequestLicenseDialogViewModel;

        protected override void OnClosed(EventArgs e)
        {
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetRequestLicenseDialog());
        }

        private void SaveDialogSize()
        {
            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRequestLicenseDialog(this.GetPositionSizeAndWindowsState());
        }

        #region Event handler

        private void OnViewModelCloseRequest(object sender, EventArgs<bool> args)
        {
            // Set before Close, so the exit state is in place when OnClosed saves the placement
            // and the window closes.
            ExitState = args.Argument ? DialogExitState.Ok : DialogExitState.Cancel;
            Close();
        }

        #endregion


    }
}
