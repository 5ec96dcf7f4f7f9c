/*
 * Hosts a report preview window. The constructor restores the stored size, position and window
 * state through the IInterProcessData service, and OnClosed stores them again. After construction
 * the caller must call Init, which builds the view model from the pattern project data and file
 * name and binds it as the DataContext.
 */
using System;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.UI.BasicControls.Helpers;
using DevExpress.Xpf.Printing.Native;
using DevExpress.Mvvm;
using DevExpress.XtraPrinting.Preview;
using System.Windows.Controls;
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using devDept.Geometry;


namespace Phx.Components.UI.Dialogs.Common.ReportPreview
{
    /// <summary>
    /// Interaction logic for ReportPreviewDialog.xaml
    /// </summary>
    public partial class ReportPreviewDialog : DialogBase, IReportPreviewDialog
    {
        /// <summary>
        /// Set only by Init, so it is null until Init has been called.
        /// </summary>
        private ReportPreviewDialogViewModel viewModel;

        public ReportPreviewDialog()
        {
            // The XAML is loaded before the stored placement is applied, and the placement is
            // restored before SizeToScreen and MoveIntoView are called.
            this.InitializeComponent();
            LoadDialogSize();
            this.SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetReportPreviewDialogPosition());
        }

        private void SaveDialogSize()
        {
            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetReportPreviewDialogPosition(this.GetPositionSizeAndWindowsState());
        }

        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string fileName)
        {
            viewModel = new ReportPreviewDialogViewModel(patternProjectDataViewModel, fileName);
            this.DataContext = viewModel;
            this.InitViewModel();
            // Called again here, after the view model has been bound.
            WindowPositionHelper.MoveIntoView(this);

        }
    }
}
