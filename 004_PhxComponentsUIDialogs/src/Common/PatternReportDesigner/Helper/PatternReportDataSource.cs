using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Phx.Components.UI.Dialogs.Common.PatternReport;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    /// <summary>
    /// The object the pattern report is bound to: the project's information and one
    /// <see cref="SinglePatternReportData"/> per pattern whose key the user selected. The designer
    /// and the preview build it, call <see cref="Init"/> (which may take long; its progress is
    /// read by <see cref="GetProgress"/>) and hand it to the report.
    /// </summary>
    public class PatternReportDataSource
    {
        private readonly SelectedPatternReportItems selectedPatternReportItems;
        private int patternsDone;
        private int patternsTotal;

        public PatternReportDataSource(IPatternProjectDataViewModel patternProjectDataViewModel, SelectedPatternReportItems selectedPatternReportItems)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            this.selectedPatternReportItems = selectedPatternReportItems;
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public PatternProjectInformation PatternProjectInformation { get; } = new PatternProjectInformation();

        /// <summary>
        /// The selected patterns in the order of the pattern collection.
        /// </summary>
        public List<SinglePatternReportData> SinglePatternReportData { get; } = new List<SinglePatternReportData>();

        /// <summary>
        /// Reads the project information and builds the report data of every selected pattern.
        /// </summary>
        public void Init()
        {
            var patternCollection = PatternProjectDataViewModel.PatternCollectionViewModel;
            var machine = patternCollection?.MachineDataViewModel;

            PatternProjectInformation.ComputerName = Environment.MachineName;
            PatternProjectInformation.PathName = PatternProjectDataViewModel.WorkingDirectory;
            if (machine != null)
            {
                PatternProjectInformation.MachineType = machine.FullName;
                PatternProjectInformation.CouplingWidth = machine.MachineTandemViewModel.CouplingWidth;
            }

            var selectedPatterns = patternCollection?.AllSinglePatternCollection
                .Where(singlePattern => selectedPatternReportItems.SinglePatternKeys.ContainsKey(singlePattern.Key))
                .ToList() ?? new();

            Volatile.Write(ref patternsTotal, selectedPatterns.Count);
            foreach (var singlePattern in selectedPatterns)
            {
                SinglePatternReportData.Add(new SinglePatternReportData(this, singlePattern, selectedPatternReportItems));
                Interlocked.Increment(ref patternsDone);
            }
        }

        /// <summary>
        /// The patterns built so far and their count, for the progress bar while <see cref="Init"/>
        /// runs.
        /// </summary>
        public void GetProgress(ref double currentProgress, ref int totalProgress)
        {
            currentProgress = Volatile.Read(ref patternsDone);
            totalProgress = Volatile.Read(ref patternsTotal);
        }

        /// <summary>
        /// The data member that the designer's object data source names: the data source the open
        /// designer built.
        /// </summary>
        public static List<PatternReportDataSource> GetPatternReportData()
        {
            return new List<PatternReportDataSource>() { PatternReportDesignerDialogViewModel.CurrentDataSource };
        }
    }
}
