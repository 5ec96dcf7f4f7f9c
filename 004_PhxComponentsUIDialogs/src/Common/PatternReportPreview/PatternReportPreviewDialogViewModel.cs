/*
 * Backs the report preview dialog. The constructor restores the saved zoom factor, opens a
 * progress dialog for one create step, and starts CreateReport. CreateReport builds a
 * PatternReportDataSource, loads the report layout from the given file and binds the source as a
 * one-item list. Progress polls the source. The data source lives in a static field, which
 * GetPatternReportData returns and OnClosing clears. Cancelling saves the zoom factor, rounded to
 * two decimals.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Data;
using ActiproSoftware.Windows.Controls.Ribbon.Headless.Services;
using DevExpress.XtraReports.UI;
using GongSolutions.Wpf.DragDrop.Utilities;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common.PatternReport;
using Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper;
using Phx.Components.UI.Dialogs.Common.ProgressBar;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows;

namespace Phx.Components.UI.Dialogs.Common.PatternReportPreview
{
    /// <summary>
    /// Links the dialog to its help topic.
    /// </summary>
    [HelpTopic(HelpTopicId.Designer_PatternReportPreviewDialog)]
    public class PatternReportPreviewDialogViewModel : DialogViewModelBase
    {
        #region construction and destruction 

        public PatternReportPreviewDialogViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, string fileName, 
            SelectedPatternReportItems selectedPatternReportItems)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;

            // The zoom saved by OnCancel in an earlier session is restored here.
            var currentZoomFactor = InterProcessData.GetReportPreviewZoomFactor();
            ZoomFactor = currentZoomFactor;

            // Describes one main process with a single Create sub-process, so the progress dialog
            // shows a single step.
            var process = new Process(ProcessName.OpenPatternReport)
            {
                DisplayName = TranslationManager.Translation["PatternReport_ProgressBar_MainProcess_Label"].ToString(),
                SubProcesses = new List<SubProcess>
                {
                    new SubProcess(SubProcesses_OpenPatternReport.Create)
                    {
                        DisplayName = TranslationManager.Translation["PatternReport_ProgressBar_CreatePatternReport_Label"]
                            .ToString()
                    },
                }
            };
            var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
            var progressBar = applicationService.DialogContainerService.ProcessProgressBarDialogService.OpenDialog();
            progressBar.Init(process);
            // The progress dialog is shown over the main window before the work starts.
            progressBar.DoModal(Application.Current.MainWindow, false);

            // Local work function given to StartProgress; it assigns the static data source and
            // Report.
            void CreateReport()
            {
                currentDataSource = new PatternReportDataSource(patternProjectDataViewModel,
                    selectedPatternReportItems);
                currentDataSource.Init();
                // Registered before FromFile, so a layout that references PatternReportDataSource
                // can be deserialized.
                DevExpress.Utils.DeserializationSettings.RegisterTrustedClass(typeof(PatternReportDataSource));
                // The layout is read from fileName, with the second argument asking DevExpress to
                // also restore the saved report state.
                Report = XtraReport.FromFile(fileName, true);
                // The source is bound as a one-element list, so the report treats it as a single
                // data row.
                Report.DataSource = new List<PatternReportDataSource>() { currentDataSource };
                DevExpress.XtraReports.Configuration.Settings.Default.StorageOptions.RootDirectory =
                    ApplicationSettings.Directories.ReportDirectory;
            }

            // Both counters are captured by Progress and updated by reference, so they keep the
            // last reported values between polls.
            double currentProgress = 0;
            int totalProgress = 0;

            (double progress, int totalProgress) Progress()
            {
                // Until CreateReport assigns the data source, the call is skipped and Progress
                // returns the last values, which start at (0, 0).
                currentDataSource?.GetProgress(ref currentProgress, ref totalProgress);
                return (currentProgress, totalProgress);
            }

            // CreateReport is the work to run, and Progress is the callback that supplies its
            // progress values.
            applicationService.ProcessProgressBarService.StartProgress(process.MainProcessName,
                SubProcesses_OpenPatternReport.Create, CreateReport, Progress);
        }

        /// <summary>
        /// Static and shared by all instances; CreateReport assigns it and OnClosing sets it back
        /// to null.
        /// </summary>
        private static PatternReportDataSource currentDataSource;
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
        public XtraReport Report { get; set; }

        private double zoomFactor = 1;
        public double ZoomFactor
        {
            get => zoomFactor;
            set
            {
                // Only a real change updates the field and raises a change notification, so
                // setting the same zoom again is silent.
                if (!ZoomFactor.Equals(value)) { zoomFactor = value; OnAutoPropertyChanged(); }
            }
        }

        protected override bool OnOk()
        {
            // Always accepts the dialog; unlike OnCancel, this path does not save the zoom factor.
            return true;
        }

        protected override void OnCancel()
        {
            // Rounded before saving; for example, 1.23456 is stored as 1.23.
            var zoom = Math.Round(ZoomFactor, 2);
            InterProcessData.SetReportPreviewZoomFactor(zoom);
            base.OnCancel();
        }

        public override void OnClosing(EventArgs eventArgs)
        {
            // Releases the static reference; after this, GetPatternReportData returns a list
            // holding one null entry, not an empty list.
            currentDataSource = null;
            base.OnClosing(eventArgs);
        }

        /// <summary>
        /// Always returns a one-element list built from the static field, whatever its current
        /// value.
        /// </summary>
        public static List<PatternReportDataSource> GetPatternReportData()
        {
            return new List<PatternReportDataSource>() { currentDataSource };
        }

        #endregion construction and destruction 
    }
}
