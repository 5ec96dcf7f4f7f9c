/*
 * Holds one report option, whether statistics are shown; it defaults to false.
 */
#nullable enable
namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class ReportOptions
    {
        #region Eigenschaften

        public bool ShowStatistics { get; set; }

        #endregion // Eigenschaften
    }
}
