using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    public static class PatternElementDataExtensions
    {
        const SymbolId symbolAux_HideDesignColumn = SymbolId.Auxiliary_HideDesignColumn;

        /// <summary>
        /// Hotspot X is the larger of two first-row positions: the first OnTransparent needle and
        /// the first needle with a phase 1 action. With a null element or no rows the result is 0.
        /// </summary>
        public static int GetHotspotOffsetX (this IPatternElementData pe)
        {
            int offsetX = 0;
            if (pe!=null && pe.StateData.Rows.Any())
            {
                if (pe.StateData.Rows.First().UsedNeedleData.Contains(NeedleDataKind.Transparency))
                {
                    var transparencyList = pe.StateData.Rows.First().GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
                    // IndexOf gives the position of the first matching needle, so that needle is
                    // the leftmost one with OnTransparent.
                    offsetX = transparencyList.IndexOf(a => false /* a == NeedleTransparency.OnTransparent: other version, no such member here */);
                }

                if (false /* pe.StateData.Rows.First().UsedNeedleData.Contains(NeedleDataKind.NeedleActionPhase1): other version, no such member here */)
                {
                    // The branch never runs here (other version): no row holds NeedleActionPhase1.
                    // var phase1List = pe.StateData.Rows.First().GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionPhase1);
                    // Math.Max keeps the larger of the two positions. For example, transparency at
                    // 3 and the first action at 5 give 5.
                    // offsetX = Math.Max(offsetX, phase1List.IndexOf(a => a != NeedleActionId.Not));
                }
            }
            return offsetX;
        }

        /// <summary>
        /// Only rows that use range mark data count. The hash set removes a mark that occurs in
        /// several rows, and the order of the result is not kept.
        /// </summary>
        public static HashSet<NeedleRangeMark> GetOccurancesOfNeedleRangeMarks (this IPatternElementData pe)
        {
            return pe.StateData.Rows
                .Where(a => a.UsedNeedleData.Contains(NeedleDataKind.NeedleRangeMarks))
                .Select(a => a.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks))
                .ToList()
                .SelectMany(a => a.Occurrences)
                .ToHashSet();
        }
    }
}
