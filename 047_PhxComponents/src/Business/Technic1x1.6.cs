/*
 * Widens or narrows a color arrangement's needle columns in place within its state data, keeping
 * each row's per-needle data and racking values consistent. StretchCa asks GetColumnsToStretch for
 * one flag per column and builds a map from each new column to its source column. It then grows
 * the state by the extra needles, rewrites each row's needle buffers back to front, and scales
 * racking values by stretchFactor + 1. CompressCa does the reverse with GetColumnsToDelete: it
 * maps around the deleted columns, copies front to back, halves racking values, and trims the
 * surplus needles at the end only after every row is rewritten. GetColumnsToStretch derives its
 * flags from CA segments, two reference rows at the top of the arrangement, and the needle actions
 * and range marks in the pattern rows.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>The 1x1 technic.</summary>
    internal partial class Technic1x1 : ITechnic1x1
    {
        /// <summary>
        /// Inserts stretchFactor copies after every flagged column and rewrites every row to match.
        /// Example: 3 needles with only column 1 flagged and stretchFactor 2 give a map of
        /// [0,1,1,1,2] and copy flags of [F,F,T,T,F], so the state grows from 3 to 5 needles.
        /// </summary>
        private void StretchCa(IColorArrangementData stretchedCaData, int stretchFactor)
        {
            // The state is changed in place, so stretchedCaData itself holds the result when the
            // method returns.
            IColorArrangementStateData caState = stretchedCaData.StateData;
            bool[] columnsToStretch;
            int nrOfStretchedColumns = GetColumnsToStretch(caState, out columnsToStretch);
            // Each flagged column adds stretchFactor new columns, so the new width is the old
            // needle count plus flagged count times stretchFactor.
            int[] newToOldIndexMap = new int[caState.NrOfNeedles + nrOfStretchedColumns * stretchFactor];
            // Marks only the inserted copies, so needle actions can treat copies differently from
            // the columns they came from.
            bool[] isNewToStretch = new bool[newToOldIndexMap.Length];

            // Set column arrangement of new column copies
            if (nrOfStretchedColumns > 0)
            {
                // Counts the copies inserted so far, which is also how far old column i has
                // shifted to the right.
                int copyIndex = 0;
                for (int i = 0; i < columnsToStretch.Length; i++)
                {
                    // Old column i lands at i + copyIndex, so newToOldIndexMap[k] <= k always
                    // holds; the backward copy loops below depend on this.
                    newToOldIndexMap[i + copyIndex] = i;
                    if (columnsToStretch[i])
                    {
                        for (int stretchCol = 0; stretchCol < stretchFactor; stretchCol++)
                        {
                            copyIndex++;
                            newToOldIndexMap[i + copyIndex] = i;
                            isNewToStretch[i + copyIndex] = true;
                        }
                    }
                }
                // The needles are added before any row is rewritten, so the row buffers are long
                // enough for the highest new index.
                caState.AddNeedles(nrOfStretchedColumns * stretchFactor);
            }

            // apply stretching to all technological values

            sbyte stretchValue = (sbyte)(stretchFactor + 1);

            // Racking is scaled for every row even when no column was flagged; only the needle
            // buffer copying depends on nrOfStretchedColumns.
            for (int row = 0; row < caState.NrOfRows; row++)
            {
                IRowData rowData = caState.GetRowByIndex(row);

                if (nrOfStretchedColumns > 0)
                {
                    // Only the needle data kinds that this row uses are rewritten; any kind not
                    // handled by the switch is left untouched by the default branch.
                    foreach (NeedleDataKind needleDataKind in rowData.UsedNeedleData)
                    {
                        switch (needleDataKind)
                        {
                            case NeedleDataKind.ColorIndexFront:
                            case NeedleDataKind.ColorIndexRear:
                                // Each case follows the same steps: get a writeable buffer, fill
                                // it through the map, then store it back with Set, because changes
                                // to the writeable copy are not assumed to reach the row without
                                // that call.
                                INeedleDataBaseRw<Key16> colorNeedleDataRw = rowData.GetOrDefault<INeedleDataColorIndex>(needleDataKind).GetWriteable();
                                // The loop runs from the highest index down because each source
                                // index is at or below its target. Writing upward would overwrite
                                // old columns before they are read; in the example, new 4 takes
                                // old 2 before any write reaches index 2.
                                for (int needleIndex = newToOldIndexMap.Length - 1; needleIndex >= 0; needleIndex--)
                                    colorNeedleDataRw[needleIndex] = colorNeedleDataRw[newToOldIndexMap[needleIndex]];
                                rowData.Set(needleDataKind, colorNeedleDataRw);
                                break;

                            case NeedleDataKind.NeedleActionFront:
                            case NeedleDataKind.NeedleActionRear:
                                // Copies of knitting columns must not knit again, so needle
                                // actions get their own rules instead of the plain copy used for
                                // the other kinds.
                                INeedleDataBaseRw<NeedleActionId> needleActionRw = rowData.GetOrDefault<INeedleDataNeedleAction>(needleDataKind).GetWriteable();
                                for (int needleIndex = newToOldIndexMap.Length - 1; needleIndex >= 0; needleIndex--)
                                {
                                    // Only inserted copies are changed; the original column at its
                                    // shifted position keeps its action unchanged.
                                    if (isNewToStretch[needleIndex])
                                    {
                                        // The source action is read through the map, and it has
                                        // not been overwritten yet because the loop runs
                                        // backwards.
                                        bool isKnitting = NeedleActionIdExtensionInData.IsKnitting(needleActionRw[newToOldIndexMap[needleIndex]]);
                                        if (isKnitting)
                                        {
                                            // A knitting source becomes NaStraight on the copy.
                                            needleActionRw[needleIndex] = NeedleActionId.NaStraight;
                                        }
                                        else if (NeedleActionIdExtensionInData.IsTransfer(needleActionRw[newToOldIndexMap[needleIndex]])
                                            || NeedleActionIdExtensionInData.IsCastOffLoopSinking(needleActionRw[newToOldIndexMap[needleIndex]]))
                                        {
                                            // Transfers and cast-off loop sinking are cleared to
                                            // NaN on the copy, so the added columns neither repeat
                                            // the transfer nor sink the loop a second time.
                                            needleActionRw[needleIndex] = NeedleActionId.NaN;
                                        }
                                        else
                                        {
                                            // Any other action, such as an empty needle, is copied
                                            // as it is.
                                            needleActionRw[needleIndex] = needleActionRw[newToOldIndexMap[needleIndex]];
                                        }
                                    }
                                    else
                                    {
                                        needleActionRw[needleIndex] = needleActionRw[newToOldIndexMap[needleIndex]];
                                    }
                                }
                                rowData.Set(needleDataKind, needleActionRw);
                                break;

                            case NeedleDataKind.SymbolId:
                                INeedleDataBaseRw<SymbolId> symbolRw = rowData.GetOrDefault<INeedleDataSymbolId>(needleDataKind).GetWriteable();
                                for (int needleIndex = newToOldIndexMap.Length - 1; needleIndex >= 0; needleIndex--)
                                    symbolRw[needleIndex] = symbolRw[newToOldIndexMap[needleIndex]];
                                rowData.Set(needleDataKind, symbolRw);
                                break;

                            case NeedleDataKind.StitchLengthIndexFront:
                            case NeedleDataKind.StitchLengthIndexRear:
                                INeedleDataBaseRw<Key16> stLenghtRw = rowData.GetOrDefault<INeedleDataStitchLengthIndex>(needleDataKind).GetWriteable();
                                for (int needleIndex = newToOldIndexMap.Length - 1; needleIndex >= 0; needleIndex--)
                                    stLenghtRw[needleIndex] = stLenghtRw[newToOldIndexMap[needleIndex]];
                                rowData.Set(needleDataKind, stLenghtRw);
                                break;

                            case NeedleDataKind.StitchLengthSecondFront:
                            case NeedleDataKind.StitchLengthSecondRear:
                                INeedleDataBaseRw<StitchLengthSecondKind> stLenghtSecondRw = rowData.GetOrDefault<INeedleDataStitchLengthSecond>(needleDataKind).GetWriteable();
                                for (int needleIndex = newToOldIndexMap.Length - 1; needleIndex >= 0; needleIndex--)
                                    stLenghtSecondRw[needleIndex] = stLenghtSecondRw[newToOldIndexMap[needleIndex]];
                                rowData.Set(needleDataKind, stLenghtSecondRw);
                                break;

                            case NeedleDataKind.NeedleRangeMarks:
                                INeedleDataRangeMarksRw needleRangeMarkRw = rowData.GetOrDefault<INeedleDataRangeMarks>(needleDataKind).GetWriteable();
                                for (int needleIndex = newToOldIndexMap.Length - 1; needleIndex >= 0; needleIndex--)
                                    needleRangeMarkRw[needleIndex] = needleRangeMarkRw[newToOldIndexMap[needleIndex]];
                                rowData.Set(needleDataKind, needleRangeMarkRw);
                                break;

                            case NeedleDataKind.JacquardKey:
                                INeedleDataJacquardKeyRw jacquardKeyRw = rowData.GetOrDefault<INeedleDataJacquardKey>(needleDataKind).GetWriteable();
                                for (int needleIndex = newToOldIndexMap.Length - 1; needleIndex >= 0; needleIndex--)
                                    jacquardKeyRw[needleIndex] = jacquardKeyRw[newToOldIndexMap[needleIndex]];
                                rowData.Set(needleDataKind, jacquardKeyRw);
                                break;

                            default:
                                continue;
                        }
                    }
                }

                // Racking values are multiplied by stretchFactor + 1 so a shift spans the same
                // pattern width after each column is widened. Example: stretchFactor 1 turns a
                // racking of 3 into 6. Null and zero values are left as they are and are not
                // written back.
                IControlDataRackingRearValueRw rackingDataRear = rowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                if (rackingDataRear.Value != null)
                {
                    if (rackingDataRear.Value != 0)
                    {
                        // The product is cast back to sbyte, so the result must fit into the sbyte
                        // range.
                        rackingDataRear.SetValue((sbyte)(rackingDataRear.Value * stretchValue));
                        rowData.Set(ControlDataKind.RackingRearValue, rackingDataRear);
                    }
                }

                // The additional front and rear racking values get the same multiplication through
                // an int.
                IControlDataRackingAdditionalFrontValueRw rackingAdditionalFront = rowData.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
                if (rackingAdditionalFront.Value != null)
                {
                    if (rackingAdditionalFront.Value != 0)
                    {
                        rackingAdditionalFront.SetValue((sbyte)((int)rackingAdditionalFront.Value * stretchValue));
                        rowData.Set(ControlDataKind.RackingAdditionalFrontValue, rackingAdditionalFront);
                    }
                }

                IControlDataRackingAdditionalRearValueRw rackingAdditionalRear = rowData.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
                if (rackingAdditionalRear.Value != null)
                {
                    if (rackingAdditionalRear.Value != 0)
                    {
                        rackingAdditionalRear.SetValue((sbyte)((int)rackingAdditionalRear.Value * stretchValue));
                        rowData.Set(ControlDataKind.RackingAdditionalRearValue, rackingAdditionalRear);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the columns listed by GetColumnsToDelete from every row and halves nonzero
        /// racking values. Example: 5 needles with columns [1,3] deleted give a map of [0,2,4];
        /// each row becomes the old columns 0, 2 and 4 in that order, and the needle count becomes
        /// 3.
        /// </summary>
        private void CompressCa(IColorArrangementData stretchedCaData)
        {
            IColorArrangementStateData caState = stretchedCaData.StateData;
            // The deletion indices are consumed in one forward pass, so they must be ascending,
            // distinct and inside the needle range; an index out of order would not be matched and
            // that column would be kept.
            int[] columnsToDelete = GetColumnsToDelete(caState).ToArray();
            
            // The needle count is saved before any change, so the map and the final removal both
            // use the width from before compression.
            int nrOfNeedlesBackUp = caState.NrOfNeedles;
            // With no columns to delete, this map keeps its default zeros, but then it is never
            // read because every use is guarded by columnsToDelete.Length > 0.
            int[] newToOldIndexMap = new int[nrOfNeedlesBackUp - columnsToDelete.Length];

            if (columnsToDelete.Length > 0)
            {
                int nextColIndex = 0;
                int newColIndex = 0;
                for (int i = 0; i < nrOfNeedlesBackUp; i++)
                {
                    // int.MaxValue is used once every deletion index has been consumed, so every
                    // remaining column is kept.
                    int deleteNextIndex = nextColIndex < columnsToDelete.Length ? columnsToDelete[nextColIndex] : int.MaxValue;
                    if (i == deleteNextIndex)
                    {
                        nextColIndex++;
                    }
                    else
                    {
                        // Each kept old column i gets the next free new position, so
                        // newToOldIndexMap[k] >= k.
                        newToOldIndexMap[newColIndex] = i;
                        newColIndex++;
                    }
                }
            }

            // apply compressing to all technological values

            double compressFactor = 0.5;

            // Racking values are halved for every row even when nothing is deleted; only the
            // needle buffer compaction depends on columnsToDelete.
            for (int row = 0; row < caState.NrOfRows; row++)
            {
                IRowData rowData = caState.GetRowByIndex(row);

                if (columnsToDelete.Length > 0)
                {
                    foreach (NeedleDataKind needleDataKind in rowData.UsedNeedleData)
                    {
                        switch (needleDataKind)
                        {
                            case NeedleDataKind.ColorIndexFront:
                            case NeedleDataKind.ColorIndexRear:
                                INeedleDataBaseRw<Key16> colorNeedleDataRw = rowData.GetOrDefault<INeedleDataColorIndex>(needleDataKind).GetWriteable();
                                // The loop runs forwards because each source is at or after its
                                // target, so a source is always read before any write reaches it.
                                // Positions that map to themselves are skipped. The tail beyond
                                // the new width still holds old data until RemoveNeedles cuts it
                                // off.
                                for (int needleIndex = 0; needleIndex < newToOldIndexMap.Length; needleIndex++)
                                {
                                    if (needleIndex != newToOldIndexMap[needleIndex])
                                        colorNeedleDataRw[needleIndex] = colorNeedleDataRw[newToOldIndexMap[needleIndex]];
                                }
                                rowData.Set(needleDataKind, colorNeedleDataRw);
                                break;

                            case NeedleDataKind.NeedleActionFront:
                            case NeedleDataKind.NeedleActionRear:
                                INeedleDataBaseRw<NeedleActionId> needleActionRw = rowData.GetOrDefault<INeedleDataNeedleAction>(needleDataKind).GetWriteable();
                                for (int needleIndex = 0; needleIndex < newToOldIndexMap.Length; needleIndex++)
                                {
                                    if (needleIndex != newToOldIndexMap[needleIndex])
                                        needleActionRw[needleIndex] = needleActionRw[newToOldIndexMap[needleIndex]];
                                }
                                rowData.Set(needleDataKind, needleActionRw);
                                break;

                            case NeedleDataKind.SymbolId:
                                INeedleDataBaseRw<SymbolId> symbolIdRw = rowData.GetOrDefault<INeedleDataSymbolId>(needleDataKind).GetWriteable();
                                for (int needleIndex = 0; needleIndex < newToOldIndexMap.Length; needleIndex++)
                                {
                                    if (needleIndex != newToOldIndexMap[needleIndex])
                                        symbolIdRw[needleIndex] = symbolIdRw[newToOldIndexMap[needleIndex]];
                                }
                                rowData.Set(needleDataKind, symbolIdRw);
                                break;

                            case NeedleDataKind.StitchLengthIndexFront:
                            case NeedleDataKind.StitchLengthIndexRear:
                                INeedleDataBaseRw<Key16> stLengthRw = rowData.GetOrDefault<INeedleDataStitchLengthIndex>(needleDataKind).GetWriteable();
                                for (int needleIndex = 0; needleIndex < newToOldIndexMap.Length; needleIndex++)
                                {
                                    if (needleIndex != newToOldIndexMap[needleIndex])
                                        stLengthRw[needleIndex] = stLengthRw[newToOldIndexMap[needleIndex]];
                                }
                                rowData.Set(needleDataKind, stLengthRw);
                                break;

                            case NeedleDataKind.StitchLengthSecondFront:
                            case NeedleDataKind.StitchLengthSecondRear:
                                INeedleDataBaseRw<StitchLengthSecondKind> stLengthSecondRw = rowData.GetOrDefault<INeedleDataStitchLengthSecond>(needleDataKind).GetWriteable();
                                for (int needleIndex = 0; needleIndex < newToOldIndexMap.Length; needleIndex++)
                                {
                                    if (needleIndex != newToOldIndexMap[needleIndex])
                                        stLengthSecondRw[needleIndex] = stLengthSecondRw[newToOldIndexMap[needleIndex]];
                                }
                                rowData.Set(needleDataKind, stLengthSecondRw);
                                break;
                            
                            case NeedleDataKind.NeedleRangeMarks:
                                INeedleDataRangeMarksRw rangeMarkRw = rowData.GetOrDefault<INeedleDataRangeMarks>(needleDataKind).GetWriteable();
                                for (int needleIndex = 0; needleIndex < newToOldIndexMap.Length; needleIndex++)
                                {
                                    if (needleIndex != newToOldIndexMap[needleIndex])
                                        rangeMarkRw[needleIndex] = rangeMarkRw[newToOldIndexMap[needleIndex]];
                                }
                                rowData.Set(needleDataKind, rangeMarkRw);
                                break;

                            case NeedleDataKind.JacquardKey:
                                INeedleDataJacquardKeyRw jacquardKeyRw = rowData.GetOrDefault<INeedleDataJacquardKey>(needleDataKind).GetWriteable();
                                for (int needleIndex = 0; needleIndex < newToOldIndexMap.Length; needleIndex++)
                                {
                                    if (needleIndex != newToOldIndexMap[needleIndex])
                                        jacquardKeyRw[needleIndex] = jacquardKeyRw[newToOldIndexMap[needleIndex]];
                                }
                                rowData.Set(needleDataKind, jacquardKeyRw);
                                break;

                            default:
                                continue;
                        }
                    }
                }

                IControlDataRackingRearValueRw rackingDataRear = rowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                if (rackingDataRear.Value != null)
                {
                    if (rackingDataRear.Value != 0)
                    {
                        // Multiplying by 0.5 gives a double, and the cast to sbyte truncates
                        // toward zero. Example: 3 becomes 1 and -3 becomes -1, so odd racking
                        // values lose half a step.
                        rackingDataRear.SetValue((sbyte)(rackingDataRear.Value * compressFactor));
                        rowData.Set(ControlDataKind.RackingRearValue, rackingDataRear);
                    }
                }


                IControlDataRackingAdditionalFrontValueRw rackingAdditionalFront = rowData.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
                if (rackingAdditionalFront.Value != null)
                {
                    if (rackingAdditionalFront.Value != 0)
                    {
                        // The additional front and rear values are handled the same way through
                        // int?; the null check above ensures the nullable is filled before the
                        // cast.
                        rackingAdditionalFront.SetValue((sbyte)((int?)rackingAdditionalFront.Value * compressFactor));
                        rowData.Set(ControlDataKind.RackingAdditionalFrontValue, rackingAdditionalFront);
                    }
                }

                IControlDataRackingAdditionalRearValueRw rackingAdditionalRear = rowData.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
                if (rackingAdditionalRear.Value != null)
                {
                    if (rackingAdditionalRear.Value != 0)
                    {
                        rackingAdditionalRear.SetValue((sbyte)((int?)rackingAdditionalRear.Value * compressFactor));
                        rowData.Set(ControlDataKind.RackingAdditionalRearValue, rackingAdditionalRear);
                    }
                }
            }

            // Cuts off the needles from the new width to the old width, which is the stale tail
            // left after compaction. This runs after every row is rewritten, so no row reads the
            // cut-off columns too early.
            if (columnsToDelete.Length > 0)
                ((IStateDataBase)caState).RemoveNeedles(newToOldIndexMap.Length, columnsToDelete.Length, false);
        }

        /// <summary>Gets the columns to stretch.</summary>
        /// <param name="caState">State of the ca.</param>
        /// <param name="columnsToStretch">The columns to stretch.</param>
        /// <returns>The number of columns to stretch.</returns>
        private int GetColumnsToStretch(IColorArrangementStateData caState, out bool[] columnsToStretch)
        {
            // Init is called on the segment helper before Segments and the reference column flags
            // are read.
            ICASegments caSegments = DependencyInjectionFactory.GetInstance<ICASegments>();
            caSegments.Init(caState.ColorArrangement);
            IReadOnlyList<ICASegment> segments = caSegments.Segments;
            // Holds one flag per column; the run building below ignores flagged columns when it
            // looks for changes.
            bool[] isCompleteReferenceColumn = caSegments.GetCompleteReferenceColumnInfos();
            // The array is allocated before any early return, so the out parameter always has one
            // entry per needle, all false when 0 is returned.
            columnsToStretch = new bool[caState.NrOfNeedles];

            // If any segment is invalid, nothing is stretched.
            if (segments.Any(seg => seg.CaSegmentKind == CaSegmentKind.InvalidSegment))
            {
                return 0;
            }

            // Remains 0 unless a non-reference row is found after at least one row at the top.
            int firstRow = 0;
            // Only rows up to LastRow.RowIndex are checked for conflicting needle actions in the
            // loop below.
            int lastRow = caState.LastRow.RowIndex;
            int refRowFront = int.MaxValue;
            int refRowRear = int.MaxValue;

            // Scans from row 0 while the symbol at needle 0 is one of the two range mark symbols.
            // A RangeMarkFromUp row becomes the rear reference row, a RangeMarkFromDown row the
            // front one, and the first other row is taken as the first pattern row.
            for (int i = 0; i < caState.NrOfRows; i++)
            {
                IRowData rowData = caState.GetRowByIndex(i);
                SymbolId symbolId = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[0];

                if (symbolId == SymbolId.RangeMarkFromUp)
                {
                    refRowRear = i;
                }
                else
                {
                    if (symbolId == SymbolId.RangeMarkFromDown)
                    {
                        refRowFront = i;
                    }
                    else
                    {
                        firstRow = i;
                        break;
                    }
                }
            }

            // Stretching needs both reference rows and a pattern row after them. If row 0 is not a
            // reference row, or no pattern row follows, firstRow stays 0 and the method returns 0.
            if (firstRow == 0 || refRowFront == int.MaxValue || refRowRear == int.MaxValue)
            {
                return 0;
            }

            // The front reference row supplies the color tile index per column, and the rear
            // reference row supplies the symbol per column; these two arrays define the runs
            // below. The success flags of TryGetInternalBuffer are not checked.
            caState.GetRowByIndex(refRowFront).GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorTileIndex);
            caState.GetRowByIndex(refRowRear).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] colorSymbols);

            // Maps each color or pattern border segment's index to its runs of columns, which are
            // kept as start and count spans.
            Dictionary<int, List<PhxSpan<int>>> partPosToStretch = new();


            for (int iSeg = 0; iSeg < segments.Count; iSeg++)
            {
                ICASegment caSegment = segments[iSeg];

                if (caSegment.CaSegmentKind == CaSegmentKind.ColorSegment
                    || caSegment.CaSegmentKind == CaSegmentKind.PatternBorderSegment)
                {
                    List<PhxSpan<int>> partsInCurrentSeg = new();
                    // These starting values make the first non-reference column that differs from
                    // an empty tile and PatternStart open a run.
                    Key16 lastTile = Key16.Empty;
                    SymbolId lastSymbol = SymbolId.PatternStart;
                    int currPartStart = 0;
                    for (int i = caSegment.StartPosition; i <= caSegment.EndPosition; i++)
                    {
                        // Complete reference columns never open a new run, so they are absorbed
                        // into the run that spans them.
                        if (!isCompleteReferenceColumn[i])
                        {
                            // A new run starts wherever the tile key or the symbol changes from
                            // the previous non-reference column.
                            if (colorTileIndex[i].Key != lastTile.Key || lastSymbol != colorSymbols[i])
                            {
                                // The previous run is stored only when its start is above 0, so a
                                // run still starting at the initial value 0 is not stored at a
                                // change.
                                if (currPartStart > 0)
                                    partsInCurrentSeg.Add(new PhxSpan<int>(currPartStart, i - currPartStart));

                                lastSymbol = colorSymbols[i];
                                lastTile = colorTileIndex[i];
                                currPartStart = i;
                            }
                        }
                    }
                    // The last open run always reaches to the end of the segment.
                    partsInCurrentSeg.Add(new PhxSpan<int>(currPartStart, caSegment.EndPosition - currPartStart + 1));
                    partPosToStretch.Add(iSeg, partsInCurrentSeg);
                }
            }

            // A run is stretched as a whole when the symbol at its first column is anything other
            // than Empty, Transparent, PatternEnd or InvalidSymbol. Example: a run of columns 4 to
            // 6 whose first column shows a color symbol sets flags 4, 5 and 6.
            foreach (KeyValuePair<int, List<PhxSpan<int>>> nextPartsToStretch in partPosToStretch)
            {
                foreach (PhxSpan<int> nextPartToStretch in nextPartsToStretch.Value)
                {
                    int needleIndex = nextPartToStretch.Start;
                    switch (colorSymbols[needleIndex])
                    {
                        case SymbolId.Empty:
                        case SymbolId.Transparent:
                        case SymbolId.PatternEnd:
                        case SymbolId.InvalidSymbol:
                            break;
                        default:
                            {
                                while (needleIndex < nextPartToStretch.Start + nextPartToStretch.Count)
                                {
                                    columnsToStretch[needleIndex] = true;
                                    needleIndex++;
                                }
                            }
                            break;
                    }
                }
            }

            // Runs the reference symbols left unflagged can still be stretched when the pattern
            // rows use them.
            for (int iRow = firstRow; iRow <= lastRow; iRow++)
            {
                IRowData rowData = caState.GetRowByIndex(iRow);
                // Reads the row's front and rear needle actions, symbols and range marks directly
                // from the internal buffers.
                rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] frontNeedleAcion);
                rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] rearNeedleAcion);
                rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbols);
                rowData.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).TryGetInternalBuffer(out NeedleRangeMark[] rangeMarks);

                for (int iSeg = 0; iSeg < segments.Count; iSeg++)
                {
                    ICASegment segment = segments[iSeg];

                    // Only color segments are checked, and only in rows where the segment's first
                    // column is a complete reference column showing a color symbol from Color0 to
                    // Color255F. Every such segment has an entry in partPosToStretch, so the
                    // lookup below finds its index.
                    if (segment.CaSegmentKind == CaSegmentKind.ColorSegment
                        && isCompleteReferenceColumn[segment.StartPosition]
                        && symbols[segment.StartPosition] >= SymbolId.Color0
                        && symbols[segment.StartPosition] <= SymbolId.Color255F)
                    {
                        foreach (PhxSpan<int> nextPartToStretch in partPosToStretch[iSeg])
                        {
                            // A run is treated as flagged when its first column is flagged,
                            // because every earlier step flags whole runs.
                            if (!columnsToStretch[nextPartToStretch.Start])
                            {
                                bool bConflictCol = false;
                                for (int needleIndex = nextPartToStretch.Start; needleIndex < nextPartToStretch.Start + nextPartToStretch.Count; needleIndex++)
                                {
                                    // Any transfer, knitting or cast-off loop sinking on either
                                    // bed, or any nonzero range mark, inside the run counts as a
                                    // conflict.
                                    if (NeedleActionIdExtensionInData.IsTransfer(frontNeedleAcion[needleIndex])
                                        || NeedleActionIdExtensionInData.IsKnitting(frontNeedleAcion[needleIndex])
                                        || NeedleActionIdExtensionInData.IsCastOffLoopSinking(frontNeedleAcion[needleIndex])
                                        || NeedleActionIdExtensionInData.IsTransfer(rearNeedleAcion[needleIndex])
                                        || NeedleActionIdExtensionInData.IsKnitting(rearNeedleAcion[needleIndex])
                                        || NeedleActionIdExtensionInData.IsCastOffLoopSinking(rearNeedleAcion[needleIndex])
                                        || (byte)rangeMarks[needleIndex] != 0)
                                    {
                                        bConflictCol = true;
                                        break;
                                    }
                                }
                                // One conflicting column flags the whole run, and once a run is
                                // flagged it is skipped in later rows.
                                if (bConflictCol)
                                {
                                    for (int colToSet = nextPartToStretch.Start; colToSet < nextPartToStretch.Start + nextPartToStretch.Count; colToSet++)
                                    {
                                        columnsToStretch[colToSet] = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Returns how many columns are flagged, which StretchCa multiplies by stretchFactor to
            // get the number of needles to add.
            return columnsToStretch.Count(item => item);
        }
    }
}
