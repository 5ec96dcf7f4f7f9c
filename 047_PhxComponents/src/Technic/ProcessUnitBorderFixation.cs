/*
 * Inserts border fixation rows for yarn carriers that have stayed outside an inside-shape span for
 * more border rows than their configured distance, copying rows of the carrier's knitting element
 * at the span edge. Start resolves each carrier's left and right element and caches its tiles, and
 * FindFixationLocations scans every row to record border rows, carrier exits and candidate
 * insertion rows. Start then walks the border rows in order: FindPositionAndInsertFixation counts
 * rows per exit, picks an insertion row and filters the carriers, and InsertFixation writes the
 * element into new or reused rows. Match failures are reported per module at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Key16 = Phx.Components.Data.Key16;
// ReSharper disable UnusedAutoPropertyAccessor.Local
// ReSharper disable ClassNeverInstantiated.Local
// ReSharper disable UnusedMember.Local
// ReSharper disable BuiltInTypeReferenceStyleForMemberAccess

namespace Phx.Components.Technic
{
    /// <summary>
    /// None of the collections below is cleared by this class; each instance keeps what its Start
    /// calls have collected, and the methods rely on the order in which Start fills them.
    /// </summary>
    public class ProcessUnitBorderFixation : ProcessUnitTechnicBase, IProcessUnitBorderFixation
    {
        #region Data structures
        /// <summary>
        /// A maximal run of consecutive rows that all carry the same cycle key, built by
        /// GetCycleRanges; fromRow and toRow are both inclusive, so a range on rows 3 to 7 is five
        /// rows long.
        /// </summary>
        private class CycleRange
        {
            public Data.Key16 cycle;
            public IRowData fromRow;
            public IRowData toRow;
        }

        /// <summary>
        /// Knitting-row counter for one inside-shape span, carried from row to row by
        /// FindFixationLocations while spans keep overlapping; its value becomes
        /// RowOnBorder.rowCounter.
        /// </summary>
        private class SpanRowCount
        {
            public PhxSpan<int> insideShapeSpan;
            public int rowCountWithoutTransfer;
        }

        /// <summary>
        /// Needle region outside the shape beside one edge of an inside span: either the gap
        /// between two neighbouring spans, held in span, or the open area left of the first span or
        /// right of the last, marked only by a flag.
        /// </summary>
        private class OutsideShapeSpan
        {
            public bool onLeftmostBorder;
            public bool onRightmostBorder;
            public PhxSpan<int> span;

            public OutsideShapeSpan Clone()
            {
                return new OutsideShapeSpan
                {
                    span = span,
                    onLeftmostBorder = onLeftmostBorder,
                    onRightmostBorder = onRightmostBorder
                };
            }
        }

        /// <summary>
        /// One knitting row at one inside span where a carrier's stroke starts on the span's first
        /// needle or ends on its last. Src is the outside region the stroke comes from and Dst the
        /// one it runs into; each stays null when its edge is not touched.
        /// </summary>
        private class RowOnBorder
        {
            /// <summary>
            /// Knitting rows counted for this span up to and including this row; all windows and
            /// before/after checks compare these counters, not row indexes.
            /// </summary>
            public int rowCounter;
            /// <summary>
            /// Length in rows of the shortest cycle range that contains the row, or int.MaxValue
            /// when none does; RemoveYcBlockedByCycle compares fixation distances with it.
            /// </summary>
            public int minCycleRange;
            public IRowData row;
            public bool leftToRight;
            /// <summary>
            /// Lock read from the row's border fixation lock data, forced to Both by a LockUntilEnd
            /// rearrange lock.
            /// </summary>
            public LockBorderFixationKind isLocked;
            /// <summary>
            /// Set when a scan that started at an earlier border row already counted this row for
            /// that side, so Start's loop does not count it a second time.
            /// </summary>
            public bool alreadyProcessedLeft;
            public bool alreadyProcessedRight;
            /// <summary>
            /// Computed only for rows that pass the optimized-stroke test; only the first pass in
            /// FindNextInsertionPosition requires it.
            /// </summary>
            public bool freeSystemsAvailable;
            public PhxSpan<int> insideShapeSpan;
            public OutsideShapeSpan OutsideShapeSpanSrc;
            public OutsideShapeSpan OutsideShapeSpanDst;
        }

        /// <summary>
        /// One exit of a yarn carrier across a span edge, kept per carrier in BorderInfoDict in row
        /// order.
        /// </summary>
        private class BorderInfo
        {
            public RowOnBorder rowOut;
            /// <summary>
            /// First later row in which the carrier is again positioned in a span; null while the
            /// carrier has not come back.
            /// </summary>
            public IRowData rowIn;
            /// <summary>
            /// Set for carriers with a start-machine or right-border position or a clamp
            /// instruction, and in Start for carriers without an element on either side; such exits
            /// still block other carriers in RemoveBlockedYc but are never counted or fixed.
            /// </summary>
            public bool ignore;
            /// <summary>
            /// Raised in InsertFixation for candidates and cleared for carriers that got rows; a
            /// raised flag sorts the carrier first and narrows the first optimized search window to
            /// two rows.
            /// </summary>
            public bool forceFixation;
            /// <summary>
            /// Border rows counted on the exit side since the exit or the last fixation; a fixation
            /// is considered only once it exceeds the carrier's BorderFixationDistance, and it
            /// restarts at 1 afterwards.
            /// </summary>
            public int rowCount;
            /// <summary>
            /// The carrier's entry from the exit row; its colour and plating keys are written into
            /// the fixation rows.
            /// </summary>
            public IControlDataYc controlData;
        }

        /// <summary>
        /// Per-carrier state: a cursor into the carrier's BorderInfo list that only moves forward,
        /// and the modules resolved for the left and right element.
        /// </summary>
        private class YcSpecificData
        {
            public int currentListIndex;
            public IRegionizedModuleData regionizedKeRight;
            public IRegionizedModuleData regionizedKeLeft;
        }

        /// <summary>
        /// Pairs a carrier key with the exit under consideration; the class does not override
        /// equality, so the hash sets hold instances by reference and GetAllYcOutsideBorder builds
        /// new ones on every call.
        /// </summary>
        private class YcToFix
        {
            public Data.Key16 colorId;
            public BorderInfo bi;
        }

        /// <summary>
        /// Rows inserted after one base row for one side, kept so a later fixation with the same
        /// base row, side and row count writes into those rows instead of inserting more.
        /// </summary>
        private class InsertedFixation
        {
            public IRowData baseRow;
            public IRowData[] insertedRows;
            public Side side;
        }

        /// <summary>
        /// A search query for a failed location together with the module name it is reported under.
        /// </summary>
        private class SearchData
        {
            public string searchQuery;
            public string moduleName;
        }

        private enum Side
        {
            left = 0,
            right = 1,
        }
        #endregion

        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
        private readonly List<CycleRange> cycleRanges = new List<CycleRange>();
        /// <summary>
        /// Tiles of each fixation module over all its rows, cached in Start once per module key and
        /// searched by side in InsertFixation.
        /// </summary>
        private readonly Dictionary<KeKey16, List<KeTile>> tileDict = new Dictionary<KeKey16, List<KeTile>>();
        /// <summary>
        /// Candidate insertion rows whose stroke runs into the outside region the previous knitting
        /// row of the span started from; searched first and again as a fallback.
        /// </summary>
        private readonly List<RowOnBorder> optimizedStrokesLocations = new List<RowOnBorder>();
        /// <summary>
        /// Candidate insertion rows whose stroke starts from the outside region where the previous
        /// knitting row of the span ended.
        /// </summary>
        private readonly List<RowOnBorder> shortStrokesLocations = new List<RowOnBorder>();
        /// <summary>
        /// Every border row in row order; Start walks this list and FindPositionAndInsertFixation
        /// steps forward in it by index.
        /// </summary>
        private readonly List<RowOnBorder> rowsOnBorder = new List<RowOnBorder>();
        /// <summary>
        /// Per carrier key, its exits in row order; GetAllYcOutsideBorder reads the entry at the
        /// carrier's cursor in ycDict.
        /// </summary>
        private readonly Dictionary<Data.Key16, List<BorderInfo>> BorderInfoDict = new Dictionary<Data.Key16, List<BorderInfo>>();
        private readonly Dictionary<Data.Key16, YcSpecificData> ycDict = new Dictionary<Data.Key16, YcSpecificData>();
        /// <summary>
        /// Carriers that may be counted and fixed at the current border row and side; rebuilt by
        /// each GetAllYcOutsideBorder call.
        /// </summary>
        private readonly HashSet<YcToFix> currentlyOutsideBorder = new HashSet<YcToFix>();
        /// <summary>
        /// Also takes ignored exits; RemoveBlockedYc uses it to block other carriers.
        /// </summary>
        private readonly HashSet<YcToFix> currentlyOutsideBorderNotIgnore = new HashSet<YcToFix>();
        /// <summary>
        /// Carriers picked for the current insertion, narrowed by the two Remove methods before
        /// InsertFixation reads it.
        /// </summary>
        private readonly HashSet<YcToFix> ycToFix = new HashSet<YcToFix>();
        private readonly List<YcToFix> ycWithSameModule = new List<YcToFix>();
        /// <summary>
        /// Counters of the previous knitting row's spans; spanRowCountListTmp is rebuilt for the
        /// current row and then copied over it.
        /// </summary>
        private readonly List<SpanRowCount> spanRowCountList = new List<SpanRowCount>();
        private readonly List<SpanRowCount> spanRowCountListTmp = new List<SpanRowCount>();
        /// <summary>
        /// Every inserted fixation row, checked for plating colours once all insertions are done.
        /// </summary>
        private readonly HashSet<IRowData> fixationRows = new HashSet<IRowData>();

        /// <summary>
        /// Failed tile lookups; noTilePinPositions holds the column and row ids for each module
        /// name, and Start groups both into one message per module.
        /// </summary>
        private readonly List<SearchData> noTileList = new List<SearchData>();
        private readonly Dictionary<string, List<(uint? yarnCarrier, uint pinPosition, ControlDataKind? controlDataKind)>> noTilePinPositions = new Dictionary<string, List<(uint? yarnCarrier, uint pinPosition, ControlDataKind? controlDataKind)>>();
        /// <summary>
        /// Same pair of lists for tiles that have no FP__021B row.
        /// </summary>
        private readonly List<SearchData> noMatchList = new List<SearchData>();
        private readonly Dictionary<string, List<(uint? yarnCarrier, uint pinPosition, ControlDataKind? controlDataKind)>> notMatchedPinPositions = new Dictionary<string, List<(uint? yarnCarrier, uint pinPosition, ControlDataKind? controlDataKind)>>();
        /// <summary>
        /// Fixation rows already inserted, looked up by base row, side and height.
        /// </summary>
        private readonly List<InsertedFixation> insertedFixations = new List<InsertedFixation>();
        private readonly List<string> invalidModules = new List<string>();
        private Data.PatternData.Tables.ITableRefYc tableYc;
        private IKEInsert keInsert;
        private IKEMatching matcher;
        private IProcessUnitSharedMethods sharedMethods;
        private INeedleAllocationCalculator allocCalc;
        private IYarnCarrierCommonFunctions common;
        private IProcessUnitInsertYarnCarrier puInsertYarnCarrier;
        /// <summary>
        /// Index of the last row using the knit-in element configured in KnitInOnePartKe, or -1;
        /// border rows at or before it get neither counts nor fixations.
        /// </summary>
        private int lastFloatAndLockRowIndex;

        private IMcAttrib mcAttrib;
        /// <summary>
        /// All control data kinds except those listed in Start; these kinds are copied from the
        /// base row into every inserted row.
        /// </summary>
        private ControlDataKind[] controlDataToCopy;

        /// <summary>
        /// Start row of the next incremental needle allocation; each InsertFixation allocates from
        /// here to its insertion row and then moves it to its base row.
        /// </summary>
        private IRowData baseRowForNeedleAllocation;

        /// <summary>
        /// Start indexes of the candidate scans in FindNextInsertionPosition; Start sets both to 0.
        /// </summary>
        private int optimizedStrokesSearch;
        private int shortStrokesSearch;

        public override string UnitAbbreviation => EvidenceMessageKind.FIX.ToString();

        public override void Start()
        {
            Start(0, State.NrOfRows - 1);
        }

        /// <summary>
        /// Returns at once when there is no configuration or border fixation is off; otherwise runs
        /// the whole pass over every row of the pattern.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            // No fixation
            if (State.SinglePattern?.Configuration == null || State.SinglePattern.Configuration.BorderFixationBehaviour == Data.PatternData.Config.BorderFixationBehaviourKind.Off)
                return;

            // Builds a separate carrier table from PhxClone of each order entry; the global
            // overrides below and every later lookup by carrier key use this table.
            tableYc = DependencyInjectionFactory.GetInstance<Data.PatternData.Tables.ITableRefYc>();
            foreach (var rYc in Order.TableYc)
                tableYc.Add(rYc.PhxClone());

            // In global mode every carrier gets the configuration's single element for both sides
            // and its single distance, replacing its own settings.
            if (Data.PatternData.Config.BorderFixationBehaviourKind.GlobalDefinedForAllYarnCarriers == State.SinglePattern.Configuration.BorderFixationBehaviour)
            {
                // Overwrite all colors
                foreach (var rYc in tableYc)
                {
                    rYc.BorderFixationLeftKnittingElement = State.SinglePattern.Configuration.BorderFixationRightAndLeftKnittingElement;
                    rYc.BorderFixationRightKnittingElement = State.SinglePattern.Configuration.BorderFixationRightAndLeftKnittingElement;
                    rYc.BorderFixationDistance = State.SinglePattern.Configuration.BorderFixationDistance;
                }
            }

            allocCalc = DependencyInjectionFactory.GetInstance<INeedleAllocationCalculator>();
            keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            // The insert helper is set to technic mode and relative racking before InsertFixation
            // reads element rows through GetVisRowRange.
            keInsert.IsTechnicMode = true;
            keInsert.IsRelativeRacking = true;
            matcher = DependencyInjectionFactory.GetInstance<IKEMatching>();
            sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            sharedMethods.State = State;
            common = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();
            common.StateData = State;
            puInsertYarnCarrier = DependencyInjectionFactory.GetInstance<IProcessUnitInsertYarnCarrier>();
            puInsertYarnCarrier.Init(State);
            mcAttrib = State.FindMachineData()?.Attrib;
            optimizedStrokesSearch = 0;
            shortStrokesSearch = 0;
            // Needle allocation starts at the first row and is advanced by each insertion.
            baseRowForNeedleAllocation = State.GetRowByIndex(0);

            // Excluded are the carrier lists and other carrier settings, carriage direction,
            // stitch lengths, bed temperature and distance and the rearrange lock; InsertFixation
            // sets direction and stitch lengths from element rows and bed distance as automatic,
            // so CopyRowData gets only the remaining kinds.
            var controlDataKindAry = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
            controlDataToCopy = controlDataKindAry.ToList().FindAll(entry => entry != ControlDataKind.YcChangeBorder &&
                                                                              entry != ControlDataKind.YcControllerWindings &&
                                                                              entry != ControlDataKind.CarriageDirection &&
                                                                              entry != ControlDataKind.Ycs &&
                                                                              entry != ControlDataKind.YcPluckingCam &&
                                                                              entry != ControlDataKind.YcInsertionMechanismControl &&
                                                                              entry != ControlDataKind.YcGuidePositionParameters2 &&
                                                                              entry != ControlDataKind.LockRearrangeRow &&
                                                                              entry != ControlDataKind.YcOptionParameterActions &&
                                                                              entry != ControlDataKind.YcPauseParameter &&
                                                                              entry != ControlDataKind.YcFrequencyStitchcam &&
                                                                              entry != ControlDataKind.YcPluckingGroups &&
                                                                              entry != ControlDataKind.YcYarnCarrierSpeedHoldingForce &&
                                                                              entry != ControlDataKind.MachineBedTemperature &&
                                                                              entry != ControlDataKind.NeedleBedDistance &&
                                                                              entry != ControlDataKind.StitchLengthFront &&
                                                                              entry != ControlDataKind.StitchLengthRear &&
                                                                              entry != ControlDataKind.YcLoopingControl).ToArray();

            // Cycle ranges and the knit-in limit must exist before FindFixationLocations and the
            // fixation loop read them.
            GetCycleRanges();
            GetLastFloatAndLockRowIndex();

            // Fills rowsOnBorder, both candidate lists, BorderInfoDict and ycDict from every row
            // of the pattern.
            FindFixationLocations();
            // Only carriers seen in a knitting row have a key; a carrier without an element on
            // either side keeps all its exits as ignored, so they block others but are never
            // counted.
            foreach (var key in BorderInfoDict.Keys)
            {
                if (tableYc[key].BorderFixationRightKnittingElement.IsEmpty &&
                    tableYc[key].BorderFixationLeftKnittingElement.IsEmpty)
                {
                    foreach (var info in BorderInfoDict[key])
                        info.ignore = true;

                    continue;
                }

                // Puts the carrier's exit cursor on its first exit before the forward-only scans
                // start.
                ycDict[key].currentListIndex = 0;

                // Pass 0 resolves the left element and pass 1 the right one; an empty key on one
                // side is skipped.
                for (var leftRight = 0; leftRight < 2; leftRight++)
                {
                    // Get ke keys for left/right
                    var keKay = leftRight < 1 ? tableYc[key].BorderFixationLeftKnittingElement : tableYc[key].BorderFixationRightKnittingElement;

                    if (keKay.IsEmpty)
                        continue;
                    else // If knitting element found search (and localize) is succeded
                    {
                        // The module is stored before the result is checked, so after a wrong
                        // fabric type, which only adds a message, the module is still used.
                        var (getKnitResult, unionKeKeyOrIdInfo, regionizedModule) = GetKnittingElement(keKay);

                        if (leftRight < 1)
                            ycDict[key].regionizedKeLeft = regionizedModule;
                        else
                            ycDict[key].regionizedKeRight = regionizedModule;

                        // Every failure except a wrong fabric type adds a message and leaves Start
                        // at once, so nothing is inserted anywhere and the no-match and no-tile
                        // reports are not produced.
                        switch (getKnitResult)
                        {
                            case GetKnittingElementResult.NotFound:
                                AddMessage(new FIX_KnittingElementNotFoundMessage());
                                return;
                            case GetKnittingElementResult.KeCheckFailed:
                                AddMessage(new FIX_IvalidKnittingElementMessage(unionKeKeyOrIdInfo));
                                invalidModules.Add(unionKeKeyOrIdInfo);
                                return;
                            case GetKnittingElementResult.RegionNotFound:
                                AddMessage(new FIX_RegionNotFoundMessage(unionKeKeyOrIdInfo));
                                return;
                            case GetKnittingElementResult.WrongFabricType:
                                AddMessage(new FIX_WrongFabricTypeMessage(unionKeKeyOrIdInfo));
                                break;
                            case GetKnittingElementResult.LocalizeFailed:
                                AddMessage(new FIX_LocalizingErrorMessage(unionKeKeyOrIdInfo));
                                return;
                            case GetKnittingElementResult.Success:
                                break;
                            case GetKnittingElementResult.SuccessAndLocalized:
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        IRegionizedModuleData module = leftRight < 1
                            ? ycDict[key].regionizedKeLeft
                            : ycDict[key].regionizedKeRight;
                        // Tiles cover all rows of the module and are cached once per key, so
                        // carriers sharing a module share one list.
                        if (module != null && !tileDict.ContainsKey(module.Key))
                            tileDict[module.Key] = module.GetTilesOfKe(0, module.StateData.NrOfRows - 1).ToList();
                    }
                }
            }

            // Begin fixation
            for (var j = 0; j < rowsOnBorder.Count; ++j)
            {
                // A side already flagged for this row was counted by a scan from an earlier border
                // row that ran forward to its insertion row.
                var currentRow = rowsOnBorder[j];

                // Rows up to the last knit-in element row are neither counted nor fixed.
                if (currentRow.row.RowIndex <= lastFloatAndLockRowIndex)
                    continue;

                // Left is handled before right at each row; both sides share the carrier cursors
                // and counters.
                if (!currentRow.alreadyProcessedLeft)
                    FindPositionAndInsertFixation(currentRow, Side.left, j);

                if (!currentRow.alreadyProcessedRight)
                    FindPositionAndInsertFixation(currentRow, Side.right, j);
            }

            // Plating colours are checked once on all inserted rows, after every insertion.
            common.CheckPlatingColors(fixationRows);

            // Groups failed matches by module name in first-seen order and reports each module
            // once with all its queries and positions; entries A:q1, B:q2, A:q3 give one message
            // for A with q1 and q3 and one for B with q2.
            if (noMatchList.Any())
            {
                var patternSet = new HashSet<string>();
                var regionList = new List<string>();
                foreach (var curSearchData in noMatchList)
                {
                    if (patternSet.Contains(curSearchData.moduleName))
                        continue;
                    patternSet.Add(curSearchData.moduleName);
                    regionList.Clear();
                    foreach (var searchData in noMatchList)
                    {
                        if (curSearchData.moduleName != searchData.moduleName)
                            continue;
                        regionList.Add(searchData.searchQuery);
                    }
                    if (regionList.Any())
                        AddMessage(new FIX_NoMatchingRowsMessage(curSearchData.moduleName, State, regionList, notMatchedPinPositions[curSearchData.moduleName]));
                }
            }

            // Same grouping for modules that had no tile for the needed border side.
            if (noTileList.Any())
            {
                var patternSet = new HashSet<string>();
                var regionList = new List<string>();
                foreach (var curSearchData in noTileList)
                {
                    if (patternSet.Contains(curSearchData.moduleName))
                        continue;
                    patternSet.Add(curSearchData.moduleName);
                    regionList.Clear();
                    foreach (var searchData in noTileList)
                    {
                        if (curSearchData.moduleName != searchData.moduleName)
                            continue;
                        regionList.Add(searchData.searchQuery);
                    }
                    if (regionList.Any())
                        AddMessage(new FIX_NoTileFoundMessage(curSearchData.moduleName, State, regionList, noTilePinPositions[curSearchData.moduleName]));
                }
            }
        }

        /// <summary>
        /// Counts one more border row for every carrier waiting outside on this side of the row
        /// and, when one is due, inserts a fixation at a nearby candidate row. listIndex is the
        /// row's position in rowsOnBorder and is used to walk forward to the chosen row.
        /// </summary>
        private void FindPositionAndInsertFixation(RowOnBorder rowOnBorder, Side side, int listIndex)
        {
            // Null means the stroke does not touch this side's span edge, so there is nothing to
            // count.
            var outsideShapeSpan = GetOutsideShapeSpan(rowOnBorder, side);
            if (outsideShapeSpan == null)
                return;

            GetAllYcOutsideBorder(rowOnBorder, side, outsideShapeSpan);

            if (currentlyOutsideBorder.Count == 0)
                return;

            // The smallest distance among the waiting carriers limits how far away a short-stroke
            // candidate may be before optimized strokes are searched again.
            var minFixationDist = int.MaxValue;
            var anyForcedInsertions = false;
            foreach (var ycValue in currentlyOutsideBorder)
            {
                // The count rises for every waiting carrier, also when no fixation follows, for
                // example on a locked row.
                ycValue.bi.rowCount++;
                minFixationDist = Math.Min(tableYc[ycValue.colorId].BorderFixationDistance, minFixationDist);
                anyForcedInsertions |= ycValue.bi.forceFixation;
            }

            FindNextInsertionPosition(minFixationDist, rowOnBorder, side, outsideShapeSpan, anyForcedInsertions, out var insertPos);

            if (insertPos == null)
                return;

            // Update rowCount for bis between current and insertPos
            if (rowOnBorder != insertPos)
            {
                // Each border row after this one up to insertPos whose region on this side
                // overlaps counts once more for the carriers outside there and is flagged so
                // Start's loop skips it; running off the end of the list ends the method without a
                // fixation.
                RowOnBorder currentItem;
                do
                {
                    if (++listIndex >= rowsOnBorder.Count)
                        return;

                    currentItem = rowsOnBorder[listIndex];

                    // Rows whose region on this side does not overlap are passed over without
                    // counting or flagging.
                    var tmpOutsideShapeSpan = GetOutsideShapeSpan(currentItem, side);
                    if (!OutsideShapeSpansOverlap(tmpOutsideShapeSpan, outsideShapeSpan))
                        continue;

                    GetAllYcOutsideBorder(currentItem, side, tmpOutsideShapeSpan);

                    foreach (var ycValue in currentlyOutsideBorder)
                        ycValue.bi.rowCount++;

                    if (side == Side.left)
                        currentItem.alreadyProcessedLeft = true;
                    else
                        currentItem.alreadyProcessedRight = true;
                } while (currentItem != insertPos);
            }

            // Don't match
            if (LockBorderFixationKind.Both == rowOnBorder.isLocked ||
                LockBorderFixationKind.Left == rowOnBorder.isLocked && side == Side.left ||
                LockBorderFixationKind.Right == rowOnBorder.isLocked && Side.right == side) return;

            // From here currentlyOutsideBorder holds the carriers of the last counted row, which
            // is insertPos whenever the walk reached it; the lock checked above belongs to the
            // starting row, not to insertPos.
            ycToFix.Clear();

            foreach (var ycValue in currentlyOutsideBorder)
            {
                // A carrier qualifies only with an element for this side, a count above its
                // distance (7 passes with distance 6, 6 does not), no return within four visual
                // rows of insertPos, and no clamp in the next five rows.
                if (side == Side.left && tableYc[ycValue.colorId].BorderFixationLeftKnittingElement.IsEmpty) continue;
                if (Side.right == side && tableYc[ycValue.colorId].BorderFixationRightKnittingElement.IsEmpty) continue;
                if (ycValue.bi.rowCount <= tableYc[ycValue.colorId].BorderFixationDistance) continue;
                // Example: insertPos at visual row 100 and a return at 102 give 2, so the carrier
                // is skipped; a return at or before row 100 gives zero or less and is skipped as
                // well.
                if (ycValue.bi.rowIn != null && ycValue.bi.rowIn.VisualRowNumber - insertPos.row.VisualRowNumber < 4) continue;
                if (YcClampsSoon(insertPos, ycValue.colorId)) continue;

                ycToFix.Add(ycValue);
            }

            if (ycToFix.Count == 0)
                return;

            // Blocking by other carriers is applied first, then the cycle limit; either step can
            // empty the set, which ends the method.
            RemoveBlockedYc();

            if (ycToFix.Count == 0)
                return;

            RemoveYcBlockedByCycle(insertPos);

            if (ycToFix.Count == 0)
                return;

            InsertFixation(insertPos, side);
        }

        /// <summary>
        /// Looks at up to five rows after the given row, for row 10 rows 11 to 15, and returns true
        /// as soon as one lists the carrier with a standard, dehooking or secure dehooking clamp. A
        /// row listing the carrier with another clamp does not end the search; the end of the
        /// pattern does.
        /// </summary>
        private bool YcClampsSoon(RowOnBorder rowOnBorder, Phx.Components.Data.Key16 colorId)
        {
            var checkRange = 5;
            var i = rowOnBorder.row.RowIndex + 1;
            var foundClamp = false;

            while (!foundClamp && checkRange > 0)
            {
                if (i >= State.NrOfRows)
                    break;

                var ycs = State.GetRowByIndex(i).GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                // Only the first entry with the carrier's key in a row is looked at.
                foreach (var yc in ycs)
                    if (yc.YcColorKey.Key == colorId.Key)
                    {
                        foundClamp = yc.Clamp == ClampInstruction.Standard
                                     || yc.Clamp == ClampInstruction.DehookingFromDX2
                                     || yc.Clamp == ClampInstruction.DehookingFromDX2SlowKnitting
                                     || yc.Clamp == ClampInstruction.DehookingFromDX1
                                     || yc.Clamp == ClampInstruction.SecureDehooking;
                        break;
                    }

                checkRange--;
                i++;
            }

            return foundClamp;
        }

        /// <summary>
        /// Rebuilds both outside sets for one border row and side. For each carrier it moves the
        /// cursor to the first exit whose return is not before this row, and takes that exit when
        /// it happened at a smaller span counter, left through this side, and ran into a region
        /// overlapping the given one.
        /// </summary>
        private void GetAllYcOutsideBorder(RowOnBorder rowOnBorder, Side side, OutsideShapeSpan OutsideShapeSpan)
        {
            currentlyOutsideBorder.Clear();
            currentlyOutsideBorderNotIgnore.Clear();
            foreach (var borderInfoEntry in BorderInfoDict)
            {
                var key = borderInfoEntry.Key;
                if (borderInfoEntry.Value == null || borderInfoEntry.Value.Count == 0)
                    continue;

                var val = ycDict[key];
                BorderInfo bi = null;
                // The cursor only moves forward; since border rows are visited in row order, exits
                // passed once are never looked at again.
                if (val.currentListIndex < borderInfoEntry.Value.Count)
                {
                    bi = borderInfoEntry.Value[val.currentListIndex];

                    if (bi.rowIn != null)
                        while (bi.rowIn.RowNumber < rowOnBorder.row.RowNumber)
                        {
                            if (val.currentListIndex < borderInfoEntry.Value.Count - 1)
                            {
                                val.currentListIndex++;
                                bi = borderInfoEntry.Value[val.currentListIndex];
                                if (bi.rowIn == null)
                                    break;
                            }
                            else
                            {
                                bi = null;
                                break;
                            }
                        }
                }

                if (bi == null) continue;
                // The exit must have a smaller counter than this row; an exit at the same or a
                // later counter is not counted here.
                if (bi.rowOut.rowCounter >= rowOnBorder.rowCounter) continue;
                // The left side needs an exit made right to left, the right side one made left to
                // right.
                if (side == Side.left && bi.rowOut.leftToRight == false ||
                    side == Side.right && bi.rowOut.leftToRight == true)
                {
                    // The exit's Dst region must overlap this row's region on the side; the same
                    // check selects the rows counted by the forward walk in
                    // FindPositionAndInsertFixation.
                    if (!OutsideShapeSpansOverlap(bi.rowOut.OutsideShapeSpanDst, OutsideShapeSpan)) continue;

                    var ycToFix = new YcToFix
                    {
                        colorId = key,
                        bi = bi
                    };

                    currentlyOutsideBorderNotIgnore.Add(ycToFix);
                    // An exit is not counted at the row where the carrier comes back in from this
                    // same side; other rows, or a return from the other side, still count.
                    if (bi.rowIn == null || bi.rowIn.RowNumber != rowOnBorder.row.RowNumber ||
                        (IsDirectionLeftToRight(bi.rowIn) && side != Side.left) ||
                        (!IsDirectionLeftToRight(bi.rowIn) && side != Side.right))
                    {
                        if (!bi.ignore) currentlyOutsideBorder.Add(ycToFix);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the insertion row in up to three passes. First, an optimized stroke within 5
        /// counter steps, 2 when any carrier is forced, with free systems and a matching Dst
        /// region. Second, a short stroke within 50 steps starting from this region. Third, when
        /// nothing was found or the row found is more than half the smallest distance away,
        /// optimized strokes again without the free-system test, within 5 steps or 50 when forced.
        /// A second-pass result stays when the third finds nothing.
        /// </summary>
        private void FindNextInsertionPosition(
            int minFixationDist,
            RowOnBorder rowOnBorder,
            Side side,
            OutsideShapeSpan currentOutsideShapeBorder,
            bool anyForcedInsertions,
            out RowOnBorder insertPos)
        {
            insertPos = null;
            for (var j = optimizedStrokesSearch; j < optimizedStrokesLocations.Count; ++j)
            {
                var m = optimizedStrokesLocations[j];
                if (m.rowCounter < rowOnBorder.rowCounter) continue;
                if (!m.freeSystemsAvailable) continue;
                // The first candidate past the window ends the pass; entries further down the list
                // are not checked.
                if (m.rowCounter - rowOnBorder.rowCounter > (anyForcedInsertions ? 2 : 5)) break;

                // The left side wants a stroke ending on the left, that is running right to left,
                // whose Dst overlaps the current region; the right side the mirror case.
                if (side == Side.left && m.leftToRight == false ||
                    side == Side.right && m.leftToRight == true)
                    if (OutsideShapeSpansOverlap(currentOutsideShapeBorder, m.OutsideShapeSpanDst))
                    {
                        insertPos = m;
                        break;
                    }
            }

            if (insertPos == null)
            {
                for (var j = shortStrokesSearch; j < shortStrokesLocations.Count; ++j)
                {
                    var m = shortStrokesLocations[j];
                    if (m.rowCounter < rowOnBorder.rowCounter) continue;
                    // Unlike the optimized passes, a short stroke beyond 50 steps is skipped
                    // rather than ending the pass.
                    if (m.rowCounter - rowOnBorder.rowCounter > 50) continue;

                    // Here the stroke must start from this side, left to right for the left side,
                    // and is matched on its Src region.
                    if (side == Side.left && m.leftToRight == true ||
                        side == Side.right && m.leftToRight == false)
                        if (OutsideShapeSpansOverlap(currentOutsideShapeBorder, m.OutsideShapeSpanSrc))
                        {
                            insertPos = m;
                            break;
                        }
                }
            }

            // Example: smallest distance 20 gives a limit of 10 by integer division; a short
            // stroke 12 steps ahead triggers the third pass, one 8 steps ahead is kept.
            if (insertPos == null || insertPos.rowCounter - rowOnBorder.rowCounter > minFixationDist / 2)
            {
                for (var j = optimizedStrokesSearch; j < optimizedStrokesLocations.Count; ++j)
                {
                    var m = optimizedStrokesLocations[j];

                    if (m.rowCounter < rowOnBorder.rowCounter)
                        continue;

                    if (m.rowCounter - rowOnBorder.rowCounter > (anyForcedInsertions ? 50 : 5))
                        break;

                    if (side == Side.left && m.leftToRight == false ||
                        side == Side.right && m.leftToRight == true)
                        if (OutsideShapeSpansOverlap(currentOutsideShapeBorder, m.OutsideShapeSpanDst))
                        {
                            insertPos = m;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Maps a side to Src or Dst by stroke direction: a left-to-right stroke comes from the
        /// left region and runs into the right one, a right-to-left stroke the reverse. The result
        /// is null when the stroke does not touch that edge.
        /// </summary>
        private static OutsideShapeSpan GetOutsideShapeSpan(RowOnBorder rowOnBorder, Side side)
        {
            OutsideShapeSpan outsideShapeSpan;
            if (rowOnBorder.leftToRight)
                outsideShapeSpan = side == Side.left ? rowOnBorder.OutsideShapeSpanSrc : rowOnBorder.OutsideShapeSpanDst;
            else
                outsideShapeSpan = side == Side.left ? rowOnBorder.OutsideShapeSpanDst : rowOnBorder.OutsideShapeSpanSrc;

            return outsideShapeSpan;
        }

        /// <summary>
        /// Drops carriers whose fixation distance exceeds the shortest cycle covering the insertion
        /// row; distance 10 in a 6-row cycle is dropped, and rows outside any cycle carry
        /// int.MaxValue and drop nothing.
        /// </summary>
        private void RemoveYcBlockedByCycle(RowOnBorder insertPos)
        {
            foreach (var ycValue in ycToFix.ToList())
                if (tableYc[ycValue.colorId].BorderFixationDistance > insertPos.minCycleRange)
                    ycToFix.Remove(ycValue);
        }

        /// <summary>
        /// Each exit in the full outside set, ignored or not, removes candidates on the same track
        /// with the same exit direction whose base position is larger for left-to-right exits or
        /// smaller for right-to-left ones. Example: track 1, A at base 3 and B at 5, both left to
        /// right: B is removed and A stays.
        /// </summary>
        private void RemoveBlockedYc()
        {
            foreach (var ycValue in currentlyOutsideBorderNotIgnore)
                foreach (var ycValueTmp in ycToFix.ToList())
                {
                    if (ycValue == ycValueTmp) continue;
                    if (tableYc[ycValue.colorId].Track != tableYc[ycValueTmp.colorId].Track) continue;
                    if (ycValue.bi.rowOut.leftToRight != ycValueTmp.bi.rowOut.leftToRight) continue;

                    if (ycValue.bi.rowOut.leftToRight)
                    {
                        if (tableYc[ycValue.colorId].BasePosition < tableYc[ycValueTmp.colorId].BasePosition)
                            ycToFix.Remove(ycValueTmp);
                    }
                    else if (tableYc[ycValue.colorId].BasePosition > tableYc[ycValueTmp.colorId].BasePosition)
                    {
                        ycToFix.Remove(ycValueTmp);
                    }
                }
        }

        /// <summary>
        /// Reads the row's carriage direction and lets the shared methods decide whether it runs
        /// left to right.
        /// </summary>
        public bool IsDirectionLeftToRight(IRowData row)
        {
            var directionIstruction = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            return sharedMethods.IsDirectionLeftToRight(directionIstruction.CarriageDirectionInstruction);
        }

        /// <summary>
        /// One pass over all rows that turns each regular knitting row into border rows, carrier
        /// exits and insertion candidates. For every inside span it updates the span counter and
        /// checks each carrier placed in the span: a stroke starting on the span's first needle in
        /// its direction marks an entry edge, one ending on its last needle an exit edge with a new
        /// BorderInfo, and the carrier's open exit gets this row as its return.
        /// </summary>
        private void FindFixationLocations()
        {
            // Strokes in the current direction: before the end-of-row update it holds the current
            // run length, or on a direction change the length of the run before; skipped rows
            // reset it to 0 and a direction change sets it to 1 afterwards.
            var forceFixation = 0;
            CarriageDirection? lastStrokeDirection = null;
            var optimizedStrokesLocationsTmp = new List<RowOnBorder>();
            var shortStrokesLocationsTmp = new List<RowOnBorder>();

            for (var i = 0; i < State.NrOfRows; i++)
            {
                var row = State.GetRowByIndex(i);
                var yc = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                var directionIstruction = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                var isLeftToRight = sharedMethods.IsDirectionLeftToRight(directionIstruction.CarriageDirectionInstruction);

                // Is Regular knitting row?
                if (row.IsTransferRow || row.IsCastOffRow || directionIstruction.CarriageDirectionInstruction == null || sharedMethods.IsVerticalDirection(directionIstruction.CarriageDirectionInstruction) == true)
                {
                    forceFixation = 0;
                    continue;
                }

                optimizedStrokesLocationsTmp.Clear();
                shortStrokesLocationsTmp.Clear();

                // The first knitting row compares its direction with itself and counts as no
                // change; lastStrokeDirection is kept across skipped rows.
                var isCapture = (lastStrokeDirection != null ? sharedMethods.IsDirectionLeftToRight(lastStrokeDirection) : isLeftToRight) != isLeftToRight;

                if (isCapture == false)
                    forceFixation++;

                // Counts this row and the following rows with the same direction up to the first
                // row without one, by direction alone; three left-to-right rows in a row give 3 at
                // the first of them.
                var numberOfRows = 1;
                for (var j = i + 1; j < State.NrOfRows; j++)
                {
                    var directionIstructionTmp = State.GetRowByIndex(j).GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                    if (directionIstructionTmp.CarriageDirectionInstruction == null ||
                        sharedMethods.IsDirectionLeftToRight(directionIstructionTmp.CarriageDirectionInstruction) !=
                        isLeftToRight)
                        break;

                    numberOfRows += 1;
                }

                // Stays int.MaxValue when no cycle range contains the row.
                var minCycleRange = int.MaxValue;
                foreach (var cr in cycleRanges)
                {
                    if (i < cr.fromRow.RowIndex || i > cr.toRow.RowIndex)
                        continue;

                    // The shortest cycle covering the row is used. Its length in rows is stored.
                    minCycleRange = Math.Min(minCycleRange, cr.toRow.RowIndex - cr.fromRow.RowIndex + 1);
                }

                var insideShapeSpans = row.GetInsideShapeSpans().ToArray();

                // Each previous span passes its counter to every current span it overlaps, keeping
                // the maximum when several feed one span, so spans at 3 and 5 rows merging give 5.
                // Spans sharing fewer than two needles do not count as overlapping.
                spanRowCountListTmp.Clear();
                foreach (var src in spanRowCountList)
                {
                    foreach (var rowInsideShapeSpan in insideShapeSpans)
                    {
                        if (!SpansOverlap(src.insideShapeSpan, rowInsideShapeSpan)) continue;

                        var found = false;

                        foreach (var dst in spanRowCountListTmp)
                            if (dst.insideShapeSpan == rowInsideShapeSpan)
                            {
                                dst.rowCountWithoutTransfer = Math.Max(src.rowCountWithoutTransfer, dst.rowCountWithoutTransfer);
                                found = true;
                                break;
                            }

                        if (found)
                            continue;

                        var newSpan = new SpanRowCount();
                        newSpan.insideShapeSpan = rowInsideShapeSpan;
                        newSpan.rowCountWithoutTransfer = src.rowCountWithoutTransfer;
                        spanRowCountListTmp.Add(newSpan);
                    }
                }

                // Current spans that no previous span overlapped start at 0.
                foreach (var rowInsideShapeSpan in insideShapeSpans)
                {
                    var found = false;

                    foreach (var dst in spanRowCountListTmp)
                        if (dst.insideShapeSpan == rowInsideShapeSpan)
                        {
                            found = true;
                            break;
                        }

                    if (found)
                        continue;

                    var newSpan = new SpanRowCount();
                    newSpan.insideShapeSpan = rowInsideShapeSpan;
                    newSpan.rowCountWithoutTransfer = 0;
                    spanRowCountListTmp.Add(newSpan);
                }

                // From here the list holds exactly the current row's spans.
                spanRowCountList.Clear();
                spanRowCountList.AddRange(spanRowCountListTmp);

                // Rows without lock data count as unlocked; a LockUntilEnd rearrange lock locks
                // both sides, and with Both none of the row's candidates is kept.
                var lockBorderFixation = row.GetOrDefault<IControlDataLockBorderFixation>(ControlDataKind.LockBorderFixation)?.Lock ?? LockBorderFixationKind.None;

                if (row.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction == LockInstructionKind.LockUntilEnd)
                    lockBorderFixation = LockBorderFixationKind.Both;

                for (var k = 0; k < insideShapeSpans.Length; k++)
                {
                    // Pre-increment, so the first knitting row of a new span gets counter 1.
                    var rowCountWithoutTransfer = -1;
                    foreach (var span in spanRowCountList)
                        if (span.insideShapeSpan == insideShapeSpans[k])
                        {
                            rowCountWithoutTransfer = ++span.rowCountWithoutTransfer;
                            break;
                        }

                    // Record per span whether a border row at its left or right edge is already
                    // listed, so several carriers on one edge give one listed border row.
                    var left = false;
                    var right = false;
                    foreach (var entry in yc)
                    {
                        var ycColorKey = entry.YcColorKey;

                        // Every carrier of a knitting row gets dictionary entries, even when it
                        // touches no span.
                        if (!ycDict.ContainsKey(ycColorKey))
                            ycDict[ycColorKey] = new YcSpecificData();

                        if (!BorderInfoDict.ContainsKey(ycColorKey))
                            BorderInfoDict[ycColorKey] = new List<BorderInfo>();

                        // Carriers with one of these border positions or clamp instructions skip
                        // the position test below and produce ignored exits.
                        var ignoreBordeposition = entry.BorderPos == IControlDataEnums.YCBorderPos.BeforeRightFromStartMachine ||
                            entry.BorderPos == IControlDataEnums.YCBorderPos.BeforeLeftFromStartMachine ||
                            entry.BorderPos == IControlDataEnums.YCBorderPos.InRightBorder ||
                            entry.Clamp == ClampInstruction.Standard ||
                            entry.Clamp == ClampInstruction.DehookingFromDX2 ||
                            entry.Clamp == ClampInstruction.DehookingFromDX2SlowKnitting ||
                            entry.Clamp == ClampInstruction.DehookingFromDX1 ||
                            entry.Clamp == ClampInstruction.SecureDehooking;

                        var spanStart = insideShapeSpans[k].Start;
                        var spanEnd = insideShapeSpans[k].Start + insideShapeSpans[k].Count - 1;

                        // Otherwise a carrier belongs to this span only when its left needle lies
                        // in it, in both directions.
                        if (!ignoreBordeposition &&
                            (entry.ColorPosLeftNeedle < spanStart || entry.ColorPosLeftNeedle > spanEnd))
                            continue;

                        // The carrier's exit still waiting for a return gets this row as rowIn,
                        // before any new exit from this row is appended.
                        var lastBorderInfo = BorderInfoDict[ycColorKey].LastOrDefault();
                        if (lastBorderInfo != null && lastBorderInfo.rowIn == null)
                            lastBorderInfo.rowIn = row;

                        RowOnBorder rowOnBorder = null;

                        // A left-to-right stroke enters at the span's left edge and leaves at its
                        // right edge.
                        if (isLeftToRight)
                        {
                            var colorPosLeft = entry.ColorPosLeftNeedle;
                            var colorPosRight = entry.ColorPosRightNeedle;

                            // Entry edge: only the first carrier starting on the span start
                            // creates the border row. Its Src is the gap after the previous span,
                            // or the leftmost flag for the first span; spans 10–49 and 60–99 give
                            // the second span a Src of 50–59.
                            if (colorPosLeft == spanStart && !left)
                            {
                                rowOnBorder = new RowOnBorder();

                                rowOnBorder.OutsideShapeSpanSrc = new OutsideShapeSpan();

                                rowOnBorder.insideShapeSpan.Start = insideShapeSpans[k].Start;
                                rowOnBorder.insideShapeSpan.Count = insideShapeSpans[k].Count;

                                if (k == 0)
                                    rowOnBorder.OutsideShapeSpanSrc.onLeftmostBorder = true;
                                else
                                {
                                    var endLastSpan = insideShapeSpans[k - 1].Start + insideShapeSpans[k - 1].Count - 1;
                                    rowOnBorder.OutsideShapeSpanSrc.span.Start = endLastSpan + 1;
                                    rowOnBorder.OutsideShapeSpanSrc.span.Count = spanStart - endLastSpan - 1;
                                    rowOnBorder.OutsideShapeSpanSrc.onLeftmostBorder = false;
                                }

                                rowOnBorder.rowCounter = rowCountWithoutTransfer;
                                rowOnBorder.row = row;
                                rowOnBorder.leftToRight = true;
                                rowOnBorder.minCycleRange = minCycleRange;
                                rowOnBorder.isLocked = lockBorderFixation;
                                rowsOnBorder.Add(rowOnBorder);
                                left = true;
                                // Short-stroke test: the latest right-to-left border row whose Dst
                                // overlaps this Src decides. It must sit exactly one counter step
                                // earlier, and the row is added unless a short candidate of this
                                // row already has an overlapping region; the new row itself is
                                // passed over since it has no Dst yet.
                                for (var jj = rowsOnBorder.Count - 1; jj >= 0; --jj)
                                {
                                    if (rowsOnBorder[jj].OutsideShapeSpanDst == null || !OutsideShapeSpansOverlap(rowsOnBorder[jj].OutsideShapeSpanDst, rowOnBorder.OutsideShapeSpanSrc) || rowsOnBorder[jj].leftToRight)
                                        continue;

                                    if (rowCountWithoutTransfer - rowsOnBorder[jj].rowCounter != 1)
                                        break;

                                    var found = false;
                                    foreach (var t in shortStrokesLocationsTmp)
                                        if (OutsideShapeSpansOverlap(rowOnBorder.OutsideShapeSpanSrc, t.OutsideShapeSpanSrc) && t.leftToRight == rowOnBorder.leftToRight)
                                            found = true;

                                    if (found)
                                        break;

                                    shortStrokesLocationsTmp.Add(rowOnBorder);
                                    break;
                                }
                            }

                            // Exit edge: reuses the row made above when the same carrier also
                            // started on the span start. Every carrier ending here gets a
                            // BorderInfo, but only the first carrier's row is added to
                            // rowsOnBorder.
                            if (colorPosRight == spanEnd)
                            {
                                var addRowOnBorder = false;
                                if (rowOnBorder == null)
                                {
                                    rowOnBorder = new RowOnBorder();
                                    rowOnBorder.insideShapeSpan.Start = insideShapeSpans[k].Start;
                                    rowOnBorder.insideShapeSpan.Count = insideShapeSpans[k].Count;
                                    addRowOnBorder = true;
                                }

                                rowOnBorder.OutsideShapeSpanDst = new OutsideShapeSpan();

                                // Dst is the gap up to the next span, or the rightmost flag for
                                // the last span; spans 10–49 and 60–99 give the first span a Dst
                                // of 50–59.
                                if (k == insideShapeSpans.Length - 1)
                                    rowOnBorder.OutsideShapeSpanDst.onRightmostBorder = true;
                                else
                                {
                                    rowOnBorder.OutsideShapeSpanDst.span.Start = spanEnd + 1;
                                    rowOnBorder.OutsideShapeSpanDst.span.Count = insideShapeSpans[k + 1].Start - spanEnd - 1;
                                    rowOnBorder.OutsideShapeSpanDst.onRightmostBorder = false;
                                }

                                // These values are assigned for every exiting carrier, so a reused
                                // row gets the same numbers again.
                                rowOnBorder.rowCounter = rowCountWithoutTransfer;
                                rowOnBorder.row = row;
                                rowOnBorder.leftToRight = true;
                                rowOnBorder.minCycleRange = minCycleRange;
                                rowOnBorder.isLocked = lockBorderFixation;

                                if (!right)
                                {
                                    right = true;

                                    if (addRowOnBorder)
                                        rowsOnBorder.Add(rowOnBorder);

                                    // Optimized-stroke test: the latest right-to-left border row
                                    // whose Src overlaps this Dst must sit exactly one counter
                                    // step earlier.
                                    for (var jj = rowsOnBorder.Count - 1; jj >= 0; --jj)
                                    {
                                        if (rowsOnBorder[jj].OutsideShapeSpanSrc == null || !OutsideShapeSpansOverlap(rowsOnBorder[jj].OutsideShapeSpanSrc, rowOnBorder.OutsideShapeSpanDst) || rowsOnBorder[jj].leftToRight)
                                            continue;

                                        if (rowCountWithoutTransfer - rowsOnBorder[jj].rowCounter != 1)
                                            break;

                                        // With two systems, strictly alternating rows give 1 and 1
                                        // and have free systems; a row after a two-stroke run, or
                                        // followed by another row in its direction, does not.
                                        rowOnBorder.freeSystemsAvailable = (forceFixation < mcAttrib.System.SysCount && numberOfRows < mcAttrib.System.SysCount);

                                        var found = false;
                                        foreach (var t in optimizedStrokesLocationsTmp)
                                            if (OutsideShapeSpansOverlap(rowOnBorder.OutsideShapeSpanDst, t.OutsideShapeSpanDst) && t.leftToRight == rowOnBorder.leftToRight)
                                                found = true;

                                        if (found)
                                            break;

                                        optimizedStrokesLocationsTmp.Add(rowOnBorder);
                                        break;
                                    }
                                }

                                // The exit is stored with a null return and the ignore flag from
                                // the position test.
                                var bi = new BorderInfo
                                {
                                    rowOut = rowOnBorder,
                                    rowIn = null,
                                    ignore = ignoreBordeposition,
                                    controlData = entry
                                };

                                BorderInfoDict[ycColorKey].Add(bi);
                            }
                        }
                        else
                        {
                            // Right-to-left strokes mirror the case above: colorPosLeft holds the
                            // carrier's right needle, the stroke enters at the span end and leaves
                            // at its start.
                            var colorPosLeft = entry.ColorPosRightNeedle;
                            var colorPosRight = entry.ColorPosLeftNeedle;

                            if (colorPosLeft == spanEnd && !right)
                            {
                                rowOnBorder = new RowOnBorder();

                                rowOnBorder.OutsideShapeSpanSrc = new OutsideShapeSpan();

                                rowOnBorder.insideShapeSpan.Start = insideShapeSpans[k].Start;
                                rowOnBorder.insideShapeSpan.Count = insideShapeSpans[k].Count;

                                // Src is the gap before the next span, or the rightmost flag for
                                // the last span.
                                if (k == insideShapeSpans.Length - 1)
                                    rowOnBorder.OutsideShapeSpanSrc.onRightmostBorder = true;
                                else
                                {
                                    rowOnBorder.OutsideShapeSpanSrc.span.Start = spanEnd + 1;
                                    rowOnBorder.OutsideShapeSpanSrc.span.Count = insideShapeSpans[k + 1].Start - spanEnd - 1;
                                    rowOnBorder.OutsideShapeSpanSrc.onRightmostBorder = false;
                                }

                                rowOnBorder.rowCounter = rowCountWithoutTransfer;
                                rowOnBorder.row = row;
                                rowOnBorder.leftToRight = false;
                                rowOnBorder.minCycleRange = minCycleRange;
                                rowOnBorder.isLocked = lockBorderFixation;
                                rowsOnBorder.Add(rowOnBorder);
                                right = true;
                                // Short-stroke test mirrored: the latest left-to-right border row
                                // whose Dst overlaps this Src must be one counter step earlier.
                                for (var jj = rowsOnBorder.Count - 1; jj >= 0; --jj)
                                {
                                    if (rowsOnBorder[jj].OutsideShapeSpanDst == null || !OutsideShapeSpansOverlap(rowsOnBorder[jj].OutsideShapeSpanDst, rowOnBorder.OutsideShapeSpanSrc) || !rowsOnBorder[jj].leftToRight)
                                        continue;

                                    if (rowCountWithoutTransfer - rowsOnBorder[jj].rowCounter != 1)
                                        break;

                                    var found = false;
                                    foreach (var t in shortStrokesLocationsTmp)
                                        if (OutsideShapeSpansOverlap(rowOnBorder.OutsideShapeSpanSrc, t.OutsideShapeSpanSrc) && t.leftToRight == rowOnBorder.leftToRight)
                                            found = true;

                                    if (found)
                                        break;

                                    shortStrokesLocationsTmp.Add(rowOnBorder);
                                    break;
                                }
                            }

                            if (colorPosRight == spanStart)
                            {
                                var addRowOnBorder = false;
                                if (rowOnBorder == null)
                                {
                                    rowOnBorder = new RowOnBorder();
                                    rowOnBorder.insideShapeSpan.Start = insideShapeSpans[k].Start;
                                    rowOnBorder.insideShapeSpan.Count = insideShapeSpans[k].Count;
                                    addRowOnBorder = true;
                                }

                                rowOnBorder.OutsideShapeSpanDst = new OutsideShapeSpan();

                                // Dst is the gap after the previous span, or the leftmost flag for
                                // the first span.
                                if (k == 0)
                                    rowOnBorder.OutsideShapeSpanDst.onLeftmostBorder = true;
                                else
                                {
                                    var endLastSpan = insideShapeSpans[k - 1].Start + insideShapeSpans[k - 1].Count - 1;
                                    rowOnBorder.OutsideShapeSpanDst.span.Start = endLastSpan + 1;
                                    rowOnBorder.OutsideShapeSpanDst.span.Count = spanStart - endLastSpan - 1;
                                    rowOnBorder.OutsideShapeSpanDst.onLeftmostBorder = false;
                                }

                                rowOnBorder.rowCounter = rowCountWithoutTransfer;
                                rowOnBorder.row = row;
                                rowOnBorder.leftToRight = false;
                                rowOnBorder.minCycleRange = minCycleRange;
                                rowOnBorder.isLocked = lockBorderFixation;

                                if (!left)
                                {
                                    left = true;

                                    if (addRowOnBorder)
                                        rowsOnBorder.Add(rowOnBorder);

                                    // Optimized-stroke test mirrored: the latest left-to-right
                                    // border row whose Src overlaps this Dst must be one counter
                                    // step earlier.
                                    for (var jj = rowsOnBorder.Count - 1; jj >= 0; --jj)
                                    {
                                        if (rowsOnBorder[jj].OutsideShapeSpanSrc == null || !OutsideShapeSpansOverlap(rowsOnBorder[jj].OutsideShapeSpanSrc, rowOnBorder.OutsideShapeSpanDst) || !rowsOnBorder[jj].leftToRight)
                                            continue;

                                        if (rowCountWithoutTransfer - rowsOnBorder[jj].rowCounter != 1)
                                            break;

                                        rowOnBorder.freeSystemsAvailable = (forceFixation < mcAttrib.System.SysCount && numberOfRows < mcAttrib.System.SysCount);

                                        var found = false;
                                        foreach (var t in optimizedStrokesLocationsTmp)
                                            if (OutsideShapeSpansOverlap(rowOnBorder.OutsideShapeSpanDst, t.OutsideShapeSpanDst) && t.leftToRight == rowOnBorder.leftToRight)
                                                found = true;

                                        if (found)
                                            break;

                                        optimizedStrokesLocationsTmp.Add(rowOnBorder);
                                        break;
                                    }
                                }

                                var bi = new BorderInfo
                                {
                                    rowOut = rowOnBorder,
                                    rowIn = null,
                                    ignore = ignoreBordeposition,
                                    controlData = entry
                                };

                                BorderInfoDict[ycColorKey].Add(bi);
                            }
                        }
                    }
                }

                // Stored for every knitting row, also when no border row came from it; a direction
                // change sets the stroke run to 1 for the next row.
                lastStrokeDirection = directionIstruction.CarriageDirectionInstruction;
                if (isCapture)
                    forceFixation = 1;

                // A row locked on both sides adds no candidates; otherwise left-to-right
                // candidates under a Left lock and right-to-left ones under a Right lock are
                // dropped, and the rest are appended in row order.
                if (lockBorderFixation != LockBorderFixationKind.Both)
                {
                    optimizedStrokesLocationsTmp.RemoveAll(location => location.leftToRight && LockBorderFixationKind.Left == location.isLocked || !location.leftToRight && LockBorderFixationKind.Right == location.isLocked);
                    shortStrokesLocationsTmp.RemoveAll(location => location.leftToRight && LockBorderFixationKind.Left == location.isLocked || !location.leftToRight && LockBorderFixationKind.Right == location.isLocked);

                    optimizedStrokesLocations.AddRange(optimizedStrokesLocationsTmp);
                    shortStrokesLocations.AddRange(shortStrokesLocationsTmp);
                }
            }
        }

        /// <summary>
        /// Decided by span1's flags: a leftmost span1 matches only a leftmost span2, a rightmost
        /// span1 only a rightmost span2, and otherwise the gaps' needle ranges are compared. A null
        /// on either side never overlaps.
        /// </summary>
        private static bool OutsideShapeSpansOverlap(OutsideShapeSpan span1, OutsideShapeSpan span2)
        {
            if (span1 == null || span2 == null)
                return false;
            return span1.onLeftmostBorder ? span2.onLeftmostBorder : span1.onRightmostBorder ? span2.onRightmostBorder : SpansOverlap(span1.span, span2.span);
        }

        /// <summary>
        /// Ranges with inclusive ends overlap only when they share at least two needles: 10–19 and
        /// 15–30 give 15 &lt; 19, true; 10–19 and 19–30 give 19 &lt; 19, false.
        /// </summary>
        private static bool SpansOverlap(PhxSpan<int> span1, PhxSpan<int> span2)
        {
            var end1 = span1.Start + span1.Count - 1;
            var end2 = span2.Start + span2.Count - 1;
            var begin = Math.Max(span1.Start, span2.Start);
            var end = Math.Min(end1, end2);
            return begin < end;
        }

        /// <summary>
        /// Writes one fixation for the carriers left in ycToFix: picks the base row and the edge
        /// needle, the side's element tile, the carriers and their order, matches the tile at the
        /// first occupied needle, inserts or reuses two rows per carrier after the base row and
        /// fills them. A missing tile or marker row records the location and restarts the module's
        /// carriers.
        /// </summary>
        private void InsertFixation(RowOnBorder insertPos, Side side)
        {
            // Needle allocation is brought up to date from the previous base row to the insertion
            // row before FindFirstOccupiedNeedle reads it.
            allocCalc.Calculate(State, mcAttrib.NeedleBed.Count > 2, mcAttrib.NeedleBed.IsAdditionalBedDivisible, false,
                baseRowForNeedleAllocation.RowIndex, insertPos.row.RowIndex);

            // The base row is the row before the insertion row; transfer rows carrying the plating
            // confirm action are stepped over backwards, while the first transfer row without it
            // stays the base row.
            var baseRowIndex = insertPos.row.RowIndex - 1;
            var baseRow = State.GetRowByIndex(baseRowIndex);

            while (baseRow.IsTransferRow)
            {
                var actionF = baseRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var actionR = baseRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                if (!((IEnumerable<NeedleActionId>)actionF.Occurrences).Union((IEnumerable<NeedleActionId>)actionR.Occurrences).Any(tmpNa => tmpNa == NeedleActionId.PlatingBC1234_ConfirmSettingAndKnitting))
                    break;

                baseRowIndex--;
                baseRow = State.GetRowByIndex(baseRowIndex);
            }

            baseRowForNeedleAllocation = baseRow;

            var tablePlatingYc = Order.TablePlatingYarnCarrier;
            // Forced carriers come first, then those with the most counted rows.
            var listSortedByIndex = ycToFix
                .OrderByDescending(x => x.bi.forceFixation)
                .ThenByDescending(y => y.bi.rowCount).ToList();

            // Carriers on the same track with the same exit direction are then put in ascending
            // base position for left-to-right exits and descending for right-to-left ones by
            // swapping pairs. Each position's entry is flagged forced when visited, before its
            // swaps; carriers that get rows are cleared at the end, the others stay flagged.
            for (var i = 0; i < listSortedByIndex.Count; i++)
            {
                listSortedByIndex[i].bi.forceFixation = true;
                for (var j = i + 1; j < listSortedByIndex.Count; j++)
                {
                    if (tableYc[listSortedByIndex[i].colorId].Track != tableYc[listSortedByIndex[j].colorId].Track)
                        continue;

                    if (listSortedByIndex[i].bi.rowOut.leftToRight != listSortedByIndex[j].bi.rowOut.leftToRight)
                        continue;

                    if (listSortedByIndex[i].bi.rowOut.leftToRight)
                    {
                        if (tableYc[listSortedByIndex[i].colorId].BasePosition > tableYc[listSortedByIndex[j].colorId].BasePosition)
                        {
                            var swap = new YcToFix { bi = listSortedByIndex[i].bi, colorId = listSortedByIndex[i].colorId };
                            listSortedByIndex[i] = listSortedByIndex[j];
                            listSortedByIndex[j] = swap;
                        }
                    }
                    else
                    {
                        if (tableYc[listSortedByIndex[i].colorId].BasePosition < tableYc[listSortedByIndex[j].colorId].BasePosition)
                        {
                            var swap = new YcToFix { bi = listSortedByIndex[i].bi, colorId = listSortedByIndex[i].colorId };
                            listSortedByIndex[i] = listSortedByIndex[j];
                            listSortedByIndex[j] = swap;
                        }
                    }
                }
            }

            // The fixation goes at the span edge next to the first carrier's exit region: the
            // first span's start for the leftmost region, the last span's end for the rightmost,
            // and for a gap the span before it on a left-to-right exit or after it otherwise.
            var insideShapeSpans = baseRow.GetInsideShapeSpans().ToArray();

            var insertForTrackNeedle = -1;
            var outsideShapeSpan = listSortedByIndex[0].bi.rowOut.OutsideShapeSpanDst;

            var insideShapeSpan = insideShapeSpans[0];

            var ycOnRightBorder = listSortedByIndex[0].bi.rowOut.leftToRight;
            if (outsideShapeSpan.onLeftmostBorder)
            {
                insertForTrackNeedle = insideShapeSpans[0].Start;
                insideShapeSpan = insideShapeSpans[0];
            }
            else if (outsideShapeSpan.onRightmostBorder)
            {
                insertForTrackNeedle = insideShapeSpans[insideShapeSpans.Length - 1].Start + insideShapeSpans[insideShapeSpans.Length - 1].Count - 1;
                insideShapeSpan = insideShapeSpans[insideShapeSpans.Length - 1];
            }
            else
            {
                // Example: spans 10–49 and 60–99 leave the gap 50–59; a left-to-right exit into it
                // gives needle 49 and span 10–49, a right-to-left one needle 60 and span 60–99.
                for (var i = 0; i < insideShapeSpans.Length - 1; i++)
                {
                    var space = new PhxSpan<int>();
                    space.Start = insideShapeSpans[i].Start + insideShapeSpans[i].Count;
                    space.Count = insideShapeSpans[i + 1].Start - space.Start;
                    if (SpansOverlap(space, outsideShapeSpan.span))
                    {
                        if (ycOnRightBorder)
                        {
                            insertForTrackNeedle = insideShapeSpans[i].Start + insideShapeSpans[i].Count - 1;
                            insideShapeSpan = insideShapeSpans[i];
                        }
                        else
                        {
                            insertForTrackNeedle = insideShapeSpans[i + 1].Start;
                            insideShapeSpan = insideShapeSpans[i + 1];
                        }
                    }
                }
            }

            var colorId = listSortedByIndex[0].colorId;

            // The module is the first carrier's element for the processed side; its tile must
            // carry the side attribute of the border the carrier is on.
            var keKey = side == Side.left ? ycDict[colorId].regionizedKeLeft.Key : ycDict[colorId].regionizedKeRight.Key;

            var tile = tileDict[keKey].Find(x => x.AttribValues != null && x.AttribValues.Side == (ycOnRightBorder ? AttribSide.Right : AttribSide.Left));

            // No tile: the edge needle's column id and the base row id are recorded for the
            // report, and every listed carrier using this module restarts its count at 1 and loses
            // its forced flag, so it waits a full distance again.
            if (tile == null)
            {
                var pinPos = State.GetColumnByIndex(insertForTrackNeedle).ColumnId;
                var module = side == Side.left ? ycDict[colorId].regionizedKeLeft : ycDict[colorId].regionizedKeRight;
                var searchQuery = new SearchData { searchQuery = searchSyntaxGenerator.SearchPointById(pinPos, baseRow.RowId), moduleName = module.MetaData.Name };
                noTileList.Add(searchQuery);
                var pinPositionInfo = (yarnCarrier: (uint?)pinPos, pinPosition: baseRow.RowId, controlDataKind: (ControlDataKind?)null);
                if (!noTilePinPositions.ContainsKey(searchQuery.moduleName))
                    noTilePinPositions[searchQuery.moduleName] = new List<(uint? yarnCarrier, uint pinPosition, ControlDataKind? controlDataKind)>();

                noTilePinPositions[searchQuery.moduleName].Add(pinPositionInfo);

                foreach (var yc in listSortedByIndex)
                {
                    if (ycDict[yc.colorId].regionizedKeRight?.Key.Key == keKey.Key || ycDict[yc.colorId].regionizedKeLeft?.Key.Key == keKey.Key)
                    {
                        yc.bi.rowCount = 1;
                        yc.bi.forceFixation = false;
                    }
                }
                return;
            }

            // The tile needs a row with symbol FP__021B; CountSupportedYc counts the rows that
            // follow the first such row.
            var foundKe = tile.RowList.Find(entry => entry.SymbolId == SymbolId.FP__021B);

            // Without such a row the same recording and reset happen, but under the no-match
            // report.
            if (foundKe == null)
            {
                var pinPos = State.GetColumnByIndex(insertForTrackNeedle).ColumnId;
                var module = side == Side.left ? ycDict[colorId].regionizedKeLeft : ycDict[colorId].regionizedKeRight;
                var searchQuery = new SearchData { searchQuery = searchSyntaxGenerator.SearchPointById(pinPos, baseRow.RowId), moduleName = module.MetaData.Name };
                noMatchList.Add(searchQuery);
                var pinPositionInfo = (yarnCarrier: (uint?)pinPos, pinPosition: baseRow.RowId, controlDataKind: (ControlDataKind?)null);
                if (!notMatchedPinPositions.ContainsKey(searchQuery.moduleName))
                    notMatchedPinPositions[searchQuery.moduleName] = new List<(uint? yarnCarrier, uint pinPosition, ControlDataKind? controlDataKind)>();

                notMatchedPinPositions[searchQuery.moduleName].Add(pinPositionInfo);

                foreach (var yc in listSortedByIndex)
                {
                    if (ycDict[yc.colorId].regionizedKeRight?.Key.Key == keKey.Key || ycDict[yc.colorId].regionizedKeLeft?.Key.Key == keKey.Key)
                    {
                        yc.bi.rowCount = 1;
                        yc.bi.forceFixation = false;
                    }
                }
                return;
            }

            ycWithSameModule.Clear();

            // With several carriers per row allowed, every listed carrier using this module is
            // fixed together; otherwise only the first, together with carriers on this module that
            // share its plating key when it has one.
            if (Configuration.IsBorderFixationForMultipleYarnCarriersPerRow)
            {
                // Get all yc with the same module
                foreach (var yc in listSortedByIndex)
                    if (ycDict[yc.colorId].regionizedKeRight?.Key.Key == keKey.Key || ycDict[yc.colorId].regionizedKeLeft?.Key.Key == keKey.Key)
                        ycWithSameModule.Add(yc);
            }
            else
            {
                // Get only one yc
                var firstYc = listSortedByIndex.First();
                if (firstYc.bi.controlData.UsedYcPlatingColorKey.GetTableColorType() ==
                    TableColorTypes.PlatingYcColor)
                {
                    // Get all yc with the same plating yc
                    foreach (var yc in listSortedByIndex)
                        if (ycDict[yc.colorId].regionizedKeRight?.Key.Key == keKey.Key || ycDict[yc.colorId].regionizedKeLeft?.Key.Key == keKey.Key)
                            if (yc.bi.controlData.UsedYcPlatingColorKey.Key == firstYc.bi.controlData.UsedYcPlatingColorKey.Key)
                                ycWithSameModule.Add(yc);
                }
                else
                    ycWithSameModule.Add(firstYc);
            }


            // Plating groups: the first carrier seen with a plating key stays in ycWithSameModule,
            // and later carriers with that key move to its list; they get no rows of their own but
            // are added to the Ycs of every row written for the first.
            var ycHasPlatingColor = new Dictionary<Data.Key16, List<YcToFix>>();

            // Process plates
            foreach (var yc in ycWithSameModule.ToArray())
            {
                if (yc.bi.controlData.UsedYcPlatingColorKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
                    if (ycHasPlatingColor.ContainsKey(yc.bi.controlData.UsedYcPlatingColorKey))
                    {
                        ycWithSameModule.Remove(yc);
                        ycHasPlatingColor[yc.bi.controlData.UsedYcPlatingColorKey].Add(yc);
                    }
                    else
                        ycHasPlatingColor[yc.bi.controlData.UsedYcPlatingColorKey] = new List<YcToFix>();
            }

            // supportedYcs counts the tile rows not running left to right in its first marker
            // block; the carrier count used is the smaller of it and the carriers left, so 3
            // supported and 2 carriers give 2.
            var supportedYcs = side == Side.left ? CountSupportedYc(tile, ycDict[colorId].regionizedKeLeft) : CountSupportedYc(tile, ycDict[colorId].regionizedKeRight);

            var numberOfYarnCarriers = Math.Min(ycWithSameModule.Count, supportedYcs);

            // With several carriers on a two-system machine, the base row is taken from the
            // insertion row itself with the same transfer-row step-back, and the edge needle and
            // span are recomputed from it.
            if (numberOfYarnCarriers > 1 && mcAttrib.System.SysCount == 2)
            {
                // Rows transition can be copied completely -> calc baseRow correctly
                baseRow = insertPos.row;
                baseRowIndex = baseRow.RowIndex;

                while (baseRow.IsTransferRow)
                {
                    var actionF = baseRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    var actionR = baseRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                    if (!((IEnumerable<NeedleActionId>)actionF.Occurrences).Union((IEnumerable<NeedleActionId>)actionR.Occurrences).Any(tmpNa => tmpNa == NeedleActionId.PlatingBC1234_ConfirmSettingAndKnitting))
                        break;

                    baseRowIndex--;
                    baseRow = State.GetRowByIndex(baseRowIndex);
                }

                baseRowForNeedleAllocation = baseRow;
                insideShapeSpans = baseRow.GetInsideShapeSpans().ToArray();

                insertForTrackNeedle = -1;
                outsideShapeSpan = listSortedByIndex[0].bi.rowOut.OutsideShapeSpanDst;

                insideShapeSpan = insideShapeSpans[0];
                ycOnRightBorder = listSortedByIndex[0].bi.rowOut.leftToRight;

                if (outsideShapeSpan.onLeftmostBorder)
                {
                    insertForTrackNeedle = insideShapeSpans[0].Start;
                    insideShapeSpan = insideShapeSpans[0];
                }
                else if (outsideShapeSpan.onRightmostBorder)
                {
                    insertForTrackNeedle = insideShapeSpans[insideShapeSpans.Length - 1].Start + insideShapeSpans[insideShapeSpans.Length - 1].Count - 1;
                    insideShapeSpan = insideShapeSpans[insideShapeSpans.Length - 1];
                }
                else
                {
                    for (var i = 0; i < insideShapeSpans.Length - 1; i++)
                    {
                        var space = new PhxSpan<int>();
                        space.Start = insideShapeSpans[i].Start + insideShapeSpans[i].Count;
                        space.Count = insideShapeSpans[i + 1].Start - space.Start;
                        if (SpansOverlap(space, outsideShapeSpan.span))
                        {
                            if (ycOnRightBorder)
                            {
                                insertForTrackNeedle = insideShapeSpans[i].Start + insideShapeSpans[i].Count - 1;
                                insideShapeSpan = insideShapeSpans[i];
                            }
                            else
                            {
                                insertForTrackNeedle = insideShapeSpans[i + 1].Start;
                                insideShapeSpan = insideShapeSpans[i + 1];
                            }
                        }
                    }
                }
            }

            // Searches from the edge needle into the span, rightward for a carrier on a left
            // border and leftward for one on a right border; without any occupied needle the
            // method ends with nothing inserted and no counts reset.
            var platingInsertOffsetNeedle = FindFirstOccupiedNeedle(baseRow, insertForTrackNeedle, !ycOnRightBorder, out var is1x1);

            if (platingInsertOffsetNeedle < 0)
                return;

            // On a right border a 1x1 allocation moves the anchor one needle towards the edge.
            if (is1x1 && ycOnRightBorder)
                platingInsertOffsetNeedle++;

            // Tile width in needles, FromNeedle to ToNeedle inclusive.
            var keRowCount = tile.ToNeedle - tile.FromNeedle + 1;

            matcher.InsertInfo = new List<MatchingInsertInfo>();

            var insertInfos = new List<MatchingInsertInfo>();
            // One insertion of the whole tile width: on a right border the tile ends at the
            // anchor, on a left border it starts there; anchor 49 and width 8 give a target start
            // of 42.
            var insertInfo = new MatchingInsertInfo
            {
                countInsert = 1,
                fromPosKe = 1,
                length = keRowCount,
                toPosState = ycOnRightBorder ? platingInsertOffsetNeedle - keRowCount + 1 : platingInsertOffsetNeedle
            };

            insertInfos.Add(insertInfo);
            matcher.InsertInfo = insertInfos;

            if (side == Side.left)
                matcher.MatchRangeToKnittingElementOrList(true, baseRow, tile, ycDict[colorId].regionizedKeLeft, SinglePattern.KnittingTechnology, out var insertedKeRows);
            else
                matcher.MatchRangeToKnittingElementOrList(true, baseRow, tile, ycDict[colorId].regionizedKeRight, SinglePattern.KnittingTechnology, out var insertedKeRows);

            var matchingList = matcher.MatchingList;

            // Highest target position any match covers; on a right border it is used to shift the
            // matches so they end at the anchor.
            var platingInsertOffset = 0;

            foreach (var info in matchingList)
                platingInsertOffset = Math.Max(platingInsertOffset, info.toPosState + info.length - 1);

            // Two inserted rows per carrier.
            var moduleHeight = numberOfYarnCarriers * 2;

            // A second fixation with the same base row, side and height writes into the rows
            // inserted before instead of adding more.
            var insertedFixation = insertedFixations.FirstOrDefault(x => x.baseRow == baseRow && x.side == side && x.insertedRows.Length == moduleHeight);

            IRowData[] visRows;
            if (insertedFixation != null)
                visRows = insertedFixation.insertedRows;
            else
            {
                // Rows are written from the base row index + 1 onward; each new row takes the base
                // row's relative racking data.
                visRows = State.InsertRows(baseRow.RowIndex, moduleHeight, true, false, false);

                foreach (var newRow in visRows)
                {
                    newRow.Set(NeedleDataKind.NeedleRelativeRacking, baseRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.NeedleRelativeRacking).PhxClone());
                    newRow.Set(NeedleDataKind.NeedleRelativeRackingSelection, baseRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.NeedleRelativeRackingSelection).PhxClone());
                }

                insertedFixation = new InsertedFixation
                {
                    insertedRows = visRows,
                    baseRow = baseRow,
                    side = side
                };

                insertedFixations.Add(insertedFixation);
            }

            foreach (var matchInfo in matchingList)
            {
                var copiedKeRows = keInsert.GetVisRowRange(tile.StateData, tile, matchInfo.firstMachtedKeRowIndex,
                    RowDataType.TechnicRowType, out _).ToList();
                copiedKeRows.RemoveAt(0); //Remove BF-Row
                // Target row for the next written tile row; it advances only when a row is
                // written.
                var yarnCarrierIndex = baseRow.RowIndex + 1;

                for (var r = 0; r < copiedKeRows.Count; r++)
                {
                    YcToFix currentYc;

                    var copiedKeRow = copiedKeRows[r];

                    // Tile rows are dealt to carriers by position modulo the supported count, and
                    // positions beyond the carrier count are skipped without using a target row; 3
                    // supported, 2 carriers and 6 tile rows write tile rows 0, 1, 3, 4 for
                    // carriers 0, 1, 0, 1 into four target rows.
                    var currentPos = r % supportedYcs;

                    if (currentPos >= numberOfYarnCarriers)
                        continue;

                    currentYc = ycWithSameModule[currentPos];

                    var row = State.GetRowByIndex(yarnCarrierIndex);
                    var tilePos = matchInfo.fromPosKe;
                    // Example: right border, anchor 49, one match at position 1 with length 8
                    // gives platingInsertOffset 8, so pinPos starts at 1 + 49 − 8 = 42 and covers
                    // 42–49; a left border with anchor 20 gives 1 + 19 = 20 and covers 20–27.
                    var pinPos = matchInfo.toPosState + (ycOnRightBorder ? platingInsertOffsetNeedle - platingInsertOffset : platingInsertOffsetNeedle - 1);

                    copiedKeRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var tmpActionsF);
                    copiedKeRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var tmpActionsR);
                    copiedKeRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out var tmpSysModF);
                    copiedKeRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out var tmpSysModR);

                    var actionF = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var actionR = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    var sysModF = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                    var sysModR = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();

                    for (var px = 0; px < matchInfo.length; px++, pinPos++, tilePos++)
                    {
                        // Needles outside the chosen inside span are never written.
                        if (pinPos < insideShapeSpan.Start || pinPos > insideShapeSpan.Start + insideShapeSpan.Count - 1)
                            continue;

                        actionF[pinPos] = tmpActionsF[tilePos];
                        actionR[pinPos] = tmpActionsR[tilePos];
                        sysModF[pinPos] = tmpSysModF[tilePos];
                        sysModR[pinPos] = tmpSysModR[tilePos];

                        row.Set(NeedleDataKind.NeedleActionFront, actionF);
                        row.Set(NeedleDataKind.NeedleActionRear, actionR);
                        row.Set(NeedleDataKind.SystemModificationFront, sysModF);
                        row.Set(NeedleDataKind.SystemModificationRear, sysModR);

                        // Colours and carrier entries are written only where the tile row acts on
                        // a needle; a carrier already listed in the row is widened to take the
                        // needle, a new one starts there.
                        if ((tmpActionsF[tilePos] != NeedleActionId.Not) ||
                            (tmpActionsR[tilePos] != NeedleActionId.Not))
                        {
                            var desColorIndF = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                            var desColorIndR = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                            var ycColorF = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                            var ycColorR = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

                            desColorIndF[pinPos] = currentYc.bi.controlData.UsedDesignColorKey;
                            desColorIndR[pinPos] = currentYc.bi.controlData.UsedDesignColorKey;
                            ycColorF[pinPos] = currentYc.bi.controlData.UsedYcDefinitionColorKey;
                            ycColorR[pinPos] = currentYc.bi.controlData.UsedYcDefinitionColorKey;

                            row.Set(NeedleDataKind.ColorIndexFront, desColorIndF);
                            row.Set(NeedleDataKind.ColorIndexRear, desColorIndR);
                            row.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycColorF);
                            row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycColorR);

                            var ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

                            var existingYc = ycs.FirstOrDefault(x => x.YcColorKey.Key == currentYc.colorId.Key);

                            if (existingYc == null)
                            {
                                IControlDataYcRw yc = ycs.CreateYc();

                                yc.YcColorKey = currentYc.bi.controlData.YcColorKey;
                                yc.UsedYcPlatingColorKey = currentYc.bi.controlData.UsedYcPlatingColorKey;
                                yc.UsedDesignColorKey = currentYc.bi.controlData.UsedDesignColorKey;
                                yc.UsedYcDefinitionColorKey = currentYc.bi.controlData.UsedYcDefinitionColorKey;

                                yc.ColorPosLeftNeedle = (ushort)pinPos;
                                yc.ColorPosRightNeedle = (ushort)pinPos;

                                ycs.Add(yc);
                                row.Set(ControlDataKind.Ycs, ycs);

                                // Ranges are recomputed for this row only, then the new carrier's
                                // range takes its direction from the tile row.
                                sharedMethods.ComputeYcRangesOfRows(row.RowIndex, row.RowIndex);
                                var ranges = row.MetaData.GetCustomMetaData("YcColorRanges").Value as List<YcRangeInfo>;
                                var currDir = copiedKeRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                                foreach (var range in ranges)
                                    if (range.SingleMainYcColor == currentYc.colorId.Key)
                                        range.Direction = currDir.CarriageDirectionInstruction;
                            }
                            else
                            {
                                existingYc.ColorPosLeftNeedle = Math.Min(existingYc.ColorPosLeftNeedle, (ushort)pinPos);
                                existingYc.ColorPosRightNeedle = Math.Max(existingYc.ColorPosRightNeedle, (ushort)pinPos);
                            }

                            // Plating companions of the carrier are added or widened at the same
                            // needle in the same way.
                            if (currentYc.bi.controlData.UsedYcPlatingColorKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
                            {
                                foreach (var additional in ycHasPlatingColor[currentYc.bi.controlData.UsedYcPlatingColorKey])
                                {
                                    ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                    existingYc = ycs.FirstOrDefault(x => x.YcColorKey.Key == additional.colorId.Key);
                                    if (existingYc == null)
                                    {
                                        IControlDataYcRw yc = ycs.CreateYc();
                                        yc.YcColorKey = additional.bi.controlData.YcColorKey;
                                        yc.UsedYcPlatingColorKey =
                                            additional.bi.controlData.UsedYcPlatingColorKey;
                                        yc.UsedDesignColorKey = additional.bi.controlData.UsedDesignColorKey;
                                        yc.UsedYcDefinitionColorKey =
                                            additional.bi.controlData.UsedYcDefinitionColorKey;
                                        yc.ColorPosLeftNeedle = (ushort)pinPos;
                                        yc.ColorPosRightNeedle = (ushort)pinPos;
                                        ycs.Add(yc);
                                        row.Set(ControlDataKind.Ycs, ycs);

                                        sharedMethods.ComputeYcRangesOfRows(row.RowIndex, row.RowIndex);
                                        var ranges = row.MetaData.GetCustomMetaData("YcColorRanges").Value as List<YcRangeInfo>;
                                        var currDir = copiedKeRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                                        foreach (var range in ranges)
                                            if (range.SingleMainYcColor == additional.colorId.Key)
                                                range.Direction = currDir.CarriageDirectionInstruction;
                                    }
                                    else
                                    {
                                        existingYc.ColorPosLeftNeedle =
                                            Math.Min(existingYc.ColorPosLeftNeedle, (ushort)pinPos);
                                        existingYc.ColorPosRightNeedle =
                                            Math.Max(existingYc.ColorPosRightNeedle, (ushort)pinPos);
                                    }
                                }
                            }
                        }

                        // Every written needle records the element key and its origin column and
                        // row in the tile, also where the tile row does not act on it.
                        var keKey16 = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                        keKey16[pinPos] = keKey;
                        row.Set(NeedleDataKind.KeKey, keKey16);

                        var originColumn = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                        var originRow = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                        originColumn[pinPos] = (ushort)tilePos;
                        originRow[pinPos] = (ushort)copiedKeRow.RowIndex;
                        row.Set(NeedleDataKind.KeOffsetX, originColumn);
                        row.Set(NeedleDataKind.KeOffsetY, originRow);

                        var ycsForSort = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

                        // Carriers are reordered by their index in the plating table's list of
                        // non-zero carrier keys; carriers without a plating key get 0.
                        if (ycsForSort.Count > 1)
                        {
                            var ycForSort = new List<IControlDataYcRw>();

                            foreach (var tmpYcForSort in ycsForSort)
                                ycForSort.Add(tmpYcForSort);

                            var sortedYcForSort = ycForSort.OrderBy(z => z.UsedYcPlatingColorKey.Key == 0 ? 0 : tablePlatingYc[z.UsedYcPlatingColorKey].NonZeroYcColorKeys.ToList().IndexOf(z.YcColorKey)).ToList();

                            ycsForSort.Clear();
                            foreach (var sortedYc in sortedYcForSort)
                            {
                                ycsForSort.Add(sortedYc);
                            }

                            row.Set(ControlDataKind.Ycs, ycsForSort);
                        }
                    }

                    // Racking, carriage direction and stitch lengths are taken from the tile row
                    // where it sets them; direction and stitch lengths are among the kinds
                    // CopyRowData is not given below.
                    var rackingValue = copiedKeRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                    if (rackingValue.Value.HasValue)
                    {
                        var rackingValueRw = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                        rackingValueRw.SetValue(rackingValue.Value.Value);
                        row.Set(ControlDataKind.RackingRearValue, rackingValueRw);
                    }

                    var rackingType = copiedKeRow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType);
                    if (rackingType.RackingType.HasValue)
                    {
                        var rackingTypeRw = row.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
                        rackingTypeRw.SetRackingType(rackingType.RackingType.Value);
                        row.Set(ControlDataKind.RackingRearType, rackingTypeRw);
                    }

                    var carriageDirection = copiedKeRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                    if (carriageDirection.CarriageDirectionInstruction.HasValue)
                    {
                        var carriageDirectionRw = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                        carriageDirectionRw.SetCarriageDirectionInstruction(carriageDirection.CarriageDirectionInstruction.Value);
                        row.Set(ControlDataKind.CarriageDirection, carriageDirectionRw);
                    }

                    var stitchLengthFront = copiedKeRow.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                    if (stitchLengthFront.Key.HasValue)
                    {
                        var stitchLengthFrontRw = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                        stitchLengthFrontRw.SetKey(stitchLengthFront.Key.Value);
                        row.Set(ControlDataKind.StitchLengthFront, stitchLengthFrontRw);
                    }

                    var stitchLengthRear = copiedKeRow.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                    if (stitchLengthRear.Key.HasValue)
                    {
                        var stitchLengthRearRw = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();
                        stitchLengthRearRw.SetKey(stitchLengthRear.Key.Value);
                        row.Set(ControlDataKind.StitchLengthRear, stitchLengthRearRw);
                    }

                    yarnCarrierIndex++;
                }
            }

            // Every inserted row, new or reused, then gets the base row's shape information and
            // the control data kinds in controlDataToCopy, and its carrier preset and bed distance
            // are set to automatic.
            for (var fixationRowIndex = 0; fixationRowIndex < visRows.Length; fixationRowIndex++)
            {
                var fixationRow = visRows[fixationRowIndex];

                sharedMethods.CopyOutsideFormInformation(baseRow, fixationRow);
                sharedMethods.CopyShapeFlags(baseRow, fixationRow);

                fixationRows.Add(fixationRow);
                // Markup configurations are not copied from the base row.
                var needleDataToAvoid = new[] { NeedleDataKind.StandardMarkupConfiguration, NeedleDataKind.AdditionalMarkupConfiguration };
                fixationRow.CopyRowData(baseRow,
                    controlDataToCopy,
                    needleDataToAvoid, false, true, false);

                var yc52 = fixationRow.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset).GetWriteable();
                yc52.IsAuto = true;
                fixationRow.Set(ControlDataKind.YcPreset, yc52);

                var bedDistance = fixationRow.GetOrDefault<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance).GetWriteable();
                bedDistance.IsAuto = true;
                fixationRow.Set(ControlDataKind.NeedleBedDistance, bedDistance);

                // When the anchor is not the edge needle, the needles between them get FeedRight10
                // on both beds in the row's carrier colours: anchor+1 to the edge when the anchor
                // lies left of it, the edge to anchor−1 otherwise; edge 49 and anchor 47 give
                // 48–49.
                if (platingInsertOffsetNeedle != insertForTrackNeedle)
                {
                    var deleteStart = platingInsertOffsetNeedle < insertForTrackNeedle ? platingInsertOffsetNeedle + 1 : insertForTrackNeedle;
                    var deleteEnd = platingInsertOffsetNeedle < insertForTrackNeedle ? insertForTrackNeedle : platingInsertOffsetNeedle - 1;

                    // Row i belongs to carrier i modulo the carrier count, the same order in which
                    // the tile rows were written.
                    var currentPos = fixationRowIndex % numberOfYarnCarriers;
                    var currentYc = ycWithSameModule[currentPos];

                    for (var currentNeedle = deleteStart; currentNeedle <= deleteEnd; ++currentNeedle)
                    {
                        var actionF21 = fixationRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                        var actionR21 = fixationRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                        var sysModF21 = fixationRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                        var sysModR21 = fixationRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();

                        actionF21[currentNeedle] = NeedleActionId.FeedRight10;
                        actionR21[currentNeedle] = NeedleActionId.FeedRight10;
                        sysModF21[currentNeedle] = SystemModificationKind.Component0;
                        sysModR21[currentNeedle] = SystemModificationKind.Component0;

                        fixationRow.Set(NeedleDataKind.NeedleActionFront, actionF21);
                        fixationRow.Set(NeedleDataKind.NeedleActionRear, actionR21);
                        fixationRow.Set(NeedleDataKind.SystemModificationFront, sysModF21);
                        fixationRow.Set(NeedleDataKind.SystemModificationRear, sysModR21);

                        var desColorIndF21 =
                            fixationRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                        var desColorIndR21 =
                            fixationRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                        var ycColorF21 =
                            fixationRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                        var ycColorR21 =
                            fixationRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

                        desColorIndF21[currentNeedle] = currentYc.bi.controlData.UsedDesignColorKey;
                        desColorIndR21[currentNeedle] = currentYc.bi.controlData.UsedDesignColorKey;
                        ycColorF21[currentNeedle] = currentYc.bi.controlData.UsedYcDefinitionColorKey;
                        ycColorR21[currentNeedle] = currentYc.bi.controlData.UsedYcDefinitionColorKey;

                        fixationRow.Set(NeedleDataKind.ColorIndexFront, desColorIndF21);
                        fixationRow.Set(NeedleDataKind.ColorIndexRear, desColorIndR21);
                        fixationRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycColorF21);
                        fixationRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycColorR21);

                        var ycs21 = fixationRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

                        var existingYc21 = ycs21.FirstOrDefault(x => x.YcColorKey.Key == currentYc.colorId.Key);
                        if (existingYc21 == null)
                        {
                            IControlDataYcRw yc = ycs21.CreateYc();
                            yc.YcColorKey = currentYc.bi.controlData.YcColorKey;
                            yc.UsedYcPlatingColorKey = currentYc.bi.controlData.UsedYcPlatingColorKey;
                            yc.UsedDesignColorKey = currentYc.bi.controlData.UsedDesignColorKey;
                            yc.UsedYcDefinitionColorKey = currentYc.bi.controlData.UsedYcDefinitionColorKey;

                            yc.ColorPosLeftNeedle = (ushort)currentNeedle;
                            yc.ColorPosRightNeedle = (ushort)currentNeedle;

                            ycs21.Add(yc);
                            fixationRow.Set(ControlDataKind.Ycs, ycs21);

                            sharedMethods.ComputeYcRangesOfRows(fixationRow.RowIndex, fixationRow.RowIndex);
                            var ranges = fixationRow.MetaData.GetCustomMetaData("YcColorRanges").Value as List<YcRangeInfo>;
                            var currDir = baseRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                            foreach (var range in ranges)
                                if (range.SingleMainYcColor == currentYc.colorId.Key)
                                    range.Direction = currDir.CarriageDirectionInstruction;
                        }
                        else
                        {
                            existingYc21.ColorPosLeftNeedle = Math.Min(existingYc21.ColorPosLeftNeedle, (ushort)currentNeedle);
                            existingYc21.ColorPosRightNeedle = Math.Max(existingYc21.ColorPosRightNeedle, (ushort)currentNeedle);
                        }

                        if (currentYc.bi.controlData.UsedYcPlatingColorKey.GetTableColorType() ==
                            TableColorTypes.PlatingYcColor)
                        {
                            foreach (var additional in ycHasPlatingColor[currentYc.bi.controlData.UsedYcPlatingColorKey])
                            {
                                existingYc21 = ycs21.FirstOrDefault(x => x.YcColorKey.Key == additional.colorId.Key);
                                if (existingYc21 == null)
                                {
                                    IControlDataYcRw yc = ycs21.CreateYc();
                                    yc.YcColorKey = additional.bi.controlData.YcColorKey;
                                    yc.UsedYcPlatingColorKey =
                                        additional.bi.controlData.UsedYcPlatingColorKey;
                                    yc.UsedDesignColorKey =
                                        additional.bi.controlData.UsedDesignColorKey;
                                    yc.UsedYcDefinitionColorKey =
                                        additional.bi.controlData.UsedYcDefinitionColorKey;
                                    yc.ColorPosLeftNeedle = (ushort)currentNeedle;
                                    yc.ColorPosRightNeedle = (ushort)currentNeedle;
                                    ycs21.Add(yc);
                                    fixationRow.Set(ControlDataKind.Ycs, ycs21);

                                    sharedMethods.ComputeYcRangesOfRows(fixationRow.RowIndex, fixationRow.RowIndex);
                                    var ranges = fixationRow.MetaData.GetCustomMetaData("YcColorRanges").Value as List<YcRangeInfo>;
                                    var currDir = baseRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                                    foreach (var range in ranges)
                                        if (range.SingleMainYcColor == additional.colorId.Key)
                                            range.Direction = currDir.CarriageDirectionInstruction;
                                }
                                else
                                {
                                    existingYc21.ColorPosLeftNeedle =
                                    Math.Min(existingYc21.ColorPosLeftNeedle, (ushort)currentNeedle);
                                    existingYc21.ColorPosRightNeedle =
                                        Math.Max(existingYc21.ColorPosRightNeedle, (ushort)currentNeedle);
                                }
                            }
                        }
                    }
                }

                common.UpdateNotMovedYarnCarriers(fixationRow.RowIndex, true);
            }

            // Only carriers that got rows, and their plating companions, restart at count 1 and
            // lose the forced flag; carriers in ycWithSameModule beyond the supported count keep
            // both.
            for (var i = 0; i < numberOfYarnCarriers; ++i)
            {
                var bi = ycWithSameModule[i].bi;
                bi.rowCount = 1;
                bi.forceFixation = false;
                if (bi.controlData.UsedYcPlatingColorKey.GetTableColorType() != TableColorTypes.PlatingYcColor) continue;
                {
                    foreach (var yc in ycHasPlatingColor[bi.controlData.UsedYcPlatingColorKey])
                    {
                        yc.bi.rowCount = 1;
                        yc.bi.forceFixation = false;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tile's rows from the first FP__021B row to the next one, or to the end, and
        /// counts the rows between by the element's carriage direction, returning the rows not
        /// running left to right. Marker, left-to-right, right-to-left, left-to-right,
        /// right-to-left, marker gives 2.
        /// </summary>
        private int CountSupportedYc(KeTile tile, IRegionizedModuleData ke)
        {
            var right = 0;
            var left = 0;
            var inTile = false;
            foreach (var row in tile.RowList)
            {
                var tmpCd = ke.StateData.GetRowByIndex(row.RowIndex).GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                if (row.SymbolId == SymbolId.FP__021B)
                {
                    if (inTile)
                        break;

                    inTile = true;
                    right = left = 0;
                }
                else if (inTile)
                {
                    if (sharedMethods.IsDirectionLeftToRight(tmpCd.CarriageDirectionInstruction))
                        ++left;
                    else
                        ++right;
                }
            }

            return right;
        }

        /// <summary>
        /// Scans from startNeedle in the given direction for the first needle occupied on the front
        /// bed, or on the rear bed at the needle minus the rear racking, and returns it, or -1; the
        /// scan stops before the last needle or before needle 0.
        /// </summary>
        private int FindFirstOccupiedNeedle(IRowData row, int startNeedle, bool leftToRight, out bool is1x1)
        {
            var rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            var needleAllocationFrontF = row.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
            var needleAllocationRearF = row.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);

            is1x1 = true;
            var lastOccupied = -1;
            var moved = false;
            var last = -1;

            // After the first hit the scan goes on for up to 8 + |racking| needles, 8 for racking
            // 0, and is1x1 stays true only when each further occupied position is exactly two
            // needles from the previous one; a needle occupied on both beds counts at distance 0
            // and clears it.
            var maxNeedleOffset = 8 + Math.Abs(rackingValue);
            var end = leftToRight ? State.NrOfNeedles - 1 : 0;
            var step = leftToRight ? 1 : -1;

            for (var needle = startNeedle; needle != end; needle += step)
            {
                // Rear positions that fall off the bed after racking are skipped; the front bed is
                // still checked.
                var rackedNeedle = needle - rackingValue;
                if ((needleAllocationFrontF[needle] != 0 && needleAllocationFrontF[needle] != NeedleAllocationId.UnusedPlaceholder))
                {
                    if (moved)
                    {
                        if (Math.Abs(last - needle) != 2)
                        {
                            is1x1 = false;
                            break;
                        }

                        last = needle;
                    }

                    if (lastOccupied < 0)
                    {
                        last = lastOccupied = needle;
                        end = leftToRight ? lastOccupied + maxNeedleOffset : lastOccupied - maxNeedleOffset;

                        // Scanning leftwards, an even distance from the start to the first hit
                        // clears is1x1 and skips the spacing check; start 49 with a hit at 47
                        // clears it, a hit at 48 goes on to check spacing.
                        if ((startNeedle - lastOccupied) % 2 == 0 && !leftToRight)
                            is1x1 = false;
                        else
                            moved = true;
                    }
                }

                if (
                    rackedNeedle < 0 ||
                    rackedNeedle >= State.NrOfNeedles
                )
                    continue;

                if ((needleAllocationRearF[rackedNeedle] != 0 && needleAllocationRearF[rackedNeedle] != NeedleAllocationId.UnusedPlaceholder))
                {
                    if (moved)
                    {
                        if (Math.Abs(last - needle) != 2)
                        {
                            is1x1 = false;
                            break;
                        }

                        last = needle;
                    }

                    if (lastOccupied >= 0) continue;

                    last = lastOccupied = needle;
                    end = leftToRight ? lastOccupied + maxNeedleOffset : lastOccupied - maxNeedleOffset;

                    if ((startNeedle - lastOccupied) % 2 == 0 && !leftToRight)
                        is1x1 = false;
                    else
                        moved = true;
                }
            }

            return lastOccupied;
        }

        /// <summary>
        /// Builds one range per maximal run of consecutive rows carrying a cycle key: a key extends
        /// a range of the same key ending at the previous row, otherwise it starts a new one. Key A
        /// on rows 3–7 and 10–11 gives two ranges, 5 and 2 rows long.
        /// </summary>
        private void GetCycleRanges()
        {
            // Get Cycle ranges
            for (var j = 0; j < State.NrOfRows; j++)
            {
                var row = State.GetRowByIndex(j);
                foreach (var colKey in row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys)
                {
                    var found = false;
                    foreach (var cr in cycleRanges)
                    {
                        if (cr.cycle.Key != colKey.Key || cr.toRow.RowIndex != j - 1) continue;
                        cr.toRow = row;
                        found = true;
                        break;
                    }

                    if (found) continue;
                    {
                        var cr = new CycleRange
                        {
                            cycle = colKey,
                            fromRow = row,
                            toRow = row
                        };

                        cycleRanges.Add(cr);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the last row with any needle using the knit-in element set as KnitInOnePartKe,
        /// when knit-in is on and the setting holds a key whose module host exists; in every other
        /// case -1 leaves all border rows eligible.
        /// </summary>
        private void GetLastFloatAndLockRowIndex()
        {
            lastFloatAndLockRowIndex = -1;
            if (Configuration.KnitInBeforeStart != KnitInBeforeStartKind.Off)
            {
                if (!Configuration.KnitInOnePartKe.IsEmpty)
                {
                    if (Configuration.KnitInOnePartKe.IsKey)
                    {
                        var moduleHost = PatternProject.ModuleCollection.GetModuleRegionHost(Configuration.KnitInOnePartKe.Key);
                        if (moduleHost != null)
                        {
                            var keKey = ((IRegionizedModuleData)moduleHost.Module).Key;

                            for (var j = 0; j < State.NrOfRows; j++)
                            {
                                // Later matches overwrite earlier ones, so the highest row index
                                // using the element remains.
                                if (State.GetRowByIndex(j).GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Any(entry => entry.Key == keKey.Key))
                                    lastFloatAndLockRowIndex = j;
                            }
                        }
                    }
                }
            }
        }
    }
}
