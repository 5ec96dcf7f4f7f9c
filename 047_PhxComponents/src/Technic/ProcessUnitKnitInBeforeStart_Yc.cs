/*
 * Finds the first knit row that carries a given yc color, works out the design color behind it,
 * and attaches a clamp cycle for that yc to a chosen row. GetFirstRowOfYc fills a YcInfo,
 * including the reference row id and the color key used for cycle processing. SetRowCycleToYc
 * reads both, so it needs a YcInfo that GetFirstRowOfYc has already filled. The cycleInYc
 * dictionary ties the two over time: once a yc color has a cycle key, later calls add that key
 * directly and skip the table search. The inner classes are plain field holders shared by the
 * partial class.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInBeforeStart
    {
        #region local parameter
        #region lists for searching of yc definitions
        private readonly List<YcInfo> ycListSortedInner = [];
        private readonly List<YcInfo> ycListSortedOuter = [];
        #endregion

        private readonly Dictionary<int, uint> rowInsertPoints = [];

        /// <summary>
        /// Maps a yc color key (ycColorKeyForCycleProcessing) to the cycle key attached for it.
        /// SetRowCycleToYc fills it, so later calls for the same yc color reuse that key.
        /// </summary>
        private readonly Dictionary<Key16, Key16> cycleInYc = [];

        private readonly List<PhxSpan<int>> rowSpansOfCompensationRows = [];

        private readonly Dictionary<byte, DataByFabricPiece> dataByFabricPieces = [];

        private readonly List<IRowData> insertedRows = [];

        private readonly Dictionary<Key16, YcBasePositionToCheck> checkYcBasePosition = [];

        private readonly List<uint> rowUidsYcMissing = [];
#endregion

        /// <summary>
        /// Adds one cycle key to the Cycles control data of the row at rowIndex. It returns without
        /// changes if the reference row is not found, if that row has no switchable cycle, or if a
        /// later row with the same yc has a non-switchable cycle or no cycles at all.
        /// </summary>
        private void SetRowCycleToYc(YcInfo ycInfo, int rowIndex)
        {
            var cycleAddedBefore = false;

            var tableCycle = PatternProject.TableCycle;

            Key16 cycleKey = Key16.Empty;

            // Cache hit: the stored key is appended to the row's writeable cycle list. That list
            // is written back with Set.
            if (cycleInYc.ContainsKey(ycInfo.ycColorKeyForCycleProcessing))
            {
                var insRow = State.GetRowByIndex(rowIndex);

                var insControlData =
                    insRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();

                insControlData.Add(cycleInYc[ycInfo.ycColorKeyForCycleProcessing]);
                insRow.Set(ControlDataKind.Cycles, insControlData);
                return;
            }

            //check if there are cycle rows in the same yc reverse
            var row = State.GetRowByUid(ycInfo.rowIdRef);

            if (row == null)
                return;


            //Get first switchable cycle values
            var keys = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys;
            // Takes the first key on the reference row that exists in the cycle table and is
            // switchable. Keys missing from the table are skipped. The key found is the template
            // for any new cycle.
            if (keys.Any())
            {
                foreach (var cycleKeyTest in keys)
                {
                    if (tableCycle.ContainsKey(cycleKeyTest))
                    {
                        var itemCycle = tableCycle[cycleKeyTest];

                        if (IsSwitchableCycle(itemCycle))
                        {
                            cycleKey = cycleKeyTest;
                            cycleAddedBefore = true;
                            break;
                        }
                    }
                }
            }
            if (!cycleAddedBefore)
                return;

            //now search the first row of the yc definition
            var rowSpan = new HashSet<Key16>();
            // The flag is reused here as the stop signal for the scan below.
            cycleAddedBefore = false;

            // Walks every row after the reference row. Rows without this yc color are ignored.
            // Switchable keys on matching rows are collected, while a non-switchable key or an
            // empty cycle list sets the flag. A break inside the foreach only leaves that foreach.
            // The flag then ends the while loop on the next pass, or the loop ends when GetNextRow
            // returns null, and the method returns.
            while (true)
            {
                row = State.GetNextRow(row);
                if (row == null)
                    break;

                if (cycleAddedBefore)
                    break;

                if (row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).Any(entry => entry.YcColorKey.Key == ycInfo.ycColorKeyForCycleProcessing.Key))
                {
                    keys = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys;
                    if (keys.Any())
                    {
                        foreach (var cycleKeyTest in keys)
                        {
                            if (tableCycle.ContainsKey(cycleKeyTest))
                            {
                                var itemCycle = tableCycle[cycleKeyTest];

                                if (!IsSwitchableCycle(itemCycle))
                                {
                                    cycleAddedBefore = true;
                                    break;
                                }

                                //at this point the cyclebehavior is either RowHeightCycle or RowSwitchableCycle
                                //both behaviors is a cycle with height 1

                                rowSpan.Add(cycleKeyTest);
                            }
                        }
                    }
                    else
                    {
                        cycleAddedBefore = true;
                        break;
                    }
                }
            }
            if (cycleAddedBefore)
                return;

            //create new cycle item
            var insertCycle = tableCycle[cycleKey].PhxClone();

            // With two or more distinct collected keys, the clone's range widens to their smallest
            // MinValue and largest MaxValue. For example, ranges 2–5 and 1–3 give 1–5. With zero
            // or one key, the clone keeps the template's range.
            if (rowSpan.Count > 1)
            {
                //get minimum and maximum
                ushort min = ushort.MaxValue;
                ushort max = ushort.MinValue;
                foreach (var cycleKeyMinMax in rowSpan)
                {
                    var itemCycleMinMax = tableCycle[cycleKeyMinMax];

                    if (itemCycleMinMax.MinValue < min)
                        min = itemCycleMinMax.MinValue;
                    if (itemCycleMinMax.MaxValue > max)
                        max = itemCycleMinMax.MaxValue;
                }

                //set min and max in insertCycle
                insertCycle.MinValue = min;
                insertCycle.MaxValue = max;
            }

            // The template's row-scan index is the match criterion. It stays nullable, and in the
            // comparison below two nulls count as equal.
            ushort? insertCycleRowScan = tableCycle[cycleKey].RSIndex;

            //search cycle with same settings in pattern. when found, use it
            foreach (var itemCycle in tableCycle)
            {
                int? itemRow = itemCycle.RSIndex;
                int? find = insertCycleRowScan;
                if (itemRow == find)
                    if (itemCycle.CycleBehavior == CycleBehaviorType.RowIndividualSwitchableRow)
                        if (itemCycle.MainNode.Description == TranslationManager.Translation["ProcessUnitClamp_Clamp"].ToString())
                        {
                            var insRow = State.GetRowByIndex(rowIndex);

                            var insControlData =
                                insRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                            insControlData.Add(itemCycle.Key);
                            insRow.Set(ControlDataKind.Cycles, insControlData);
                            cycleInYc.Add(ycInfo.ycColorKeyForCycleProcessing, itemCycle.Key);
                            return;
                        }
            }

            //add insertCycle in table, add cycle to row and save cycle in helper dictionary
            insertCycle.Key = tableCycle.GetNextFreeKey();
            insertCycle.SortIndex = 0;

            insertCycle.CycleBehavior = CycleBehaviorType.RowIndividualSwitchableRow;
            insertCycle.MainNode.Description = TranslationManager.Translation["ProcessUnitClamp_Clamp"].ToString();

            tableCycle.Add(insertCycle);

            cycleKey = insertCycle.Key;

            var insRow2 = State.GetRowByIndex(rowIndex);

            var insData = insRow2.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();

            insData.Add(cycleKey);
            insRow2.Set(ControlDataKind.Cycles, insData);
            cycleInYc.Add(ycInfo.ycColorKeyForCycleProcessing, cycleKey);
        }

        /// <summary>
        /// True for the two behaviors treated as height-one cycles that can be switched:
        /// RowSwitchableCycle and RowHeightCycle.
        /// </summary>
        private static bool IsSwitchableCycle(ITableItemRefCycle cycle)
        {
            return cycle.CycleBehavior == CycleBehaviorType.RowSwitchableCycle ||
                   cycle.CycleBehavior == CycleBehaviorType.RowHeightCycle;
        }

        /// <summary>
        /// Scans State.Rows in order and uses the first knit row whose Ycs entries contain
        /// ycMainColor. It fills ycInfo from that row and returns true. If no row matches, it
        /// returns false and ycInfo is left untouched.
        /// </summary>
        private bool GetFirstRowOfYc(Key16 ycMainColor, IList<ushort> technicColorsOfYc, ref YcInfo ycInfo)
        {
            foreach (var state in State.Rows)
            {
                if (!state.IsKnitRow)//only knit rows filtered
                    continue;

                var row = state.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).FirstOrDefault(entry => entry.YcColorKey.Key == ycMainColor.Key);//check if the complete ycdefinition is in this row

                if (row != null)
                {
                    // All three keys start as the main yc color. The definition color and design
                    // color may be replaced below.
                    ycInfo.ycColorMainColorIndex = ycMainColor;
                    ycInfo.ycColorKeyForCycleProcessing = ycMainColor;//set default color for the cycle processing
                    ycInfo.ycDefinitionColor = ycMainColor;
                    var isColorFound = false;

                    if (technicColorsOfYc.Any())
                    {
                        // The first color-table entry, in table order, that is used in the pattern
                        // and whose key number is listed in technicColorsOfYc sets both the design
                        // color and the definition color. This skips the row-based lookup.
                        var itemColor = tableColor.ToList().FirstOrDefault(entry => SinglePattern.UsedInformation.IsTableKeyUsed(TableKind.Color, entry.Key)
                            && technicColorsOfYc.Contains(entry.Key.Key));
                        if (itemColor != null)
                        {
                            ycInfo.designMainColorIndex = itemColor.Key;
                            ycInfo.ycDefinitionColor = itemColor.Key;
                            isColorFound = true;
                        }
                    }

                    if (!isColorFound)
                    {
                        // Plating yc path: the position of the main color among the plating item's
                        // yc keys selects the color through GetColorAndYpiKey. Item1 of the result
                        // becomes the design color.
                        if (row.UsedYcPlatingColorKey.Key != Key16.Empty.Key)
                        {
                            var platingYcItem = tablePlatingYc[row.UsedYcPlatingColorKey];

                            var index = platingYcItem.YcColorKeys.ToList().IndexOf(ycMainColor);

                            var color = platingYcItem.GetColorAndYpiKey(index);

                            ycInfo.designMainColorIndex = color.Item1;
                        }
                        else
                        {
                            // Multisystem path: the matching entry among the non-zero yc or
                            // plating-yc keys gives an index. For a plain yc, that index is taken
                            // in YcOrPlatingYcColors and mapped to a design color with GetColor.
                            // If no entry matches, designMainColorIndex keeps its previous value.
                            if (row.UsedDesignColorKey.GetTableColorType() == TableColorTypes.MultiSystemColor)//multisystem 
                            {
                                var coloritem = tableMultiSystemYc[row.UsedYcDefinitionColorKey];
                                var ycColors = coloritem.NonZeroYcOrPlatingYcColorKeys.ToArray();
                                foreach (var yc in ycColors)
                                {
                                    if (yc.GetTableColorType() == TableColorTypes.PlatingYcColor)
                                    {
                                        if (yc.Key != row.UsedYcPlatingColorKey.Key)
                                            continue;
                                        var platingYcColorKey = tablePlatingYc[row.UsedYcPlatingColorKey]; //the plating color holds the design color of the link yc-plating yc

                                        var ycColorIndex = platingYcColorKey.YcColorKeys.ToList().IndexOf(ycMainColor);

                                        var color = platingYcColorKey.GetColorAndYpiKey(ycColorIndex);

                                        ycInfo.designMainColorIndex = color.Item1;
                                        break;
                                    }
                                    else
                                    {
                                        if (yc.Key == ycMainColor.Key)
                                        {
                                            var ycColorIndex = coloritem.YcOrPlatingYcColors.ToList().IndexOf(ycMainColor);

                                            ycInfo.designMainColorIndex = coloritem.GetColor(ycColorIndex);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Single-system row: the row's own design color key is used.
                                ycInfo.designMainColorIndex = row.UsedDesignColorKey;
                            }
                        }
                    }

                    // SetRowCycleToYc starts its forward scan from this row id.
                    ycInfo.rowIdRef = state.RowId;
                    return true;
                }
            }

            return false;
        }
        #region inner classes
        private class RowRangeInfo
        {
            public int rowIndexKe;
            public int fromNeedle;
            public int toNeedle;
            public SymbolId symbol;
            public SymbolId subSymbol;
            public Key16 markRowRangeKey;
        }

        private class InsertInfo
        {
            public int fromPosKe;
            public int length;
            public int countInsert;
            public int toPosState;
            public InsertKind insertKind;
            public bool insertReducedCombHook;
            public bool shiftReducedCombHook;
            public bool insertReducedCombHookRS18;
            public byte multiPieceNumber;
        }

        private class SearchAndRepeatRowInfo
        {
            public int fromPosKe;
            public int length;
            public SymbolId symbol;
            public Key16 colorIndex;
            public bool outside;
            public int shapeRangeIndex;
        }

        /// <summary>
        /// The values are explicit, so each kind keeps its number independent of declaration order.
        /// </summary>
        private enum InsertKind
        {
            Outside = 0,
            InnerGroup = 1,
            OuterGroup = 2,
            Always = 3,
        }

        /// <summary>
        /// Per-yc working record. GetFirstRowOfYc fills the color keys and rowIdRef.
        /// ycColorKeyForCycleProcessing is also the key used in cycleInYc.
        /// </summary>
        private class YcInfo
        {
            public Key16 designMainColorIndex;
            public Key16 ycColorMainColorIndex;
            public Key16 ycColorKeyForCycleProcessing;
            public Key16 ycDefinitionColor;
            public int track;
            public Key16 secondYcOnTrack;
            public bool left;
            public bool inner;
            public BasePosition basePos;
            public uint rowIdRef;
            public bool isFloatFFTransitionSet;
        }
        #endregion
    }
}
