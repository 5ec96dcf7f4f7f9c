/*
 * Hosts the report designer window. It restores and saves its own position and size through
 * IInterProcessData. The constructor applies the saved geometry and then fits and moves the window
 * into view. Init must be called after construction to create the view model and set it as
 * DataContext. Each document the designer opens with a source is passed to the view model so its
 * data source is bound again.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Data;
using ActiproSoftware.Windows.Controls.Ribbon.Headless.Services;
using ActiproSoftware.Windows.Extensions;
using DevExpress.Xpf.Reports.UserDesigner;
using GongSolutions.Wpf.DragDrop.Utilities;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common.PatternReport;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Translation;
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner
{
    public partial class PatternReportDesignerDialog : DialogBase, IPatternReportDesignerDialog
    {
        /// <summary>
        /// Stays null until Init runs, so the document-opened handler depends on Init having been
        /// called first.
        /// </summary>
        private PatternReportDesignerDialogViewModel viewModel;

        public PatternReportDesignerDialog()
        {
            InitializeComponent();

            // The saved geometry is applied first, so SizeToScreen and MoveIntoView act on the
            // restored values rather than on the defaults.
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Saved before the base close handling, so the next dialog can restore this position
            // and size.
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            // Applies the position, size and window state stored by SaveDialogSize on an earlier
            // close.
            this.SetPositionSizeAndWindowsState(interProcessData.GetReportDesignerDialogPosition());
        }

        private void SaveDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetReportDesignerDialogPosition(this.GetPositionSizeAndWindowsState());
        }

        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel, SelectedPatternReportItems selectedPatternReportItems)
        {
            // A new view model is built for every Init call, and it replaces the previous
            // DataContext.
            viewModel = new PatternReportDesignerDialogViewModel(patternProjectDataViewModel, selectedPatternReportItems);
            DataContext = viewModel;

            // Runs after DataContext is set, so InitViewModel already sees the new view model.
            InitViewModel();
        }

        /// <summary>
        /// Handler for the designer's document-opened event; it rebinds the opened report to the
        /// pattern report object data source.
        /// </summary>
        private void ReportDesigner_OnDocumentOpened(object sender, ReportDesignerDocumentEventArgs e)
        {
            // Documents without a source are skipped and keep whatever data source they already
            // have.
            if (e.Document.Source is null)
            {
                return;
            }
            viewModel.UpdateSource(e.Document);
        }
    }
}
