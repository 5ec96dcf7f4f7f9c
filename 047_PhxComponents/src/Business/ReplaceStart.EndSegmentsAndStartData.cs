using System.Collections.Generic;
using System.Linq;
using System;
using Phx.Components.Business.Localizing;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;

namespace Phx.Components.Business
{
    internal partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        ///     Copies the segment ranges from zigzag-start to the right place. Maybe depended of "ReplaceEndSegments"
        ///     is not very precise but also maybe there are zigzag-ignore-rows and the rows in the repeat can be different
        ///     from not ignore rows.
        /// </summary>
        /// <param name="targetState">Thes state where the rows are to which are appended</param>
        /// <param name="startRowIndex">The start index with which was started to append</param>
        /// <param name="firstRowOfPattern">The pattern row</param>
        /// <param name="startRegionizedModule">The start-data</param>
        /// <param name="sourceStart">The element in Start-data that contains the zigzag-range in More...</param>
        /// <param name="insertRowRanges">The complete row-ranges corresponding "sourceStart"</param>
        /// <param name="repeatSegments">The new computed segments for the repeat</param>
        /// <param name="useStartEndArea">But the result in the single-ranges left/right or to the middle</param>
        private void WriteKeWithAlternativeEndSegmentsToState(IStateDataBase targetState,
                                                              int startRowIndex,
                                                              IRowData firstRowOfPattern,
                                                              IRegionizedModuleData startRegionizedModule,
                                                              IStartData sourceStart,
                                                              ControlDataRange[] insertRowRanges,
                                                              IReadOnlyList<IRepeatSegment> repeatSegments,
                                                              bool useStartEndArea)
        {
            // With no repeat segments there is nothing to tile, so no rows are written and the row
            // counter is never advanced.
            if (!repeatSegments.Any())
            {
                return;
            }

            var spansOfFirstRow = firstRowOfPattern.GetInsideShapeSpans().ToArray();

            //if the borders are moved we must modify the first insert row-segment, because this will follow right after
            //BorderLeft and/or BorderRight
            if (useStartEndArea)
            {
                //ok, this is all for zigzag but we cannot drag and drop a start with zigzag or mix it with other pattern-types
                var countBorder = repeatSegments.GroupBy(a => a.InsideShapeIndex).Count();
                // When the first row has more inside-shape spans than there are distinct
                // InsideShapeIndex groups among the repeat segments, some spans would have no
                // segment. The method then writes nothing.
                if (spansOfFirstRow.Length > countBorder)
                {
                    return;
                }
            }

            // Doubling widens the outer spans by the needles that stick out past the shape. The
            // left edge is moved left and the right edge is pushed right. Only the first and last
            // spans change; any spans in between keep their range.
            if (sourceStart.UseDoubling)
            {
                if (exceedsNeedlesLeft > 0)
                {
                    var firstShapePart = spansOfFirstRow[0];
                    // Start is clamped at 0, and Count grows only by the needles the start really
                    // moved. For example, Start 2 with an excess of 5 gives Start 0 and Count + 2,
                    // so the span keeps its old end.
                    if (firstShapePart.Start > exceedsNeedlesLeft)
                    {
                        firstShapePart.Start -= exceedsNeedlesLeft;
                        firstShapePart.Count += exceedsNeedlesLeft;
                    }
                    else
                    {
                        firstShapePart.Count += firstShapePart.Start;
                        firstShapePart.Start = 0;
                    }
                    spansOfFirstRow[0] = firstShapePart;
                }

                if (exceedsNeedlesRight > 0)
                {
                    var lastShapePart = spansOfFirstRow[^1];
                    lastShapePart.Count += exceedsNeedlesRight;
                    spansOfFirstRow[^1] = lastShapePart;
                }
            }

            // Inverse doubling shrinks the outer spans by the same excess values. The start moves
            // right by the left excess, and both counts drop. Unlike the doubling branch, there is
            // no guard for excess values of zero or less, or for counts that go below zero. If
            // there is only one span, [0] and [^1] are the same element, so both changes land on
            // it.
            if (sourceStart.UseInverseDoubling)
            {
                var firstShapePart = spansOfFirstRow[0];
                firstShapePart.Start += exceedsNeedlesLeft;
                firstShapePart.Count -= exceedsNeedlesLeft;
                spansOfFirstRow[0] = firstShapePart;

                var lastShapePart = spansOfFirstRow[^1];
                lastShapePart.Count -= exceedsNeedlesRight;
                spansOfFirstRow[^1] = lastShapePart;
            }

            var columnRelationKindNeedles = GetMaskForNeedleData(targetState.PatternProject.ProjectKind);

            var columnRelationKindControl = GetMaskForControlData();

            //a zigzag-start can be copied to a Tubular-Start where the stitches are moved by one
            //if the user has changed the pattern the row could be deleted
            var startColumn = 0;
            // Only a start that is also an IModuleData can carry a tile item. For any other start,
            // the row-type check reads column 0.
            var regionizedModule = startRegionizedModule as IModuleData;
            if (regionizedModule != null)
            {
                IKeTileItem tileItem = GetKeTileItem(regionizedModule);

                if (tileItem != null)
                {
                    // The tile item's start position is a column UID, not an index, so it is
                    // turned into this module's column index before the row-type lookup.
                    startColumn = regionizedModule.StateData.GetColumnByUid(tileItem.StartPositionId.X).ColumnIndex;
                }
            }

            //For Retain Design Settings
            var insertService = DependencyInjectionFactory.GetInstance<IKEInsert>();

            //insert-element
            var fromPos = new Position<int>(0, 0);

            //insert-position
            var toPos = new Position<int>(0, 0);

            // The repeat ranges are computed once from the adjusted spans and then reused for
            // every inserted row. Every target row therefore gets the same horizontal layout.
            var repeatRanges = ComputeRepeatRangesForAlternativeEndSegments(targetState, repeatSegments, spansOfFirstRow.ToArray(), useStartEndArea);

            //next free row;
            int i = startRowIndex;

            // The first insert row of the source depends on whether the project is EspritV10, so
            // the same module can start copying at a different row.
            bool isEsprit = false /* other version: targetState.PatternProject.ProjectKind == PatternProjectKind.EspritV10 */;

            IRowData firstInsertRow = GetFirstInsertRowOfSource(startRegionizedModule, isEsprit);
            foreach (var insertRowRange in insertRowRanges)
            {
                // Source row ranges are inclusive at both ends.
                for (int row = insertRowRange.FromRow; row <= insertRowRange.ToRow; row++)
                {
                    //from "ReplaceData"
                    if (startRegionizedModule.StateData.GetRowByIndex(row).IsDesignRow
                        && false /* other version: startRegionizedModule.StateData.GetRowByIndex(row).GetOrDefault(NeedleDataKind.RowType)[startColumn] == (SymbolId)RowSymbolId.Insert */
                        && row >= firstInsertRow.RowIndex)
                    {
                        // The target row is looked up by the running index i, not by the source
                        // row. Target rows must already exist from startRowIndex onward, one for
                        // each qualifying source row.
                        var rowForAddData = targetState.GetRowByIndex(i);
                        INeedleDataTransparencyRw transparencyRw = null;
                        // Transparency is only rewritten for design states that have no pending
                        // forms; otherwise transparencyRw stays null and the Fill below is
                        // skipped.
                        if (rowForAddData.State is IDesignStateData data && !data.SinglePattern.PendingForms.Any())
                        {
                            transparencyRw = rowForAddData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                        }

                        var added = false;
                        foreach (var element in repeatRanges)
                        {
                            // Ranges with zero copies are skipped entirely, so they write neither
                            // needle data nor control data.
                            if (element.CountInsert > 0)
                            {
                                fromPos.X = element.FromPosKe;
                                fromPos.Y = row;

                                toPos.X = element.ToPosPattern;
                                toPos.Y = i;

                                //Insert
                                insertService.InsertTo(startRegionizedModule.StateData,
                                                       targetState,
                                                       fromPos,
                                                       toPos,
                                                       element.Length,
                                                       element.CountInsert,
                                                       columnRelationKindNeedles);

                                // Each range covers Length × CountInsert needles from its target
                                // X. For example, Length 8 with 3 copies marks 24 needles as
                                // Regular.
                                transparencyRw?.Fill(toPos.X, element.Length * element.CountInsert, NeedleTransparency.InsideForm /* other version: Regular */);

                                //Insert some control-data
                                if (!added)
                                {
                                    //Retain the Design Settings
                                    insertService.InsertControlDataTo(startRegionizedModule.StateData,
                                                                      targetState,
                                                                      row,
                                                                      i,
                                                                      columnRelationKindControl,
                                                                      isForceWriting: true);
                                    // Control data is copied once per target row, on the first
                                    // range that actually inserts. Any later ranges only add
                                    // needle data.
                                    added = true;
                                }
                            }
                        }

                        // i moves forward only for source rows that passed the design, insert-type
                        // and first-insert-row checks. Skipped source rows leave no gap in the
                        // target.
                        ++i;
                        // The writeable copy is only stored back when Fill really changed it.
                        if (transparencyRw is { IsModified: true })
                        {
                            rowForAddData.Set(NeedleDataKind.Transparency, transparencyRw);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Tries to find the given RowRegionKind in the given module.
        ///     If not found, an Error is added.
        /// </summary>
        /// <param name="state">Called by</param>
        /// <param name="startModuleData">KnittingData</param>
        /// <param name="regionKind">What region: all needles or 1*1</param>
        /// <param name="targetPresenter">target Presenter</param>
        /// <returns>Regionised KnittingElement or null</returns>
        private IRegionizedModuleData LocalizeKnittingElement(IStateDataBase state, IModuleData startModuleData,
                                                              ModuleRegionKind regionKind, IModuleCollection targetPresenter)
        {
            var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
            localizer.LocalizeKnittingElement(startModuleData, targetPresenter, out var hostInPresenter);
            // If the localizer finds no host, hostInPresenter is null, and this is handled the
            // same way as a missing region.
            var targetModule = hostInPresenter?.GetRegionizedModule(regionKind);

            //Kulirapport  (es gibt Kuliware bei der es keinen Abketeln/Angetteln mit einzelnen Nadlen gibt !)
            if (targetModule == null)
            {
                // The error names the region that was requested, so the user can tell a missing
                // all-needles variant from a missing 1×1 variant.
                if (regionKind == ModuleRegionKind.RegionStandardLeft)
                {
                    AddError(new RST_KeVariantErrorAllNeedlesMessage(null), state);
                }
                else
                {
                    AddError(new RST_KeVariantError1x1Message(null), state);
                }

                // Callers must handle null. The error has already been recorded on the state.
                return null;
            }

            return targetModule;
        }

        private void AddError(EvidenceMessage message, IStateDataBase state)
        {
            evidenceMessages.Add(message.Data);
            // A fresh array is assigned each time, so the state always shows every message
            // collected so far on this instance, not only the newest one.
            state.EvidenceMessages = evidenceMessages.ToArray();
        }

        //BOM-DESIGNER from Ticket Nr. 57908 Stitching
        private void SetDataForCardigan(IRowData rowStart, List<PhxSpan<int>> spansOfFirstRow)
        {
            var target = rowStart.State;
            var secondRow = target.GetNextRow(rowStart);
            if (secondRow == null)
            {
                return;
            }

            // A split is detected from any FormFlags.BasicSeparation bit (piece separation; another version's Split) on the second row, not on the start
            // row.
            var forSplit = secondRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).Occurrences.Any(a => (a & FormFlags.BasicSeparation) != 0);
            // More than two areas are always rejected, whether split or not. The error is placed
            // at the start of the second area, one row below the second row.
            if (spansOfFirstRow.Count > 2)
            {
                var pos2 = target.GetPositionIdsAtIndex(spansOfFirstRow[1].Start, secondRow.RowIndex - 1);
                var msg2 = new RST_MoreAreasAsSupportedMessage(spansOfFirstRow.Count, pos2);
                AddError(msg2, target);
                return;
            }

            //one area not split
            if (spansOfFirstRow.Count != 2 && !forSplit)
            {
                return;
            }

            // A split with two areas is only accepted if the second area starts exactly where the
            // first one ends. For example, [0,10) followed by 10 is accepted, while a gap or
            // overlap is reported.
            if (spansOfFirstRow.Count == 2 && forSplit && spansOfFirstRow[0].Start + spansOfFirstRow[0].Count != spansOfFirstRow[1].Start)
            {
                var pos3 = target.GetPositionIdsAtIndex(spansOfFirstRow[1].Start, secondRow.RowIndex);
                var msg3 = new RST_MixedAreasNotSupportedMessage(pos3);
                AddError(msg3, target);
                return;
            }

            // This is reached with two areas, or with fewer than two areas when the second row is
            // split.
            DependencyInjectionFactory.GetInstance<ICardiganInStart>().UpdateStartForCardigan(target, rowStart);
        }

        //BOM-DESIGNER from Ticket Nr. 58251 Stitching
        private void SetDataForWidening(ISingleShapeData singleShape, IRowData rowStart, KnittingTechnology knittingTechnology, List<PhxSpan<int>> spansOfFirstRow)
        {
            //verbreitern

            var target = rowStart.State;

            // The last widening needle is exclusive: it is the first needle after the last span.
            // For example, Start 40 with Count 20 gives 60.
            var firstWideningNeedle = spansOfFirstRow[0].Start;
            var lastWideningNeedle = spansOfFirstRow.Last().Start + spansOfFirstRow.Last().Count;

            var secondRow = target.GetNextRow(rowStart);
            if (secondRow == null)
            {
                return;
            }

            //BOM: Ticket Nr. 58251 Stitching
            List<PhxSpan<int>> insideSpans = null;
            var formParts = GetInsideSpan(secondRow, ref insideSpans);
            foreach (var formPart in formParts)
            {
                // A positive leftDiff means the first row starts right of the form part. A
                // positive rightDiff means the form part ends right of the first row.
                var leftDiff = firstWideningNeedle - formPart.Start;
                var rightDiff = formPart.Start + formPart.Count - lastWideningNeedle;

                // A form part that lines up exactly with both widening edges ends the whole
                // method, and any remaining form parts are not examined.
                if (leftDiff == 0 && rightDiff == 0)
                {
                    return;
                }

                var tableRefShapeLine = singleShape?.TableShapeLine;
                if (tableRefShapeLine == null)
                {
                    return;
                }

                INeedleDataShapeLineKeyBottom shapeLineKeyBottom = secondRow.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom);
                if (leftDiff > 0)
                {
                    KeKey16 keKeyAdditional = KeKey16.Empty;
                    FormFlags formFlags = 0;
                    ushort countOfAdditionalStitchesCreatedByKnitElement = 0;
                    bool hasFormThreadingShift = false;
                    // Widening data is only written if the bottom shape-line key on the edge
                    // needle is set and the table reports at least one extra stitch. The lookup is
                    // skipped when the key is 0.
                    if (shapeLineKeyBottom[formPart.Start].Key != 0 &&
                        tableRefShapeLine.FindWideningInformation(shapeLineKeyBottom[formPart.Start], knittingTechnology, ref keKeyAdditional,
                                                                  ref formFlags, ref countOfAdditionalStitchesCreatedByKnitElement,
                                                                  ref hasFormThreadingShift, out var tableItemRef) &&
                        countOfAdditionalStitchesCreatedByKnitElement != 0)
                    {
                        var formModuleKeyWritable = rowStart.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();

                        var formFlagsWritable = rowStart.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                        // The key goes on the last of the added stitches counted from the left
                        // edge. For example, an edge at 10 with 3 extra stitches writes to needle
                        // 12.
                        formModuleKeyWritable[firstWideningNeedle + countOfAdditionalStitchesCreatedByKnitElement - 1] = keKeyAdditional;
                        formFlagsWritable[firstWideningNeedle + countOfAdditionalStitchesCreatedByKnitElement - 1] = formFlags;

                        rowStart.Set(NeedleDataKind.FormModuleKey, formModuleKeyWritable);
                        rowStart.Set(NeedleDataKind.FormFlags, formFlagsWritable);
                    }
                }

                //right
                if (rightDiff <= 0)
                {
                    // With no widening on the right, this form part is done and the loop moves on
                    // to the next one.
                    continue;
                }
                {
                    KeKey16 keKeyAdditional = KeKey16.Empty;
                    FormFlags formFlags = 0;
                    ushort countOfAdditionalStitchesCreatedByKnitElement = 0;
                    bool hasFormThreadingShift = false;

                    // On the right side, the last needle of the form part is used (end − 1, since
                    // the end is exclusive).
                    if (shapeLineKeyBottom[formPart.Start + formPart.Count - 1].Key != 0 &&
                        tableRefShapeLine.FindWideningInformation(shapeLineKeyBottom[formPart.Start + formPart.Count - 1],
                                                                  knittingTechnology,
                                                                  ref keKeyAdditional,
                                                                  ref formFlags,
                                                                  ref countOfAdditionalStitchesCreatedByKnitElement,
                                                                  ref hasFormThreadingShift,
                                                                  out var tableItemRef) &&
                        countOfAdditionalStitchesCreatedByKnitElement != 0)
                    {
                        var formModuleKeyWritable = rowStart.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();

                        var formFlagsWritable = rowStart.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                        // On the right, the key goes on the leftmost of the added stitches. For
                        // example, an exclusive end of 60 with 3 extra stitches writes to needle
                        // 57.
                        formModuleKeyWritable[lastWideningNeedle - countOfAdditionalStitchesCreatedByKnitElement] = keKeyAdditional;
                        formFlagsWritable[lastWideningNeedle - countOfAdditionalStitchesCreatedByKnitElement] = formFlags;

                        rowStart.Set(NeedleDataKind.FormModuleKey, formModuleKeyWritable);
                        rowStart.Set(NeedleDataKind.FormFlags, formFlagsWritable);
                    }
                }
            }
        }

        /// <summary>
        ///     only used if we use not Zigzag-Module for Zigzag-Module
        /// </summary>
        /// <param name="startRegionizedModule">This is the module that was dragged</param>
        /// <param name="targetStateData"></param>
        /// <param name="spanShape"></param>
        /// <param name="startHorizontalMoveOffset"></param>
        /// <returns></returns>
        private static IReadOnlyList<RowRangeInfo> ComputeRepeatRowRanges(IRegionizedModuleData startRegionizedModule,
                                                                          IStateDataBase targetStateData,
                                                                          PhxSpan<int> spanShape,
                                                                          short startHorizontalMoveOffset)
        {
            var retVal = new List<RowRangeInfo>();

            //BOM-1336
            //Clockwise-shifting was not accounted
            var horizontalMoveIndex = startHorizontalMoveOffset % startRegionizedModule.StateData.NrOfNeedles;

            //In case the user came up with the idea to move the module to the left by more than the module width, I add the evaluation of the modulo operation
            if (horizontalMoveIndex < 0)
            {
                // This brings the offset into the range 0..NrOfNeedles−1, since C# % keeps the
                // sign of the dividend. For example, with 8 needles an offset of −3 becomes 5.
                horizontalMoveIndex += startRegionizedModule.StateData.NrOfNeedles;
            }

            RowRangeInfo item;
            // The shift puts the module's tail first. For example, with 8 needles, shift 5 and a
            // span at 10 with count 30: needles 3..7 go to 10..14, and the span becomes 15 with
            // count 25.
            if (horizontalMoveIndex > 0)
            {
                item = new RowRangeInfo
                {
                    //Module is visible, starts left from FORM
                    FromPosKe = startRegionizedModule.StateData.NrOfNeedles - horizontalMoveIndex,
                    Length = Math.Min(horizontalMoveIndex, spanShape.Count),
                    ToPosPattern = spanShape.Start,
                    CountInsert = 1
                };
                retVal.Add(item);
                // This moves the span forward by the full shift even if Length was clipped to a
                // shorter span. In that case the count can drop below zero, and the integer
                // division and remainder below are then non-positive, so neither of the next two
                // items is added.
                spanShape.Start += horizontalMoveIndex;
                spanShape.Count -= horizontalMoveIndex;
            }

            item = new RowRangeInfo
            {
                FromPosKe = 0,
                Length = Math.Min(startRegionizedModule.StateData.NrOfNeedles, targetStateData.NrOfNeedles),
                ToPosPattern = spanShape.Start
            };

            // Continuing the example, 25 needles give 3 full copies of 8 at 15..38, with 1 needle
            // left over.
            var visibleRestCount = spanShape.Count % startRegionizedModule.StateData.NrOfNeedles;
            item.CountInsert = spanShape.Count / startRegionizedModule.StateData.NrOfNeedles;

            if (item.CountInsert > 0)
            {
                retVal.Add(item);
            }

            // The remainder is taken from the start of the module and placed right after the full
            // copies. In the example that is needle 0 at position 39.
            if (visibleRestCount > 0)
            {
                //last Part of the Repeat
                var rest = new RowRangeInfo
                {
                    FromPosKe = 0,
                    Length = visibleRestCount,
                    ToPosPattern = item.ToPosPattern + item.Length * item.CountInsert,
                    CountInsert = 1
                };
                item = rest;
                retVal.Add(item);
            }
            return retVal;
        }
    }
}
