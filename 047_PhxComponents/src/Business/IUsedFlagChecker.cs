/*
 * Declares queries for the Yc keys used by a technic state, a Yc state, or a whole pattern project
 * with its current order. A further query returns pattern-analysis data for Yc and technic colors.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    [Guid("3F1CCCF7-B3F0-488A-9DDD-8DBE001BE2CF")]
    public interface IUsedFlagChecker
    {
        /// <summary>
        /// includingSintralYc defaults to false here but to true in GetUsedYcForYcState, so
        /// omitting it gives opposite settings in the two calls.
        /// </summary>
        bool DetermineUsedYcForTechnicState(ITechnicStateData technicState, [NotNull] ITableRefYc ycTable, bool includingSintralYc = false);
        Key16[] GetUsedYcForYcState(IYcStateData ycStateData, bool includingSintralYc = true);
        IList<Key16> GetUsedConfigurationYcColorsAndTechnicYarns([NotNull] IPatternProjectData patternProjectData, [NotNull] IOrderData currentOrder, bool suppressSubColors = false);

        IList<YcDataFromPatternAnalysis> GetPatternAnalysisDataForYcColorsAndTechnicColors(
            [NotNull] IPatternProjectData patternProjectData, [NotNull] IOrderData currentOrder);
    }
}
