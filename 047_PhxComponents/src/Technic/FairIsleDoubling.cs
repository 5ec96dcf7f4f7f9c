/*
 * Builds the rows for fair isle doubling for each entry in FairIsleDoublingRowsInState. Start
 * measures shape borders at each mark and stepping row, for layer 0 and, in KW state, also layer
 * 1. It turns those borders into collection ranges and racking limits, then calls
 * HandleLayerRanges four times in a fixed order: lower entry of L0, lower entry of L1, then the
 * upper entries of both, which get the last lower-entry row. HandleLayerRanges inserts two rows
 * once per entry and builds a knitting element for each shape side on one of them. Start then
 * inserts or merges the results into the pattern and removes inserted rows left empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Color = System.Windows.Media.Color;
using IExpandedState = Phx.Components.Data.PatternData.State.IExpandedStateData;

namespace Phx.Components.Technic
{
    public partial class FairIsleDoubling : IFairIsleDoubling
    {
        /// <summary>
        /// The two rows inserted for the current row info. Start sets this to null for each row
        /// info. The first HandleLayerRanges call that finds an insertAfterRow fills it, and later
        /// calls reuse it: the lower entry uses the first row and the upper entry uses the last.
        /// </summary>
        private IRowData[] insertedRowForFairIsleDoublingRowInfo;
        /// <summary>
        /// Copied into FairIsleDoublingErrorList at the end of Start, and only when isValid is
        /// false.
        /// </summary>
        private readonly List<EvidenceMessage> errorList;
        private readonly ISearchQueryBuilder searchSyntaxGenerator;
        private readonly IKEInsert keInsert;
        private readonly IKEInsert ik;
        /// <summary>
        /// Per-shape left/right results for layer 0 and layer 1. Both lists are cleared for each
        /// row info. The lower-entry call creates the entries and the upper-entry call fills the
        /// same entries.
        /// </summary>
        private List<RangeInfoOfPatternLeftAndRight> listRangeInfoOfPatternLeftAndRightL0;
        private List<RangeInfoOfPatternLeftAndRight> listRangeInfoOfPatternLeftAndRightL1;
        /// <summary>
        /// The working list that HandleLayerRanges reads. Start points it at rangesInPatternL0 or
        /// rangesInPatternL1 before each call, so it aliases one of them rather than holding its
        /// own data.
        /// </summary>
        private List<RangeInfoOfPattern> rangesInPattern;
        /// <summary>
        /// Border ranges found by GetShapeBorderOptionsOfRow. The L1 list is filled only in KW
        /// state, and only when layer 1 has both a mark row and a stepping row.
        /// </summary>
        private List<RangeInfoOfPattern> rangesInPatternL0;
        private List<RangeInfoOfPattern> rangesInPatternL1;
        private readonly List<KeTileExt> tiles;
        private readonly List<InsertRowInfo> insertedRows;
        private IRegionizedModuleData actRegionizedKe;
        private IProcessUnitSharedMethods sharedMethods;

        private IStateDataBase insertState;
        private bool isValid;
        /// <summary>
        /// Set by HandleLayerRanges from the layer being handled, together with steppingRow.
        /// </summary>
        private IRowData actMarkRow;
        /// <summary>
        /// The last row of the knitting element state being filled; baseInsertRow holds its first
        /// row. Both are reassigned each time a destination state is created.
        /// </summary>
        private IRowData actInsertRow;
        private IRowData baseInsertRow;
        private IRowData steppingRow;
        private ISinglePatternData singlePattern;
        private sbyte maxRacking;
        private RangeInfoOfPattern actInfoOfRange;
        /// <summary>
        /// Set once per Start from the rear needle bed racking and the gauge.
        /// </summary>
        private sbyte maxMachineRacking;
        /// <summary>
        /// True only with more than two needle beds, an additional bed that is not divisible, and a
        /// positive rear max racking on that additional bed.
        /// </summary>
        private bool isTct;
        private bool is1X1;
        /// <summary>
        /// Both flags are reset before each HandleRangeOfPattern call and read after it, so that
        /// call is where they change.
        /// </summary>
        private bool isDoubleJersey;
        private bool hasInsertKnittingRange;
        private int actVerticalOffset;
        private readonly NeedleDataKind[] dataKinds;
        private const NeedleDataKind DataKindsMask = (NeedleDataKind)24770897722482681L;

        #region properties

        public IStateDataBase State { get; set; }

        /// <summary>
        /// Start reads the first entry's layer 0 insertAfterRow before the loop. The list must
        /// therefore be non-empty, because First throws InvalidOperationException on an empty
        /// sequence.
        /// </summary>
        public List<FairIsleDoublingRowInfo> FairIsleDoublingRowsInState { get; set; }

        /// <summary>
        /// Filled only when Start ends with isValid false.
        /// </summary>
        public List<EvidenceMessage> FairIsleDoublingErrorList { get; }

        /// <summary>
        /// Every row inserted by HandleLayerRanges across all row infos; UnionWith keeps each row
        /// once.
        /// </summary>
        public HashSet<IRowData> AllInsertedRows { get; }

        #endregion

        #region IFairIsleDoubling

        /// <summary>
        /// Returns false at once if the state has no machine data and throws if the gauge id is
        /// unknown. Otherwise it returns isValid after processing every row info, or after a failed
        /// HandleLayerRanges call ends the loop early.
        /// </summary>
        public bool Start()
        {
            isValid = true;

            // Resolved from the DI container on each Start and bound to the current pattern state.
            sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            sharedMethods.State = GetPatternState();
            keInsert.IsTechnicMode = true;
            // Stays null when the pattern state is not an expanded state.
            singlePattern = (GetPatternState() as IExpandedState)?.SinglePattern;

            var machineData = GetPatternState().FindMachineData();
            if (machineData == null)
            {
                return false;
            }

            var gauge = GaugeDefinition.Find(machineData.Attrib.Gauges.GaugeId);
            if (gauge == null)
            {
                throw new Exception("Invalid gauge id found!");
            }

            // Rear max racking times needles per inch, halved and cast to sbyte. Example: a
            // MaxRackRear of 2 on a 14-needles-per-inch gauge gives 2 * 14 / 2 = 14.
            maxMachineRacking = (sbyte)(machineData.Attrib.NeedleBed.MaxRackRear * gauge.NeedlesPerInch / 2);

            // Stays false unless the state is an expanded state whose single pattern uses OneXOne.
            is1X1 = false;
            if (GetPatternState() is IExpandedState x)
            {
                if (x.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne /* NP: other version; the flag set is is1X1 */)
                {
                    is1X1 = true;
                }
            }

            isTct = false;
            if (machineData.Attrib.NeedleBed.Count > 2)
            {
                if (!machineData.Attrib.NeedleBed.IsAdditionalBedDivisible)
                {
                    if (machineData.Attrib.NeedleBed.MaxRackAdditionalBedRear > 0)
                    {
                        isTct = true;
                    }
                }
            }

            //now delete row/shape pairs which already were auto inserted (required for replay)
            RemoveFairIsleRows(FairIsleDoublingRowsInState.First().layerFairIsleDoublingInfoL0.insertAfterRow);

            // In KW state, each layer's stepping row moves back one row. This happens only when
            // the previous row has the same visual row number and the same KW layer. A row without
            // KwLayer control data counts as the default layer. The step is taken once, not
            // repeated.
            if (GetPatternState().IsStateKw)
            {
                foreach (var it in FairIsleDoublingRowsInState)
                {
                    if (it?.layerFairIsleDoublingInfoL0?.steppingRow != null)
                    {
                        var layer0BeforeSteppingRow = GetPatternState().GetPreviousRow(it.layerFairIsleDoublingInfoL0.steppingRow);
                        if (layer0BeforeSteppingRow != null)
                        {
                            if (it.layerFairIsleDoublingInfoL0.kwLayer == (layer0BeforeSteppingRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? default) && it.layerFairIsleDoublingInfoL0.steppingRow.VisualRowNumber == layer0BeforeSteppingRow.VisualRowNumber)
                            {
                                it.layerFairIsleDoublingInfoL0.steppingRow = layer0BeforeSteppingRow;
                            }
                        }
                    }

                    if (it?.layerFairIsleDoublingInfoL1?.steppingRow != null)
                    {
                        var layer1BeforeSteppingRow = GetPatternState().GetPreviousRow(it.layerFairIsleDoublingInfoL1.steppingRow);
                        if (layer1BeforeSteppingRow != null)
                        {
                            if (it.layerFairIsleDoublingInfoL1.kwLayer == (layer1BeforeSteppingRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? default) && it.layerFairIsleDoublingInfoL1.steppingRow.VisualRowNumber == layer1BeforeSteppingRow.VisualRowNumber)
                            {
                                it.layerFairIsleDoublingInfoL1.steppingRow = layer1BeforeSteppingRow;
                            }
                        }
                    }
                }
            }

            // Each row info is handled on its own: ranges are rebuilt, rows are inserted and
            // results are written to the pattern before the next row info starts.
            foreach (var fairIsleDoublingRowInfo in FairIsleDoublingRowsInState)
            {
                // All three lists are cleared because rangesInPattern can still alias the L1 list
                // from the previous row info.
                rangesInPattern.Clear();
                rangesInPatternL0.Clear();
                rangesInPatternL1.Clear();

                // Layer 0 ranges are always gathered. The bool tells GetShapeBorderOptionsOfRow
                // which layer it is reading.
                GetShapeBorderOptionsOfRow(fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL0.markRow, fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL0.steppingRow, false, ref rangesInPatternL0);
                if (GetPatternState().IsStateKw)
                {
                    if (fairIsleDoublingRowInfo?.layerFairIsleDoublingInfoL1?.markRow != null)
                    {
                        if (fairIsleDoublingRowInfo?.layerFairIsleDoublingInfoL1?.steppingRow != null)
                        {
                            GetShapeBorderOptionsOfRow(fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL1.markRow, fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL1.steppingRow, true, ref rangesInPatternL1);
                        }
                    }
                }

                // Reset so that the first HandleLayerRanges call for this row info inserts new
                // rows instead of reusing the previous ones.
                insertedRowForFairIsleDoublingRowInfo = null;

                rangesInPattern = rangesInPatternL0;
                // With both layers present, each L0 range is paired with the L1 range of the same
                // shape on the opposite side. The collection ranges then meet halfway between
                // their first border options.
                if (GetPatternState().IsStateKw && rangesInPatternL0.Any() && rangesInPatternL1.Any())
                {
                    var listSumNeedles = new Dictionary<int, sbyte>();
                    foreach (var rangeInfoOfPatternL0 in rangesInPatternL0)
                    {
                        var rangeInfoOfPatternL1 = rangesInPatternL1.FirstOrDefault(i => i.shapeIndex == rangeInfoOfPatternL0.shapeIndex && i.isLeft != rangeInfoOfPatternL0.isLeft);
                        if (rangeInfoOfPatternL1 != null)
                        {
                            var boundaryLayer1 = rangeInfoOfPatternL1.shapeBorderOptions.FirstOrDefault();
                            var boundaryLayer0 = rangeInfoOfPatternL0.shapeBorderOptions.FirstOrDefault();
                            if (boundaryLayer1 != null && boundaryLayer0 != null)
                            {
                                if (rangeInfoOfPatternL0.isLeft)
                                {
                                    // Half the border distance, rounded up to even. Example: L0
                                    // border at 10 and L1 at 24 give 7, then 8. L0 then gets
                                    // position 18 and count 8, and L1 gets position 16 and count
                                    // 8.
                                    var sumNeedles = Math.Abs(boundaryLayer1.position - boundaryLayer0.position) / 2;
                                    if ((sumNeedles & 1) != 0)
                                    {
                                        sumNeedles++;
                                    }

                                    rangeInfoOfPatternL0.collectionRange.countNeedles = sumNeedles;
                                    rangeInfoOfPatternL0.collectionRange.position = boundaryLayer0.position + sumNeedles;
                                    // collectionRangeKnit is taken from collectionRange only after
                                    // position and count are set.
                                    rangeInfoOfPatternL0.collectionRangeKnit = rangeInfoOfPatternL0.collectionRange.MemberwiseClone();

                                    rangeInfoOfPatternL1.collectionRange.position = boundaryLayer1.position - sumNeedles;
                                    rangeInfoOfPatternL1.collectionRange.countNeedles = sumNeedles;
                                    rangeInfoOfPatternL1.collectionRangeKnit = rangeInfoOfPatternL1.collectionRange.MemberwiseClone();

                                    // If either border is not below, the racking allowance drops
                                    // by 2, so 8 becomes 6.
                                    if (!boundaryLayer0.isBelow || !boundaryLayer1.isBelow)
                                    {
                                        sumNeedles -= 2;
                                    }

                                    // When both sides of a shape produce a value, the smaller one
                                    // is kept as that shape's limit.
                                    if (!listSumNeedles.TryGetValue(rangeInfoOfPatternL0.shapeIndex, out var currentSumNeedles))
                                    {
                                        listSumNeedles.Add(rangeInfoOfPatternL0.shapeIndex, (sbyte)sumNeedles);
                                    }
                                    else
                                    {
                                        listSumNeedles[rangeInfoOfPatternL0.shapeIndex] = Math.Min(currentSumNeedles, (sbyte)sumNeedles);
                                    }
                                }
                                else
                                {
                                    // Mirror of the left case. Example: L0 border at 30 and L1 at
                                    // 16 give 7, then 8. L0 position is 22, L1 position is 24, and
                                    // the L1 count is 24 - 16 = 8.
                                    var sumNeedles = Math.Abs(boundaryLayer0.position - boundaryLayer1.position) / 2;
                                    if ((sumNeedles & 1) != 0)
                                    {
                                        sumNeedles++;
                                    }

                                    rangeInfoOfPatternL0.collectionRange.position = boundaryLayer0.position - sumNeedles;
                                    rangeInfoOfPatternL0.collectionRange.countNeedles = sumNeedles;
                                    rangeInfoOfPatternL0.collectionRangeKnit = rangeInfoOfPatternL0.collectionRange.MemberwiseClone();

                                    rangeInfoOfPatternL1.collectionRange.position = boundaryLayer1.position + sumNeedles;
                                    rangeInfoOfPatternL1.collectionRange.countNeedles = rangeInfoOfPatternL1.collectionRange.position - boundaryLayer1.position;
                                    rangeInfoOfPatternL1.collectionRangeKnit = rangeInfoOfPatternL1.collectionRange.MemberwiseClone();

                                    if (!boundaryLayer0.isBelow || !boundaryLayer1.isBelow)
                                    {
                                        sumNeedles -= 2;
                                    }

                                    if (!listSumNeedles.TryGetValue(rangeInfoOfPatternL0.shapeIndex, out var currentSumNeedles))
                                    {
                                        listSumNeedles.Add(rangeInfoOfPatternL0.shapeIndex, (sbyte)sumNeedles);
                                    }
                                    else
                                    {
                                        listSumNeedles[rangeInfoOfPatternL0.shapeIndex] = Math.Min(currentSumNeedles, (sbyte)sumNeedles);
                                    }
                                }
                            }
                        }
                    }

                    // Copies each shape's limit to every range of that shape in both layers.
                    // Shapes with no cross-layer pair keep their previous firstMaxRacking.
                    foreach (var rangeInfoOfPatternL0 in rangesInPatternL0)
                    {
                        if (listSumNeedles.TryGetValue(rangeInfoOfPatternL0.shapeIndex, out var needles))
                        {
                            rangeInfoOfPatternL0.firstMaxRacking = needles;
                        }
                    }

                    foreach (var rangeInfoOfPatternL1 in rangesInPatternL1)
                    {
                        if (listSumNeedles.TryGetValue(rangeInfoOfPatternL1.shapeIndex, out var needles))
                        {
                            rangeInfoOfPatternL1.firstMaxRacking = needles;
                        }
                    }
                }

                //nur L0 stateKN
                if (!GetPatternState().IsStateKw)
                {
                    if (rangesInPatternL0.Any())
                    {
                        foreach (var rangeInfoOfPatternL0 in rangesInPatternL0)
                        {
                            var rangeInfoOfPatternL1 = rangesInPatternL0.FirstOrDefault(i => i.shapeIndex == rangeInfoOfPatternL0.shapeIndex && i.isLeft != rangeInfoOfPatternL0.isLeft);

                            rangeInfoOfPatternL0.collectionRangeKnit = rangeInfoOfPatternL0.collectionRange.MemberwiseClone();
                            var boundaryLayer0 = rangeInfoOfPatternL0?.shapeBorderOptions.FirstOrDefault();
                            var boundaryLayer1 = rangeInfoOfPatternL1?.shapeBorderOptions.FirstOrDefault();
                            if (boundaryLayer0 != null || boundaryLayer1 != null)
                            {
                                // With only one side present, the limit is the knit range's needle
                                // count, capped at 127 so that it fits in sbyte.
                                if (boundaryLayer0 == null || boundaryLayer1 == null)
                                {
                                    rangeInfoOfPatternL0.firstMaxRacking = rangeInfoOfPatternL0.collectionRangeKnit.countNeedles > 127 ? (sbyte)127 : (sbyte)rangeInfoOfPatternL0.collectionRangeKnit.countNeedles;
                                }
                                else
                                {
                                    if (rangeInfoOfPatternL0.isLeft)
                                    {
                                        // The knit range is moved to the midpoint, with no
                                        // rounding to even. Example: left border 10 and right
                                        // border 40 give 15, so the left knit range gets position
                                        // 25 and count 15. Only collectionRangeKnit changes;
                                        // collectionRange keeps its own values.
                                        var needles = Math.Abs(boundaryLayer1.position - boundaryLayer0.position) / 2;
                                        rangeInfoOfPatternL0.collectionRangeKnit.countNeedles = needles;
                                        rangeInfoOfPatternL0.collectionRangeKnit.position = boundaryLayer0.position + needles;
                                    }
                                    else
                                    {
                                        var needles = Math.Abs(boundaryLayer0.position - boundaryLayer1.position) / 2;
                                        rangeInfoOfPatternL0.collectionRangeKnit.position = boundaryLayer0.position - needles;
                                        rangeInfoOfPatternL0.collectionRangeKnit.countNeedles = needles;
                                    }
                                }
                            }
                        }
                    }
                }

                listRangeInfoOfPatternLeftAndRightL0.Clear();
                listRangeInfoOfPatternLeftAndRightL1.Clear();
                // Lower entries come first. A false return ends the loop over all remaining row
                // infos and skips inserting this one.
                if (rangesInPattern.Any())
                {
                    if (!HandleLayerRanges(listRangeInfoOfPatternLeftAndRightL0, machineData, fairIsleDoublingRowInfo, false, false))
                    {
                        break;
                    }
                }

                rangesInPattern = rangesInPatternL1;
                if (rangesInPattern.Any())
                {
                    if (!HandleLayerRanges(listRangeInfoOfPatternLeftAndRightL1, machineData, fairIsleDoublingRowInfo, true, false))
                    {
                        break;
                    }
                }

                // The row this yields is passed to the upper-entry calls, which copy its rear
                // racking value.
                var lastRowLowerEntry = GetLastRowLowerEntry(listRangeInfoOfPatternLeftAndRightL0, listRangeInfoOfPatternLeftAndRightL1);

                rangesInPattern = rangesInPatternL0;
                if (rangesInPattern.Any())
                {
                    if (!HandleLayerRanges(listRangeInfoOfPatternLeftAndRightL0, machineData, fairIsleDoublingRowInfo, false, true, lastRowLowerEntry))
                    {
                        break;
                    }
                }

                rangesInPattern = rangesInPatternL1;
                if (rangesInPattern.Any())
                {
                    if (!HandleLayerRanges(listRangeInfoOfPatternLeftAndRightL1, machineData, fairIsleDoublingRowInfo, true, true, lastRowLowerEntry))
                    {
                        break;
                    }
                }

                // Outside KW state the layer 0 results are inserted directly into the pattern
                // state. In KW state both layers are merged first.
                if (!GetPatternState().IsStateKw)
                {
                    SetInsertState(GetPatternState());
                    InsertLayerRangesToPattern(listRangeInfoOfPatternLeftAndRightL0);
                }
                else
                {
                    MergeLayerRangesAndInsertToPattern(listRangeInfoOfPatternLeftAndRightL0, listRangeInfoOfPatternLeftAndRightL1);
                }

                // Inserted rows that stay empty after insertion are removed, so a row info that
                // needs no doubling leaves no trace.
                if (insertedRowForFairIsleDoublingRowInfo != null)
                {
                    foreach (var actRow in insertedRowForFairIsleDoublingRowInfo)
                    {
                        if (actRow != null && actRow.IsEmptyOrNANotRow)
                        {
                            GetPatternState().RemoveRow(actRow);
                        }
                    }
                }
            }

            // Messages gathered in errorList reach the public list only on failure.
            if (!isValid)
            {
                foreach (var em in errorList)
                {
                    FairIsleDoublingErrorList.Add(em);
                }
            }

            return isValid;
        }

        #endregion

        /// <summary>
        /// Returns false when the layer lacks a mark or stepping row, when no rows could be
        /// inserted, or when HandleRangeOfPattern reports a max racking error. For each shape group
        /// it builds a full-width knitting element on the chosen inserted row and runs
        /// HandleRangeOfPattern into it. A second pass runs when the first pass asks for one.
        /// </summary>
        private bool HandleLayerRanges(List<RangeInfoOfPatternLeftAndRight> listRangeInfoOfPatternLeftAndRight, IMachineData machineData, FairIsleDoublingRowInfo fairIsleDoublingRowInfo, bool isLayerL1, bool isUpperEntry, IRowData lastRowLowerEntry = null)
        {
            // A missing layer 1 info yields null here, so the method returns false for that layer.
            actMarkRow = isLayerL1 ? fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL1?.markRow : fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL0?.markRow;
            steppingRow = isLayerL1 ? fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL1?.steppingRow : fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL0?.steppingRow;

            if (steppingRow is null || actMarkRow is null)
            {
                return false;
            }

            // Rows are inserted only once per row info. The first call that finds an
            // insertAfterRow inserts them, and every later call reuses them, including a call for
            // the other layer.
            if (insertedRowForFairIsleDoublingRowInfo == null || !insertedRowForFairIsleDoublingRowInfo.Any())
            {
                if (isLayerL1)
                {
                    if (fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL1?.insertAfterRow != null)
                    {
                        // Two rows are inserted after insertAfterRow. They are recorded in
                        // AllInsertedRows and receive the form piece number of insertAfterRow.
                        insertedRowForFairIsleDoublingRowInfo = GetPatternState().InsertRows(fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL1.insertAfterRow.RowIndex, 2, true, false, false);
                        AllInsertedRows.UnionWith(insertedRowForFairIsleDoublingRowInfo);
                        CopyFormPieceNumber(insertedRowForFairIsleDoublingRowInfo, fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL1.insertAfterRow);
                    }
                }

                if (!isLayerL1)
                {
                    if (fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL0?.insertAfterRow != null)
                    {
                        insertedRowForFairIsleDoublingRowInfo = GetPatternState().InsertRows(fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL0.insertAfterRow.RowIndex, 2, true, false, false);
                        AllInsertedRows.UnionWith(insertedRowForFairIsleDoublingRowInfo);
                        CopyFormPieceNumber(insertedRowForFairIsleDoublingRowInfo, fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL0.insertAfterRow);
                    }
                }

                if (insertedRowForFairIsleDoublingRowInfo == null || !insertedRowForFairIsleDoublingRowInfo.Any())
                {
                    return false;
                }
            }

            // With inserted rows [r1, r2], the lower entry works on r1 and the upper entry on r2.
            var row = isUpperEntry ? insertedRowForFairIsleDoublingRowInfo.LastOrDefault() : insertedRowForFairIsleDoublingRowInfo.FirstOrDefault();
            if (row == null)
            {
                return false;
            }

            //Between upper and lower entry, the racking must have the same value
            if (isUpperEntry && lastRowLowerEntry != null)
            {
                // Both racking values must be present. Then the upper entry takes the lower
                // entry's value cast to sbyte, so the two entries rack equally.
                var rackingUpperEntry = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                var rackingLowerEntry = lastRowLowerEntry.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();


                if (rackingUpperEntry?.Value != null)
                {
                    if (rackingLowerEntry?.Value != null)
                    {
                        rackingUpperEntry.SetValue((sbyte)rackingLowerEntry.Value);
                        row.Set(ControlDataKind.RackingRearValue, rackingUpperEntry);
                    }
                }
            }

            //Always add rear racking for first insert row of technic
            var rackingType = row.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
            // This runs for every call, lower and upper entry alike.
            rackingType?.SetRackingType(RackingTypeKind.Normal);
            row.Set(ControlDataKind.RackingRearType, rackingType);

            // Each group holds one shape's ranges for this layer, left and/or right.
            foreach (var gp in rangesInPattern.GroupBy(g => g.shapeIndex))
            {
                //one rangeInfoOfPatternLeftAndRight = left and right range of a shape
                var rangeInfoOfPatternLeftAndRight = listRangeInfoOfPatternLeftAndRight.FirstOrDefault(i => i.shapeIndex == gp.Key);
                // An entry is created only on the first call for a shape. Later calls, such as the
                // upper entry, fill the same object, and the inserted rows are stored only at
                // creation.
                if (rangeInfoOfPatternLeftAndRight == null)
                {
                    rangeInfoOfPatternLeftAndRight = new RangeInfoOfPatternLeftAndRight
                    {
                        shapeIndex = gp.Key
                    };
                    listRangeInfoOfPatternLeftAndRight.Add(rangeInfoOfPatternLeftAndRight);
                    rangeInfoOfPatternLeftAndRight.insertedRowForFairIsleDoublingRowInfo = insertedRowForFairIsleDoublingRowInfo.ToArray();
                }

                // A null range skips the shape without touching its entry.
                var rangeOfPattern = GetRange(gp.ToList(), isUpperEntry);
                if (rangeOfPattern != null)
                {
                    if (rangeOfPattern.isLeft)
                    {
                        // An upper-entry call replaces the left range and destination state
                        // written by the lower entry. The IsUpperEntry flag records which entry
                        // the stored values belong to.
                        rangeInfoOfPatternLeftAndRight.rangeInfoOfPatternLeft = rangeOfPattern;
                        rangeInfoOfPatternLeftAndRight.rangeInfoOfPatternLeftIsUpperEntry = isUpperEntry;
                        // The knitting element spans the single chosen row and every needle from 0
                        // to NrOfNeedles - 1. Its first and last rows become baseInsertRow and
                        // actInsertRow for HandleRangeOfPattern.
                        rangeInfoOfPatternLeftAndRight.destinationStateLeft = CreateKnittingElement(row, row, 0, GetPatternState().NrOfNeedles - 1);
                        SetInsertState(rangeInfoOfPatternLeftAndRight.destinationStateLeft.StateData);
                        baseInsertRow = rangeInfoOfPatternLeftAndRight.destinationStateLeft.StateData.Rows.FirstOrDefault();
                        actInsertRow = rangeInfoOfPatternLeftAndRight.destinationStateLeft.StateData.Rows.LastOrDefault();
                    }
                    else
                    {
                        rangeInfoOfPatternLeftAndRight.rangeInfoOfPatternRight = rangeOfPattern;
                        rangeInfoOfPatternLeftAndRight.rangeInfoOfPatternRightIsUpperEntry = isUpperEntry;
                        rangeInfoOfPatternLeftAndRight.destinationStateRight = CreateKnittingElement(row, row, 0, GetPatternState().NrOfNeedles - 1);
                        SetInsertState(rangeInfoOfPatternLeftAndRight.destinationStateRight.StateData);
                        baseInsertRow = rangeInfoOfPatternLeftAndRight.destinationStateRight.StateData.Rows.FirstOrDefault();
                        actInsertRow = rangeInfoOfPatternLeftAndRight.destinationStateRight.StateData.Rows.LastOrDefault();
                    }

                    //Main process
                    isDoubleJersey = false;
                    hasInsertKnittingRange = false;
                    var workError = HandleRangeOfPattern(rangeOfPattern, machineData, false);
                    // A max racking error stops this layer and, through Start, all remaining row
                    // infos.
                    if ((EWorkError.EMaxRackingError & workError) != 0)
                    {
                        return false;
                    }

                    // The pattern tests for exact equality, not flags, so the checks below apply
                    // to every other result. Min racking underflow, zero tiles or zero needles end
                    // the shape loop without storing isDoubleJersey or removing the first row, yet
                    // the method still returns true.
                    if (workError is not (EWorkError.ECheckBorderError /* EMinBorderUnderflow, EMaxBorderOverflow */ or EWorkError.ETileValidError))
                    {
                        if ((EWorkError.EMinRackingUnderflow & workError) != 0)
                        {
                            break;
                        }

                        if ((EWorkError.ETileCountZero & workError) != 0 || (EWorkError.ENeedleCountZero & workError) != 0)
                        {
                            break;
                        }
                    }

                    rangeOfPattern.isDoubleJersey = isDoubleJersey;

                    // After the main pass, the first row of the side's destination state is
                    // removed.
                    if (rangeOfPattern.isLeft)
                    {
                        rangeInfoOfPatternLeftAndRight.destinationStateLeft.StateData.RemoveRow(rangeInfoOfPatternLeftAndRight.destinationStateLeft.StateData.FirstRow);
                    }
                    else
                    {
                        rangeInfoOfPatternLeftAndRight.destinationStateRight.StateData.RemoveRow(rangeInfoOfPatternLeftAndRight.destinationStateRight.StateData.FirstRow);
                    }

                    //for preventing HT holes HandleRangeOfPattern() must get called twice!
                    if (hasInsertKnittingRange)
                    {
                        if (rangeOfPattern.isLeft)
                        {
                            rangeInfoOfPatternLeftAndRight.destinationStateKnitLeft = CreateKnittingElement(row, row, 0, GetPatternState().NrOfNeedles - 1);
                            SetInsertState(rangeInfoOfPatternLeftAndRight.destinationStateKnitLeft.StateData);
                            baseInsertRow = rangeInfoOfPatternLeftAndRight.destinationStateKnitLeft.StateData.Rows.FirstOrDefault();
                            actInsertRow = rangeInfoOfPatternLeftAndRight.destinationStateKnitLeft.StateData.Rows.LastOrDefault();
                        }
                        else
                        {
                            rangeInfoOfPatternLeftAndRight.destinationStateKnitRight = CreateKnittingElement(row, row, 0, GetPatternState().NrOfNeedles - 1);
                            SetInsertState(rangeInfoOfPatternLeftAndRight.destinationStateKnitRight.StateData);
                            baseInsertRow = rangeInfoOfPatternLeftAndRight.destinationStateKnitRight.StateData.Rows.FirstOrDefault();
                            actInsertRow = rangeInfoOfPatternLeftAndRight.destinationStateKnitRight.StateData.Rows.LastOrDefault();
                        }

                        HandleRangeOfPattern(rangeOfPattern, machineData, true);
                    }
                }
            }

            return true;
        }
    }
}
