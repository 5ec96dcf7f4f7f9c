/*
 * Builds a widened copy of one knitting element tile, re-laying its end, repeat and crossing
 * blocks so the copy reaches a requested length, then inserts it into the KacArr grid. keTileVRow
 * first computes the row's spans and insert counts. The method then either reuses a module cached
 * in dictKe and dictFormKeTile, or builds one from the tile rows and caches it under a key made
 * from the element key, tile number and target length. The build takes a different path for each
 * insert category returned by keTileVRow. Besides its out values, the method changes keTileVRow,
 * the ik settings and rows of KacArr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic;

public partial class KACreateUtil : IKACreateUtil
{
    #region private methods

    /// <summary>
    /// Returns false when no insert counts can be found, when the module is null, or when a plain
    /// (non-segment) insert is asked for with a negative column. With hasJustCreate it stops once
    /// the module exists, before anything is inserted into KacArr. outLength and colKe get their
    /// real values only on the full insert path. The range lists are filled only when the range
    /// lists are rebuilt or read back at the end.
    /// </summary>
    private bool CreateAndInsertRepeatRangeModuls(FormKeTile inFKeTile, KeTileVRow keTileVRow, int colKaInsert,
                                                  int targetLength, AttribSide attribSide, out int outLength, out List<RepeatRowRange> repeatRowRanges,
                                                  out List<SearchRowRange> searchRowRanges, out int colKe, bool isInsertSegment,
                                                  bool hasJustCreate = false)
    {
        // The out values start at neutral defaults, so every early false return leaves them
        // defined. colKe defaults to 1, the column just after the module's left margin.
        var length      = 0;
        outLength       = length;
        repeatRowRanges = null;
        searchRowRanges = null;
        colKe           = 1;

        // Fills keTileVRow.SpansSRE and adjusts its shape excess widths in place. Later steps read
        // SpansSRE for span counts and span starts when they move and tile needles.
        keTileVRow.GetRealVRowSpans(inFKeTile.KeTile.RepeatRowRanges, keTileVRow.VisualRowFromNeedle, keTileVRow.VisualRowTileWidth,
                                    attribSide, out keTileVRow.SpansSRE, ref keTileVRow.ShapeExcessWidthLeft, ref keTileVRow.ShapeExcessWidthRight);

        // xMin is the symbol cover position shifted into form coordinates by FromNeedleFm, or -1
        // when that position is negative. The call is made twice with the same arguments.
        var xMin =  -1 < inFKeTile.GetXPositionSymbolCoverWidth(inFKeTile.GetLayer(), true) ? inFKeTile.GetXPositionSymbolCoverWidth(inFKeTile.GetLayer(), true) + inFKeTile.FromNeedleFm : -1;

        // The category chooses the build path. 1 removes repeat rows; 2 and 3 place the end block
        // relative to the start range; 3 and up also copy repeat range 1; above 3 copy repeat
        // range 2; above 4 tile spans. Counts A, B and C feed the column shifts.
        if (!keTileVRow.GetAtLeastWidthAndInsertCount(xMin, inFKeTile.Side, targetLength,
                                                      out var insertCountCategory, out _, out var insertCountOfTypeA,
                                                      out var insertCountOfTypeB, out var insertCountOfTypeC))
        {
            return false;
        }

        // Row distance between the two repeat ranges. Each crossing step lays the repeat range 2
        // block this many rows lower, and multiplied by crossTopCount it gives the number of rows
        // to insert.
        var deltaOfHeightUnModi = Math.Abs(keTileVRow.rectRepeat2Range.Top - keTileVRow.rectRepeat1Range.Top);
        // Chooses the side where columns change. In this mode needles are inserted and removed
        // near the right end of the module; otherwise they are inserted and removed at column 1,
        // just after the left margin.
        var patternModeIsLplu   = keTileVRow.IsLeftToRightUp();

        var crossTopCount = 0;
        // Cache key. The same element, tile and target length reuse the module built earlier, so
        // the build branch runs at most once per key while the dictionaries keep their entries.
        var ke            = GetKeUint(inFKeTile.KeData.KeElemData.Key, (ushort)inFKeTile.KeTile.TileNumber, (ushort)targetLength);

        // Builds the module only on a cache miss; everything down to the range-list rebuild
        // belongs to that build.
        if (!dictKe.TryGetValue(ke, out var meu))
        {
            // The module is the tile width plus two. Needles FromNeedle..ToNeedle count ToNeedle -
            // FromNeedle + 1, and the formula adds 2; for FromNeedle 5 and ToNeedle 14, to is 12.
            // Column 0 and the last column act as margins, so later code works from column 1 and
            // the final length is NrOfNeedles - 2.
            var to   = inFKeTile.KeTile.ToNeedle + 1 - (inFKeTile.KeTile.FromNeedle - 1) + 1;
            // One module row per tile row.
            var from = inFKeTile.KeTile.RowList.Count;

            var defView =
                inFKeTile.KeData.KeElemData.StateData.DefaultNeedleData.DefaultNeedleActionFrontValue;

            var defNeedl =
                inFKeTile.KeData.KeElemData.StateData.DefaultNeedleData.EmptyNeedleActionFrontValue;

            var module = CreateKnittingElement(to, from, inFKeTile.KeData.KeElemData.ModuleType, FabricType.FullyFashion, defView, defNeedl);

            var tileRowDatas = inFKeTile.KeTile.RowList.ToArray();

            var nId = 0;
            // Copies each tile row's symbol id into column 0 of the module row at the same
            // position. Module rows past the tile rows keep their default.
            module.StateData.Rows.ForEach(i =>
            {
                var symId = i.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                if (nId < tileRowDatas.Length)
                {
                    symId[0] = tileRowDatas[nId].SymbolId;
                    i.Set(NeedleDataKind.SymbolId, symId);
                }

                nId++;
            });

            var controlKinds = ConstDataValues.KEControlDataKindsBurnIn;
            var needleKinds  = ConstDataValues.GetNeedleDataKindArray(33827505814631391L);
            // ik is shared state. These switches are not reset in this method, so they stay in
            // force for the later ik calls such as InsertControlDataTo and UpdateVisualRowNumbers.
            ik.IsTechnicMode = true;
            ik.UseTransparency = false;
            var startRowId = 0;
            // First pass. For each tile row it records in KeOffsetX and KeOffsetY the source
            // column and row that each module needle comes from, starting at column FromNeedle -
            // 1. For FromNeedle 5, module needles 0, 1 and 2 map to source columns 4, 5 and 6.
            for (var i = 0; i < tileRowDatas.Length; i++)
            {
                var rowData     = tileRowDatas[i];
                var destRowData = module.StateData.GetRowByIndex(startRowId);
                var srcRowData  = inFKeTile.KeData.KeElemData.StateData.GetRowByIndex(rowData.RowIndex);

                // IsDesignRow is taken from the source row before any needle data is copied.
                destRowData.IsDesignRow = srcRowData.IsDesignRow;

                var destRowDataOffsetX = destRowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                var destRowDataOffsetY = destRowData.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();

                INeedleDataSymbolIdRw? srcSym  = null;
                INeedleDataSymbolIdRw? destSym = null;
                // Only when the first module row is an attribute row does it take per-needle
                // symbol ids from the source row, over the same column run as the offsets.
                if (startRowId == 0 && KnittingElementDataExtensions.IsAttributeRow(rowData.SymbolId))
                {
                    var srcRowTileData = inFKeTile.KeData.KeElemData.StateData.GetRowByIndex(rowData.RowIndex);

                    if (srcRowTileData != null)
                    {
                        srcSym  = srcRowTileData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                        destSym = destRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    }
                }

                // Source column of module needle 0; it is reset for every row.
                var xStart = (ushort)(inFKeTile.KeTile.FromNeedle - 1);

                for (var j = 0; j < destRowDataOffsetX.Length; j++)
                {
                    if (srcSym != null)
                    {
                        // srcSym is read at xStart before the increment below, so needle j gets
                        // source column FromNeedle - 1 + j.
                        destSym[j] = srcSym[xStart];
                    }

                    destRowDataOffsetX[j] = xStart++;
                    destRowDataOffsetY[j] = (ushort)rowData.RowIndex;
                }

                destRowData.Set(NeedleDataKind.KeOffsetX, destRowDataOffsetX);
                destRowData.Set(NeedleDataKind.KeOffsetY, destRowDataOffsetY);

                if (destSym != null)
                {
                    destRowData.Set(NeedleDataKind.SymbolId, destSym);
                }

                startRowId++;
            }

            // Looks for a patternEnd block. Source rows below the end range, still within the
            // module's row span and whose tile row carries HeSyFangRepat, form a trailing block
            // that later steps keep at the bottom.
            var originalTileRowIndex = tileRowDatas[0].RowIndex;
            var patternEnd           = false;
            var lastUnModiRowIndex   = module.StateData.Rows.Count() - 1;

            var startIndexInOriginalKeTile = keTileVRow.rectEndRange.Y + keTileVRow.rectEndRange.Height;
            // Example: a tile starting at row 10 with 8 module rows and an end range ending before
            // row 15 selects rows 15 to 17, which sit at module positions 5 to 7.
            var unModiTileRowArray = keTileVRow.KeData.StateData.Rows.Where(i => i.RowIndex >= startIndexInOriginalKeTile && i.RowIndex < originalTileRowIndex + module.StateData.Rows.Count()).ToArray();
            if (unModiTileRowArray.Any())
            {
                var currentRowIndex = unModiTileRowArray.FirstOrDefault().RowIndex - originalTileRowIndex;
                if (currentRowIndex <= lastUnModiRowIndex)
                {
                    var result = new List<IRowData>();
                    // Keeps only the leading run of rows whose tile row exists and has symbol
                    // HeSyFangRepat; the first other row ends the run.
                    foreach (var iRow in unModiTileRowArray)
                    {
                        var kerow = inFKeTile.KeTile.RowList.FirstOrDefault(i => i.RowIndex == iRow.RowIndex);
                        if (kerow == null || SymbolId.HeSyFangRepat != kerow.SymbolId)
                        {
                            break;
                        }

                        result.Add(iRow);
                    }

                    if (result.Any())
                    {
                        unModiTileRowArray = result.ToArray();
                        // copyCount limits the run to the module rows left from its first
                        // position. In the example above this is 7 - 5 + 1 = 3.
                        var copyCount      = lastUnModiRowIndex - currentRowIndex + 1;
                        if (copyCount < unModiTileRowArray.Count())
                        {
                            unModiTileRowArray = unModiTileRowArray.Take(copyCount)?.ToArray();
                        }
                    }

                    // If the run came out empty, the unfiltered array is still in place, so
                    // patternEnd depends only on that array being non-empty.
                    patternEnd = unModiTileRowArray.Any();
                }
            }

            var patternUnModi = false;
            startRowId = 0;

            // Second pass. Copies control data, the visual row number and needle data from the
            // source element into the module. startRowId advances for every row, copied or not, so
            // module positions stay aligned with tile rows.
            foreach (var rowData in tileRowDatas)
            {
                var iRows   = inFKeTile.KeData.KeElemData.StateData.GetRowByIndex(rowData.RowIndex);
                iRows.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).TryGetInternalBuffer(out var r);
                // Range marks limited to the tile's form columns FromNeedleFm..ToNeedleFm,
                // inclusive.
                var srcOffsetXRanges = r.Where((ro, n) => inFKeTile.FromNeedleFm <= n && n <= inFKeTile.ToNeedleFm).ToArray();

                // A row whose marks in that span include RepeatRange1 or RepeatRange2 gets no
                // needle copy and sets patternUnModi.
                if (srcOffsetXRanges.Any(ro => ro == NeedleRangeMark.RepeatRange1 || ro == NeedleRangeMark.RepeatRange2 ||
                                               false /* other version: ro == NeedleRangeMark.SearchNeedle */))
                {
                    if (srcOffsetXRanges.All(ro => true /* other version: ro != NeedleRangeMark.PatternNeedle */))
                    {
                        patternUnModi = true;
                        startRowId++;
                        continue;
                    }
                }

                // After such a row, the next row without those marks ends the pass unless
                // patternEnd is set. Rows after that keep the state they were created with.
                if (patternUnModi && !patternEnd)
                {
                    break;
                }

                // The whole row is copied, `to` needles from source column FromNeedle - 1 into
                // module column 0, at the module row matching this tile row.
                var offset2ndModule = new Position<int>(0, startRowId);

                var destRowData = module.StateData.GetRowByIndex(startRowId);

                var offset2ndKeTile = new Position<int>(inFKeTile.KeTile.FromNeedle - 1, rowData.RowIndex);

                ik.InsertControlDataTo(iRows, destRowData, controlKinds, true, false, false, true);
                destRowData.VisualRowNumber = iRows.VisualRowNumber;
                iRows.CopyNeedles(offset2ndKeTile.X, offset2ndModule.X, to, needleKinds, ConsiderRacking.None, destRowData);

                startRowId++;
            }

            // cols converts source element columns to module columns: module column c holds source
            // column c + cols. offsetModule is the first column after the left margin.
            var offsetModule = 1;
            var cols         = inFKeTile.KeTile.FromNeedle - offsetModule;

            // Rows of repeat range 1, used only when the category is 3 or more.
            var firstRowIndex   = keTileVRow.rectRepeat1Range.Y;
            var lastRowIndex    = firstRowIndex + keTileVRow.rectRepeat1Range.Height - 1;
            var rowArraySrcTile = keTileVRow.KeData.StateData.Rows.Where(i => i.RowIndex >= firstRowIndex && i.RowIndex <= lastRowIndex).ToArray();

            // Category 1 copies no blocks. Repeat rows are dropped and the end range's columns are
            // cut out.
            if (1 == insertCountCategory)
            {
                // Walks from the last row upward and removes each row that carries a RepeatRange1
                // or RepeatRange2 mark; other rows are kept.
                for (var i = module.StateData.Rows.Count() - 1; i >= 0; i--)
                {
                    var nRow   = module.StateData.GetRowByIndex(i);
                    var series = nRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
                    if (series.Select(s => s).Any(s => s == NeedleRangeMark.RepeatRange1 || s == NeedleRangeMark.RepeatRange2 || false /* other version: s == NeedleRangeMark.SearchNeedle */))
                    {
                        module.StateData.RemoveRow(nRow);
                        continue;
                    }

                    if (series.Select(s => s).Any(s => false /* other version: s == NeedleRangeMark.PatternNeedle */))
                    {
                        break;
                    }
                }

                var nrOfEndRangeWidth = keTileVRow.rectEndRange.Width;

                // Removes columns equal to the end range width. In this mode they are taken just
                // left of the right margin column, otherwise from column 1. For 12 needles and
                // width 3, the LPLU mode removes columns 8 to 10 and keeps 11 as the margin.
                if (0 < nrOfEndRangeWidth)
                {
                    int insertStart;
                    if (patternModeIsLplu)
                    {
                        insertStart = module.StateData.NrOfNeedles - 1 - nrOfEndRangeWidth;
                    }
                    else
                    {
                        insertStart = offsetModule;
                    }

                    // The first row's symbol id buffer is fetched before the removal. Afterwards
                    // that row's leading symDest.Length symbol ids are rewritten from it.
                    INeedleDataSymbolId? srcSymboldAttr = null;
                    var attr                            = module.StateData.Rows.FirstOrDefault();
                    if (attr != null)
                    {
                        srcSymboldAttr = attr.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                    }

                    module.StateData.RemoveNeedles(insertStart, nrOfEndRangeWidth);

                    if (srcSymboldAttr != null)
                    {
                        var symDest = attr.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                        symDest.CopyFrom(0, srcSymboldAttr, 0, symDest.Length);
                        attr.Set(NeedleDataKind.SymbolId, symDest);
                    }
                }

                // Renumbers visual rows and collects the module's tiles over all rows. It wraps
                // them in a non-original KeData that carries the source element key and caches it
                // under ke in both dictionaries. The Add calls run only after TryGetValue failed
                // for ke, so dictKe cannot already hold that key here.
                ik.UpdateVisualRowNumbers(module.StateData, 0, true);
                var keKaTiles = module.GetTilesOfKe(0, module.StateData.NrOfRows - 1);
                var tiles     = keKaTiles?.ToArray();
                meu = new KeData((IRegionizedModuleData)module, ik, tiles) { KeElemData = { Key = inFKeTile.KeData.KeElemData.Key }, IsOriginalKE = false };
                var nPKe = new FormKeTile { KeData = meu, FormModulKey = meu.KeElemData.Key, KeTile = meu.KeTiles?.FirstOrDefault() };
                // keTileVRow now points at the new module's first tile instead of the source tile.
                keTileVRow.formKeTile = nPKe;
                dictKe.Add(ke, meu);
                dictFormKeTile.Add(ke, nPKe);
            }
            else
            {
                // Categories above 4 add crossing steps; category 6 gives crossTopCount 2.
                // Categories 2 to 4 give zero or less, so no rows or needles are inserted.
                crossTopCount = insertCountCategory - 4;

                // Rows of the end range and of repeat range 2 in the source element, chosen by
                // their vertical extent.
                firstRowIndex     = keTileVRow.rectEndRange.Y;
                lastRowIndex      = firstRowIndex + keTileVRow.rectEndRange.Height - 1;
                var rowArrayUnKe1 = keTileVRow.KeData.StateData.Rows.Where(i => i.RowIndex >= firstRowIndex && i.RowIndex <= lastRowIndex).ToArray();

                firstRowIndex     = keTileVRow.rectRepeat2Range.Y;
                lastRowIndex      = firstRowIndex + keTileVRow.rectRepeat2Range.Height - 1;
                var rowArrayUnKe2 = keTileVRow.KeData.StateData.Rows.Where(i => i.RowIndex >= firstRowIndex && i.RowIndex <= lastRowIndex).ToArray();

                // insertWidth stays 0 without crossing steps, so the non-LPLU column shifts below
                // then add nothing.
                var insertWidth = 0;

                if (0 < crossTopCount)
                {
                    // Example: a distance of 4 between the repeat ranges and crossTopCount 2
                    // insert 8 rows.
                    var insertRowCount = deltaOfHeightUnModi * crossTopCount;
                    if (0 < insertRowCount)
                    {
                        // Rows go after the last row, or, when a patternEnd block exists, just
                        // above its first row so that block stays at the bottom.
                        var insertAfterRow = module.StateData.Rows.Count() - 1;
                        if (patternEnd && unModiTileRowArray.LastOrDefault() != null)
                        {
                            insertAfterRow = unModiTileRowArray.FirstOrDefault().RowIndex - originalTileRowIndex - 1;
                        }

                        var insertedRows = module.StateData.InsertRows(insertAfterRow, insertRowCount, true, false, false);
                        // Each inserted row takes its column 0 symbol id from the row it follows.
                        var symSrc       = module.StateData.GetRowByIndex(insertAfterRow)?.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)?.GetWriteable();
                        if (symSrc != null)
                        {
                            insertedRows.ForEach(i =>
                            {
                                var symInserted = i.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                                symInserted[0] = symSrc[0];
                                i.Set(NeedleDataKind.SymbolId, symInserted);
                            });
                        }

                        // The module is widened by crossTopCount * B columns: at index NrOfNeedles
                        // - 2 in the LPLU mode, otherwise at FromNeedle - cols, which is always
                        // column 1. Later non-LPLU columns derived from source coordinates add
                        // insertWidth to account for this shift.
                        insertWidth = crossTopCount * insertCountOfTypeB;
                        if (patternModeIsLplu)
                        {
                            module.StateData.InsertNeedles(module.StateData.NrOfNeedles - 2, insertWidth, true, true, false);
                        }
                        else
                        {
                            module.StateData.InsertNeedles(inFKeTile.KeTile.FromNeedle - cols, insertWidth, false, true, false);
                        }
                    }
                }

                int yKe, yStart;
                IRowData[] keStateDataKeRows;

                // Row snapshot taken after the row insertion. Later steps index it by module
                // position.
                keStateDataKeRows = module.StateData.Rows.ToArray();
                yKe               = keTileVRow.rectEndRange.Left;

                // In this mode the end block goes to the start range's left edge shifted right by
                // A (and also by C for category 3). For category 4 and up it goes to its own
                // column shifted by the inserted width. Example: start Left 20, cols 9 and A 3
                // give 14.
                if (patternModeIsLplu)
                {
                    if (2 == insertCountCategory)
                    {
                        yStart = keTileVRow.rectStartRange.Left - cols + insertCountOfTypeA;
                    }
                    else if (3 == insertCountCategory)
                    {
                        yStart = keTileVRow.rectStartRange.Left - cols + insertCountOfTypeA + insertCountOfTypeC;
                    }
                    else
                    {
                        yStart = keTileVRow.rectEndRange.Left - cols + crossTopCount * insertCountOfTypeB;
                    }
                }
                else
                {
                    // Otherwise the end block is placed so that it ends A columns (A + C for
                    // category 3) before the start range's right edge. For category 4 and up it
                    // stays at endRange.Left - cols.
                    if (2 == insertCountCategory)
                    {
                        yStart = keTileVRow.rectStartRange.Right - keTileVRow.rectEndRange.Width -
                                 cols - insertCountOfTypeA;
                    }
                    else if (3 == insertCountCategory)
                    {
                        yStart = keTileVRow.rectStartRange.Right - keTileVRow.rectEndRange.Width -
                                 cols - insertCountOfTypeA - insertCountOfTypeC;
                    }
                    else
                    {
                        yStart = keTileVRow.rectEndRange.Left - cols;
                    }
                }

                // End rows move down by the inserted rows. Example: an end range from row 30, a
                // tile from row 20, crossTopCount 2 and distance 4 put the first end row at module
                // position 18.
                var firstUnModiRowIndex = rowArrayUnKe1[0].RowIndex + crossTopCount * deltaOfHeightUnModi;
                var currentModuleRowIndex = firstUnModiRowIndex - originalTileRowIndex;

                needleKinds    = ConstDataValues.GetNeedleDataKindArray(33827505814631391L);
                var currentRow = new int[1];
                var ySrc  = yKe;
                var yDest = yStart;

                // Copies each end row from the source element into the shifted module rows:
                // control data, the visual row number, and needle data of the end block only, from
                // column yKe to yDest.
                foreach (var unModi in rowArrayUnKe1)
                {
                    // Target rows start at currentModuleRowIndex and follow one another by
                    // position in the snapshot.
                    var iRows = keStateDataKeRows[currentModuleRowIndex + currentRow[0]];

                    ik.InsertControlDataTo(unModi, iRows, controlKinds, true, false, false, true);
                    iRows.VisualRowNumber = unModi.VisualRowNumber;
                    unModi.CopyNeedles(ySrc, yDest, keTileVRow.rectEndRange.Width, needleKinds, ConsiderRacking.None, iRows);
                    currentRow[0]++;
                }

                // patternDest is a separate needle kind set, used to rebuild the columns around
                // the moved block from the module's own rows.
                var patternDest = ConstDataValues.GetNeedleDataKindArray(3104L);
                currentRow[0]     = 0;
                currentModuleRowIndex = firstUnModiRowIndex - originalTileRowIndex;

                // yMin is the end block's current module column. In the non-LPLU mode insertWidth
                // is added because the insertion at column 1 moved the block right.
                var yMin = ySrc - cols;

                if (!patternModeIsLplu)
                {
                    yMin += insertWidth;
                }

                // For each end row, fills the shifted row's patternDest data from the module row
                // at the end row's original position. The parts left and right of the block are
                // copied across, the gap up to the new block position is filled by repeating one
                // edge column, and the block itself is copied last.
                foreach (var unModi in rowArrayUnKe1)
                {
                    var iRows     = keStateDataKeRows[currentModuleRowIndex + currentRow[0]];
                    // Module row at the end row's unshifted position; it is the source for the
                    // rearranged data.
                    var iRowsDest = keStateDataKeRows[unModi.RowIndex - originalTileRowIndex];

                    // Example: start 1, block at column 6 with width 3, yDest 10, tile width 15.
                    // Columns 1 to 5 are copied as they are, 6 to 9 are filled from column 5, and
                    // columns 9 to 15 are copied to 13 to 19.
                    if (patternModeIsLplu)
                    {
                        var start   = keTileVRow.VisualRowFromNeedle - cols;
                        var xLeft   = keTileVRow.rectEndRange.Left - cols;
                        var lengthl = xLeft - start;
                        iRowsDest.CopyNeedles(start, start, lengthl, patternDest, ConsiderRacking.None, iRows);
                        var xEnd = start + lengthl;
                        lengthl = yDest - xEnd;

                        var yleft = xLeft - 1;
                        for (var m = 0; m < lengthl; m++)
                        {
                            iRowsDest.CopyNeedles(yleft, xEnd + m, 1, patternDest, ConsiderRacking.None, iRows);
                        }

                        var xRight  = xLeft + keTileVRow.rectEndRange.Width;
                        lengthl = start + keTileVRow.VisualRowTileWidth - 1 - xRight + 1;
                        var yRight = yDest + keTileVRow.rectEndRange.Width;
                        iRowsDest.CopyNeedles(xRight, yRight, lengthl, patternDest, ConsiderRacking.None, iRows);
                    }
                    else
                    {
                        // width is the row's last module column and right the block's last column,
                        // both after the insertion. Columns after right stay where they are.
                        // Columns from right down to the new block end repeat column right + 1.
                        // The left part then moves back left by insertWidth.
                        var width        = keTileVRow.VisualRowFromNeedle - cols + keTileVRow.VisualRowTileWidth - 1 + insertWidth;
                        var right        = keTileVRow.rectEndRange.Left + keTileVRow.rectEndRange.Width - 1 - cols + insertWidth;
                        var outmenge     = width - right;
                        var destination  = width - outmenge + 1;
                        iRowsDest.CopyNeedles(destination, destination, outmenge, patternDest, ConsiderRacking.None, iRows);

                        var erkernAnfang = destination - 1;
                        outmenge = erkernAnfang - (yDest + keTileVRow.rectEndRange.Width - 1);
                        var left = right + 1;

                        for (var m = 0; m < outmenge; m++)
                        {
                            iRowsDest.CopyNeedles(left, erkernAnfang - m, 1, patternDest, ConsiderRacking.None, iRows);
                        }

                        var right1 = right - keTileVRow.rectEndRange.Width;
                        var start  = keTileVRow.VisualRowFromNeedle - cols + insertWidth;
                        outmenge = right1 - start + 1;

                        var yleft = keTileVRow.VisualRowFromNeedle - cols;

                        iRowsDest.CopyNeedles(start, yleft, outmenge, patternDest, ConsiderRacking.None, iRows);
                    }

                    // Copies the block itself from yMin to yDest.
                    iRowsDest.CopyNeedles(yMin, yDest, keTileVRow.rectEndRange.Width, patternDest, ConsiderRacking.None, iRows);

                    currentRow[0]++;
                }

                // Category 2: in each usable row, needles are moved between the end block and a
                // column B + C away. Then B + C columns are removed from the module.
                if (2 == insertCountCategory)
                {
                    // r2orgWidth is the width before the removal at the end of this step; it
                    // bounds every move.
                    var r2orgWidth = module.StateData.NrOfNeedles;
                    var total      = insertCountOfTypeB + insertCountOfTypeC;
                    foreach (var modulRow in module.StateData.Rows)
                    {
                        // Attribute rows are skipped. Search rows take part only when
                        // HasDoSearchRow allows it.
                        if (modulRow.IsAttributeRow())
                        {
                            continue;
                        }

                        if (modulRow.IsSearchRow())
                        {
                            if (!HasDoSearchRow(attribSide, keTileVRow, patternModeIsLplu, cols, modulRow))
                            {
                                continue;
                            }
                        }

                        var series = modulRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
                        // For ordinary rows, when a patternEnd block exists, rows carrying
                        // RepeatRange1 or RepeatRange2 are skipped.
                        if (!modulRow.IsRepeatRow() && !modulRow.IsSearchRow())
                        {
                            if (!patternEnd)
                            {
                                if (series.Any(r => false /* other version: r == NeedleRangeMark.PatternNeedle */)) break;
                            }
                            else if (series.Any(r => false /* other version: r == NeedleRangeMark.PatternNeedle */ || r == NeedleRangeMark.RepeatRange1 ||
                                                     r == NeedleRangeMark.RepeatRange2 || false /* other version: r == NeedleRangeMark.SearchNeedle */))
                            {
                                continue;
                            }
                        }

                        var nrOfKeRightOffset = keTileVRow.rectEndRange.Width;

                        // source is the end block's left column and offsetOrg lies B + C columns
                        // left of it. startToo is how far offsetOrg falls left of destination;
                        // both columns move right by it and the width shrinks by it. Example:
                        // source 30, total 5, destination 27, width 6, cols 9: offsetOrg 25,
                        // startToo 2, and 4 needles move between module columns 23 and 18.
                        if (patternModeIsLplu)
                        {
                            int destination;
                            var source = keTileVRow.rectEndRange.Left;

                            if (AttribSide.RightSide == attribSide)
                            {
                                // Because + binds tighter than ??, a null SpansSRE makes the whole
                                // sum 0 rather than rectStartRange.Left.
                                destination  = keTileVRow.rectStartRange.Left + keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Count ?? 0;
                                // The moved width is the larger of the end block width and the
                                // span count on the other side.
                                nrOfKeRightOffset =
                                    Math.Max(nrOfKeRightOffset, keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Count ?? 0);
                            }
                            else
                            {
                                destination  = keTileVRow.rectStartRange.Left + keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Count ?? 0;
                                nrOfKeRightOffset =
                                    Math.Max(nrOfKeRightOffset, keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Count ?? 0);
                            }

                            var offsetOrg = source - total;
                            var startToo  = offsetOrg - destination;
                            startToo = startToo < 0 ? Math.Abs(startToo) : 0;

                            source -= cols;
                            offsetOrg -= cols;

                            var nrOfKeLeftOffset = nrOfKeRightOffset - startToo;
                            source += startToo;
                            offsetOrg += startToo;

                            // The move happens only when both columns, and the run ending at
                            // offsetOrg, lie inside r2orgWidth.
                            if (0 <= source && 0 <= offsetOrg && source < r2orgWidth && offsetOrg + nrOfKeLeftOffset <= r2orgWidth)
                            {
                                modulRow.MoveNeedles(source, offsetOrg, nrOfKeLeftOffset);
                            }
                        }
                        else
                        {
                            // destination is the end block's left column, pulled left when the
                            // span is wider than the block. source lies B + C columns right of it.
                            // moduleOff is how far the moved run would pass nrStart, and the moved
                            // width shrinks by that much.
                            int nrStart;
                            var destination = keTileVRow.rectEndRange.Left;
                            if ((int)attribSide == (int)AttribSide.LeftSide)
                            {
                                nrStart = keTileVRow.rectStartRange.Right - 1 - keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Count ?? 0;
                                nrOfKeRightOffset =
                                    Math.Max(nrOfKeRightOffset, keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Count ?? 0);
                                destination = Math.Min(destination, keTileVRow.rectEndRange.Right - (keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Count ?? 0));
                            }
                            else
                            {
                                nrStart = keTileVRow.rectStartRange.Right - 1 - keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Count ?? 0;
                                nrOfKeRightOffset =
                                    Math.Max(nrOfKeRightOffset, keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Count ?? 0);
                                destination = Math.Min(destination, keTileVRow.rectEndRange.Right - (keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Count ?? 0));
                            }

                            var source = destination + total;

                            // Example: destination 40, total 5, width 6, nrStart 48. source is 45,
                            // and the run 45 to 50 passes 48 by 2, so only 4 needles move.
                            var moduleOff = source + nrOfKeRightOffset - 1 - nrStart;
                            moduleOff = 0 < moduleOff ? moduleOff : 0;

                            destination -= cols;
                            source      -= cols;

                            var replaceWidth = nrOfKeRightOffset - moduleOff;

                            // The bounds test uses the full width nrOfKeRightOffset, not the
                            // shortened replaceWidth.
                            if (0 < nrOfKeRightOffset && 0 <= destination && 0 <= source && destination < r2orgWidth && source + nrOfKeRightOffset <= r2orgWidth)
                            {
                                modulRow.MoveNeedles(destination, source, replaceWidth);
                            }
                        }
                    }

                    // Removes B + C columns, just left of the right margin in the LPLU mode and
                    // otherwise from column 1. The first row's symbol ids are then rewritten from
                    // the buffer fetched before the removal, as in category 1.
                    if (0 < total)
                    {
                        int nr;
                        if (patternModeIsLplu)
                        {
                            nr = module.StateData.NrOfNeedles - 1 - total;
                        }
                        else
                        {
                            nr = offsetModule;
                        }

                        INeedleDataSymbolId? id = null;
                        var rw = module.StateData.Rows.FirstOrDefault();
                        if (rw != null)
                        {
                            id = rw.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                        }

                        module.StateData.RemoveNeedles(nr, total);

                        if (id != null)
                        {
                            var sym = rw.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                            sym.CopyFrom(0, id, 0, sym.Length);
                            rw.Set(NeedleDataKind.SymbolId, sym);
                        }
                    }
                }

                // Categories 3 and up copy repeat range 1 from the source element into the module
                // at the block's own rows. The target column is its source column in the LPLU
                // mode, or that column shifted by insertWidth otherwise.
                if (3 <= insertCountCategory)
                {
                    yKe            = keTileVRow.rectRepeat1Range.Left;
                    if (patternModeIsLplu)
                    {
                        yStart = yKe - cols;
                    }
                    else
                    {
                        yStart = yKe + insertWidth - cols;
                    }

                    // Module position of the first repeat range 1 row.
                    firstUnModiRowIndex   = rowArraySrcTile[0].RowIndex - originalTileRowIndex;
                    needleKinds       = ConstDataValues.GetNeedleDataKindArray(33827505814631391L);
                    currentRow[0]     = 0;

                    // leftMargin holds a module row position, RightMargin the source column and
                    // mitteMargin the destination column.
                    var leftMargin    = firstUnModiRowIndex;
                    var RightMargin   = yKe;
                    var mitteMargin   = yStart;
                    foreach (var srlIter in rowArraySrcTile)
                    {
                        var iRowsKe = keStateDataKeRows[leftMargin + currentRow[0]];
                        ik.InsertControlDataTo(srlIter, iRowsKe, controlKinds, true, false, false, true);
                        iRowsKe.VisualRowNumber = srlIter.VisualRowNumber;
                        srlIter.CopyNeedles(RightMargin, mitteMargin, keTileVRow.rectRepeat1Range.Width, needleKinds, ConsiderRacking.None, iRowsKe);
                        currentRow[0]++;
                    }

                    // A second pass copies the block's patternDest data from the module row at
                    // each source row's own position onto the row just filled.
                    currentRow[0]     = 0;
                    leftMargin    = firstUnModiRowIndex;
                    int internalIndex1 = 0;
                    foreach (var sri in rowArraySrcTile)
                    {
                        var iRow = keStateDataKeRows[leftMargin + internalIndex1];
                        keStateDataKeRows[sri.RowIndex - originalTileRowIndex].CopyNeedles(mitteMargin, mitteMargin,
                                                                                           keTileVRow.rectRepeat1Range.Width, patternDest,
                                                                                           ConsiderRacking.None, iRow);
                        internalIndex1++;
                    }
                }

                // Category 3 repeats the category 2 move with total B only. In the LPLU mode the
                // edge is the last column of repeat range 1; otherwise nrStart is its left column.
                if (3 == insertCountCategory)
                {
                    var r2orgWidth = module.StateData.NrOfNeedles;
                    var total      = insertCountOfTypeB;
                    foreach (var modulRow in module.StateData.Rows)
                    {
                        if (modulRow.IsAttributeRow())
                        {
                            continue;
                        }

                        if (modulRow.IsSearchRow())
                        {
                            if (!HasDoSearchRow(attribSide, keTileVRow, patternModeIsLplu, cols, modulRow))
                            {
                                continue;
                            }
                        }

                        var series = modulRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
                        if (!modulRow.IsRepeatRow() && !modulRow.IsSearchRow())
                        {
                            if (!patternEnd)
                            {
                                if (series.Any(r => false /* other version: r == NeedleRangeMark.PatternNeedle */)) break;
                            }
                            else if (series.Any(r => false /* other version: r == NeedleRangeMark.PatternNeedle */ || r == NeedleRangeMark.RepeatRange1 ||
                                                     r == NeedleRangeMark.RepeatRange2 || false /* other version: r == NeedleRangeMark.SearchNeedle */))
                            {
                                continue;
                            }
                        }

                        var nrOfKeRightOffset = keTileVRow.rectEndRange.Width;

                        if (patternModeIsLplu)
                        {
                            int destination;
                            var source = keTileVRow.rectEndRange.Left;
                            if (AttribSide.RightSide == attribSide)
                            {
                                // Both attribute sides use the last column of repeat range 1; only
                                // the span that widens the moved run differs.
                                destination    =  keTileVRow.rectRepeat1Range.Right - 1;
                                nrOfKeRightOffset =  Math.Max(nrOfKeRightOffset, keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Count ?? 0);
                            }
                            else
                            {
                                destination    = keTileVRow.rectRepeat1Range.Right - 1;
                                nrOfKeRightOffset = Math.Max(nrOfKeRightOffset, keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Count ?? 0);
                            }

                            var offsetOrg = source - total;
                            var startToo  = offsetOrg - destination;
                            startToo = startToo < 0 ? Math.Abs(startToo) : 0;

                            source -= cols;
                            offsetOrg -= cols;

                            var nrOfKeLeftOffset = nrOfKeRightOffset - startToo;
                            source += startToo;
                            offsetOrg += startToo;

                            if (0 <= source && 0 <= offsetOrg && source < r2orgWidth && offsetOrg + nrOfKeLeftOffset <= r2orgWidth)
                            {
                                modulRow.MoveNeedles(source, offsetOrg, nrOfKeLeftOffset);
                            }
                        }
                        else
                        {
                            int nrStart;
                            var destination = keTileVRow.rectEndRange.Left;
                            if ((int)attribSide == (int)AttribSide.LeftSide)
                            {
                                nrStart = keTileVRow.rectRepeat1Range.Left;
                                nrOfKeRightOffset =
                                    Math.Max(nrOfKeRightOffset, keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Count ?? 0);
                                destination = Math.Min(destination, keTileVRow.rectEndRange.Right - (keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Count ?? 0));
                            }
                            else
                            {
                                nrStart = keTileVRow.rectRepeat1Range.Left;
                                nrOfKeRightOffset =
                                    Math.Max(nrOfKeRightOffset, keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Count ?? 0);
                                destination = Math.Min(destination, keTileVRow.rectEndRange.Right - (keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Count ?? 0));
                            }

                            var source    = destination + total;
                            var moduleOff = source + nrOfKeRightOffset - 1 - nrStart;
                            moduleOff = 0 < moduleOff ? moduleOff : 0;

                            destination -= cols;
                            source      -= cols;

                            var replaceWidth = nrOfKeRightOffset - moduleOff;

                            if (0 < nrOfKeRightOffset && 0 <= destination && 0 <= source && destination < r2orgWidth && source + nrOfKeRightOffset <= r2orgWidth)
                            {
                                modulRow.MoveNeedles(destination, source, replaceWidth);
                            }
                        }
                    }

                    if (0 < total)
                    {
                        int nr;
                        if (patternModeIsLplu)
                        {
                            nr = module.StateData.NrOfNeedles - 1 - total;
                        }
                        else
                        {
                            nr = offsetModule;
                        }

                        INeedleDataSymbolId? id = null;
                        var rw = module.StateData.Rows.FirstOrDefault();
                        if (rw != null)
                        {
                            id = rw.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                        }

                        module.StateData.RemoveNeedles(nr, total);

                        if (id != null)
                        {
                            var sym = rw.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                            sym.CopyFrom(0, id, 0, sym.Length);
                            rw.Set(NeedleDataKind.SymbolId, sym);
                        }
                    }
                }

                // Repeat range 2 is laid down crossTopCount + 1 times, each copy delta rows lower
                // and B columns further right in the LPLU mode or further left otherwise. Example:
                // crossTopCount 2, B 4 and delta 6 place copies at yStart, yStart + 4 and yStart +
                // 8, on rows r, r + 6 and r + 12.
                if (3 < insertCountCategory && rowArrayUnKe2.Any())
                {
                    var orgOffsetTwo = deltaOfHeightUnModi;
                    int shiftStep;
                    yKe = keTileVRow.rectRepeat2Range.Left;
                    if (patternModeIsLplu)
                    {
                        yStart    = yKe - cols;
                        shiftStep = insertCountOfTypeB;
                    }
                    else
                    {
                        yStart    = yKe + insertWidth - cols;
                        shiftStep = -insertCountOfTypeB;
                    }

                    var mitteMargin   = yStart;
                    firstUnModiRowIndex   = rowArrayUnKe2[0].RowIndex - originalTileRowIndex;
                    var offsetRow = firstUnModiRowIndex;
                    for (var z = 0; z < crossTopCount + 1; z++)
                    {
                        var internalRowId = 0;
                        foreach (var sri in rowArrayUnKe2)
                        {
                            // Copy z writes rows from offsetRow onward; offsetRow starts at the
                            // first repeat range 2 row's module position.
                            var iRowsKe = keStateDataKeRows[offsetRow + internalRowId];
                            ik.InsertControlDataTo(sri, iRowsKe, controlKinds, true, false, false, true);
                            iRowsKe.VisualRowNumber = sri.VisualRowNumber;
                            sri.CopyNeedles(yKe, yStart, keTileVRow.rectRepeat2Range.Width, needleKinds, ConsiderRacking.None, iRowsKe);
                            internalRowId++;
                        }

                        internalRowId = 0;
                        foreach (var sriRow in rowArrayUnKe2)
                        {
                            var iRowsKe    = keStateDataKeRows[offsetRow + internalRowId];
                            var iRowsSrc = keStateDataKeRows[sriRow.RowIndex - originalTileRowIndex];
                            // Rows other than the copy's own source row get their surroundings
                            // rebuilt from the source row, as for the end block. The source row
                            // itself gets only the block copy below.
                            if (iRowsSrc.RowId != iRowsKe.RowId)
                            {
                                if (patternModeIsLplu)
                                {
                                    // The left part is copied as it is, the gap up to yStart is
                                    // filled with column xLeft - 1, and the right part is aligned
                                    // to the widened row end.
                                    var start   = keTileVRow.VisualRowFromNeedle - cols;
                                    var xLeft   = keTileVRow.rectRepeat2Range.Left - cols;
                                    var lengthl = xLeft - start;
                                    iRowsSrc.CopyNeedles(start, start, lengthl, patternDest, ConsiderRacking.None, iRowsKe);
                                    var xEnd = start + lengthl;
                                    lengthl = yStart - xEnd;

                                    var yleft = xLeft - 1;
                                    for (var m = 0; m < lengthl; m++)
                                    {
                                        iRowsSrc.CopyNeedles(yleft, xEnd + m, 1, patternDest, ConsiderRacking.None, iRowsKe);
                                    }

                                    var xRight  = xLeft + keTileVRow.rectRepeat2Range.Width;
                                    lengthl = start + keTileVRow.VisualRowTileWidth - 1 - xRight + 1;
                                    // yRight aligns the right part to the row end after insertion.
                                    // The gap between the block and yRight is then filled by
                                    // repeating column xRight.
                                    var yRight = start + keTileVRow.VisualRowTileWidth - 1 + insertWidth - lengthl + 1;
                                    iRowsSrc.CopyNeedles(xRight, yRight, lengthl, patternDest, ConsiderRacking.None, iRowsKe);

                                    var yFill = yStart + keTileVRow.rectRepeat2Range.Width;
                                    lengthl = yRight - yFill;

                                    for (var m = 0; m < lengthl; m++)
                                    {
                                        iRowsSrc.CopyNeedles(xRight, yFill + m, 1, patternDest, ConsiderRacking.None, iRowsKe);
                                    }
                                }
                                else
                                {
                                    // Mirrors the end block rebuild, using the repeat range 2
                                    // block.
                                    var width    = keTileVRow.VisualRowFromNeedle - cols + keTileVRow.VisualRowTileWidth - 1 + insertWidth;
                                    var right    = keTileVRow.rectRepeat2Range.Left + keTileVRow.rectRepeat2Range.Width - 1 - cols + insertWidth;
                                    var outmenge = width - right;

                                    var destination = width - outmenge + 1;
                                    iRowsSrc.CopyNeedles(destination, destination, outmenge, patternDest, ConsiderRacking.None, iRowsKe);

                                    var erkernAnfang = destination - 1;
                                    outmenge = erkernAnfang - (yStart + keTileVRow.rectRepeat2Range.Width - 1);

                                    var left = right + 1;

                                    for (var m = 0; m < outmenge; m++)
                                    {
                                        iRowsSrc.CopyNeedles(left, erkernAnfang - m, 1, patternDest, ConsiderRacking.None, iRowsKe);
                                    }

                                    // für den linken Rand
                                    var right1 = right - keTileVRow.rectRepeat2Range.Width;
                                    var begin  = keTileVRow.VisualRowFromNeedle - cols + insertWidth;
                                    outmenge = right1 - begin + 1;

                                    var yleft = keTileVRow.VisualRowFromNeedle - cols;

                                    iRowsSrc.CopyNeedles(begin, yleft, outmenge, patternDest, ConsiderRacking.None, iRowsKe);
                                    // Fills the columns between the shifted-back left part and the
                                    // block by repeating column right1, working leftward from
                                    // yStart - 1.
                                    erkernAnfang = yStart - 1;
                                    outmenge     = erkernAnfang - (yleft  + outmenge) + 1;

                                    for (var m = 0; m < outmenge; m++)
                                    {
                                        iRowsSrc.CopyNeedles(right1, erkernAnfang - m, 1, patternDest, ConsiderRacking.None, iRowsKe);
                                    }
                                }
                            }

                            // The block's patternDest data is taken from column mitteMargin, the
                            // first copy's position, for every copy.
                            iRowsSrc.CopyNeedles(mitteMargin, yStart, keTileVRow.rectRepeat2Range.Width, patternDest,
                                                 ConsiderRacking.None, iRowsKe);
                            internalRowId++;
                        }

                        yStart    += shiftStep;
                        offsetRow += orgOffsetTwo;
                    }

                    // Above category 4, in each usable row the start or end span (by attribSide)
                    // is copied insertWidth columns over, and the repeat span is tiled across the
                    // inserted width.
                    if (4 < insertCountCategory)
                    {
                        // yCopy is another needle kind set, used only for one of the
                        // attribute-side span copies.
                        var yCopy = ConstDataValues.GetNeedleDataKindArray(33827505814634494L);

                        foreach (var modulRow in module.StateData.Rows)
                        {
                            if (modulRow.IsAttributeRow())
                                continue;

                            var series = modulRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
                            if (!patternEnd)
                            {
                                if (series.Any(r => false /* other version: r == NeedleRangeMark.PatternNeedle */)) break;
                            }
                            else if (series.Any(r => false /* other version: r == NeedleRangeMark.PatternNeedle */ || r == NeedleRangeMark.RepeatRange1 ||
                                                     r == NeedleRangeMark.RepeatRange2 || false /* other version: r == NeedleRangeMark.SearchNeedle */))
                            {
                                continue;
                            }

                            if (patternModeIsLplu)
                            {
                                int xRight, xStart;
                                if (AttribSide.RightSide == attribSide)
                                {
                                    xRight = keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Count ?? 0;
                                    // The RightSide copy uses the yCopy kinds; the other side uses
                                    // needleKinds.
                                    xStart = keTileVRow.VisualRowFromNeedle - cols + (keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Start ?? 0);
                                    yStart = xStart + insertWidth;
                                    if (0 < xRight)
                                    {
                                        modulRow.CopyNeedles(xStart, yStart, xRight, yCopy, ConsiderRacking.None, modulRow);
                                    }
                                }
                                else
                                {
                                    xRight = keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Count ?? 0;
                                    xStart = keTileVRow.VisualRowFromNeedle - cols + (keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Start ?? 0);
                                    yStart = xStart + insertWidth;
                                    if (0 < xRight)
                                    {
                                        modulRow.CopyNeedles(xStart, yStart, xRight, needleKinds, ConsiderRacking.None, modulRow);
                                    }
                                }

                                // xRight now holds the repeat span width.
                                xRight = keTileVRow.SpansSRE?.FirstOrDefault().RepeatSpan.Count ?? 0;
                                // Full repeats (center) and leftover needles (counter) fill
                                // insertWidth. Example: insertWidth 10 and a repeat span of 4 at
                                // column 5 put full copies at 15 and 11. Then 2 needles from
                                // column 5 fill 9 and 10, which covers 9 to 18.
                                var center = 0 < xRight ? insertWidth / xRight : 0;
                                var counter  = 0 < xRight ? insertWidth % xRight : 0;

                                xStart = keTileVRow.VisualRowFromNeedle - cols + (keTileVRow.SpansSRE?.FirstOrDefault().RepeatSpan.Start ?? 0);
                                yStart = xStart + insertWidth;
                                for (; 0 < center; center--)
                                {
                                    modulRow.CopyNeedles(xStart, yStart, xRight, needleKinds, ConsiderRacking.None, modulRow);
                                    yStart -= xRight;
                                }

                                if (0 < counter)
                                {
                                    modulRow.CopyNeedles(xStart, yStart + xRight - counter, counter, needleKinds, ConsiderRacking.None, modulRow);
                                }
                            }
                            else
                            {
                                int xRight, xStart;
                                if ((int)attribSide == (int)AttribSide.LeftSide)
                                {
                                    xRight = keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Count ?? 0;
                                    xStart = keTileVRow.VisualRowFromNeedle - cols + (keTileVRow.SpansSRE?.FirstOrDefault().StartSpan.Start ?? 0) +
                                             insertWidth;
                                    yStart = xStart - insertWidth;
                                    if (0 < xRight)
                                    {
                                        modulRow.CopyNeedles(xStart, yStart, xRight, yCopy, ConsiderRacking.None, modulRow);
                                    }
                                }
                                else
                                {
                                    xRight = keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Count ?? 0;
                                    xStart = keTileVRow.VisualRowFromNeedle - cols + (keTileVRow.SpansSRE?.FirstOrDefault().EndSpan.Start ?? 0) +
                                             insertWidth;
                                    yStart = xStart - insertWidth;
                                    if (0 < xRight)
                                    {
                                        modulRow.CopyNeedles(xStart, yStart, xRight, needleKinds, ConsiderRacking.None, modulRow);
                                    }
                                }

                                xRight = keTileVRow.SpansSRE?.FirstOrDefault().RepeatSpan.Count ?? 0;
                                // Example: insertWidth 10 and a repeat span of 4 now at column 25
                                // put copies at 15 and 19. Then 2 needles go to 23 and 24, which
                                // fills 15 to 24.
                                var  center = 0 < xRight ? insertWidth / xRight : 0;
                                var counter  = 0 < xRight ? insertWidth % xRight : 0;

                                xStart = keTileVRow.VisualRowFromNeedle - cols + (keTileVRow.SpansSRE?.FirstOrDefault().RepeatSpan.Start ?? 0) +
                                         insertWidth;
                                yStart = xStart - insertWidth;
                                for (; 0 < center; center--)
                                {
                                    modulRow.CopyNeedles(xStart, yStart, xRight, needleKinds, ConsiderRacking.None, modulRow);
                                    yStart += xRight;
                                }

                                if (0 < counter)
                                {
                                    modulRow.CopyNeedles(xStart, yStart, counter, needleKinds, ConsiderRacking.None, modulRow);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When patternEnd is set, y keeps that many rows at the bottom. The walk from
                    // the last row passes over them first; rows reached after them are removed
                    // unless the range-mark test stops the walk.
                    var y = 0;
                    if (patternEnd)
                    {
                        y = unModiTileRowArray.Length;
                    }

                    for (var i = module.StateData.Rows.Count() - 1; i >= 0; i--)
                    {
                        if (0 < y)
                        {
                            y--;
                        }
                        else
                        {
                            var iRow = module.StateData.GetRowByIndex(i);
                            var sie  = iRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
                            if (sie.Any(r => false /* other version: r == NeedleRangeMark.SearchNeedle */))
                            {
                                break;
                            }

                            module.StateData.RemoveRow(iRow);
                        }
                    }
                }

                // With crossing steps, front and rear needle actions equal to 0 in ordinary rows
                // become NeedleActionId.Undefined. The Where predicate rewrites the buffer while
                // counting, and Set runs only if at least one entry changed.
                if (0 < crossTopCount)
                {
                    foreach (var modulRow in module.StateData.Rows)
                    {
                        if (!modulRow.IsSearchRow() && !modulRow.IsRepeatRow() && !modulRow.IsAttributeRow())
                        {
                            var gaFront = modulRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                            var gaRear  = modulRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                            if (gaFront != null && 0 < gaFront.Where((i, n) =>
                                                                     {
                                                                         if (i == 0)
                                                                         {
                                                                             gaFront[n] = NeedleActionId.Undefined;
                                                                             return true;
                                                                         }

                                                                         return false;
                                                                     }).Count())
                            {
                                modulRow.Set(NeedleDataKind.NeedleActionFront, gaFront);
                            }

                            if (gaRear != null && 0 < gaRear.Where((i, n) =>
                                                                   {
                                                                       if (i == 0)
                                                                       {
                                                                           gaRear[n] = NeedleActionId.Undefined;
                                                                           return true;
                                                                       }

                                                                       return false;
                                                                   }).Count())
                            {
                                modulRow.Set(NeedleDataKind.NeedleActionRear, gaRear);
                            }
                        }
                    }
                }

                // Same finalizing and caching as category 1.
                ik.UpdateVisualRowNumbers(module.StateData, 0, true);
                var keKaTiles = module.GetTilesOfKe(0, module.StateData.NrOfRows - 1);
                var tiles     = keKaTiles?.ToArray();
                meu = new KeData((IRegionizedModuleData)module, ik, tiles) { KeElemData = { Key = inFKeTile.KeData.KeElemData.Key }, IsOriginalKE = false };
                var nPKe = new FormKeTile { KeData = meu, FormModulKey = meu.KeElemData.Key, KeTile = meu.KeTiles?.FirstOrDefault() };
                keTileVRow.formKeTile = nPKe;
                dictKe.Add(ke, meu);
                dictFormKeTile.Add(ke, nPKe);
            }

            var removeMarginKByPatternRepatRow = false;

            // On the first search row, empty colour needles inside the margins are removed as
            // columns. Indexes are removed in descending order, so no removal shifts the ones
            // still to be removed. This also forces the range lists to be rebuilt.
            var iRow1 = module.StateData.Rows.FirstOrDefault(r => r.IsSearchRow());
            if (iRow1 != null)
            {
                var r2 = iRow1.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                var neList     = new List<int>();
                // Where fills neList as a side effect; ToList makes it run over every entry
                // instead of stopping at the first match.
                if (r2.Where((s, n) =>
                              {
                                  if (Key16.Empty.Key == s.Key && 1 <= n && n < module.StateData.NrOfNeedles - 1)
                                  {
                                      neList.Add(n);
                                      return true;
                                  }

                                  return false;
                              }).ToList().Any() && neList.Any())
                {
                    neList.OrderByDescending(i => i).ToList().ForEach(i =>
                                   {
                                       module.StateData.RemoveNeedles(i, 1);
                                   });
                    removeMarginKByPatternRepatRow = true;
                }
            }

            // The range lists are rebuilt when there were no crossing steps or when margin needles
            // were removed. | evaluates both operands, and neither has side effects.
            if (crossTopCount <= 0 | removeMarginKByPatternRepatRow)
            {
                var spanJustOfKe = new PhxSpan<int>(0, module.StateData.NrOfNeedles);
                // Reads ranges from the leading rows over the full module width. Attribute rows
                // are passed over. Repeat and search rows set their list, and a later row of the
                // same kind overwrites it. The first other row ends the scan.
                foreach (var mRow in module.StateData.Rows)
                {
                    if (mRow.IsAttributeRow())
                    {
                        continue;
                    }

                    if (mRow.IsRepeatRow())
                    {
                        repeatRowRanges = mRow.GetRepeatRowSegmentRanges(spanJustOfKe).ToList();
                    }
                    else if (mRow.IsSearchRow())
                    {
                        searchRowRanges = mRow.GetSearchRowSegmentRanges(spanJustOfKe).ToList();
                    }
                    else
                    {
                        break;
                    }
                }

                // Lists that were found are stored on the module's first tile; a list not found
                // leaves the tile's value as it was.
                var keJustOfTile = meu.KeTiles.FirstOrDefault();

                if (repeatRowRanges != null)
                {
                    keJustOfTile.RepeatRowRanges = repeatRowRanges;
                }

                if (searchRowRanges != null)
                {
                    keJustOfTile.SearchRowRanges = searchRowRanges;
                }
            }
        }

        // A cached null entry ends here with false.
        if (meu == null)
        {
            return false;
        }

        // On a cache hit, keTileVRow is pointed at the cached FormKeTile; after a build this
        // assigns the same object again.
        if (dictFormKeTile.TryGetValue(ke, out var ffKe))
        {
            keTileVRow.formKeTile = ffKe;
        }

        // Stops once the module exists. outLength stays 0 and colKe 1, and the range lists are set
        // only if the build rebuilt them.
        if (hasJustCreate)
        {
            return true;
        }

        var keOffset = 1;
        // The length leaves out the two margin columns: a 14-needle module gives 12, starting from
        // module column 1.
        length     = meu.KeElemData.StateData.NrOfNeedles - 2 - keOffset + 1;
        colKe      = keOffset;
        outLength  = length;

        var first = keTileVRow.VisualRow;
        var flag  = true;
        var kaC  = colKaInsert;

        // A negative insert column stands for the end of KacArr. kaC becomes the width before
        // insertion and is used for the source row fill; the insert calls still receive
        // colKaInsert.
        if (colKaInsert < 0)
        {
            kaC = KacArr.StateData.NrOfNeedles;
        }

        // Segment insertion accepts a negative column as it is. Plain insertion refuses it with
        // false, after outLength and colKe have already been set.
        if (isInsertSegment)
        {
            // Both insert calls receive row first - 1, the module's first tile, and colKe and
            // length, which together cover the columns between the margins.
            InsertSegAndKEToKA(ke, meu.KeElemData, first - 1, colKaInsert, true, keTileVRow.formKeTile.KeTile, colKe, length, true, flag);
        }
        else
        {
            if (colKaInsert < 0)
            {
                return false;
            }
            InsertKEToKA(ke, meu.KeElemData, first - 1, colKaInsert, true, keTileVRow.formKeTile.KeTile, colKe, length, true, flag);
        }

        // The KacArr row at index 2 records VisualRow - 1 as the source row for length columns
        // starting at kaC.
        var sourceRowIndex = 2;
        var blo     = KacArr.StateData.GetRowByIndex(sourceRowIndex);
        var col   = blo.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
        col.Fill(kaC, length, (uint)(keTileVRow.VisualRow - 1));
        blo.Set(NeedleDataKind.SourceRow, col);

        // Ranges the rebuild did not produce, as on a cache hit, are read from the module's first
        // tile. `as` yields null when the stored lists are not List instances.
        if (repeatRowRanges == null || searchRowRanges == null)
        {
            var  keTile      = meu.KeTiles.FirstOrDefault();
            repeatRowRanges = keTile?.RepeatRowRanges as List<RepeatRowRange>;
            searchRowRanges = keTile?.SearchRowRanges as List<SearchRowRange>;
            _               = repeatRowRanges;
            _               = searchRowRanges;
        }

        return true;
    }
 #endregion private methods
}
