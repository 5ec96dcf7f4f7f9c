/*
 * Splits pattern rows that carry weft-yarn plating colors into pairs of rows, but only when the
 * machine's presser foot type is TypeW. Start first gathers the plating yarn carrier entries whose
 * plating color is used in the pattern and has SinkerPeriod yarn colors, and merges them per
 * design color into WeftYarnInformation records. It then walks the row range. For a row whose
 * YcColorRanges metadata covers one of those colors, it inserts a row, rewrites the span's needle
 * actions and locks both rows of the pair. Finally the affected row range goes to the plating
 * color evaluator, which sets the presser foot types.
 */
using Phx.Components.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
    public class ProcessUnitHandleWeftYarn : ProcessUnitTechnicBase, IProcessUnitHandleWeftYarn
    {


        //------------------------------------------------------------------------------
        public override string UnitAbbreviation
        {
            get
            {
                // The unit is identified by the HWY evidence message kind.
                return EvidenceMessageKind.HWY.ToString();
            }
        }
        //------------------------------------------------------------------------------
        //Starts process unit for first time for complete pattern charting.
        public override void Start()
        {

            // On any other presser foot type the whole unit does nothing.
            if (!(MachineData.Attrib.System.PresserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW))
                return;
            // Charts every row, from 0 through NrOfRows - 1.
            Start(0, State.NrOfRows - 1);
        }
        //------------------------------------------------------------------------------
        public void Start(int fromRowIndex, int toRowIndex)
        {
            Trace.WriteLine("ProcessUnitHandleWeftYarn started...");

            var yarnCarrierCommonFunctions = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();
            // The helper needs the current state because it later updates the carriers of the rows
            // this method changes.
            yarnCarrierCommonFunctions.StateData = State;

            var plateColorRefC = PatternProject.TablePlatingColor;
            var platingYarnCarrierRefTable = Order.TablePlatingYarnCarrier;

            // Keeps the plating colors that also exist in the color table and are marked used in
            // this pattern. The query is lazy, so it is evaluated again for each carrier entry
            // tested on the next line.
            var usedPlatingColors = plateColorRefC.Where(platingColor => PatternProject.TableColor.ContainsKey(platingColor.Key) && SinglePattern.UsedInformation.IsTableKeyUsed(TableKind.Color, platingColor.Key));
            // Keeps the plating carrier entries whose plating color key matches one of the used
            // plating colors.
            var usedPlatingCarrierC = platingYarnCarrierRefTable.Where(_ => usedPlatingColors.Any(platingColor => platingColor.Key.Key == _.PlatingColorKey.Key));

            var weftYarnInformations = new List<WeftYarnInformation>();
            foreach (var platingColorYc in usedPlatingCarrierC)
            {
                var yarnColors = new List<ushort>();
                var furtherYarns = new List<ushort>();
                // Sorts the non-empty yarn colors of the entry by flag: SinkerPeriod colors become
                // main weft yarns, and colors with any other flag become fixing yarns.
                for (var j = 0; j < platingColorYc.NumberOfColors; j++)
                {
                    var yarnColorKey = platingColorYc.GetYcColorKey(j);
                    if (yarnColorKey.Key != Key16.Empty.Key)
                    {
                        if (platingColorYc.GetWeftYarnFlags(j) != WeftYarnFlags.SinkerPeriod)
                        {
                            furtherYarns.Add(yarnColorKey.Key);
                        }
                        else
                        {
                            yarnColors.Add(yarnColorKey.Key);
                        }
                    }
                }

                // An entry without any SinkerPeriod color adds nothing, even if it has fixing
                // yarns.
                if (!yarnColors.Any()) continue;

                // Several carrier entries can share one design color; their lists are appended to
                // the first record. For example, entries with main colors {3} and {5} for the same
                // design color give one record with {3, 5}.
                var weftYarnInfo = weftYarnInformations.FirstOrDefault(a => a.DesignColor == platingColorYc.PlatingColorKey.Key);
                if (weftYarnInfo != null)
                {
                    weftYarnInfo.SingleMainYcColorsQs.AddRange(yarnColors);
                    weftYarnInfo.FixingYcs.AddRange(furtherYarns);
                    continue;
                }

                weftYarnInfo = new WeftYarnInformation
                {
                    DesignColor = platingColorYc.PlatingColorKey.Key,
                    SingleMainYcColorsQs = yarnColors,
                    FixingYcs = furtherYarns
                };
                weftYarnInformations.Add(weftYarnInfo);
            }

            // Without weft yarn colors no row can be affected, so the row scan and presser foot
            // evaluation are skipped.
            if (weftYarnInformations.Count == 0)
            {
                return;
            }

            // int.MinValue marks "no row changed yet"; later both values hold row indices of
            // changed rows.
            var minRow = int.MinValue;
            var maxRow = int.MinValue;

            for (var index = fromRowIndex; index <= toRowIndex; index++)
            {
                var processRow = State.GetRowByIndex(index);

                if (processRow.IsEmptyOrNANotRow)
                {
                    continue;
                }

                var rowLockInstruction = processRow.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction;
                // Rows already locked to a predecessor or successor station are left alone. This
                // includes both rows of any pair this loop has already created.
                if (rowLockInstruction == LockInstructionKind.LockPredStation || rowLockInstruction == LockInstructionKind.LockPostStation)
                {
                    continue;
                }

                // Rows without YcColorRanges metadata have no per-carrier needle spans to work on.
                var rowColorRanges = processRow.MetaData.GetCustomMetaData("YcColorRanges");
                if (rowColorRanges == null)
                {
                    continue;
                }

                var customMetaData = (List<YcRangeInfo>)rowColorRanges.Value;
                var newYarnCarriers = new List<ushort>();

                var inPatternCleanedSomething = false;

                var yarnCarriersFound = new List<WeftYarnInformation>();
                // For each weft yarn record, takes the first range of this row that uses its
                // design color. The record's SpanInPattern is overwritten on every row, so it is
                // only valid for the current row. All of the record's main colors are collected
                // into newYarnCarriers.
                foreach (var tmpWeftYarnInfo in weftYarnInformations)
                {
                    foreach (var rangeInfo in customMetaData)
                    {
                        if (!rangeInfo.UsedColors.Any(a => a.DesignColor == tmpWeftYarnInfo.DesignColor))
                        {
                            continue;
                        }
                        tmpWeftYarnInfo.SpanInPattern = rangeInfo.Span;
                        yarnCarriersFound.Add(tmpWeftYarnInfo);
                        newYarnCarriers.AddRange(tmpWeftYarnInfo.SingleMainYcColorsQs);
                        break;
                    }
                }

                foreach (var weftYarnInfo in yarnCarriersFound)
                {
                    var needToCleanRow = false;

                    var span = weftYarnInfo.SpanInPattern;
                    var actualWheelNeedleChart = processRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    var actualWheelNeedleChartRear = processRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                    // With fixing yarns the row is always split. Without them it is split only
                    // when the span holds a split stitch or stitch transfer on the front or rear
                    // bed; otherwise the next found record is tried.
                    if (!weftYarnInfo.FixingYcs.Any())
                    {
                        if (!actualWheelNeedleChart.Skip(span.Start).Take(span.Count).Any(a => a == NeedleActionId.SplitStitch || a == NeedleActionId.StitchTransfer) &&
                            !actualWheelNeedleChartRear.Skip(span.Start).Take(span.Count).Any(a => a == NeedleActionId.SplitStitch || a == NeedleActionId.StitchTransfer))
                        {
                            continue;
                        }
                        needToCleanRow = true;
                    }

                    // Inserts one row at the current index. toRowIndex grows by one so the
                    // original last row is still reached.
                    State.InsertRows(index, 1, true, true, true);
                    inPatternCleanedSomething = true;
                    toRowIndex++;

                    var actualWheelNeedleChartNew = actualWheelNeedleChart.GetWriteable();
                    var actualWheelRearNeedleChartNew = actualWheelNeedleChartRear.GetWriteable();
                    // A missing rear racking value counts as 0, so rear positions line up with
                    // front positions.
                    var rackingRearValue = processRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;

                    // now the sequence actionsRw needs to be decrease, because former transfers now convert to knitting
                    for (var pos = span.Start; pos < span.Start + span.Count; pos++)
                    {
                        // The rear bed is addressed shifted by the racking. For example, with
                        // racking 2, front position 10 pairs with rear position 8.
                        var posRear = pos - rackingRearValue;

                        // Front
                        if (actualWheelNeedleChartNew[pos] == NeedleActionId.StitchTransfer || actualWheelNeedleChartNew[pos] == NeedleActionId.Not || actualWheelNeedleChartNew[pos] == NeedleActionId.DoubleCourse)
                        {
                            // Transfers, empty needles and double courses on the front become
                            // PlatingNoneSteter. Any other action that is not already a plating
                            // action becomes knit-only without IP.
                            actualWheelNeedleChartNew[pos] = NeedleActionId.PlatingNoneSteter;
                        }
                        else if (actualWheelNeedleChartNew[pos] != NeedleActionId.PlatingNoneSteter && actualWheelNeedleChartNew[pos] != NeedleActionId.PlatingMemoSteter)
                        {
                            actualWheelNeedleChartNew[pos] = NeedleActionId.StitchOnlyNoIp;
                        }

                        // Rear
                        if (actualWheelRearNeedleChartNew[posRear] == NeedleActionId.StitchTransfer || 
                            actualWheelRearNeedleChartNew[posRear] == NeedleActionId.Not || 
                            actualWheelRearNeedleChartNew[posRear] == NeedleActionId.DoubleCourse)
                        {
                            // A transfer, empty needle or double course on the rear overrides the
                            // front result with PlatingMemoSteter and makes the rear knit-only.
                            // For example, Not on both beds gives front PlatingMemoSteter and rear
                            // StitchOnlyNoIp.
                            actualWheelNeedleChartNew[pos] = NeedleActionId.PlatingMemoSteter;
                            actualWheelRearNeedleChartNew[posRear] = NeedleActionId.StitchOnlyNoIp;
                        }
                        else if (actualWheelRearNeedleChartNew[posRear] != NeedleActionId.PlatingNoneSteter && actualWheelRearNeedleChartNew[posRear] != NeedleActionId.PlatingMemoSteter)
                        {
                            actualWheelRearNeedleChartNew[posRear] = NeedleActionId.StitchOnlyNoIp;
                        }
                    }
                    // The writable charts only take effect once they are set back on the row.
                    processRow.Set(NeedleDataKind.NeedleActionFront, actualWheelNeedleChartNew);
                    processRow.Set(NeedleDataKind.NeedleActionRear, actualWheelRearNeedleChartNew);

                    // Clears the W presser foot data on this row and locks it to its predecessor
                    // station.
                    processRow.Set(ControlDataKind.PresserFootW, null);
                    var actualYarnCarrierLock = processRow.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).GetWriteable();
                    actualYarnCarrierLock.SetInstruction(LockInstructionKind.LockPredStation);
                    processRow.Set(ControlDataKind.LockRearrangeRow, actualYarnCarrierLock);

                    // The row now at index + 1 becomes the second row of the pair.
                    var processRowOld = State.GetRowByIndex(index + 1);

                    if (needToCleanRow)
                    {
                        // Without fixing yarns the second row keeps only plain stitches over the
                        // span, and its carriers are cleared.
                        ProcessWeftYarnConvertTransfer(processRowOld, span.Start, span.Count);
                    }
                    else
                    {
                        // Removes the main weft yarn carriers from the second row. Removals go to
                        // a cloned list while the loop walks the row's own collection, and the
                        // clone is then stored back.
                        var currentYcColors = (IControlDataYcsRw)processRowOld.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).PhxClone();

                        foreach (var yc in processRowOld.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable())
                        {
                            if (weftYarnInfo.SingleMainYcColorsQs.Contains(yc.YcColorKey.Key))
                            {
                                currentYcColors.Remove(yc);
                            }
                        }

                        processRowOld.Set(ControlDataKind.Ycs, currentYcColors);

                        var restColorRanges = new List<YcRangeInfo>();
                        // Splits the ranges by main carrier: ranges whose carrier is one of the
                        // collected weft yarns move to the first row, and the rest stay on the
                        // second row.
                        var entryLeft = customMetaData.Where(a => !newYarnCarriers.Contains(a.SingleMainYcColor));
                        restColorRanges.AddRange(entryLeft);
                        processRowOld.MetaData.SetCustomMetaData("YcColorRanges", new CustomMetaDataItem { Value = restColorRanges });

                        var entryUsed = customMetaData.Where(a => newYarnCarriers.Contains(a.SingleMainYcColor)).ToList();
                        processRow.MetaData.SetCustomMetaData("YcColorRanges", new CustomMetaDataItem { Value = entryUsed });
                    }

                    var presserFoodW = processRowOld.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).GetWriteable();
                    // Automatic presser foot W handling is turned off for the second row, and the
                    // row is locked to its successor station.
                    presserFoodW.IsAuto = false;
                    processRowOld.Set(ControlDataKind.PresserFootW, presserFoodW);

                    var oldYarnCarrierLock = processRowOld.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).GetWriteable();
                    oldYarnCarrierLock.SetInstruction(LockInstructionKind.LockPostStation);
                    processRowOld.Set(ControlDataKind.LockRearrangeRow, oldYarnCarrierLock);

                    // Rows are visited in increasing order, so the first changed row gives minRow
                    // and each later one raises maxRow.
                    if (minRow == int.MinValue)
                    {
                        minRow = processRowOld.RowIndex;
                    }
                    maxRow = processRowOld.RowIndex;

                    // At most one weft yarn record splits a row, even if several matched.
                    break;
                }

                // The first row of the pair keeps only the collected weft yarn carriers. Carrier
                // positions are then refreshed for both rows of the pair.
                if (inPatternCleanedSomething && newYarnCarriers.Any())
                {
                    var oldYcColors = (IControlDataYcsRw)processRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).PhxClone();
                    foreach (var yc in processRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable())
                    {
                        if (!newYarnCarriers.Contains(yc.YcColorKey.Key))
                        {
                            oldYcColors.Remove(yc);
                        }
                    }
                    processRow.Set(ControlDataKind.Ycs, oldYcColors);

                    yarnCarrierCommonFunctions.UpdateNotMovedYarnCarriers(processRow.RowIndex, true);
                    yarnCarrierCommonFunctions.UpdateNotMovedYarnCarriers(processRow.RowIndex+1, true);
                }

                // Together with the loop increment this skips the second row of the pair, so the
                // next row examined is index + 2.
                if (inPatternCleanedSomething)
                {
                    // makes sure that the inner for cycle works with the new inserted row.
                    index++;
                }
            }

            if (minRow != int.MinValue && maxRow != int.MinValue)
            {
                var processUnitEvalPlating = DependencyInjectionFactory.GetInstance<IProcessUnitEvaluatePlatingColors>();
                if (processUnitEvalPlating != null)
                {
                    var numberOfSystems = MachineData.Attrib.System.SysCount;
                    // With tandem available and enabled and a comb usage other than Comb, only
                    // half the systems count. For example, 4 systems give 2, and with integer
                    // division 3 systems give 1.
                    if (MachineData.Attrib.Tandem.IsAvailable && MachineData.Attrib.Tandem.IsEnabled && Configuration.CombUsage != Phx.Components.Data.PatternData.Config.CombUsage.Comb)
                    {
                        numberOfSystems /= 2;
                    }
                    // Presser foot types are set only for the span between the first and last
                    // changed second rows.
                    processUnitEvalPlating.SetPressfootTypesByConfiguration(minRow, maxRow, MachineData, numberOfSystems, State);
                }
            }
        }

        //------------------------------------------------------------------------------
        private void ProcessWeftYarnConvertTransfer(IRowData rowInserted, int startPosFront, int cntPos)
        {
            // Collects writable copies of the action, color index and carrier color charts for
            // both beds, so that all six can be set back at the end.
            var needleActionChartFront = rowInserted.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var needleActionChartRear = rowInserted.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var needleColorIndexFront = rowInserted.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var needleColorIndexRear = rowInserted.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var needleYcColorPreFront = rowInserted.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
            var needleYcColorPreRear = rowInserted.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

            //we need to delete all symbols which belongs to transfers, so we set it only to knit - first bullet
            var rackingRearValue = rowInserted.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            for (int i = startPosFront; i < startPosFront + cntPos; i++)
            {
                // Split stitches and stitch transfers turn into a plain stitch, and every other
                // action in the span turns into Not.
                if (needleActionChartFront[i] == NeedleActionId.SplitStitch || needleActionChartFront[i] == NeedleActionId.StitchTransfer)
                {
                    needleActionChartFront[i] = NeedleActionId.Stitch;
                }
                else
                {
                    needleActionChartFront[i] = NeedleActionId.Not;
                }
                // Colors and carrier color keys in the span are reset to Key16.Empty on both beds.
                needleColorIndexFront[i] = Key16.Empty;
                needleYcColorPreFront[i] = Key16.Empty;

                if (needleActionChartRear[i - rackingRearValue] == NeedleActionId.SplitStitch || needleActionChartRear[i - rackingRearValue] == NeedleActionId.StitchTransfer)
                {
                    needleActionChartRear[i - rackingRearValue] = NeedleActionId.Stitch;
                }
                else
                {
                    needleActionChartRear[i - rackingRearValue] = NeedleActionId.Not;
                }
                needleColorIndexRear[i - rackingRearValue] = Key16.Empty;
                needleYcColorPreRear[i - rackingRearValue] = Key16.Empty;
            }
            rowInserted.Set(NeedleDataKind.NeedleActionFront, needleActionChartFront);
            rowInserted.Set(NeedleDataKind.NeedleActionRear, needleActionChartRear);
            rowInserted.Set(NeedleDataKind.ColorIndexFront, needleColorIndexFront);
            rowInserted.Set(NeedleDataKind.ColorIndexRear, needleColorIndexRear);
            rowInserted.Set(NeedleDataKind.YcDefinitionColorKeyFront, needleYcColorPreFront);
            rowInserted.Set(NeedleDataKind.YcDefinitionColorKeyRear, needleYcColorPreRear);
            // The row's carrier list is cleared entirely, not just within the span.
            rowInserted.Set(ControlDataKind.Ycs, null);
        }

        /// <summary>
        /// Holds the yarn carriers for one design (plating) color. SingleMainYcColorsQs holds the
        /// SinkerPeriod yarn colors, FixingYcs holds the others, and SpanInPattern holds the needle
        /// span matched in the row currently being processed.
        /// </summary>
        private class WeftYarnInformation
        {
            public ushort DesignColor { get; set; }
            public List<ushort> SingleMainYcColorsQs { get; set; }
            public List<ushort> FixingYcs { get; set; }
            public PhxSpan<int> SpanInPattern { get; set; }
        }
    }
}
