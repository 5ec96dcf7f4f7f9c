/*
 * Checks one color-arrangement row for cells holding both a symbol and a front or rear needle
 * action, gathers every such cell into one shared invalid-data-entries message in
 * cacErrorMessages, and returns whether the row passed.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System.Collections.Generic;

namespace Phx.Components.Technic
{
    partial class CACheck : ICACheck
    {
        /// <summary>
        /// Each index points to the same column in all three caches, so both needle-action caches
        /// must be at least as long as symbolIdCache.
        /// </summary>
        private bool CheckValidDataEntries(uint rowId, SymbolId[] symbolIdCache, NeedleActionId[] naFrontCache, NeedleActionId[] naRearCache)
        {
            var valid = true;

            for (var ind = 0; ind < symbolIdCache.Length; ind++)
            {
                // A cell fails only when both kinds are set, for example a symbol plus a rear
                // action alone; default values count as empty.
                if (symbolIdCache[ind] != default(SymbolId) && (naFrontCache[ind] != default(NeedleActionId) || naRearCache[ind] != default(NeedleActionId)))
                {
                    var columnId = ColorArrangement.StateData.GetColumnByIndex(ind).ColumnId;
                    var search = searchSyntaxGenerator.SearchPointById(columnId, rowId);
                    var errorInfo = (columnId, rowId, null as ControlDataKind?);

                    // The first failing cell creates the message; later ones only append their
                    // search query to it.
                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidDataEntries))
                    {

                        var errorInfos = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)>
                        {
                            errorInfo
                        };
                        var queries = new List<string>
                        {
                            search
                        };

                        cacErrorMessages[CACheckMessageKind.CAC_InvalidDataEntries] = new CAC_InvalidDataEntriesMessage(ColorArrangement.StateData, queries, errorInfos);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidDataEntries].SelectionQueries.Add(search);
                    }
                    // The loop keeps going after a failure so every failing column in the row is
                    // recorded.
                    valid = false;
                }
            }

            return valid;
        }
    }
}
