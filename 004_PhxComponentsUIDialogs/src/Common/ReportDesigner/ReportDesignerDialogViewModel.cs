/*
 * Builds the view model behind the report designer. It points the static ReportList at the current
 * pattern project and registers ReportList as trusted for report deserialization. The designer
 * then starts with an empty report whose object data source calls ReportList.GetShapeData. When
 * the designer opens another document, UpdateSource gives that report a new data source of the
 * same kind, so each report edited here binds to the shape data. The storage root for reports is
 * set to the application's report directory.
 */
using System.Collections.Generic;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Utils;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.XtraReports.Configuration;
using DevExpress.XtraReports.UI;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.ReportDesigner.Helpers;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.ReportDesigner
{
    [HelpTopic(HelpTopicId.ReportDesignerDialog)]
    public class ReportDesignerDialogViewModel : DialogViewModelBase
    {
        public ReportDesignerDialogViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            this.PatternProjectDataViewModel = patternProjectDataViewModel;

            // ReportList.PatternProjectDataViewModel is static, so this assignment is shared with
            // every other user of ReportList, including the preview view model, and the last one
            // to set it wins.
            ReportList.PatternProjectDataViewModel = this.PatternProjectDataViewModel;

            DeserializationSettings.RegisterTrustedClass(typeof(ReportList));

            var emptyReport = new XtraReport();

            var objectDataSource = new ObjectDataSource
            {
                Name = "Shape Datasource",
                DataSource = typeof(ReportList)
            };
            // DataMember is set inside BeginUpdate/EndUpdate, so the data source applies the
            // member change as one update.
            objectDataSource.BeginUpdate();
            objectDataSource.DataMember = "GetShapeData";
            objectDataSource.EndUpdate();

            emptyReport.DataSource = objectDataSource;
            emptyReport.CreateDocument();

            this.Report = emptyReport;

            Settings.Default.StorageOptions.RootDirectory =
                ApplicationSettings.Directories.ReportDirectory;
        }

        /// <summary>
        /// Beinhaltet alle Informationen zum Schnittlisten Muster und er für Umrechnungen nötigen Daten
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Enthält den Report, der in Design View angezeigt werden soll
        /// </summary>
        public XtraReport Report { get; set; }

        public void UpdateSource(ReportDesignerDocument designerDocument)
        {
            var objectDataSource = new ObjectDataSource
            {
                Name = "Shape Datasource",
                DataSource = typeof(ReportList)
            };
            objectDataSource.BeginUpdate();
            objectDataSource.DataMember = "GetShapeData";
            objectDataSource.EndUpdate();

            // This replaces whatever data source the opened report carried, so the report reads
            // the current ReportList shape data.
            designerDocument.Report.DataSource = objectDataSource;
        }

        protected override bool OnOk()
        {
            return true;
        }

        public static List<ShapeInfo> GetShapeData()
        {
            return ReportList.GetShapeData();
        }
    }
}
