/*
 * Links one pattern's report data to the statistics tool's FournisseurContainerViewModel and holds
 * the options for that report section.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class FeedWheelData
    {
        public SinglePatternReportData Parent { get; }
        public FournisseurContainerViewModel FournisseurContainerViewModel { get; }
        public ReportOptions ReportOptions { get; set; } = new ReportOptions();

        public FeedWheelData(SinglePatternReportData singlePatternReportData)
        {
            Parent = singlePatternReportData;
            // Captured once at construction and never refreshed; a null Parent or
            // StatisticsToolViewModel makes this line throw.
            FournisseurContainerViewModel = Parent.StatisticsToolViewModel.FournisseurContainerViewModel;
        }
    }
}
