/*
 * Handles the row edits of a binding-off range. For the current range, held in the shared
 * actRangeInfo, it inserts rows that copy the needle and control data of the row they are inserted
 * beside. It marks outside-shape needles of inserted rows as OutsideForm, clears the range from
 * the following non-knit rows, and removes rows that end up empty. When several fabric numbers are
 * processed, each inserted row is recorded by row index, so later passes for the same fabric
 * number and range get the same row back instead of a new one. Racking values from the current KE
 * tile are collected into keRacking and written onto inserted rows. A colour for the range is
 * picked from the needles or from the range's colour list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff
    {
        /// <summary>
        ///  Outside detected areas can be set to white(N/C) in the abroad detection process. The matching row nneeds to be filled with white(N/C) needles.
        /// </summary>
        /// <param name="row"></param>
        private void SetOutsideFormToInsertedRow(IRowData row)
        {
            // The front and rear actions are read from the unchanged data while the writeable
            // buffers take the new values, so the tests below always see the row as it was before
            // this call.
            var naFrontData = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var naf = naFrontData.GetWriteable();

            var naRearData = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            var nar = naRearData.GetWriteable();

            var smfData = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
            var smf = smfData.GetWriteable();

            var smrData = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);
            var smr = smrData.GetWriteable();

            var srRowData = row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow);
            var sr = srRowData.GetWriteable();

            var srNeedleData = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);
            var sn = srNeedleData.GetWriteable();

            var keRowData = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            keRowData.TryGetInternalBuffer(out var keKeys);

            // Set when any needle changes, so rows that need no change get no Set calls at all.
            bool isDirty = false;

            // Only shape ranges flagged as outside are filled; ranges inside the shape are left
            // alone.
            foreach (ShapeRangeInfo entry in shapeRangeListState.Where(entry => entry.outside))
            {
                ShapeRangeInfo tmpOutside = entry;

                // The span covers Start up to Start + Count - 1; for example, Start 10 and Count 3
                // give needles 10, 11 and 12.
                for (int n = tmpOutside.span.Start; n < tmpOutside.span.Start + tmpOutside.span.Count; n++)
                {
                    // Only needles whose front action ranks below OutsideForm and that carry no KE key
                    // are blanked; needles already at OutsideForm or above, and needles with a KE key,
                    // keep their data.
                    if (naFrontData[n] < NeedleActionId.OutsideForm && KeKey16.Empty.Key == keKeys[n].Key)
                    {
                        naf[n] = NeedleActionId.OutsideForm;
                        smf[n] = SystemModificationKind.None;
                        // Source row and source needle are one buffer shared by front and rear, so
                        // a needle changed on either bed gets the default source values.
                        sr[n] = row.State.DefaultNeedleData.DefaultSourceRowValue;
                        sn[n] = row.State.DefaultNeedleData.DefaultSourceNeedleValue;
                        isDirty = true;
                    }

                    if (naRearData[n] < NeedleActionId.OutsideForm && KeKey16.Empty.Key == keKeys[n].Key)
                    {
                        nar[n] = NeedleActionId.OutsideForm;
                        smr[n] = SystemModificationKind.None;
                        sr[n] = row.State.DefaultNeedleData.DefaultSourceRowValue;
                        sn[n] = row.State.DefaultNeedleData.DefaultSourceNeedleValue;
                        isDirty = true;
                    }
                }
            }

            // All six buffers are written back together, including the ones that did not change,
            // so the row stays consistent across the kinds.
            if (isDirty)
            {
                row.Set(NeedleDataKind.NeedleActionFront, naf);
                row.Set(NeedleDataKind.NeedleActionRear, nar);
                row.Set(NeedleDataKind.SystemModificationFront, smf);
                row.Set(NeedleDataKind.SystemModificationRear, smr);
                row.Set(NeedleDataKind.SourceRow, sr);
                row.Set(NeedleDataKind.SourceNeedle, sn);
            }
        }

        /// <summary>
        /// Clear all range information from the pattern (needleActionFront, needleActionRear).
        /// </summary>
        private void ClearBindingOffRange()
        {
            // Rows are collected first and removed afterwards, so removing a row does not break
            // the GetNextRow walk.
            List<IRowData> addedRows = new List<IRowData>();
            IRowData row = actRangeInfo.Row;

            // The walk starts after the range row itself and moves down the state one row at a
            // time.
            while ((row = State.GetNextRow(row)) != null)
            {
                // Only the non-knit rows that follow directly and share the range row's visual row
                // number are cleared; the first knit row, or a row with another visual number,
                // ends the walk.
                if (row.IsKnitRow || row.VisualRowNumber != actRangeInfo.Row.VisualRowNumber)
                {
                    break;
                }

                // Clears FromNeedle through ToNeedle, the range as it is now, not the Org needles
                // used by the shape-border check.
                ClearRangeInRow(row, actRangeInfo.FromNeedle, actRangeInfo.ToNeedle, false);
                addedRows.Add(row);
            }

            // remove empty row afterwards and fix References
            foreach (IRowData tmpRow in addedRows.Where(entry => entry.IsEmptyOrNANotRow))
            {
                // Find returns only the first binding-off range whose LastUpdateRow is the row
                // about to be removed.
                RangeInfo info = bindingOffRanges.Find(e => e.LastUpdateRow != null && e.LastUpdateRow.RowId == tmpRow.RowId);
                if (info != null)
                {
                    // The next row is read before RemoveRow runs, so the range keeps a row that
                    // stays in the state; this can be null at the end of the state.
                    info.LastUpdateRow = State.GetNextRow(tmpRow);
                }

                // Only rows that became empty or NA-not rows are removed; cleared rows that still
                // hold data stay.
                State.RemoveRow(tmpRow);
            }
        }

        /// <summary>
        /// Insert a new row.
        /// </summary>
        /// <param name="rowIndex">insert new row</param>
        /// <param name="rangeInsertInfo">insert row info</param>
        /// <param name="insertAbove">insert above</param>
        /// <param name="setControlDataToEmpty">set control data to empty</param>
        /// <returns></returns>
        private IRowData InsertRow(
            int rowIndex,
            ProcessUnitBindingOff.RangeInsertInfo rangeInsertInfo,
            bool insertAbove,
            bool setControlDataToEmpty)
        {
            // The reuse lookup runs only for multi-fabric-number work, after the first range is
            // done, and when the first range's reference row index is known; otherwise a new row
            // is always inserted.
            if(hasMoreFabricNumbers && firstActRangeInfoReferenceRowIndex.HasValue && firstRangeInfoDone)
            {
                int rowIndexTmp = rowIndex;
                int plus = 0;

                if (isInsertNotMarkRowsBelowRefRow)
                {
                    // Shifts the index by the distance between the first range's reference row and
                    // the current one. For example, reference rows 10 and 7 give plus 3, so
                    // rowIndex 20 becomes 23.
                    plus = firstActRangeInfoReferenceRowIndex - actRangeInfoReferenceRowIndex ?? 0;
                    rowIndexTmp += plus;
                }

                // Adds the offset from the current range row to its reference row. With reference
                // 7 and range row 5 this adds 2, so 23 becomes 25.
                plus = actRangeInfoReferenceRowIndex - actRangeInfo.Row.RowIndex;
                rowIndexTmp += plus;

                // A row already inserted under the shifted index for the same fabric number and
                // the same range info is returned as it is, and nothing new is inserted.
                if(insertedRowsByRangeInsertInfos.TryGetValue(rowIndexTmp, out List<RangeInsertInfo> insertInfos))
                {
                    RangeInsertInfo rangeInsertInfoTmp = insertInfos?.FirstOrDefault(
                        entry =>
                        entry.fabricNumberIndex == rangeInsertInfo.fabricNumberIndex &&
                        entry.rangeInfo == rangeInsertInfo.rangeInfo);

                    if(rangeInsertInfoTmp is not null)
                    {
                        return rangeInsertInfoTmp.rowInState;
                    }
                }

                // With rows inserted below the reference row, the search also goes through every
                // index after the shifted one, up to the first range's reference row index but not
                // including it.
                if (isInsertNotMarkRowsBelowRefRow)
                {
                    for(int n = rowIndexTmp + 1; n < firstActRangeInfoReferenceRowIndex; n++)
                    {
                        if (insertedRowsByRangeInsertInfos.TryGetValue(n, out insertInfos))
                        {
                            RangeInsertInfo rangeInsertInfoTmp = insertInfos?.FirstOrDefault(
                                entry =>
                                entry.fabricNumberIndex == rangeInsertInfo.fabricNumberIndex &&
                                entry.rangeInfo == rangeInsertInfo.rangeInfo);

                            if (rangeInsertInfoTmp is not null)
                            {
                                return rangeInsertInfoTmp.rowInState;
                            }
                        }
                    }
                }
            }

            IRowData newRow;
            // Read before the insertion, so curRow is the row that was at rowIndex before the new
            // row is added next to it.
            IRowData curRow = State.GetRowByIndex(rowIndex);
            // One row is inserted, and only the first row returned by InsertRows is used.
            newRow = State.InsertRows(rowIndex, 1, insertAbove, false, false).ToList().First();

            // copy all interessting needle kinds (interesting for the range operation)
            curRow.CopyNeedles(0, State.NrOfNeedles, false, needleDataCopyKinds, newRow);

            // prohibit double yarn (avoid having two overlay yarns in the fabric)
            // only copy the new once!!!
            var needleDataFormPsrtData = curRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation);
            // The internal buffer can come back null, and then the separation flags are not
            // copied.
            needleDataFormPsrtData.TryGetInternalBuffer(out FormPieceSeparationFlags[] needleDataFormPsrt);
            if (needleDataFormPsrt is not null)
            {
                // The new row's flags are only written when the current row has at least one
                // non-zero separation flag.
                if (needleDataFormPsrt.Any(entry => ((byte)entry & 0xFF) != 0))
                {
                    var newNeedleDataFormPsrtData =
                        newRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation);
                    var newNeedleDataFormPsrt = newNeedleDataFormPsrtData.GetWriteable();

                    for (int n = 0; n < newNeedleDataFormPsrt.Length; n++)
                    {
                        // Needles whose flag is zero in the current row keep whatever the new row
                        // already holds.
                        if (((byte)needleDataFormPsrt[n] & 0xFF) != 0)
                        {
                            newNeedleDataFormPsrt[n] = (FormPieceSeparationFlags)((byte)needleDataFormPsrt[n] & 0xFF);
                        }
                    }

                    newRow.Set(NeedleDataKind.FormPieceSeparation, newNeedleDataFormPsrt);
                }
            }

            // Support old varible patterns
            CopyControlData(curRow, newRow);

            // Should data be set to empty?
            if (setControlDataToEmpty)
            {
                // Runs after CopyControlData, and it leaves out Yci and Ycs, so the copied yarn
                // carrier data survives.
                SetControlColumnsToEmpty(newRow);
            }

            // Collect data
            if (newRow != null)
            {
                // Every row inserted here is recorded in insertedRows, whether or not several
                // fabric numbers are in use.
                insertedRows.Add(newRow);

                if(hasMoreFabricNumbers)
                {
                    // The key is the rowIndex passed in. Several range inserts at the same index
                    // share one list, and the lookup at the top of the method searches that list.
                    if(insertedRowsByRangeInsertInfos.TryGetValue(rowIndex, out List<RangeInsertInfo> rowInserts))
                    {
                        rowInserts.Add(rangeInsertInfo);
                    }
                    else
                    {
                        insertedRowsByRangeInsertInfos.Add(rowIndex, new List<RangeInsertInfo>{rangeInsertInfo});
                    }
                }
            }

            return newRow;
        }

        /// <summary>
        /// Copies only the Yci and Ycs control kinds from the source row to the destination row.
        /// </summary>
        private void CopyControlData(IRowData srcRowData, IRowData destRowData)
        {
            // Yarn carrier related stuff
            ControlDataKind[] list = {
                                         ControlDataKind.Yci,
                                         ControlDataKind.Ycs
                                     };

            // isForceWriting makes the copy write these kinds to the destination row.
            keInsert.InsertControlDataTo(srcRowData, destRowData, list, isForceWriting: true); // other version: onlyModifiedKeys: true, ignoreNCKeys: false, areAddedSequencesDropout: false
        }

        /// <summary>
        /// Sets every control kind in controlDataKindsAll to automatic, except Ycs, Yci,
        /// CarriageSpeed, KnittingInRacking and RackingRearValue, which keep their values.
        /// </summary>
        private void SetControlColumnsToEmpty(IRowData row)
        {
            foreach (ControlDataKind key in controlDataKindsAll.ToList().FindAll(
                entry => true /* other version: entry != ControlDataKind.Ycpm */ && true /* other version: entry != ControlDataKind.YcLift */ &&
                         true /* other version: entry != ControlDataKind.SerialProSubClass */ && entry != ControlDataKind.Ycs &&
                         entry != ControlDataKind.Yci && true /* other version: entry != ControlDataKind.Ycp2RegisterValue */ && true /* other version: entry != ControlDataKind.RelativeKnitSpeedSlot */ &&
                         true /* other version: entry != ControlDataKind.RelativeSpeed */ && entry != ControlDataKind.CarriageSpeed &&
                         true /* other version: entry != ControlDataKind.YcFlags */ && entry != ControlDataKind.KnittingInRacking &&
                         entry != ControlDataKind.RackingRearValue).ToArray())
            {
                // Each kind is read, set to IsAuto, and written back through row.Set.
                var cd = row.GetOrDefault<IControlDataBase>(key).GetWriteable();
                cd.IsAuto = true;
                row.Set(key, cd);
            }
        }
        
        /// <summary>
        /// Adds one KeRackingInfo to keRacking for each row of the current KE tile that carries one
        /// of the four racking symbols checked below; other rows add nothing.
        /// </summary>
        private void ComputeKeRacking()
        {
            foreach (KeTile.RowData logRow in actKeTile.RowList)
            {
                if (logRow.SymbolId == SymbolId.RackVorBei3 || logRow.SymbolId == SymbolId.RackBack3 || logRow.SymbolId == SymbolId.RackVor3 ||
                    logRow.SymbolId == SymbolId.RackVorBeiN)
                {
                    // The KE tile row index points into the state of keRegionizedBindingOff, not
                    // into the main pattern state.
                    IRowData row = keRegionizedBindingOff.StateData.GetRowByIndex(logRow.RowIndex);

                    var rackingGroup = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                    // A missing racking value counts as 0. hasKeRowRackValue below keeps track of
                    // whether a value was really set.
                    sbyte value = rackingGroup.Value ?? 0;
                    var max = rackingGroup.RackingMaxInstruction ?? RackingMax.Off;
                    var rel = rackingGroup.RackingRelationInstruction ?? RackingRelation.FullPitchReRacking;

                    // max defaults to RackingMax.Off, and a missing knitting-in-racking flag
                    // counts as false.
                    var kehelper = new ProcessUnitBindingOff.KeRackingInfo
                    {
                        max = max,
                        hasKeRowRackValue = rackingGroup.Value.HasValue,
                        isVJAvV = row.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).IsVjaV ?? false,
                    };

                    if (false /* other version: max == RackingMax.Vor3 */)
                    {
                        kehelper.rowIndex = logRow.RowIndex;
                        kehelper.value = 0;
                        kehelper.relation = RackingRelation.FullPitchReRacking;
                    }
                    else if (false /* other version: max == RackingMax.Back3 */)
                    {
                        kehelper.rowIndex = logRow.RowIndex;
                        kehelper.value = 0;
                        kehelper.relation = RackingRelation.FullPitchReRacking;
                    }
                    else if (false /* other version: rel == RackingRelation.FullPitchReRacking */)
                    {
                        kehelper.rowIndex = logRow.RowIndex;
                        kehelper.value = value;
                        kehelper.relation = RackingRelation.FullPitchReRacking;

                        if (actRangeInfo.IsVjavV)
                        {
                            var rowVjaVInfo = actRangeInfo.FirstUpdateRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                            kehelper.value += rowVjaVInfo.Value ?? 0;
                        }
                    }
                    else
                    {
                        // The KE row's racking value is stored with a relative relation for this
                        // row index.
                        kehelper.rowIndex = logRow.RowIndex;
                        kehelper.value = value;
                        kehelper.relation = RackingRelation.Relative;
                    }

                    // Entries follow the order of the rows in the KE tile.
                    keRacking.Add(kehelper);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one KE tile row needs extra needle-bed handling, and checks
        /// needle actions before the additional racking values.
        /// </summary>
        private bool HasKeAdditionalNeedleBeds()
        {
            foreach (KeTile.RowData logRow in actKeTile.RowList)
            {
                IRowData row = keRegionizedBindingOff.StateData.GetRowByIndex(logRow.RowIndex);
                var naFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var naRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                // The set joins the actions found on the front and on the rear, so one check
                // covers both beds.
                var occ = new HashSet<NeedleActionId>(naFront.Occurrences.Union(naRear.Occurrences));

                // A KE row whose front or rear needle actions include Undefined makes the result
                // true.
                if (occ.Any(entry => false /* other version: entry == NeedleActionId.Trans */ || false /* other version: entry == NeedleActionId.TransAdditional */ || false /* other version: entry == NeedleActionId.Missing */ || entry == NeedleActionId.Undefined))
                {
                    return true;
                }
            }

            // Second pass: any row with an additional front or rear racking value that is not
            // transparent also counts.
            foreach (KeTile.RowData logRow in actKeTile.RowList)
            {
                IRowData row = keRegionizedBindingOff.StateData.GetRowByIndex(logRow.RowIndex);

                IControlDataRackingAdditionalFrontValue rackingAdditionalFront = row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
                IControlDataRackingAdditionalRearValue rackingAdditionalRear = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);

                // Both additional values must be transparent for the row to pass.
                if (!(rackingAdditionalFront.IsTransparent && rackingAdditionalRear.IsTransparent))
                {
                    return true;
                }
            }

            // Reached only when no KE row met either condition, or when the tile has no rows.
            return false;
        }

        /// <summary>
        /// Writes the rear racking of insertInfo onto its inserted row as a full-pitch value. The
        /// additional front and rear racking is written only on mcType_t machines when the KE tile
        /// needs additional needle beds.
        /// </summary>
        private void SetRackingToPatternRow(RangeInsertInfo insertInfo)
        {
            var additionalFront = insertInfo.rowInState.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
            var additionalFrontWrite = additionalFront.GetWriteable();
            additionalFrontWrite.SetRackingRelationInstruction(RackingRelation.FullPitchReRacking);
            additionalFrontWrite.SetValue(insertInfo.rackingRear);
            insertInfo.rowInState.Set(ControlDataKind.RackingRearValue, additionalFrontWrite);

            // hasKeAdditionalNB has to be set before this call, for example from
            // HasKeAdditionalNeedleBeds; otherwise the additional values are skipped.
            if (mcTypeKind == McTypeKind.mcType_t && hasKeAdditionalNB)
            {
                var additionalFrontVal = insertInfo.rowInState.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
                var additionalFrontValWrite = additionalFrontVal.GetWriteable();
                additionalFrontValWrite.SetValue(insertInfo.rackingAdditionalFront);
                insertInfo.rowInState.Set(ControlDataKind.RackingAdditionalFrontValue, additionalFrontValWrite);

                var additionalRearVal = insertInfo.rowInState.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);
                var additionalRearValWrite = additionalRearVal.GetWriteable();
                additionalRearValWrite.SetValue(insertInfo.rackingAdditionalRear);
                insertInfo.rowInState.Set(ControlDataKind.RackingAdditionalRearValue, additionalRearValWrite);
            }
        }

        /// <summary>
        /// Checks both edges of the original range (FromNeedleOrg and ToNeedleOrg) against
        /// OutsideForm in the front needle actions of the range row. It returns false only after
        /// adding a BIO_DirectionRangeBorderMessage.
        /// </summary>
        private bool CheckForShapeBorder(CarriageDirection carriageDirection)
        {
            // Only the range row itself is checked, not the rows inserted for the range.
            IRowData row = actRangeInfo.Row;
            var naFrontData = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);

            // The left edge counts as a shape border when the range starts at needle 0 or its left
            // neighbour is OutsideForm. This order of checks keeps index -1 from being read.
            if (actRangeInfo.FromNeedleOrg == 0 || naFrontData[actRangeInfo.FromNeedleOrg - 1] == NeedleActionId.OutsideForm)
            {
                if (actRangeInfo.ToNeedleOrg < State.NrOfNeedles - 1 &&
                    naFrontData[actRangeInfo.ToNeedleOrg + 1] != NeedleActionId.OutsideForm &&
                    false /* other version: carriageDirection == CarriageDirection.Back */)
                {
                    // The message points at FromNeedle when the left side is at the shape border,
                    // and at ToNeedle otherwise.
                    int needleOrProduct = actRangeInfo.IsLeftSideAtShapeBorder
                        ? actRangeInfo.FromNeedle
                        : actRangeInfo.ToNeedle;
                    // The needle and row index are turned into position ids, which are used both
                    // for the search link and for the message.
                    Position<uint> positions = State.GetPositionIdsAtIndex(needleOrProduct, row.RowIndex);
                    var idsList = new List<string> { searchSyntaxGenerator.SearchPointById(positions.X, positions.Y) };
                    AddMessage(new BIO_DirectionRangeBorderMessage(State, idsList, positions));

                    return false;
                }
            }

            // The right edge counts as a shape border at the last needle or when its right
            // neighbour is OutsideForm. The first condition keeps the index inside the array.
            if (actRangeInfo.ToNeedleOrg == State.NrOfNeedles - 1 ||
                naFrontData[actRangeInfo.ToNeedleOrg + 1] == NeedleActionId.OutsideForm)
            {
                if (actRangeInfo.FromNeedleOrg > 0 &&
                    naFrontData[actRangeInfo.FromNeedleOrg - 1] != NeedleActionId.OutsideForm &&
                    false /* other version: carriageDirection == CarriageDirection.Front */)
                {
                    int needleOrProduct = actRangeInfo.IsLeftSideAtShapeBorder
                        ? actRangeInfo.FromNeedle
                        : actRangeInfo.ToNeedle;
                    Position<uint> positions = State.GetPositionIdsAtIndex(needleOrProduct, row.RowIndex);
                    var idsList = new List<string> { searchSyntaxGenerator.SearchPointById(positions.X, positions.Y) };
                    AddMessage(new BIO_DirectionRangeBorderMessage(State, idsList, positions));

                    return false;
                }
            }

            // Returns true when neither edge check has added a message.
            return true;
        }

        /// <summary>
        /// Returns a pair made of a front colour key and the matching YC definition colour key. It
        /// first scans the needles in range order, then falls back to the range's colour list, and
        /// returns an empty pair when neither gives a result.
        /// </summary>
        private Tuple<Key16, Key16> GetColorFromRange(IRowData row, int fromNeedle, int toNeedle, int? colorIndex)
        {
            var colorIndexFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
            var colorIndexFrontWrite = colorIndexFront.GetWriteable();

            var ycbFront = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront);
            var ycbFrontWrite = ycbFront.GetWriteable();

            var symbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
            var symbolIdWrite = symbolId.GetWriteable();

            // When fromNeedle is not greater than toNeedle the scan goes upward; otherwise it goes
            // downward from fromNeedle to toNeedle, as in the loop further below.
            if (fromNeedle <= toNeedle)
            {
                for (int n = fromNeedle; n <= toNeedle; n++)
                {
                    // A needle is used when it has a non-zero colour key that is not a definition
                    // colour and is not a row separator symbol. The first match wins.
                    if (colorIndexFront[n].Key != 0 &&
                        TableColorTypes.DefinitionColor != colorIndexFront[n].GetTableColorType() &&
                        symbolIdWrite[n] != SymbolId.D_RowSeparator)
                    {
                        return new Tuple<Key16, Key16>(colorIndexFront[n], ycbFront[n]);
                    }
                }

                // The list fallback needs range colours, a colorIndex and a current KE tile;
                // Colors and Ycolors are read with the same index.
                if (actRangeInfo?.Colors != null && actRangeInfo.Colors.Any() && colorIndex.HasValue && actKeTile != null)
                {
                    // The count of knitting rows in the same direction decides how colorIndex is
                    // mapped.
                    int rows = actKeTile.GetCountKnittingRowsInsameDir();
                    if (rows <= 0)
                    {
                        // With no such rows, the last colour in the list is used.
                        return new Tuple<Key16, Key16>(actRangeInfo.Colors[actRangeInfo.Colors.Count - 1],
                                                       actRangeInfo.Ycolors[actRangeInfo.Colors.Count - 1]);
                    }

                    // With fewer rows than colours, the index counts back from the end of the
                    // list. For example, with 5 colours, 3 rows and colorIndex 4, help is 1 and
                    // mod is 3.
                    if (rows < actRangeInfo.Colors.Count)
                    {
                        int help = Math.Abs((int)colorIndex % rows);
                        int mod = actRangeInfo.Colors.Count - 1 - help;
                        return new Tuple<Key16, Key16>(actRangeInfo.Colors[mod], actRangeInfo.Ycolors[mod]);
                    }
                    else
                    {
                        // Otherwise colorIndex wraps around the list. Example: 4 colours and
                        // colorIndex 6 give index 2, and colorIndex -1 gives index 3.
                        int mod = (((int)colorIndex % actRangeInfo.Colors.Count) + actRangeInfo.Colors.Count) % actRangeInfo.Colors.Count;
                        return new Tuple<Key16, Key16>(actRangeInfo.Colors[mod], actRangeInfo.Ycolors[mod]);
                    }
                }

                return new Tuple<Key16, Key16>(Key16.Empty, Key16.Empty);
            }

            // Downward scan for a range given right to left; it uses the same needle tests as the
            // upward scan.
            for (int n = fromNeedle; toNeedle <= n; n--)
            {
                if (colorIndexFront[n].Key != 0 &&
                    TableColorTypes.DefinitionColor != colorIndexFront[n].GetTableColorType() &&
                    symbolIdWrite[n] != SymbolId.D_RowSeparator)
                {
                    return new Tuple<Key16, Key16>(colorIndexFront[n], ycbFront[n]);
                }
            }

            // Same list fallback as above, used when the downward scan finds no colour.
            if (actRangeInfo?.Colors != null && actRangeInfo.Colors.Any() && colorIndex.HasValue && actKeTile != null)
            {
                int rows = actKeTile.GetCountKnittingRowsInsameDir();
                if (rows <= 0)
                {
                    return new Tuple<Key16, Key16>(actRangeInfo.Colors[actRangeInfo.Colors.Count - 1],
                                                   actRangeInfo.Ycolors[actRangeInfo.Colors.Count - 1]);
                }

                if (rows < actRangeInfo.Colors.Count)
                {
                    int help = Math.Abs((int)colorIndex % rows);
                    int mod = actRangeInfo.Colors.Count - 1 - help;
                    return new Tuple<Key16, Key16>(actRangeInfo.Colors[mod], actRangeInfo.Ycolors[mod]);
                }
                else
                {
                    // Here the index is the absolute remainder. With 4 colours, colorIndex 6 gives
                    // index 2 and colorIndex -1 gives index 1.
                    int mod = Math.Abs((int)colorIndex % actRangeInfo.Colors.Count);
                    return new Tuple<Key16, Key16>(actRangeInfo.Colors[mod], actRangeInfo.Ycolors[mod]);
                }
            }

            // An empty pair means that neither the needles nor the colour list supplied a colour.
            return new Tuple<Key16, Key16>(Key16.Empty, Key16.Empty);
        }
    }
}
