/*
 * Holds the report options for one report part and ties it to its owning SinglePatternReportData.
 * It keeps the presser foot view model that it takes from that owner's statistics tool when it is
 * built.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

#nullable enable
namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class PresserFootData
    {
        #region Properties

        /// <summary>
        /// Starts as a new instance, so it is never null unless it is set to null.
        /// </summary>
        public ReportOptions ReportOptions { get; set; } = new ReportOptions();

        #endregion // Properties

        #region Constructors

        public PresserFootData(SinglePatternReportData singlePatternReportData)
        {
            Parent = singlePatternReportData;
            // Reads through Parent, so it must follow the assignment above; the view model is
            // fetched once here and then kept.
            PresserFootContainerViewModel = Parent.StatisticsToolViewModel.PresserFootContainerViewModel;
        }

        #endregion

        #region Eigenschaften

        public SinglePatternReportData Parent { get; }
        public PresserFootContainerViewModel PresserFootContainerViewModel { get; }

        #endregion // Eigenschaften
    }
}
