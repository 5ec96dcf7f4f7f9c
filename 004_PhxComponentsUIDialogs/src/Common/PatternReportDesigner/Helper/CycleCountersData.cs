/*
 * Links one pattern's report data to its cycle counter statistics view model and holds the options
 * for that report section.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class CycleCountersData
    {
        public SinglePatternReportData Parent { get; }
        public CycleContainerViewModel CycleContainerViewModel { get; }
        /// <summary>
        /// Starts as a fresh instance, so readers need no null check unless a caller assigns null.
        /// </summary>
        public ReportOptions ReportOptions { get; set; } = new ReportOptions();

        public CycleCountersData(SinglePatternReportData singlePatternReportData)
        {
            this.Parent = singlePatternReportData;
            CycleContainerViewModel = Parent.StatisticsToolViewModel.CycleContainerViewModel;
        }
    }
}
