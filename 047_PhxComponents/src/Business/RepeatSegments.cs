/*
 * Splits a module's function-column range into repeat segments for the repeat edit mode. Init
 * stores the module and region kind, then InitSegments walks every region of that kind and every
 * tile with a function column. For each tile it finds the start-seek and end-seek rows and reads
 * their symbol and front-colour buffers. EvaluateSegmentsByRowData then scans those buffers from
 * the function column to the repeat column and cuts them into runs. Each run is labelled start,
 * repetition, fill or end, with a repeat index and direction. The result is read through Segments
 * and CanSelectAlternativEndSegmentsAtStart.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;
internal class RepeatSegments : IRepeatSegments
{
    /// <summary>
    /// Filled by EvaluateSegmentsByRowData and rebuilt by every Init call.
    /// </summary>
    private readonly List<RepeatSegment> segments = [];
    /// <summary>
    /// Only regions of this kind are scanned; the default applies when Init is called without a
    /// region.
    /// </summary>
    private ModuleRegionKind regionKind;
    private IModuleData keData;

    /// <summary>
    /// Must run before Segments or CanSelectAlternativEndSegmentsAtStart are read, since both are
    /// set only here.
    /// </summary>
    public void Init(IModuleData ke, ModuleRegionKind region = default)
    {
        regionKind = region;
        keData = ke;
        InitSegments();
    }

    private void InitSegments()
    {
        segments.Clear();
        foreach (IModuleRegionData reg in keData.StateData.Regions)
        {
            if (reg.RegionKind != regionKind || reg.FirstRow == null || reg.LastRow == null)
            {
                continue;
            }

            // Tiles are copied to a list before iterating, so the loop works over a fixed snapshot
            // of the tiles covering the region's rows.
            foreach (KeTile kt in keData.GetTilesOfKe(reg.FirstRow.RowIndex, reg.LastRow.RowIndex).ToList())
            {
                if (!kt.IsFunctionColumnAvailable)
                {
                    continue;
                }

                // Only the first row carrying each seek symbol counts; a tile missing either one
                // is skipped.
                KeTile.RowData? searchStart = kt.RowList.FirstOrDefault(a => a.SymbolId == SymbolId.StartSeekBackFindForward);
                KeTile.RowData? searchEnd = kt.RowList.FirstOrDefault(a => a.SymbolId == SymbolId.EndSeekBackFindForward);

                if (searchStart == null || searchEnd == null)
                {
                    continue;
                }

                IRowData rwSearchStartRow = keData.StateData.GetRowByIndex(searchStart.RowIndex);
                IRowData rwSearchEndRow = keData.StateData.GetRowByIndex(searchEnd.RowIndex);

                if (rwSearchStartRow == null || rwSearchEndRow == null)
                {
                    // A seek row that cannot be resolved ends the whole scan, including any later
                    // regions and tiles, not only this tile.
                    return;
                }

                // Set to true for every tile that gets this far, and never reset to false in this
                // method.
                CanSelectAlternativEndSegmentsAtStart = true;

                // other version (its repeat-mode range marks are not this version's):
                // // Scans from the tile's last row back down to just above the start-seek row; any
                // // repeat-mode range mark there forbids choosing alternative end segments at start.
                // for (int rqIdx = kt.RowList.Last().RowIndex; rqIdx > rwSearchStartRow.RowIndex; rqIdx--)
                // {
                //     if (keData.StateData.GetRowByIndex(rqIdx).GetOrDefault(NeedleDataKindEx.RangeMarks).Any(rm => rm == NeedleRangeMark.RepeatMode ||
                //                                                                                                   rm == NeedleRangeMark.RepeatModeExcludeEndStitch ||
                //                                                                                                   rm == NeedleRangeMark.RepeatModeModified ||
                //                                                                                                   rm == NeedleRangeMark.RepeatModeModifiedExcludeEndStitch))
                //     {
                //         CanSelectAlternativEndSegmentsAtStart = false;
                //         break;
                //     }
                // }

                INeedleDataSymbolId repeatRow = rwSearchStartRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                INeedleDataSymbolId searchRow = rwSearchEndRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                // The front colour of the end-seek row is compared along with the symbols, so a
                // colour change alone also starts a new segment.
                INeedleDataColorIndex colorIndices = rwSearchEndRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                repeatRow.TryGetInternalBuffer(out SymbolId[] symbolIdsRepeatRow);
                searchRow.TryGetInternalBuffer(out SymbolId[] symbolIdsSearchRow);
                colorIndices.TryGetInternalBuffer(out Key16[] colorIndicesSearchRow);

                // The count covers the function column through the repeat column inclusive; for
                // example, function column 10 and repeat column 40 give 31 positions, 10..40.
                EvaluateSegmentsByRowData(symbolIdsRepeatRow, symbolIdsSearchRow, colorIndicesSearchRow, kt.FunctionColumnIndex,
                    kt.RepeatColumnIndex - kt.FunctionColumnIndex + 1);
            }
        }
    }

    /// <summary>
    /// Walks positions fromPos+1 up to fromPos+cntPos-1 and opens a new segment whenever the search
    /// symbol or colour changes, or the repeat symbol enters or leaves a repetition symbol.
    /// Segments gather in blockSegments until a search-range boundary closes the block, which is
    /// then classified and appended to segments.
    /// </summary>
    private void EvaluateSegmentsByRowData(SymbolId[] symbolIdsRepeatRow, SymbolId[] symbolIdsSearchRow, Key16[] colorIndicesSearchRow, int fromPos, int cntPos)
    {
        // raturn if the first position is not a startseek or the second is not a endseek
        if (symbolIdsRepeatRow[fromPos] != SymbolId.StartSeekBackFindForward || symbolIdsSearchRow[fromPos] != SymbolId.EndSeekBackFindForward)
        {
            return;
        }

        // Clearing happens only after the check above passes, so a tile whose first position lacks
        // the seek symbols leaves earlier segments untouched.
        segments.Clear();
        if (symbolIdsRepeatRow.Length <= 1)
        {
            return;
        }

        int segmentNumber = 0;
        // This starting segment has Count 0. It is dropped at the first block boundary unless
        // positions were added to it first.
        RepeatSegment segment = new() { RepeatSegmentKind = RepeatSegmentKind.Undefined, Number = segmentNumber };
        RepeatDirection repeatDirectionFirstSegment = RepeatDirection.Undefined;
        RepeatDirection repeatDirectionActual = RepeatDirection.Undefined;
        RepeatSegmentKind currSegmentKind = RepeatSegmentKind.Undefined;

        SymbolId lastRepeatSysmbol_i = symbolIdsRepeatRow[fromPos];
        SymbolId lastSearchSymbol_i = symbolIdsSearchRow[fromPos];
        Key16 lastColorIndex_i = Key16.Empty;
        // The counter goes up once for each repetition segment created since the last block was
        // classified. At classification it is the index of the last repetition in the block.
        int repeatIndex = -1;   // repeatIndex = -1 b->
                                    //  o(0)  start-segment
                                    //                  o(1)  first repeat-segment
                                    //                              o(2)  end-segment
        int insideShapeIndex = -1;
        bool isSeekRange = false;
        bool shapeStart = false;
        bool isBlockSegment = false;

        List<RepeatSegment> blockSegments = [];

        // fromPos itself holds the seek markers, so the scan begins one position to the right of
        // it.
        for (int idx = fromPos + 1; idx < fromPos + cntPos; idx++)
        {
            // An unchanged repeat symbol, search symbol and colour just extend the current
            // segment. OverWidth positions are also counted in CntExcessWidth.
            if (symbolIdsRepeatRow[idx] == lastRepeatSysmbol_i && symbolIdsSearchRow[idx] == lastSearchSymbol_i && colorIndicesSearchRow[idx].Key == lastColorIndex_i.Key)
            {
                if (symbolIdsRepeatRow[idx] == SymbolId.OverWidth)
                {
                    segment.CntExcessWidth++;
                }

                segment.Count++;
                continue;
            }
            else if (symbolIdsRepeatRow[idx] == SymbolId.StartSeekForwardFindBack)
            {
                // break off at, ready for evaluate the last segment
                break;
            }
            else if (symbolIdsSearchRow[idx] != lastSearchSymbol_i || colorIndicesSearchRow[idx].Key != lastColorIndex_i.Key)
            {
                // begin of a new RepeatSegment
                if (!isSeekRange && symbolIdsSearchRow[idx] != SymbolId.EndSeekForwardFindBack)
                {
                    // startsegment
                    insideShapeIndex++;
                    // Entering or leaving a search range saves the direction found so far for
                    // classifying the block, and clears the direction for the next range.
                    // shapeStart is left false only when the change happens at the very first
                    // scanned position.
                    isSeekRange = true;
                    repeatDirectionFirstSegment = repeatDirectionActual;
                    repeatDirectionActual = RepeatDirection.Undefined;
                    shapeStart = idx > fromPos + 1;
                }
                else if (isSeekRange && symbolIdsSearchRow[idx] == SymbolId.EndSeekForwardFindBack)
                {
                    // end of segment
                    isSeekRange = false;
                    repeatDirectionFirstSegment = repeatDirectionActual;
                    repeatDirectionActual = RepeatDirection.Undefined;
                    shapeStart = idx > fromPos + 1;
                }

                currSegmentKind = RepeatSegmentKind.Undefined;

                // A repeat-start symbol makes the new segment a repetition. The first such symbol
                // in a range fixes its direction: StartRepeat or StartRepeatSearchRange means left
                // to right, and FirstRepeat or FirstRepeatSearchRange means right to left.
                if (symbolIdsRepeatRow[idx] is SymbolId.StartRepeatSearchRange or SymbolId.StartRepeat or SymbolId.FirstRepeat or SymbolId.FirstRepeatSearchRange)
                {
                    currSegmentKind = RepeatSegmentKind.RepetitionSegment;
                    if (repeatDirectionActual == RepeatDirection.Undefined)
                    {
                        repeatDirectionActual = symbolIdsRepeatRow[idx] is SymbolId.StartRepeatSearchRange or SymbolId.StartRepeat ? RepeatDirection.LeftToRight : RepeatDirection.RightToLeft;
                    }
                }

                isBlockSegment = true;
            }
            else if (symbolIdsRepeatRow[idx] != lastRepeatSysmbol_i)
            {
                // When only the repeat symbol changes, a new segment starts just on entering or
                // leaving a repetition symbol. Any other change falls through and extends the
                // current segment.
                if (symbolIdsRepeatRow[idx] is SymbolId.StartRepeatSearchRange or SymbolId.StartRepeat or SymbolId.FirstRepeat or SymbolId.FirstRepeatSearchRange)
                {
                    currSegmentKind = RepeatSegmentKind.RepetitionSegment;
                    if (repeatDirectionActual == RepeatDirection.Undefined)
                    {
                        repeatDirectionActual = symbolIdsRepeatRow[idx] is SymbolId.StartRepeatSearchRange or SymbolId.StartRepeat ? RepeatDirection.LeftToRight : RepeatDirection.RightToLeft;
                    }

                    isBlockSegment = true;
                }
                else if (lastRepeatSysmbol_i is SymbolId.StartRepeatSearchRange or SymbolId.StartRepeat or SymbolId.FirstRepeat or SymbolId.FirstRepeatSearchRange)
                {
                    currSegmentKind = RepeatSegmentKind.Undefined;
                    isBlockSegment = true;
                }
            }

            if (isBlockSegment)
            {
                // The segment being closed is added to the block only if it has at least one
                // position.
                if (segment.Count > 0)
                {
                    blockSegments.Add(segment);

                    // The block is classified only when a search-range boundary has set
                    // shapeStart. Otherwise segments keep piling up in the same block.
                    if (shapeStart)
                    {
                        int repetitionIndex = -1;

                        // The block is traversed in its direction, so for right-to-left the last
                        // segment is visited first. Example: a left-to-right block A,R1,B,R2,C
                        // with repeatIndex 1 gives A Start/0, R1 repetition/0, B Fill/0, R2
                        // repetition/1 OpeningShape, and C End/1.
                        for (int i = repeatDirectionFirstSegment == RepeatDirection.RightToLeft ? blockSegments.Count - 1 : 0; i >= 0 && i < blockSegments.Count; i += repeatDirectionFirstSegment == RepeatDirection.RightToLeft ? -1 : 1)
                        {
                            if (blockSegments[i].RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment)
                            {
                                repetitionIndex++;

                                // Only every second repetition in traversal order (indices 1, 3,
                                // ...) is marked OpeningShape.
                                if (repetitionIndex % 2 != 0)
                                {
                                    blockSegments[i].ShapeStatus = ShapeStatus.OpeningShape;
                                }
                            }
                            else if (repetitionIndex < 0)
                            {
                                blockSegments[i].RepeatSegmentKind = RepeatSegmentKind.StartSegment;
                            }
                            else if (repetitionIndex < repeatIndex)
                            {
                                blockSegments[i].RepeatSegmentKind = RepeatSegmentKind.FillSegment;
                            }
                            else
                            {
                                blockSegments[i].RepeatSegmentKind = RepeatSegmentKind.EndSegment;
                            }

                            blockSegments[i].RepeatIndex = repetitionIndex < 0 ? 0 : repetitionIndex;

                            if (blockSegments[i].RepeatDirection == RepeatDirection.Undefined)
                            {
                                blockSegments[i].RepeatDirection = repeatDirectionFirstSegment;
                            }
                        }

                        segments.AddRange(blockSegments);
                        blockSegments.Clear();

                        // The counter is reset before the new segment is created, so a repetition
                        // that opens the next block starts it at 0.
                        repeatIndex = -1;
                        shapeStart = false;
                    }
                }

                // The new segment's RepeatIndex stays -1 until its block is classified.
                // ShapeStatus is cast from isSeekRange: 1 inside a search range and 0 outside.
                segment = new RepeatSegment
                {
                    RepeatSegmentKind = currSegmentKind,
                    StartPosition = idx,
                    Count = 1,
                    RepeatDirection = repeatDirectionActual,
                    CntExcessWidth = symbolIdsRepeatRow[idx] == SymbolId.OverWidth ? 1 : 0,
                    ShapeStatus = (ShapeStatus)(isSeekRange ? 1 : 0),
                    InsideShapeIndex = insideShapeIndex,
                    Number = segmentNumber++,
                    RepeatIndex = -1
                };

                if (currSegmentKind == RepeatSegmentKind.RepetitionSegment)
                {
                    repeatIndex++;
                }

                isBlockSegment = false;
            }
            else
            {
                if (symbolIdsRepeatRow[idx] == SymbolId.OverWidth)
                {
                    segment.CntExcessWidth++;
                }

                segment.Count++;
            }

            // The current position's values become the reference for the next position's
            // comparisons.
            lastRepeatSysmbol_i = symbolIdsRepeatRow[idx];
            lastSearchSymbol_i = symbolIdsSearchRow[idx];
            lastColorIndex_i = colorIndicesSearchRow[idx];
        }

        // The last open segment and its block are always flushed after the scan, whether it ended
        // at StartSeekForwardFindBack or at the range end. Classification uses the current range
        // direction, not the one saved at the last boundary.
        if (segment.Count > 0)
        {
            blockSegments.Add(segment);

            int repetitionIndex = -1;

            for (int i = repeatDirectionActual == RepeatDirection.RightToLeft ? blockSegments.Count - 1 : 0; i >= 0 && i < blockSegments.Count; i += repeatDirectionActual == RepeatDirection.RightToLeft ? -1 : 1)
            {
                if (blockSegments[i].RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment)
                {
                    repetitionIndex++;

                    if (repetitionIndex % 2 != 0)
                    {
                        blockSegments[i].ShapeStatus = ShapeStatus.OpeningShape;
                    }
                }
                else if (repetitionIndex < 0)
                {
                    blockSegments[i].RepeatSegmentKind = RepeatSegmentKind.StartSegment;
                }
                else if (repetitionIndex < repeatIndex)
                {
                    blockSegments[i].RepeatSegmentKind = RepeatSegmentKind.FillSegment;
                }
                else
                {
                    blockSegments[i].RepeatSegmentKind = RepeatSegmentKind.EndSegment;
                }

                if (blockSegments[i].RepeatDirection == RepeatDirection.Undefined)
                {
                    blockSegments[i].RepeatDirection = repeatDirectionActual;
                }

                blockSegments[i].RepeatIndex = repetitionIndex < 0 ? 0 : repetitionIndex;
            }

            segments.AddRange(blockSegments);
            blockSegments.Clear();
        }
    }

    /// <summary>
    /// Exposes the backing list without copying it, so the contents change on the next Init.
    /// </summary>
    public IReadOnlyList<IRepeatSegment> Segments => segments;

    public bool CanSelectAlternativEndSegmentsAtStart { get; private set; }

    #region Handle "click" in needlebar of position

    /// <summary>
    /// Gets a segment at given needle position.
    /// </summary>
    /// <param name="needlePosition">The given needle position.</param>
    private IRepeatSegment? GetSegmentAtNeedlePosition(int needlePosition)
    {
        // Returns the first segment whose inclusive range holds the position; for example,
        // StartPosition 5 with Count 3 covers 5..7. Returns null when no segment matches.
        foreach (IRepeatSegment repeatSegment in Segments)
        {
            if (needlePosition >= repeatSegment.StartPosition && needlePosition <= repeatSegment.EndPosition)
            {
                return repeatSegment;
            }
        }

        return null;
    }

    /// <summary>
    /// Starting at startPos, scans while positions stay on the same side of the
    /// EndSeekForwardFindBack search boundary as startPos. It reports the first repeat-start
    /// symbol's position and direction. If none is found before the boundary or the array end, the
    /// results stay left to right and the array length.
    /// </summary>
    private static void GetRepeatInformation(SymbolId[] symbolIdsRepeatRow, SymbolId[] symbolIdsSearchRow, int startPos, out RepeatDirection repeatDirection, out int firstRepetitionPosition)
    {
        firstRepetitionPosition = symbolIdsRepeatRow.Length;
        repeatDirection = RepeatDirection.LeftToRight;
        bool isOpenRange = symbolIdsSearchRow[startPos] is not SymbolId.EndSeekForwardFindBack;

        for (int i = startPos; i < symbolIdsRepeatRow.Length; i++)
        {
            // Stops at the first position where the open or closed state differs from that of
            // startPos.
            if ((symbolIdsSearchRow[i] is not SymbolId.EndSeekForwardFindBack) != isOpenRange)
            {
                break;
            }

            if (symbolIdsRepeatRow[i] is SymbolId.StartRepeatSearchRange or SymbolId.StartRepeat)
            {
                repeatDirection = RepeatDirection.LeftToRight;
                firstRepetitionPosition = i;
                return;
            }
            else if (symbolIdsRepeatRow[i] is SymbolId.FirstRepeat or SymbolId.FirstRepeatSearchRange)
            {
                repeatDirection = RepeatDirection.RightToLeft;
                firstRepetitionPosition = i;
                return;
            }
        }
    }
    #endregion
}
