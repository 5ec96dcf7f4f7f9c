/*
 * Copies binding-off data from the KE tile rows into the State pattern rows named by the entries
 * of insertList, widens the State needle bed when those entries reach past either edge, walks
 * transfer rows in a row range, and records binding-off messages. SetKeDataToState works in two
 * passes over insertList: whole-range entries (isNotRangeMark) first, then the connection rows of
 * hasCp entries, then entries that copy only a needle span. InsertNeedles shifts xPoxInState,
 * bindingOffRanges and the shape data, so the State positions used by SetKeDataToState depend on
 * it. The methods share insertList, actRangeInfo, actKeTile, actInsideSpans, shapeRangeListState
 * and messagesBindingOff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff
    {
        #region private Methods
        private bool SetKeDataToState()
        {
            // Each SetColorToRange call overwrites result, so the method returns the outcome of
            // the last coloured knit row, or true if no entry had a knit row in both State and KE.
            bool result = true;
            var typeDef = Data.PatternData.State.NeedleDataKind.r43_neg5_neqpos15;
            // The control data kinds copied by every InsertControlDataTo call below are all
            // ControlDataKind values except KnittingInRacking; for isVJAvV entries that kind is
            // instead read, flagged and written back on the State row itself.
            var intererstingStateData = Enum.GetValues(typeof(Data.PatternData.State.ControlDataKind)).Cast<Data.PatternData.State.ControlDataKind>().ToList().FindAll(entry => entry != Data.PatternData.State.ControlDataKind.KnittingInRacking
                                                                                                                                                                      && true /* other version: entry != Data.PatternData.State.ControlDataKind.PartitionInFlanking */
                                                                                                                                                                      && true /* other version: entry != Data.PatternData.State.ControlDataKind.PartitionOutFlanking */
                                                                                                                                                                      && true /* other version: entry != Data.PatternData.State.ControlDataKind.CarrierChangeBackTechnic */
                                                                                                                                                                      && true /* other version: entry != Data.PatternData.State.ControlDataKind.RowLengthTechicsRow */
                                                                                                                                                                      && true /* other version: entry != Data.PatternData.State.ControlDataKind.ColorTechnicRow */).ToArray();
            // The hasCp entries are sorted with RangeComparer so that they can be paired by index
            // after the first pass, for example entries 0 and 2, and 1 and 3, when there are four.
            List<RangeInsertInfo> hasCpInsertList = insertList.FindAll(entry => entry.hasCp);
            hasCpInsertList.Sort(new RangeComparer());
            foreach (RangeInsertInfo insert in this.insertList)
            {
                // Only the Y values of these positions are used in this pass, as row indices for
                // InsertControlDataTo.
                Data.Position<int> positionInKe = new Data.Position<int>(0, 0);
                Data.Position<int> positionInState = new Data.Position<int>(0, 0);
                positionInKe.X = insert.xPosInKe;
                positionInKe.Y = insert.rowInKe.RowIndex;

                positionInState.X = insert.xPoxInState;
                positionInState.Y = insert.rowInState.RowIndex;

                if (insert.isNotRangeMark)
                {
                    // Whole-range entries: racking is set first, then inserted rows without a
                    // connection partner get the outside-form data before any KE data is written.
                    SetRackingToPatternRow(insert);
                    if (insert.isInserted && !insert.hasCp)
                    {
                        SetOutsideFormToInsertedRow(insert.rowInState);
                    }
                    // startPos and endPos start as the full active range and are passed by ref, so
                    // SetKeDataToInsertedRow can narrow or move them; the colour step below uses
                    // the values it leaves.
                    var startPos = actRangeInfo.FromNeedle;
                    var endPos = actRangeInfo.ToNeedle;

                    SetKeDataToInsertedRow(insert.rowInState, insert.rowInKe.RowIndex, ref startPos, ref endPos);


                    if (insert.rowInState.IsKnitRow && insert.rowInKe.IsKnitRow)
                    {
                        var colorInKeResult = insert.color;
                        var ycolorInKeResult = insert.ycolor;
                        var colors = actKeTile.GetColors(insert.rowInKe.RowIndex);

                        // When the first colour of the KE row is of a yarn carrier, plating,
                        // multi-system or technic type, its main key number replaces the key of
                        // both the entry colour and the ycolor; otherwise the entry's own colours
                        // are used unchanged.
                        if (colors != null && colors.Any())
                        {
                            var keColorType = colors[0].GetTableColorType();
                            if (Data.PatternData.Tables.TableColorTypes.YarnCarrierColor == keColorType
                                || Data.PatternData.Tables.TableColorTypes.PlatingYcColor == keColorType
                                || Data.PatternData.Tables.TableColorTypes.MultiSystemYcColor == keColorType
                                || Data.PatternData.Tables.TableColorTypes.TechnicColor == keColorType)
                            {
                                colorInKeResult.Key = colors[0].GetColorKeyMainNumber();
                                ycolorInKeResult.Key = colors[0].GetColorKeyMainNumber();
                            }
                        }
                        // The needle count is inclusive, so startPos 10 and endPos 19 colour 10
                        // needles.
                        result = SetColorToRange(insert.rowInState, startPos, endPos - startPos + 1, colorInKeResult, ycolorInKeResult);
                    }
                    if (insert.isVJAvV)
                    {
                        // Needle data across the whole active range is shifted by the entry's rear
                        // racking before the control data is copied.
                        ShiftNeedleData(insert.rowInState, actRangeInfo.FromNeedle, actRangeInfo.ToNeedle, insert.rackingRear);
                    }

                    keInsert.InsertControlDataTo(keRegionizedBindingOff.StateData, State, positionInKe.Y, positionInState.Y, intererstingStateData, true, true, false, false);
                    if (insert.isVJAvV)
                    {
                        var kicRw = insert.rowInState.GetOrDefault<Data.PatternData.State.IControlDataKnittingInRacking>(Data.PatternData.State.ControlDataKind.KnittingInRacking).GetWriteable();
                        kicRw.SetIsVjaV(true);
                        insert.rowInState.Set(Data.PatternData.State.ControlDataKind.KnittingInRacking, kicRw);
                    }
                }
            }
            // Connection rows are built only for exactly two or four hasCp entries; for any other
            // count this step is skipped and actRangeInfo.SrcRow stays as it was.
            if (hasCpInsertList.Count() == 2)
            {
                var hasCpRowFirst = hasCpInsertList.First().rowInState;
                var hasCpRowSecond = hasCpInsertList.Last().rowInState;
                // With two entries, the second row receives the outside form and the data of the
                // first row, and becomes the new source row of the active range.
                SetOutsideFormToInsertedRow(hasCpRowSecond);
                ShiftDataToConnectionRow(hasCpRowFirst, hasCpRowSecond, false, hasCpInsertList.Last());
                actRangeInfo.SrcRow = hasCpRowSecond;
            }
            else if (hasCpInsertList.Count() == 4)
            {
                // With four entries, the sorted list is paired as 0 with 2 and 1 with 3, each
                // second row getting the outside form and the shifted data of its partner.
                var hasCpRowFirst = hasCpInsertList.ElementAt(0).rowInState;
                var hasCpRowSecond = hasCpInsertList.ElementAt(2).rowInState;
                SetOutsideFormToInsertedRow(hasCpRowSecond);
                ShiftDataToConnectionRow(hasCpRowFirst, hasCpRowSecond, false, hasCpInsertList.ElementAt(2));

                hasCpRowFirst = hasCpInsertList.ElementAt(1).rowInState;
                hasCpRowSecond = hasCpInsertList.ElementAt(3).rowInState;
                SetOutsideFormToInsertedRow(hasCpRowSecond);
                ShiftDataToConnectionRow(hasCpRowFirst, hasCpRowSecond, false, hasCpInsertList.ElementAt(3));
            }

            foreach (RangeInsertInfo insert in this.insertList)
            {
                Data.Position<int> positionInKe = new Data.Position<int>(0, 0);
                Data.Position<int> positionInState = new Data.Position<int>(0, 0);
                positionInKe.X = insert.xPosInKe;
                positionInKe.Y = insert.rowInKe.RowIndex;

                positionInState.X = insert.xPoxInState;
                positionInState.Y = insert.rowInState.RowIndex;

                // Second pass: only entries that copy a needle span of length insert.length from
                // the KE row into the State row.
                if (!insert.isNotRangeMark)
                {
                    SetRackingToPatternRow(insert);
                    if (insert.isInserted && !insert.hasCp)
                    {
                        SetOutsideFormToInsertedRow(insert.rowInState);
                    }
                    // With no hasCp entries and a DelFromTech48 symbol, the row is passed as both
                    // source and target of the connection shift, with the flag set to true.
                    if (!hasCpInsertList.Any() && insert.symbol == Data.PatternData.State.SymbolId.DelFromTech48)
                    {
                        ShiftDataToConnectionRow(insert.rowInState, insert.rowInState, true, insert);
                    }
                    // Copies insert.length needles of one row, starting at xPosInKe in the KE
                    // data, to xPoxInState in the State row.
                    keInsert.InsertTo(keRegionizedBindingOff.StateData, State, positionInKe, positionInState, insert.length, 1, typeDef, false, false, Data.PatternData.EdgingType.Exact, false);
                    // Stitch lengths are set for the same span, falling back to the default front
                    // and rear values.
                    sharedMethods.SetAndEvaluateStitchLength(insert.rowInKe, insert.rowInState, positionInKe.X, insert.length, positionInState.X, defaultCdStitchLengthFront, defaultCdStitchLengthRear);

                    if (insert.rowInState.IsKnitRow && insert.rowInKe.IsKnitRow)
                    {
                        var colorInKeResult = insert.color;
                        var ycolorInKeResult = insert.ycolor;
                        var colors = actKeTile.GetColors(insert.rowInKe.RowIndex);

                        if (colors.Any())
                        {
                            var keColorType = colors[0].GetTableColorType();
                            if (Data.PatternData.Tables.TableColorTypes.YarnCarrierColor == keColorType
                                || Data.PatternData.Tables.TableColorTypes.PlatingYcColor == keColorType
                                || Data.PatternData.Tables.TableColorTypes.MultiSystemYcColor == keColorType
                                || Data.PatternData.Tables.TableColorTypes.TechnicColor == keColorType)
                            {
                                colorInKeResult.Key = colors[0].GetColorKeyMainNumber();
                                ycolorInKeResult.Key = colors[0].GetColorKeyMainNumber();
                            }
                        }

                        // Here only the copied span is coloured, starting at the State X position
                        // for insert.length needles.
                        result = SetColorToRange(insert.rowInState, positionInState.X, insert.length, colorInKeResult, ycolorInKeResult);
                    }
                    if (insert.isVJAvV)
                    {
                        ShiftNeedleData(insert.rowInState, actRangeInfo.FromNeedle, actRangeInfo.ToNeedle, insert.rackingRear);
                    }
                    keInsert.InsertControlDataTo(keRegionizedBindingOff.StateData, State, positionInKe.Y, positionInState.Y, intererstingStateData, true, true, false, false);
                    if (insert.isVJAvV)
                    {
                        var kicRw = insert.rowInState.GetOrDefault<Data.PatternData.State.IControlDataKnittingInRacking>(Data.PatternData.State.ControlDataKind.KnittingInRacking).GetWriteable();
                        kicRw.SetIsVjaV(true);
                        insert.rowInState.Set(Data.PatternData.State.ControlDataKind.KnittingInRacking, kicRw);
                    }
                }
            }

            return result;
        }

        private void InsertNeedles()
        {
            // insertList must not be empty, since Min and Max throw on an empty sequence.
            int minXState = insertList.Min(i => i.xPoxInState);
            if (minXState < 0)
            {
                // The default empty-needle actions are switched to Not while needles are inserted
                // and restored afterwards, so the new needles get Not on both beds without
                // changing the defaults for later inserts.
                var backupEmptyNeedleActionFront = State.DefaultNeedleData.EmptyNeedleActionFrontValue;
                var backupEmptyNeedleActionRear = State.DefaultNeedleData.EmptyNeedleActionRearValue;
                State.DefaultNeedleData.EmptyNeedleActionFrontValue = Data.PatternData.State.NeedleActionId.Not;
                State.DefaultNeedleData.EmptyNeedleActionRearValue = Data.PatternData.State.NeedleActionId.Not;
                // A negative minimum, for example -3, inserts 3 needles at index 0; every
                // xPoxInState then moves by 3, so the leftmost entry starts at 0, and every
                // binding-off range moves by the same amount.
                State.InsertNeedles(0, Math.Abs(minXState), false, false);
                insertList.ForEach(i => i.xPoxInState += Math.Abs(minXState));

                State.DefaultNeedleData.EmptyNeedleActionFrontValue = backupEmptyNeedleActionFront;
                State.DefaultNeedleData.EmptyNeedleActionRearValue = backupEmptyNeedleActionRear;

                bindingOffRanges.ForEach(i => { i.FromNeedle += Math.Abs(minXState); i.ToNeedle += Math.Abs(minXState); });
                var spans = actInsideSpans.ToList();
                var firstSpan = spans.FirstOrDefault();
                firstSpan.Count += Math.Abs(minXState);
                spans.RemoveAt(0);
                spans.Insert(0, firstSpan);
                actInsideSpans = spans;
                var rowState = actRangeInfo.Row;
                // Inside spans and shape ranges are read again from the active range row after the
                // needles have been inserted.
                actInsideSpans = rowState.GetInsideShapeSpans();
                shapeRangeListState = sharedMethods.GetShapeRangesInsideOutside(rowState);
            }
            // Computed after the left shift, so it uses the updated positions; for example, with
            // 100 needles an entry at 95 with length 8 ends at 103, so 3 needles are added after
            // needle 99.
            var maxXState = insertList.Max(i => i.xPoxInState + i.length);
            if (maxXState > State.NrOfNeedles)
            {
                var insertWidth = maxXState - State.NrOfNeedles;
                var backupEmptyNeedleActionFront = State.DefaultNeedleData.EmptyNeedleActionFrontValue;
                var backupEmptyNeedleActionRear = State.DefaultNeedleData.EmptyNeedleActionRearValue;
                State.DefaultNeedleData.EmptyNeedleActionFrontValue = Data.PatternData.State.NeedleActionId.Not;
                State.DefaultNeedleData.EmptyNeedleActionRearValue = Data.PatternData.State.NeedleActionId.Not;
                State.InsertNeedles(State.NrOfNeedles - 1, insertWidth, true, false);
                State.DefaultNeedleData.EmptyNeedleActionFrontValue = backupEmptyNeedleActionFront;
                State.DefaultNeedleData.EmptyNeedleActionRearValue = backupEmptyNeedleActionRear;
                var spans = actInsideSpans.ToList();
                var lastSpan = spans.LastOrDefault();
                lastSpan.Count += insertWidth;
                spans.RemoveAt(spans.Count - 1);
                spans.Add(lastSpan);
                actInsideSpans = spans;
                var rowState = actRangeInfo.Row;
                actInsideSpans = rowState.GetInsideShapeSpans();
                shapeRangeListState = sharedMethods.GetShapeRangesInsideOutside(rowState);
            }
        }

        private void DeleteDeliverTechnic(int fromRowIndex, int toRowIndex)
        {


            // The row range is inclusive at both ends.
            var rows = State.Rows.Where(i => i.RowIndex >= fromRowIndex && i.RowIndex <= toRowIndex);
            foreach (var row in rows)
            {
                if (row.IsTransferRow)
                {
                    // Writable copies of the front and rear needle action data are taken, and each
                    // one is written back only if its flag was set during the needle loop.
                    var nFrontRw = row.GetOrDefault<Data.PatternData.State.INeedleDataNeedleActionFront>(Data.PatternData.State.NeedleDataKind.r3_x_r4).GetWriteable();
                    var nBackRw = row.GetOrDefault<Data.PatternData.State.INeedleDataNeedleActionRear>(Data.PatternData.State.NeedleDataKind.r12_x_r13).GetWriteable();
                    if (nFrontRw != null && nBackRw != null)
                    {
                        bool isFrontChanged = false;
                        bool isBackChanged = false;
                        for (int i = 0; i < State.NrOfNeedles; i++)
                        {
                            if (false /* other version: nFrontRw[i] == Data.PatternData.State.NeedleActionId.CarrierForTechnik */)
                            {
                                nFrontRw[i] = Data.PatternData.State.NeedleActionId.Normal;
                                isFrontChanged = true;
                            }
                            if (false /* other version: nBackRw[i] == Data.PatternData.State.NeedleActionId.CarrierForTechnik */)
                            {
                                nBackRw[i] = Data.PatternData.State.NeedleActionId.Normal;
                                isBackChanged = true;
                            }
                        }
                        if (isFrontChanged)
                            row.Set(Data.PatternData.State.NeedleDataKind.r3_x_r4, nFrontRw);
                        if (isBackChanged)
                            row.Set(Data.PatternData.State.NeedleDataKind.r12_x_r13, nBackRw);
                    }
                }
            }

        }
        private void AddMessageBindingOff(Infrastructure.EvidenceMessage msg)
        {
            // A null message is ignored, and a message whose MessageCode and ShortSign both match
            // an earlier one is not added again.
            if (msg != null
                && !messagesBindingOff.Any(i => i.MessageCode == msg.MessageCode && i.ShortSign == msg.ShortSign))
            {
                messagesBindingOff.Add(msg);
                // Each accepted message is kept in the binding-off list and also passed on through
                // AddMessage.
                AddMessage(msg);
            }
        }
        #endregion
    }
}
