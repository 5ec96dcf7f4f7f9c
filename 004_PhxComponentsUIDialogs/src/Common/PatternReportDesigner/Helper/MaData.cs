/*
 * Links one pattern's report data to its module arrangement statistics view model and holds the
 * options for that report section.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class MaData
    {
        public SinglePatternReportData Parent { get; }
        public ModuleArrangementContainerViewModel ModuleArrangementContainerViewModel { get; }
        public ReportOptions ReportOptions { get; set; } = new ReportOptions();

        public MaData(SinglePatternReportData singlePatternReportData)
        {
            this.Parent = singlePatternReportData;
            // Taken once from Parent's statistics tool, so both must already be non-null when this
            // object is created.
            ModuleArrangementContainerViewModel = Parent.StatisticsToolViewModel.ModuleArrangementContainerViewModel;
        }
    }
}
