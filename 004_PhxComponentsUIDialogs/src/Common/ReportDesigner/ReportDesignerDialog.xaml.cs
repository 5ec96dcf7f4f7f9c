/*
 * Hosts the report designer window. The constructor restores the last saved position, size and
 * window state from IInterProcessData and then fits the window to the screen, and closing the
 * window stores them back. Init must be called before a document opens, because it creates the
 * view model that the document-opened handler uses to rebind each opened report's data source.
 */
using System;
using DevExpress.Xpf.Reports.UserDesigner;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.ReportDesigner
{
    public partial class ReportDesignerDialog : DialogBase, IReportDesignerDialog
    {
        private ReportDesignerDialogViewModel viewModel;

        public ReportDesignerDialog()
        {
            this.InitializeComponent();
            // The stored geometry is applied first, so SizeToScreen and MoveIntoView work on the
            // restored values.
            this.LoadDialogSize();
            this.SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            this.SaveDialogSize();

            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetReportDesignerDialogPosition());
        }

        private void SaveDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetReportDesignerDialogPosition(this.GetPositionSizeAndWindowsState());
        }

        public void Init(
            IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            this.viewModel = new ReportDesignerDialogViewModel(patternProjectDataViewModel);
            this.DataContext = this.viewModel;
            this.InitViewModel();
        }

        private void ReportDesigner_OnDocumentOpened(object sender,
            ReportDesignerDocumentEventArgs e)
        {
            // Documents without a source are left unchanged; the others get their report rebound
            // to a fresh shape data source.
            if (e.Document.Source != null)
            {
                this.viewModel.UpdateSource(e.Document);
            }
        }
    }
}
