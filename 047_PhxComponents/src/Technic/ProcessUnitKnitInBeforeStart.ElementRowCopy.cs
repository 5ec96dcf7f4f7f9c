/*
 * Copies needle data from rows of this.ke.StateData into rows of this.State through keInsert. It
 * then overwrites colors, Yc color keys and float actions on the copied needles, and marks outside
 * shape ranges as OutsideForm. GetKe has to run first, because it sets this.ke and this.tile,
 * which GetRowRangesFromKe reads to build insertRowList and the per-side Yc lists.
 * SetNeedleDataToRow handles one source row: it inserts the leading and trailing Always entries of
 * insertRangeList, passes every other entry to SetNeedleDataForInfo (which places the insert and
 * calls SetColorAndFloatToRowRange), and finally copies the row's control data. Shared fields such
 * as rowUidsYcMissing and checkYcBasePosition collect findings across rows.
 */
namespace Phx.Components.Technic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Config;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.Technic.Messages;

    public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
    {
        /// <summary>
        /// Copies one source row (from.Y) into one state row (to.Y). The X values of the arguments
        /// are overwritten per insert entry before any use, so only the Y values matter. An early
        /// return on a failed Yc lookup leaves the rest of this row's inserts, color writes and
        /// control data undone, while anything already written stays.
        /// </summary>
        private void SetNeedleDataToRow(Position<int> from, Position<int> to, Key16 useDesignColorIndex, Key16 useYcColorIndex, InsertKind insertKind, bool isFloatFFTransition)
        {
            ITableItemRefYc refYcColor = null;
            // A zero key skips the lookup, so refYcColor stays null and no missing-row entry is
            // recorded.
            if (useYcColorIndex.Key != 0)
            {
                var mainYcColorIndex = new Key16 { Key = useYcColorIndex.GetColorKeyMainNumber() };
                // The lookup uses only the main number of the key; a false result aborts the whole
                // row before anything is inserted.
                if (!this.GetYcColorIndex(mainYcColorIndex, out refYcColor))
                {
                    return;
                }

                // A lookup that succeeds without a reference does not stop the row; it only
                // records the target row id in rowUidsYcMissing.
                if (refYcColor == null)
                {
                    this.rowUidsYcMissing.Add(this.State.GetRowByIndex(to.Y).RowId);
                }
            }

            NeedleDataKind needleDataMaskForInsert = GetMaskForNeedleData();

            // On the row given by combThreadCastOffOverwriteRowIndex, unless tandem is active with
            // more than one fabric piece, only one side's Always inserts run: the leading ones
            // here when combThreadFromLeft is true, the trailing ones below when it is false. On
            // every other row both sides run.
            if ((this.dataByFabricPieces.Count > 1 && this.machineData.Attrib.Tandem.IsAvailable && this.machineData.Attrib.Tandem.IsEnabled) || from.Y != this.combThreadCastOffOverwriteRowIndex || this.combThreadFromLeft)
            {
                // The loop stops at the first entry of another kind, so only the run of Always
                // entries at the start of insertRangeList is inserted here; the mirrored loop
                // below takes the run at its end.
                foreach (InsertInfo entry in this.insertRangeList)
                {
                    if (entry.insertKind != InsertKind.Always)
                    {
                        break;
                    }

                    from.X = entry.fromPosKe;
                    to.X = entry.toPosState;
                    this.keInsert.InsertTo(this.ke.StateData, this.State, from, to, entry.length, entry.countInsert, needleDataMaskForInsert, false, false, EdgingType.Exact, false);
                }
            }

            // Nadelfarbe
            IRowData ke_rowData = this.ke.StateData.GetRowByIndex(from.Y);
            // Both buffers come from the source row and are indexed by each entry's fromPosKe
            // below to decide whether the source needle's own color takes over.
            ke_rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorIndexFront);
            ke_rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] needleActionFront);

            // For non-Always calls, refYcColor is looked up again with the full key rather than
            // its main number, and the boolean result is not checked. This is the value the
            // IsYRall test at the end reads, unless the loop reassigns it.
            if (insertKind != InsertKind.Always)
            {
                this.GetYcColorIndex(useYcColorIndex, out refYcColor);
            }

            List<InsertInfo> insertInfoList;
            // OuterGroup calls leave out InnerGroup entries; any other kind leaves out only Always
            // entries, which the two surrounding loops handle.
            if (insertKind == InsertKind.OuterGroup)
            {
                insertInfoList = this.insertRangeList.Where(entry => entry.insertKind != InsertKind.InnerGroup && entry.insertKind != InsertKind.Always).ToList();
            }
            else
            {
                insertInfoList = this.insertRangeList.Where(entry => entry.insertKind != InsertKind.Always).ToList();
            }

            foreach (InsertInfo entry in insertInfoList)
            {
                from.X = entry.fromPosKe;
                Key16 baseColorIndexKe = colorIndexFront[from.X];

                // Proof for forwarding ligure colors
                Key16 useYcColor = useYcColorIndex;
                Key16 useColorIndex = useDesignColorIndex;
                // An empty design or Yc color falls back to the base colors stored for the entry's
                // fabric piece, selected by multiPieceNumber.
                if (useColorIndex.Key == Key16.Empty.Key)
                {
                    useColorIndex = this.dataByFabricPieces[entry.multiPieceNumber].baseDesignColorIndex;
                }

                if (useYcColor.Key == Key16.Empty.Key)
                {
                    useYcColor = this.dataByFabricPieces[entry.multiPieceNumber].baseYcColorIndex;
                }

                // The source needle's own color wins only when its front action is not Not, it has
                // a color, and that color differs from the piece's refRowKeColorIndex. For
                // example, a source color equal to the reference color keeps the fallback colors
                // chosen above.
                if (needleActionFront[from.X] != NeedleActionId.Not && baseColorIndexKe.Key != Key16.Empty.Key && baseColorIndexKe.Key != this.dataByFabricPieces[entry.multiPieceNumber].refRowKeColorIndex.Key)
                {
                    useColorIndex = baseColorIndexKe;
                    var ycColorKey = new Key16 { Key = baseColorIndexKe.GetColorKeyMainNumber() };
                    // A failed lookup aborts the row midway: earlier entries and the leading
                    // Always inserts are already written, but the trailing Always inserts and the
                    // control data copy are skipped.
                    if (!this.GetYcColorIndex(ycColorKey, out refYcColor))
                    {
                        return;
                    }

                    // A lookup that succeeds without a reference leaves the Yc color empty for
                    // this entry and records the target row as missing.
                    useYcColor = refYcColor == null ? Key16.Empty : ycColorKey;
                    if (refYcColor == null)
                    {
                        this.rowUidsYcMissing.Add(this.State.GetRowByIndex(to.Y).RowId);
                    }
                    else if (this.checkYcBasePosition.ContainsKey(refYcColor.Key))
                    {
                        // checkYcBasePosition keeps, per Yc key, the lowest source row index seen
                        // and the pattern row id it was written to. A later row with a higher or
                        // equal index leaves the entry unchanged.
                        if (this.checkYcBasePosition[refYcColor.Key].keRowIndex > ke_rowData.RowIndex)
                        {
                            this.checkYcBasePosition[refYcColor.Key].keRowIndex = ke_rowData.RowIndex;
                            this.checkYcBasePosition[refYcColor.Key].rowIdInPattern = this.State.GetRowByIndex(to.Y).RowId;
                        }
                    }
                    else
                    {
                        // The first sighting of a key creates its entry from the current source
                        // row and target row id.
                        this.checkYcBasePosition[refYcColor.Key] = new YcBasePositionToCheck { keRowIndex = ke_rowData.RowIndex, rowIdInPattern = this.State.GetRowByIndex(to.Y).RowId };
                    }
                }

                this.SetNeedleDataForInfo(entry, from, to, useColorIndex, useYcColor, isFloatFFTransition);
            }

            // Mirror of the leading block: Enumerable.Reverse walks insertRangeList from its end
            // and stops at the first entry that is not Always.
            if ((this.dataByFabricPieces.Count > 1 && this.machineData.Attrib.Tandem.IsAvailable && this.machineData.Attrib.Tandem.IsEnabled) || from.Y != this.combThreadCastOffOverwriteRowIndex || !this.combThreadFromLeft)
            {
                foreach (InsertInfo entry in Enumerable.Reverse(this.insertRangeList))
                {
                    if (entry.insertKind != InsertKind.Always)
                    {
                        break;
                    }

                    from.X = entry.fromPosKe;
                    to.X = entry.toPosState;
                    this.keInsert.InsertTo(this.ke.StateData, this.State, from, to, entry.length, entry.countInsert, needleDataMaskForInsert, false, false, EdgingType.Exact, false);
                }
            }

            // Runs after all needle inserts for the row are done, copying the control data kinds
            // in this.dataKinds from the source row to the target row.
            this.keInsert.InsertControlDataTo(this.ke.StateData, this.State, from.Y, to.Y, this.dataKinds, true, true, false, false);

            // A null reference or a false IsYRall flag ends the method here. refYcColor is the
            // last value assigned above, which may come from the final loop entry.
            if (refYcColor?.IsYRall != true)
            {
                return;
            }

            IRowData rowStateYc = this.State.GetRowByIndex(to.Y);
            IControlDataYcPresetRw ycControlData = rowStateYc.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset).GetWriteable();
            // other version (ClampInstruction Open_UebernahmeStart/Ignored, clamp take-over instructions):
            // if (ycControlData.ClampOpenInstruction == ClampInstruction.Open_UebernahmeStart)
            // {
            // // Override Clamp instruction, we don't need it
            // ycControlData.SetClampOpenInstruction(ClampInstruction.Ignored);
            // // An empty preset is stored as null instead of an empty object.
            // if (ycControlData.IsEmpty)
            // {
            // ycControlData = null;
            // }

            // rowStateYc.Set(ControlDataKind.YcPreset, ycControlData);
            // }
        }

        /// <summary>
        /// Places one insert entry and colors it. Rows inside a compensation row span use the
        /// reduced comb hook rules and clear copied colors before painting. Other rows skip entries
        /// flagged insertReducedCombHook up to and including rowIndexKeRef, and insert every entry
        /// after it.
        /// </summary>
        private void SetNeedleDataForInfo(InsertInfo insertInfo, Position<int> from, Position<int> to, Key16 colorIndex, Key16 ycColorIndex, bool isFloatFFTransition)
        {
            NeedleDataKind needleDataMaskForInsert = GetMaskForNeedleData();
            // Start of the first shape range not flagged outside; shifted targets are clamped so
            // they do not begin left of it.
            int offsetBeforeGroup = this.shapeRangeList.ToList().Find(entry => !entry.outside).span.Start;
            // Spans are half-open: a span with Start 10 and Count 5 covers rows 10 to 14.
            if (this.rowSpansOfCompensationRows.Any(a => a.Start <= from.Y && (a.Start + a.Count) > from.Y))
            {
                // The two blocks below are independent, so an entry without insertReducedCombHook
                // but with insertReducedCombHookRS18 is inserted and colored twice at the same
                // target.
                if (!insertInfo.insertReducedCombHook)
                {
                    from.X = insertInfo.fromPosKe;
                    if (insertInfo.shiftReducedCombHook)
                    {
                        // Shifting moves the target left by the piece's widthReducedCombHook. For
                        // example, toPosState 40 with width 8 gives 32, and with offsetBeforeGroup
                        // 35 the target is clamped to 35.
                        to.X = insertInfo.toPosState - this.dataByFabricPieces[insertInfo.multiPieceNumber].widthReducedCombHook;
                        if (to.X < offsetBeforeGroup)
                        {
                            to.X = offsetBeforeGroup;
                        }
                    }
                    else
                    {
                        to.X = insertInfo.toPosState;
                    }

                    this.keInsert.InsertTo(this.ke.StateData, this.State, from, to, insertInfo.length, insertInfo.countInsert, needleDataMaskForInsert, false, false, EdgingType.Exact, false);
                    // clearColor is true here, so target needles whose source front action is not
                    // Not have their copied colors zeroed before the repaint.
                    this.SetColorAndFloatToRowRange(from, to, insertInfo.length, insertInfo.countInsert, colorIndex, ycColorIndex, true, isFloatFFTransition);
                }

                if (insertInfo.insertReducedCombHookRS18)
                {
                    from.X = insertInfo.fromPosKe;
                    if (insertInfo.shiftReducedCombHook)
                    {
                        to.X = insertInfo.toPosState - this.dataByFabricPieces[insertInfo.multiPieceNumber].widthReducedCombHook;
                        if (to.X < offsetBeforeGroup)
                        {
                            to.X = offsetBeforeGroup;
                        }
                    }
                    else
                    {
                        to.X = insertInfo.toPosState;
                    }

                    this.keInsert.InsertTo(this.ke.StateData, this.State, from, to, insertInfo.length, insertInfo.countInsert, needleDataMaskForInsert, false, false, EdgingType.Exact, false);
                    this.SetColorAndFloatToRowRange(from, to, insertInfo.length, insertInfo.countInsert, colorIndex, ycColorIndex, true, isFloatFFTransition);
                }
            }
            else
            {
                // Up to rowIndexKeRef, an entry flagged insertReducedCombHook is skipped entirely;
                // past it, the flag is ignored.
                if (from.Y <= this.rowIndexKeRef)
                {
                    if (!insertInfo.insertReducedCombHook)
                    {
                        from.X = insertInfo.fromPosKe;
                        to.X = insertInfo.toPosState;
                        this.keInsert.InsertTo(this.ke.StateData, this.State, from, to, insertInfo.length, insertInfo.countInsert, needleDataMaskForInsert, false, false, EdgingType.Exact, false);
                        this.SetColorAndFloatToRowRange(from, to, insertInfo.length, insertInfo.countInsert, colorIndex, ycColorIndex, false, isFloatFFTransition);
                    }
                }
                else
                {
                    from.X = insertInfo.fromPosKe;
                    to.X = insertInfo.toPosState;
                    this.keInsert.InsertTo(this.ke.StateData, this.State, from, to, insertInfo.length, insertInfo.countInsert, needleDataMaskForInsert, false, false, EdgingType.Exact, false);
                    this.SetColorAndFloatToRowRange(from, to, insertInfo.length, insertInfo.countInsert, colorIndex, ycColorIndex, false, isFloatFFTransition);
                }
            }
        }

        /// <summary>
        /// Paints colorIndex and ycColorIndex onto target needles chosen by comparing the state
        /// row's actions, as the preceding insert left them, with the source row's actions at a
        /// cycling index. Source indices cycle through length needles while targets advance through
        /// length * countInsert needles.
        /// </summary>
        private void SetColorAndFloatToRowRange(Position<int> from, Position<int> to, int length, int countInsert, Key16 colorIndex, Key16 ycColorIndex, bool clearColor, bool isFloatFFTransition)
        {
            // A zero color index means nothing to paint, so neither clearing nor float changes
            // happen.
            if (colorIndex.Key == 0)
            {
                return;
            }

            IRowData rowState = this.State.GetRowByIndex(to.Y);
            // Transfer and cast-off rows keep their copied data unchanged.
            if (rowState.IsTransferRow || rowState.IsCastOffRow || rowState.IsCastOffLoopSinkRow)
            {
                return;
            }

            int fromX = from.X;
            int toX = to.X;
            int keWidth = length;
            // The insert repeats the source range countInsert times. For example, length 4 and
            // countInsert 3 give 12 target needles from toX, with source indices fromX to fromX+3
            // read three times.
            int width = length * countInsert;

            IRowData rowDataKe = this.ke.StateData.GetRowByIndex(from.Y);
            var needleActionFront1 = rowDataKe.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var needleActionRear1 = rowDataKe.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

            // Original State
            var needleActionFront2 = rowState.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var needleActionRear2 = rowState.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

            var needleDataColorIndexFront = rowState.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var needleDataColorIndexRear = rowState.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var needleDataColorKeyFront = rowState.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
            var needleDataColorKeyRear = rowState.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

            bool hasColorChanged = false;
            bool hasNeedleActionChanged = false;
            int colorIndexKe = fromX;
            for (int k = toX; k < toX + width; k++)
            {
                // Wraps the source index back to fromX after each repeat of keWidth needles.
                if (colorIndexKe >= fromX + keWidth)
                {
                    colorIndexKe = fromX;
                }

                if (clearColor)
                {
                    // Clearing happens before painting in the same step, so a needle that also
                    // meets the paint conditions ends with the new colors rather than zeros.
                    if (needleActionFront1[colorIndexKe] != NeedleActionId.Not)
                    {
                        needleDataColorIndexFront[k] = (Key16)0;
                        needleDataColorIndexRear[k] = (Key16)0;
                        needleDataColorKeyFront[k] = (Key16)0;
                        needleDataColorKeyRear[k] = (Key16)0;
                        hasColorChanged = true;
                    }
                }

                // Painting needs several conditions together. Neither the target nor the source
                // may stitch on both beds. The target front action must be neither Undefined nor
                // OutsideForm. The source front action must also be none of these nor Not.
                if (needleActionFront2[k] != NeedleActionId.Stitch || needleActionRear2[k] != NeedleActionId.Stitch)
                {
                    if (needleActionFront2[k] != NeedleActionId.Undefined && needleActionFront2[k] != NeedleActionId.OutsideForm)
                    {
                        if (needleActionFront1[colorIndexKe] != NeedleActionId.Stitch || needleActionRear1[colorIndexKe] != NeedleActionId.Stitch)
                        {
                            if (needleActionFront1[colorIndexKe] != NeedleActionId.Undefined && needleActionFront1[colorIndexKe] != NeedleActionId.OutsideForm && needleActionFront1[colorIndexKe] != NeedleActionId.Not)
                            {
                                needleDataColorIndexFront[k] = colorIndex;
                                needleDataColorIndexRear[k] = colorIndex;
                                needleDataColorKeyFront[k] = ycColorIndex;
                                needleDataColorKeyRear[k] = ycColorIndex;
                                hasColorChanged = true;
                                if (isFloatFFTransition)
                                {
                                    // For a float transition the painted needles are also made
                                    // Float on both beds; the flag avoids rewriting them when
                                    // already so.
                                    if (needleActionFront2[k] != NeedleActionId.Float || needleActionRear2[k] != NeedleActionId.Float)
                                    {
                                        needleActionFront2[k] = NeedleActionId.Float;
                                        needleActionRear2[k] = NeedleActionId.Float;
                                        hasNeedleActionChanged = true;
                                    }
                                }
                            }
                        }
                    }
                }

                colorIndexKe++;
            }

            // The state row is written back only for buffers that changed, with one flag for the
            // four color buffers and one for the two action buffers.
            if (hasColorChanged)
            {
                rowState.Set(NeedleDataKind.ColorIndexFront, needleDataColorIndexFront);
                rowState.Set(NeedleDataKind.ColorIndexRear, needleDataColorIndexRear);
                rowState.Set(NeedleDataKind.YcDefinitionColorKeyFront, needleDataColorKeyFront);
                rowState.Set(NeedleDataKind.YcDefinitionColorKeyRear, needleDataColorKeyRear);
            }

            if (hasNeedleActionChanged)
            {
                rowState.Set(NeedleDataKind.NeedleActionFront, needleActionFront2);
                rowState.Set(NeedleDataKind.NeedleActionRear, needleActionRear2);
            }
        }

        /// <summary>
        /// Marks every needle in the outside shape ranges as OutsideForm on both beds, overwriting what
        /// the insert copied there.
        /// </summary>
        private void SetOutsideFormToRow(int rowIndex)
        {
            // Both buffers are written back even when no range is flagged outside; ranges not
            // flagged outside keep what the insert wrote.
            IRowData rowState = this.State.GetRowByIndex(rowIndex);
            var needleActionFront = rowState.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var needleActionRear = rowState.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

            foreach (ShapeRangeInfo entry in this.shapeRangeList.Where(entry => entry.outside))
            {
                needleActionFront.Fill(entry.span.Start, entry.span.Count, NeedleActionId.OutsideForm);
                needleActionRear.Fill(entry.span.Start, entry.span.Count, NeedleActionId.OutsideForm);
            }

            rowState.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
            rowState.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
        }

        /// <summary>
        /// Resolves KnitInTwoPartsKe when the state has more than one fabric piece, and
        /// KnitInOnePartKe otherwise, storing the result in this.ke and picking this.tile. An empty
        /// key returns false without a message, and each failed lookup result returns false with
        /// its own message. Otherwise the method returns whether a tile was found; an unlisted
        /// result throws ArgumentOutOfRangeException.
        /// </summary>
        private bool GetKe(CarriageDirection? carDirBaseRow)
        {
            UnionKeKeyOrId keKeyOrId = this.State.MultiFabricPieceCount > 1 ? this.configurationData.KnitInTwoPartsKe : this.configurationData.KnitInOnePartKe;
            if (keKeyOrId.IsEmpty)
            {
                return false;
            }

            (GetKnittingElementResult kiResult, string schemaUniqueName, IRegionizedModuleData keTemp) = this.GetKnittingElement(keKeyOrId);
            // this.ke is assigned before the result is checked, so after a failure it holds
            // whatever GetKnittingElement returned; the messages use its name only when it is not
            // null.
            this.ke = keTemp;
            switch (kiResult)
            {
                case GetKnittingElementResult.NotFound:
                    this.AddMessage(new KIS_KeNotInDbMessage(null));
                    return false;
                case GetKnittingElementResult.RegionNotFound:
                    this.AddMessage(new KIS_KeRegionNotFoundMessage(this.ke == null ? string.Empty : this.ke.MetaData.Name, null));
                    return false;
                case GetKnittingElementResult.KeCheckFailed:
                    this.AddMessage(new KIS_KeCheckFailedMessage(this.ke == null ? string.Empty : this.ke.MetaData.Name, null));
                    return false;
                case GetKnittingElementResult.WrongFabricType:
                    this.AddMessage(new KIS_KeWrongFabricTypeMessage(this.ke == null ? string.Empty : this.ke.MetaData.Name, null));
                    return false;
                case GetKnittingElementResult.LocalizeFailed:
                    this.AddMessage(new KIS_KeLocalizeFailedMessage(this.ke == null ? string.Empty : this.ke.MetaData.Name, null));
                    return false;
                case GetKnittingElementResult.SuccessAndLocalized:
                case GetKnittingElementResult.Success:
                    if (this.ke == null)
                    {
                        return false;
                    }

                    // After a localized lookup, the configuration entry that was used is rewritten
                    // with the found key, choosing the property by the same piece count test as
                    // the lookup.
                    if (kiResult == GetKnittingElementResult.SuccessAndLocalized)
                    {
                        if (this.State.MultiFabricPieceCount > 1)
                        {
                            this.configurationData.ReplaceKeIdToKey(ConfigurationProperties.KnitInTwoPartsKe, this.ke.Key);
                        }
                        else
                        {
                            this.configurationData.ReplaceKeIdToKey(ConfigurationProperties.KnitInOnePartKe, this.ke.Key);
                        }
                    }

                    // With several pieces and a known carriage direction, the first tile over all
                    // rows whose directions contain that direction is taken, falling back to the
                    // first tile; otherwise the first tile is taken.
                    if (this.State.MultiFabricPieceCount > 1 && carDirBaseRow.HasValue)
                    {
                        this.tile = this.ke.GetTilesOfKe(0, this.ke.StateData.NrOfRows - 1).FirstOrDefault(a => a.AttribValues.Directions.Contains(carDirBaseRow.Value)) ?? this.ke.GetTilesOfKe(0, this.ke.StateData.NrOfRows - 1).FirstOrDefault();
                    }
                    else
                    {
                        this.tile = this.ke.GetTilesOfKe(0, this.ke.StateData.NrOfRows - 1).FirstOrDefault();
                    }

                    return this.tile != null;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds insertRowList from the rows of this.tile and sorts index-marking rows into the
        /// left and right Yc lists by the keys of markRowRanges; rows with other symbols are
        /// skipped. Returns the source row index of the IndexmarkierungAsymetrischErstesNadelbett
        /// row (the last one when several exist), or -1 when there is none.
        /// </summary>
        private int GetRowRangesFromKe()
        {
            int fromNeedle = this.tile.FromNeedle;
            int toNeedle = this.tile.RepeatColumnIndex;

            int rowIndexKeRow1 = -1;

            this.insertRowList = new List<RowRangeInfo>();

            // Inner-group lists are replaced on every call for a side that has Yc. Outer-group
            // lists below are only created when null, so entries from earlier calls stay in them.
            if (this.hasLeftYc)
            {
                this.insertRowListYcInLeftInnerGroup = new List<RowRangeInfo>();
                this.insertRowListYcOutLeftInnerGroup = new List<RowRangeInfo>();
            }

            if (this.hasRightYc)
            {
                this.insertRowListYcInRightInnerGroup = new List<RowRangeInfo>();
                this.insertRowListYcOutRightInnerGroup = new List<RowRangeInfo>();
            }

            foreach (Data.PatternData.State.KeTile.RowData rowKe in this.tile.RowList)
            {
                // These symbols take the tile's full needle range, from FromNeedle to
                // RepeatColumnIndex, with subSymbol NichtGesetzt, and skip the mark range
                // matching.
                if (rowKe.SymbolId == SymbolId.GesamterFadenNichtInGarnClips || rowKe.SymbolId == SymbolId.Garnbrueckenbildung || rowKe.SymbolId == SymbolId.Magnetnadelheben)
                {
                    RowRangeInfo rowInfoRowIndexNot = new RowRangeInfo { rowIndexKe = rowKe.RowIndex, fromNeedle = fromNeedle, toNeedle = toNeedle, symbol = rowKe.SymbolId, subSymbol = SymbolId.NichtGesetzt };
                    this.insertRowList.Add(rowInfoRowIndexNot);
                    continue;
                }
                else if (rowKe.SymbolId == SymbolId.IndexmarkierungAsymmetrischZweitesNadelbett || rowKe.SymbolId == SymbolId.IndexmarkierungAsymetrischErstesNadelbett || rowKe.SymbolId == SymbolId.IndexmarkierungSymmetrischDoppelt)
                {
                    this.ke.StateData.GetRowByIndex(rowKe.RowIndex).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolRow);
                    // Index-marking rows drop one needle at each end, so FromNeedle 10 and
                    // RepeatColumnIndex 30 give 11 to 29. subSymbol is the symbol stored at column
                    // RepeatColumnIndex of that row.
                    RowRangeInfo rowInfo = new RowRangeInfo { rowIndexKe = rowKe.RowIndex, fromNeedle = fromNeedle + 1, toNeedle = toNeedle - 1, symbol = rowKe.SymbolId, subSymbol = symbolRow[toNeedle] };
                    if (rowKe.SymbolId == SymbolId.IndexmarkierungAsymetrischErstesNadelbett)
                    {
                        rowIndexKeRow1 = rowInfo.rowIndexKe;
                    }

                    // Every mark range containing the row is checked, with inclusive bounds on
                    // FromRow and ToRow.
                    foreach (ControlDataRange dataRange in this.markRowRanges)
                    {
                        if (rowInfo.rowIndexKe >= dataRange.FromRow && rowInfo.rowIndexKe <= dataRange.ToRow)
                        {
                            // Rows whose subSymbol is ButtonOutside_TemporaryAttributes go into
                            // the list chosen by the range key, for each side that has Yc. A key
                            // that matches none of the listed values adds nothing.
                            if (rowInfo.subSymbol == SymbolId.ButtonOutside_TemporaryAttributes)
                            {
                                if (this.hasRightYc)
                                {
                                    if (dataRange.Key.Key == 30101)
                                    {
                                        this.insertRowListYcInRightInnerGroup.Add(rowInfo);
                                    }
                                    else if (dataRange.Key.Key == 30102)
                                    {
                                        if (this.insertRowListYcInRightOuterGroup == null)
                                        {
                                            this.insertRowListYcInRightOuterGroup = new List<RowRangeInfo>();
                                        }

                                        this.insertRowListYcInRightOuterGroup.Add(rowInfo);
                                    }
                                    else if (dataRange.Key.Key == 30103)
                                    {
                                        this.insertRowListYcOutRightInnerGroup.Add(rowInfo);
                                    }
                                    else if (dataRange.Key.Key == 30104)
                                    {
                                        if (this.insertRowListYcOutRightOuterGroup == null)
                                        {
                                            this.insertRowListYcOutRightOuterGroup = new List<RowRangeInfo>();
                                        }

                                        this.insertRowListYcOutRightOuterGroup.Add(rowInfo);
                                    }
                                }

                                if (this.hasLeftYc)
                                {
                                    if (dataRange.Key.Key == 30111)
                                    {
                                        this.insertRowListYcInLeftInnerGroup.Add(rowInfo);
                                    }
                                    else if (dataRange.Key.Key == 30112)
                                    {
                                        if (this.insertRowListYcInLeftOuterGroup == null)
                                        {
                                            this.insertRowListYcInLeftOuterGroup = new List<RowRangeInfo>();
                                        }

                                        this.insertRowListYcInLeftOuterGroup.Add(rowInfo);
                                    }
                                    else if (dataRange.Key.Key == 30113)
                                    {
                                        this.insertRowListYcOutLeftInnerGroup.Add(rowInfo);
                                    }
                                    else if (dataRange.Key.Key == 30114)
                                    {
                                        if (this.insertRowListYcOutLeftOuterGroup == null)
                                        {
                                            this.insertRowListYcOutLeftOuterGroup = new List<RowRangeInfo>();
                                        }

                                        this.insertRowListYcOutLeftOuterGroup.Add(rowInfo);
                                    }
                                }
                            }
                            else
                            {
                                // Otherwise the range key is stored on the row; when several
                                // ranges contain it, the last one in markRowRanges wins.
                                rowInfo.markRowRangeKey = dataRange.Key;
                            }
                        }
                    }

                    // Index-marking rows are added to insertRowList whether or not any mark range
                    // matched.
                    this.insertRowList.Add(rowInfo);
                }
            }

            return rowIndexKeRow1;
        }
    }
}
