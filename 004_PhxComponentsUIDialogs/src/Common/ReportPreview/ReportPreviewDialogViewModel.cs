/*
 * Builds the view model for the report preview. It restores the last zoom factor, points the
 * static ReportList at the current pattern project, and loads the report from the given file with
 * report scripts denied for the whole process. The loaded report is exposed as Report for the
 * preview. ZoomFactor raises a change notification only when its value really changes. Only the
 * cancel path writes the zoom back to IInterProcessData; OnOk does not store it.
 */
using System;
using System.Collections.Generic;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Utils;
using DevExpress.XtraReports.Configuration;
using DevExpress.XtraReports.Security;
using DevExpress.XtraReports.UI;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.ReportDesigner.Helpers;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.ReportPreview
{
    [HelpTopic(HelpTopicId.PreviewDocumentDialog)]
    public class ReportPreviewDialogViewModel : DialogViewModelBase
    {
        private double zoomFactor = 1.0;

        public ReportPreviewDialogViewModel(IPatternProjectDataViewModel patternProjectDataViewModel,
            String fileName)
        {
            this.PatternProjectDataViewModel = patternProjectDataViewModel;


            var zoomfactor = this.InterProcessData.GetReportPreviewZoomFactor();
            this.ZoomFactor = zoomfactor;
            // This is the same static property that the designer view model sets, so whichever
            // dialog was constructed last decides which project GetShapeData reads.
            ReportList.PatternProjectDataViewModel = this.PatternProjectDataViewModel;

            var fileN = fileName;
            DeserializationSettings.RegisterTrustedClass(typeof(ReportList));
            // This replaces the process-wide ScriptPermissionManager, so scripts in this file and
            // in any report loaded later in the process are denied until something else replaces
            // it.
            ScriptPermissionManager.GlobalInstance =
                new ScriptPermissionManager(ExecutionMode.Deny);
            // Passing true asks FromFile to load the report's saved state along with its layout.
            var dockReport = XtraReport.FromFile(fileN, true);

            var objectDataSource = new ObjectDataSource
            {
                Name = "Shape Datasource",
                DataSource = typeof(ReportList)
            };
            objectDataSource.BeginUpdate();
            objectDataSource.DataMember = "GetShapeData";
            objectDataSource.EndUpdate();
            objectDataSource.Fill();

            Report = dockReport;

            Settings.Default.StorageOptions.RootDirectory =
                ApplicationSettings.Directories.ReportDirectory;
        }

        /// <summary>
        /// Beinhaltet alle Informationen zum Schnittlisten Muster und er für Umrechnungen nötigen Daten
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Enthält den Report, der in der Vorschau angezeigt werden soll
        /// </summary>
        public XtraReport Report { get; set; }

        /// <summary>
        /// Der ausgewählte Zoom Factor im Projekt
        /// </summary>
        public double ZoomFactor
        {
            get { return this.zoomFactor; }
            set
            {
                // Equal values are ignored, so writing back the current zoom raises no
                // PropertyChanged.
                if (!this.ZoomFactor.Equals(value))
                {
                    this.zoomFactor = value;
                    this.OnAutoPropertyChanged(nameof(this.ZoomFactor));
                }
            }
        }

        protected override bool OnOk()
        {
            return true;
        }

        protected override void OnCancel()
        {
            // The zoom is rounded to two decimals before it is stored; for example, 1.23456 is
            // saved as 1.23.
            var zoomFactor = Math.Round(this.ZoomFactor, 2);
            this.InterProcessData.SetReportPreviewZoomFactor(zoomFactor);

            base.OnCancel();
        }

        public static List<ShapeInfo> GetShapeData()
        {
            return ReportList.GetShapeData();
        }
    }
}
