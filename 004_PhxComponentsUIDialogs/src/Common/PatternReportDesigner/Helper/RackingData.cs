/*
 * Pairs a ReportOptions instance with its owning SinglePatternReportData. It also keeps the
 * racking view model that it takes from that owner's statistics tool when it is built.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

#nullable enable
namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class RackingData
    {
        #region Eigenschaften

        public ReportOptions ReportOptions { get; set; } = new ReportOptions();

        #endregion // Eigenschaften

        #region Konstruktoren

        public RackingData(SinglePatternReportData singlePatternReportData)
        {
            Parent = singlePatternReportData;
            // Depends on Parent being set on the line above; the get-only property keeps whichever
            // view model is present at construction.
            RackingContainerViewModel = Parent.StatisticsToolViewModel.RackingContainerViewModel;
        }

        #endregion

        #region Eigenschaften

        public SinglePatternReportData Parent { get; }
        public RackingContainerViewModel RackingContainerViewModel { get; }

        #endregion // Eigenschaften
    }
}
