/*
 * Backs the report designer dialog. The constructor builds and initialises a
 * PatternReportDataSource in a static field, registers its type as trusted for DevExpress
 * deserialization, and creates a blank XtraReport bound through an ObjectDataSource. It also
 * records patterns whose technic state content was not loaded at open. UpdateSource rebinds each
 * opened document the same way. OnClosing unloads the recorded technic states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.DataAccess.Excel;
using DevExpress.DataAccess.Sql;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Reports.UserDesigner.Wizards;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraReports.UI;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common.PatternReport;
using Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner
{
    public class PatternReportDesignerDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Filled in the constructor; it stays null when the project has no
        /// PatternCollectionViewModel, and OnClosing treats null as empty.
        /// </summary>
        public List<ISinglePatternDataViewModel> NotLoadedSinglePatternTechnicStates { get; set; }
        #region construction and destruction 

        /// <summary>
        /// Static, so it is shared by all instances; each construction replaces the previous value.
        /// </summary>
        public static PatternReportDataSource CurrentDataSource;

        public PatternReportDesignerDialogViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, 
            SelectedPatternReportItems selectedPatternReportItems)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            CurrentDataSource = new PatternReportDataSource(patternProjectDataViewModel, selectedPatternReportItems);
            // Init runs before the report is built, so the source is prepared before anything can
            // bind to it.
            CurrentDataSource.Init();

            // Lets DevExpress deserialize report layouts that reference PatternReportDataSource,
            // which its deserialization settings otherwise restrict.
            DevExpress.Utils.DeserializationSettings.RegisterTrustedClass(typeof(PatternReportDataSource));
            var report = new XtraReport();
            // Create an object data source to bind the designer to your object model.
            ObjectDataSource objectDataSource = new ObjectDataSource();
            objectDataSource.Name = "Pattern Report Datasource";
            objectDataSource.DataSource = typeof(PatternReportDataSource);
            objectDataSource.BeginUpdate();
            // Names the member of PatternReportDataSource that supplies the report data; it is set
            // between BeginUpdate and EndUpdate.
            objectDataSource.DataMember = "GetPatternReportData";
            objectDataSource.EndUpdate();


            report.DataSource = objectDataSource;
            // false means the pages are not built in the background, so the document is created
            // before Report is assigned.
            report.CreateDocument(false);

            Report = report;

            // A process-wide DevExpress setting that points report storage at the application's
            // report directory; it affects other report users too.
            DevExpress.XtraReports.Configuration.Settings.Default.StorageOptions.RootDirectory =
                ApplicationSettings.Directories.ReportDirectory;

            NotLoadedSinglePatternTechnicStates
                = PatternProjectDataViewModel.PatternCollectionViewModel?.AllSinglePatternCollection.Where(x =>
                    x.TechnicState != null && x.TechnicState.IsContentLoaded == false).ToList();
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
        public XtraReport Report { get; set; }

        /// <summary>
        /// Gives an opened document a fresh ObjectDataSource with the same name, type and member as
        /// the constructor's, so layouts loaded from files bind to the live type.
        /// </summary>
        public void UpdateSource(ReportDesignerDocument designerDocument)
        {
            var objectDataSource = new ObjectDataSource();
            objectDataSource.Name = "Pattern Report Datasource";
            objectDataSource.DataSource = typeof(PatternReportDataSource);
            objectDataSource.BeginUpdate();
            objectDataSource.DataMember = "GetPatternReportData";
            objectDataSource.EndUpdate();
            designerDocument.Report.DataSource = objectDataSource;
        }

        protected override bool OnOk()
        {
            // Always returns true; there is no validation step.
            return true;
        }

        public override void OnClosing(EventArgs eventArgs)
        {
            // The null-coalescing falls back to an empty sequence when no pattern collection
            // existed at construction.
            foreach (var notLoadedSinglePatternTechnicState in NotLoadedSinglePatternTechnicStates
                ?? Enumerable.Empty<ISinglePatternDataViewModel>())
            {
                // The null check on TechnicState covers states that were cleared after the list
                // was taken.
                notLoadedSinglePatternTechnicState.TechnicState?.UnloadContent();
            }
            base.OnClosing(eventArgs);
        }
        #endregion construction and destruction 
    }
}
