/*
 * Pairs one pattern's report data with the color arrangement statistics view model taken from it,
 * plus options for that report section.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class CaData
    {
        public SinglePatternReportData Parent { get; }
        public ColorArrangementContainerViewModel ColorArrangementContainerViewModel { get; }

        public ReportOptions ReportOptions { get; set; } = new ReportOptions();

        public CaData(SinglePatternReportData singlePatternReportData)
        {
            this.Parent = singlePatternReportData;
            // Parent and its StatisticsToolViewModel must be non-null here, or construction
            // throws; the reference is captured once and is not refreshed later.
            ColorArrangementContainerViewModel = Parent.StatisticsToolViewModel.ColorArrangementContainerViewModel;
        }
    }
}
