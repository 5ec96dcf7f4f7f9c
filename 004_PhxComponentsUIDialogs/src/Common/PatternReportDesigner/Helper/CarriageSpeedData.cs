/*
 * Pairs one pattern's report data with the carriage speed statistics view model taken from it,
 * plus options for that report section.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class CarriageSpeedData
    {
        public SinglePatternReportData Parent { get; }
        public CarriageSpeedContainerViewModel CarriageSpeedContainerViewModel { get; }

        public ReportOptions ReportOptions { get; set; } = new ReportOptions();

        public CarriageSpeedData(SinglePatternReportData singlePatternReportData)
        {
            this.Parent = singlePatternReportData;
            // The view model is read once from Parent's statistics tool, so Parent and
            // StatisticsToolViewModel must be non-null at construction.
            CarriageSpeedContainerViewModel = Parent.StatisticsToolViewModel.CarriageSpeedContainerViewModel;
        }
    }
}
