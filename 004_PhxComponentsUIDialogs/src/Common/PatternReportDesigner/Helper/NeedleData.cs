/*
 * Links one pattern's report data to its needle data statistics view model and holds the options
 * for that report section.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class NeedleData
    {
        public SinglePatternReportData Parent { get; }
        public NeedleDataContainerViewModel NeedleDataContainerViewModel { get; }
        public ReportOptions ReportOptions { get; set; } = new ReportOptions();

        public NeedleData(SinglePatternReportData singlePatternReportData)
        {
            this.Parent = singlePatternReportData;
            // Read once here, so a null Parent or StatisticsToolViewModel throws during
            // construction.
            NeedleDataContainerViewModel = Parent.StatisticsToolViewModel.NeedleDataContainerViewModel;
        }
    }
}
