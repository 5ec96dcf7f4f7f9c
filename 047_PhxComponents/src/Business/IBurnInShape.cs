/*
 * Cuts a shape into a single pattern, from a design state or an expanded state, or emulates that
 * cut against a pattern element state, optionally without finishing state or pending form. The
 * methods return a bool, and Messages exposes evidence messages as a read-only list.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business
{
    [Guid("F87F8C00-B0E5-4172-8BE3-4AD2A6471415")]
    public interface IBurnInShape
    {
        bool CutOut(ISinglePatternData singlePatternData, IDesignStateData designState);

        /// <summary>
        /// Overload for an expanded state; expandedInitial and a snapshot of rows keyed by int are
        /// passed alongside.
        /// </summary>
        bool CutOut(
            ISinglePatternData singlePatternData,
            IExpandedStateData expandedState,
            bool expandedInitial,
            IReadOnlyDictionary<int, IRowData> rowsOfSnapshot);

        bool EmulateCutOut(ISinglePatternData singlePatternData, IPatternElementStateData patternElementState);
        bool EmulateCutOutWithOutFinishingState(ISinglePatternData singlePatternData, IPatternElementStateData patternElementState);
        bool EmulateCutOutWithOutPendingForm(ISinglePatternData singlePatternData, IPatternElementStateData patternElementState);
        /// <summary>
        /// Read-only list: callers can read the messages but cannot add to them through this
        /// interface.
        /// </summary>
        IReadOnlyList<EvidenceMessage> Messages { get; }
    }
}
