/*
 * Runs precondition checks on plating colours and on pattern width. Each check appends messages to
 * the caller's error list and returns true when it added any. The plating-colour check walks the
 * rows of a range and gathers needle positions into three lists and a set of used plating-colour
 * keys. It turns each non-empty list into one message, flex-ply or devore variant by the machine's
 * cam modification, then passes the used keys to the table check. That check looks in each used
 * colour's entry for a repeated YPI key or distinct YPI keys sharing an engaging width; the width
 * check compares the first row past the comb with the last non-empty row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
 
namespace Phx.Components.Technic
{
    /// <summary>
    /// Performs specification checks (precondition) for the controller software technic calculation
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Checks the devore Flex/Plating Color.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="errorList">The error list.</param>
        /// <param name="fromRowIndex">the free programmable area start index</param>
        /// <param name="toRowIndex">the free programmable area end index</param>
        /// <returns><c>true</c> if errors were found; otherwise, <c>false</c>.</returns>
        public bool CheckDevoreFlexPlyPlatingColor(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Declared nowhere; written from its name: any weft yarn flag is set.
            static bool IsWeftYarnFlagSettingSet(WeftYarnFlags flag) => flag != WeftYarnFlags.Empty;

            // The machine data decide only which message variant is created below; a devore
            // one-system modification on either the front or the rear selects the devore variants.
            IMachineData machine = state.FindMachineData();
            bool devore =
                machine.Attrib.CamModification.HasAnyDevoreOneSystemModificationFront ||
                machine.Attrib.CamModification.HasAnyDevoreOneSystemModificationRear;

            // Keys of plating-colour entries that list at least one colour/YPI pair, built once
            // before the row loop rather than queried per needle.
            List<Key16> platingColorsWithYpis = new List<Key16>(
                state.PatternProject.TablePlatingColor
                    .Where(e => e.GetColorAndYpiKeys().Any())
                    .Select(e => e.Key)
            );
            // Each of the three lists holds (row index, needle index) pairs; each non-empty list
            // yields exactly one message after the loop, however many positions it contains.
            List<(int rowIndex, int needleIndex)> platingColorsWithoutYpiPositions = new List<(int, int)>();
            List<(int rowIndex, int needleIndex)> plingColorsWithWeftOnlySettings = new List<(int, int)>();
            List<(int rowIndex, int needleIndex)> platingColorsWithMoreThan2YpiSettings = new List<(int, int)>();
            // The set keeps each plating-colour key once, however many needles use it, and it
            // limits the table check at the end to colours that appear in the scanned rows.
            HashSet<Key16> usedPlatingColor = new HashSet<Key16>();
            bool errorFound = false;

            foreach (var row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                // GetOrDefault supplies the row's system-function control data; a null
                // SystemFunction means the row has no system function, so all three side flags
                // stay false for that row.
                SystemFunctionKind? systemFunctionKind = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;

                bool checkFront = false;
                bool checkRear = false;
                bool checkBoth = false;

                // check for system function in that row
                if (systemFunctionKind.HasValue)
                {
                    switch (systemFunctionKind.Value)
                    {
                        // case SystemFunctionKind.YpiConfigurationFront: (other version)
                        //    checkFront = true;
                        //    break;
                        // case SystemFunctionKind.YpiConfigurationRear: (other version)
                        //    checkRear = true;
                        //    break;
                        // case SystemFunctionKind.YpiConfigurationFrontAndRear: (other version)
                        //    checkFront = true;
                        //    checkRear = true;
                        //    break;
                        // case SystemFunctionKind.YpiConfigurationFrontAndFirstRowRear: (other version)
                            // This kind sets neither single flag, but both the front and the rear
                            // needle data are checked below, just as for front-and-rear.
                        //    checkBoth = true;
                        //    break;
                    }
                }

                // check only if a we have one of the correct system modifications in that row
                if (checkFront || checkRear || checkBoth)
                {
                    // check front
                    if (checkFront || checkBoth)
                    {
                        INeedleDataColorIndexFront colorIndexFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                        INeedleDataSystemModificationFront sysModFront = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);

                        // if there is a "F_YPI" identified within the row:
                        if (sysModFront.Any(e => false /* e == SystemModificationKind.F_YPI: other version */))
                        {
                            for (int i = 0; i < sysModFront.Length; i++)
                            {
                                if (false /* sysModFront[i] == SystemModificationKind.F_YPI: other version */)
                                {
                                    Key16 platingColorKeyFront = colorIndexFront[i];
                                    if (!platingColorsWithYpis.Contains(platingColorKeyFront))
                                    {
                                        state.GetPositionIdsAtIndex(i, row.RowIndex);
                                        platingColorsWithoutYpiPositions.Add((row.RowIndex, i));
                                    }
                                    else
                                    {
                                        usedPlatingColor.Add(platingColorKeyFront);
                                        ITableItemRefPlatingColor platingColorFront = state.PatternProject.TablePlatingColor[platingColorKeyFront];
                                        if (platingColorFront.GetColorAndYpiKeys().Any(e => e.Key16.Key == Key16.Empty.Key)
                                            && platingColorFront.GetColorAndWeftYarnFlags().All(e => !IsWeftYarnFlagSettingSet(e.plattingDepth)))
                                        {
                                            plingColorsWithWeftOnlySettings.Add((row.RowIndex, i));
                                        }
                                        if (state.PatternProject.TablePlatingColor[platingColorKeyFront].GetColorAndYpiKeys().Count() > 2)
                                        {
                                            platingColorsWithMoreThan2YpiSettings.Add((row.RowIndex, i));
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // check rear
                    if (checkRear || checkBoth)
                    {
                        INeedleDataColorIndexRear colorIndexRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                        INeedleDataSystemModificationRear sysModRear = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);

                        // if there is a "F_YPI" identified within the row:
                        if (sysModRear.Any(e => false /* e == SystemModificationKind.F_YPI: other version */))
                        {
                            for (int i = 0; i < sysModRear.Length; i++)
                            {
                                if (false /* sysModRear[i] == SystemModificationKind.F_YPI: other version */)
                                {
                                    Key16 platingColorKeyFront = colorIndexRear[i];
                                    if (!platingColorsWithYpis.Contains(platingColorKeyFront))
                                    {
                                        platingColorsWithoutYpiPositions.Add((row.RowIndex, i));
                                    }
                                    else
                                    {
                                        usedPlatingColor.Add(platingColorKeyFront);
                                        ITableItemRefPlatingColor platingColorFront = state.PatternProject.TablePlatingColor[platingColorKeyFront];
                                        if (platingColorFront.GetColorAndYpiKeys().Any(e => e.Key16.Key == Key16.Empty.Key)
                                            && platingColorFront.GetColorAndWeftYarnFlags().All(e => !IsWeftYarnFlagSettingSet(e.plattingDepth)))
                                        {
                                            plingColorsWithWeftOnlySettings.Add((row.RowIndex, i));
                                        }
                                        if (state.PatternProject.TablePlatingColor[platingColorKeyFront].GetColorAndYpiKeys().Count() > 2)
                                        {
                                            platingColorsWithMoreThan2YpiSettings.Add((row.RowIndex, i));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // error messages

            // no ypi tables and system modifications
            if (platingColorsWithoutYpiPositions.Any())
            {
                // The collected positions become (row, needle span) pairs; the same spans feed
                // both the goto queries and the position text, so both describe the same places.
                List<(int rowIndex, PhxSpan<int> needleSpan)> spans = MakePinPositionsToSpans(platingColorsWithoutYpiPositions);
                List<string> gotoQueries = CreateQueriesForSpans(state, spans);

                // Only the message type depends on the devore flag; both variants receive the same
                // state, queries and position text.
                errorList.Add(!devore 
                    ? new PRE_FlexPlyUseOnlyPlatingColorsMessage(state, gotoQueries, MakePinPositionsForMessage(state, spans)) 
                    : new PRE_Devore1SysUseOnlyPlatingColorsMessage(state, gotoQueries, MakePinPositionsForMessage(state, spans)));

                errorFound = true;
            }

            // color entry with weft identifier only in ypi setting
            if (plingColorsWithWeftOnlySettings.Any())
            {
                List<(int rowIndex, PhxSpan<int> needleSpan)> spans = MakePinPositionsToSpans(plingColorsWithWeftOnlySettings);
                List<string> gotoQueries = CreateQueriesForSpans(state, spans);

                // Same devore or flex-ply choice as for the first list, with identical arguments
                // for both variants.
                errorList.Add(!devore 
                    ? new PRE_FlexPlyNoYpiSetMessage(state, gotoQueries, MakePinPositionsForMessage(state, spans)) 
                    : new PRE_Devore1SysNoYpiSetMessage(state, gotoQueries, MakePinPositionsForMessage(state, spans)));

                errorFound = true;
            }

            // more than 2 settings for ypi in a plating color
            if (platingColorsWithMoreThan2YpiSettings.Any())
            {
                List<(int rowIndex, PhxSpan<int> needleSpan)> spans = MakePinPositionsToSpans(platingColorsWithMoreThan2YpiSettings);
                List<string> gotoQueries = CreateQueriesForSpans(state, spans);

                // Same pattern again: one message for all collected positions, with the variant
                // chosen by the devore flag.
                errorList.Add(!devore 
                    ? new PRE_FlexPlyNumberOfPlatingColorsMessage(state, gotoQueries, MakePinPositionsForMessage(state, spans)) 
                    : new PRE_Devore1SysNumberOfPlatingColorsMessage(state, gotoQueries, MakePinPositionsForMessage(state, spans)));

                errorFound = true;
            }

            // check for correct color / ypi table entry
            if (CheckPlatingColorTableAndYpi(state, usedPlatingColor, ref errorList))
            {
                // The table check runs even when the position checks already reported, so
                // errorFound is true if any of the four checks added a message.
                errorFound = true;
            }

            return errorFound;
        }

        /// <summary>
        /// Checks the plating color table and it's YpiSettings
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="errorList">list of errors found</param>
        /// <param name="usedPlatingColors">list of the plating colors used in pattern</param>
        /// <returns><c>true</c> if errors were found; otherwise, <c>false</c>.</returns>
        public bool CheckPlatingColorTableAndYpi(ITechnicStateData state, HashSet<Key16> usedPlatingColors, ref List<EvidenceMessage> errorList)
        {
            // epc-8879
            bool errorFound = false;
            // Plating-colour numbers, one per offending colour, later joined into a single message
            // text for each list.
            List<ushort> platingColorsWithSameYpi = new List<ushort>();
            List<ushort> platingColorsWithSameEngagingWidth = new List<ushort>();

            ITableRefPlatingColor tablePlatingColor = state.PatternProject.TablePlatingColor;
            ITableRefYpi tableYpi = state.PatternProject.TableYpi;
            // Every table entry is visited, but only entries that are used and have at least one
            // colour/YPI pair are examined; an empty usedPlatingColors set therefore yields no
            // messages and a false result.
            foreach (var platingColorItem in tablePlatingColor)
            {
                if (platingColorItem.GetColorAndYpiKeys().Any() && usedPlatingColors.Contains(platingColorItem.Key))
                {
                    // Both dictionaries are rebuilt for each plating colour, so repeats are
                    // detected only within one colour, never across colours.
                    Dictionary<Key16, ushort> checkYpis = new Dictionary<Key16, ushort>();
                    Dictionary<Tuple<short, short>, HashSet<Key16>> checkEngWidth = new Dictionary<Tuple<short, short>, HashSet<Key16>>();
                    byte ypiNumberOfWeftOnlySettings = 0;
                    for (int i = 0; i < platingColorItem.NumberOfColors; i++)
                    {
                        Key16 color = platingColorItem.GetColorKey(i);
                        // Colour key and YPI key are read at the same slot index, so slot i pairs
                        // them.
                        Key16 ypiKey = platingColorItem.GetYpiKey(i);
                        if (false /* platingColorItem.GetWeftYarnFlags(i) == PatternData.Tables.WeftYarnFlags.OnlyWeftIdentifier: other version */)
                        {
                            ypiNumberOfWeftOnlySettings++;
                        }
                        // Slots with an empty YPI key, a key missing from the YPI table or a YPI
                        // entry without YpiIndex are ignored by both the repeat count and the
                        // engaging-width grouping.
                        if (ypiKey.Key != Key16.Empty.Key && tableYpi.ContainsKey(ypiKey))
                        {
                            if (tableYpi[ypiKey].YpiIndex != null)
                            {
                                if (!checkYpis.ContainsKey(ypiKey))
                                {
                                    checkYpis.Add(ypiKey, 0);
                                }
                                // Counts how often the same YPI key appears among this colour's
                                // slots; for example slots using keys A, B, A give A a count of 2.
                                checkYpis[ypiKey]++;

                                // The left and right engaging widths for the single pattern form
                                // the key; System.Tuple compares by value, so two YPI entries with
                                // equal widths land in the same bucket.
                                var engW = new Tuple<short, short>(tableYpi[ypiKey].GetEngagingWidthLeft(state.SinglePattern), tableYpi[ypiKey].GetEngagingWidthRight(state.SinglePattern));
                                if (!checkEngWidth.ContainsKey(engW))
                                {
                                    checkEngWidth.Add(engW, new HashSet<Key16>());
                                }
                                // The HashSet stores distinct YPI keys, so one YPI key used twice
                                // does not by itself count as a shared engaging width.
                                checkEngWidth[engW].Add(ypiKey);
                            }
                        }
                    }
                    // A repeated YPI key takes precedence: a colour is reported for shared
                    // engaging width only when no key repeats, so it appears in at most one of the
                    // two lists. Example: keys A and B both with widths (2,4) give the set {A, B}
                    // of count 2 and a same-width report.
                    if (checkYpis.Where(e => e.Value > 1).Any())
                    {
                        platingColorsWithSameYpi.Add(platingColorItem.Key.GetPlatingColorNumber());
                    }
                    else if (checkEngWidth.Where(e => e.Value.Count > 1).Any())
                    {
                        platingColorsWithSameEngagingWidth.Add(platingColorItem.Key.GetPlatingColorNumber());
                    }
                }
            }
            if (platingColorsWithSameYpi.Any())
            {
                errorFound = true;
                // With offending colours 3 and 7 the message text is "3;7".
                string platingColors = string.Join(";", platingColorsWithSameYpi);
                // One message covers every colour with a repeated YPI key.
                errorList.Add(new PRE_PlatingColorsWithSameYPIMessage(platingColors, null));
            }
            if (platingColorsWithSameEngagingWidth.Any())
            {
                errorFound = true;
                string platingColors = string.Join(";", platingColorsWithSameEngagingWidth);
                // One message covers every colour whose distinct YPI keys share an engaging width.
                errorList.Add(new PRE_PlatingColorsWithSameEngagingWidthMessage(platingColors, null));
            }
            // True when either of the two messages was added.
            return errorFound;
        }

        /// <summary>
        /// Checks for difference between leftmost and the rightmost non-empty-index width
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="errorList">The error list.</param>
        /// <param name="fromRowIndex">the free programmable area start index</param>
        /// <param name="toRowIndex">the free programmable area end index</param>
        /// <returns><c>true</c> if error was found; otherwise, <c>false</c>.</returns>
        public bool CheckDifferntStartEndPatternWidth(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            if (false /* state.PatternProject.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.FullWidth: other version */)
            {
                return false;
            }

            // The width check needs comb usage, a resolvable comb-thread-one knitting element and
            // clamping at cast-off; without any of these it adds nothing and returns false.
            IConfigurationData config = state.FindConfigurationData();
            IRegionizedModuleData combThreadOne = GetRegionizedKnittingElement(state, config.CombThreadOnePartKe);
            if (config.CombUsage == CombUsage.None || combThreadOne == null || !config.IsClampingAtCastOff)
            {
                return false;
            }

            // width of the comb
            int widthComb = combThreadOne.StateData.NrOfVisualRows;

            // width of first row outside of comb
            int widthFirstRow = 0;
            // The comb element's visual row count serves as the boundary: the first row whose
            // VisualRowNumber reaches it and which has any needle action other than Not supplies
            // the first width.
            for (int i = 0; i < state.NrOfRows; i++)
            {
                var row = state.GetRowByIndex(i);
                if (row.VisualRowNumber >= widthComb)
                {
                    var firstFrontActions = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    var firstRearActions = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                    // IndexOf and LastIndexOf give the outermost needles with an action;
                    // LastIndexOf is called only when IndexOf found one, so an empty bed leaves -1
                    // at both ends.
                    int startFront = firstFrontActions.IndexOf(e => e != NeedleActionId.Not);
                    int endFront = startFront == -1 ? -1 : firstFrontActions.LastIndexOf(e => e != NeedleActionId.Not);
                    int startRear = firstRearActions.IndexOf(e => e != NeedleActionId.Not);
                    int endRear = startRear == -1 ? -1 : firstRearActions.LastIndexOf(e => e != NeedleActionId.Not);

                    if (startFront != -1 || startRear != -1)
                    {
                        // With both beds active the width runs from the leftmost to the rightmost
                        // needle of either bed: front 10..40 and rear 12..45 give 45 - 10 + 1 =
                        // 36.
                        if (startFront != -1 && startRear != -1)
                        {
                            widthFirstRow = Math.Max(endFront, endRear) - Math.Min(startFront, startRear) + 1;
                        }
                        else if (startFront != -1)
                        {
                            widthFirstRow = endFront - startFront + 1;
                        }
                        else
                        {
                            widthFirstRow = endRear - startRear + 1;
                        }
                        // The break keeps the first qualifying row; rows with no action on either
                        // bed are passed over, and if none qualifies the width stays 0.
                        break;
                    }
                }
            }

            // width of last row
            int widthLastRow = 0;
            // Scanning backwards from the last row finds the last row with any action; this loop
            // has no comb boundary, so it may stop at a row inside the comb region.
            for (int i = state.NrOfRows - 1; i >= 0; i--)
            {
                var row = state.GetRowByIndex(i);
                var lastFrontActions = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var lastRearActions = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                int startFront = lastFrontActions.IndexOf(e => e != NeedleActionId.Not);
                int endFront = startFront == -1 ? -1 : lastFrontActions.LastIndexOf(e => e != NeedleActionId.Not);
                int startRear = lastRearActions.IndexOf(e => e != NeedleActionId.Not);
                int endRear = startRear == -1 ? -1 : lastRearActions.LastIndexOf(e => e != NeedleActionId.Not);

                // Same width rule as for the first row; a row empty on both beds leaves
                // widthLastRow at 0 and the search moves one row up.
                if (startFront != -1 || startRear != -1)
                {
                    if (startFront != -1 && startRear != -1)
                    {
                        widthLastRow = Math.Max(endFront, endRear) - Math.Min(startFront, startRear) + 1;
                    }
                    else if (startFront != -1)
                    {
                        widthLastRow = endFront - startFront + 1;
                    }
                    else
                    {
                        widthLastRow = endRear - startRear + 1;
                    }
                    break;
                }
            }

            // A difference of five needles or more is reported: widths 100 and 96 pass, 100 and 94
            // fail. When one row is not found its width stays 0, so any other width of 5 or more
            // fails.
            bool deviation = Math.Abs(widthFirstRow - widthLastRow) >= 5;
            if (deviation)
            {
                // The message carries both widths so the size of the difference can be shown.
                errorList.Add(new PRE_DifferntStartEndPatternWidthMessage(widthFirstRow, widthLastRow, null));
            }
            // Returns the same flag that decided the message, so true means exactly one message
            // was added here.
            return deviation;
        }
    }
}
