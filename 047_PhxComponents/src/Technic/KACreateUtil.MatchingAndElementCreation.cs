/*
 * Matches knitting-element tile rows against the pattern's front and rear needle allocation and
 * evens out minimum-distance attributes of form tiles. It also creates empty knitting-element
 * modules and post-processes the source state's transfer rows. HasDoSearchRow tests whether a
 * window of a row holds searchable symbols. MatchingRange compares a tile row's start, repeat and
 * end tiles needle by needle through IsMatching. CalculateMinDistanceValueForAllTiles stores one
 * flag per main key in dictComparison, and CheckModultilesForDistanceAttributeValue later reads
 * it, so the first must run for a key before the second. After the rows are filled,
 * FlatAdditionalRows copies prepared row data into the state, CheckRowRangesAndAlignment aligns or
 * folds it, and AdjustFormPartFlags moves form-piece separation flags onto tuck boundaries.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Klasse für die Erstellung der Rapporte für KeKompAnwB
    /// </summary>
    public partial class KACreateUtil : IKACreateUtil
    {

        #region Method

        /// <summary>
        /// Wenn das Band eine Reihe <paramref name="iRowData"/> durchsucht werden soll, so wird true zurückgegeben.
        /// </summary>
        /// <param name="attribSide">Rechts/Links</param>
        /// <param name="keTileVRow">Reihe</param>
        /// <param name="leftToRightUp">R2L/L2R</param>
        /// <param name="reduceFirstNeedlesInKe">verkürzter Rapport mit Rapportstart größer Rapportgröße</param>
        /// <param name="iRowData">Anschlag für absolute Position</param>
        /// <returns></returns>
        private static bool HasDoSearchRow(AttribSide attribSide, KeTileVRow keTileVRow, bool leftToRightUp, int reduceFirstNeedlesInKe, IRowData iRowData)
        {
            int startx;
            int endx;
            // The window is one end-span long. Going left to right it starts at a left edge and
            // grows rightwards. Otherwise it ends at a right edge and grows leftwards; Right is
            // exclusive, hence the minus one. Example: rectEndRange.Right 20 and an end-span count
            // of 4 give endx 19 and startx 16.
            if (leftToRightUp)
            {
                if (AttribSide.RightSide == attribSide)
                {
                    // On the right side the window begins at whichever is further left: the start
                    // range's left edge or the start of the first SRE entry's end span.
                    startx = Math.Min(keTileVRow.rectStartRange.Left, keTileVRow.SpansSRE.FirstOrDefault().EndSpan.Start);
                    endx = startx + keTileVRow.SpansSRE.FirstOrDefault().EndSpan.Count - 1;
                }
                else
                {
                    startx = keTileVRow.rectEndRange.Left;
                    endx = startx + keTileVRow.SpansSRE.FirstOrDefault().EndSpan.Count - 1;
                }
            }
            else
            {
                if (AttribSide.LeftSide == attribSide)
                {
                    endx = keTileVRow.rectStartRange.Right - 1;
                    startx = endx - keTileVRow.SpansSRE.FirstOrDefault().EndSpan.Count + 1;
                }
                else
                {
                    endx = keTileVRow.rectEndRange.Right - 1;
                    startx = endx - keTileVRow.SpansSRE.FirstOrDefault().EndSpan.Count + 1;
                }
            }
            // Both bounds move left by the same amount, so the window keeps its length. Example:
            // 10..13 with reduceFirstNeedlesInKe 3 becomes 7..10.
            startx = startx - reduceFirstNeedlesInKe;
            endx = endx - reduceFirstNeedlesInKe;

            // Needle indices of the row run from 0 upwards, so parts of the window below 0 or past
            // the row simply match nothing. Any needle in the window whose symbol lies between SI1
            // and SI15 by enum value, other than SI5, makes the row worth searching.
            if (iRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).
                Where((SymbolId k, int n) => ((startx <= n) && (n <= endx) &&
                ((SymbolId.SI1 <= k) && ((ushort)k <= (ushort)SymbolId.SI15) && (SymbolId.SI5 != k))
                )).ToArray().Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Festlegung des Minimalwertes von einer KeTile einer Lage auf alle KeTiles mit der gleichen Lage.
        /// Formtile und Neck bleiben unberücksichtigt.
        /// </summary>
        /// <param name="mainKey"></param>
        /// <param name="listFKeTile"></param>
        private void CalculateMinDistanceValueForAllTiles(KeKey16 mainKey, ref List<FormKeTile> listFKeTile)
        {
            // With no list, no entry is added for mainKey.
            // CheckModultilesForDistanceAttributeValue then treats the key as unknown and only
            // resets Comparison.
            if (null == listFKeTile) { return; }

            // The flag is shared by all groups and never reset to false. A single consolidated
            // group, or a neck attribute, marks the whole key.
            bool doit = false;
            // Tiles are grouped first by the cover width of their own layer and then by side.
            // Inside each group, tiles below and tiles not below their layer are evened out
            // separately.
            foreach (IGrouping<byte,FormKeTile> group in listFKeTile.GroupBy(g => g.GetCoverWidth(g.GetLayer(), true)))
            {
                foreach (IGrouping<AttribSide, FormKeTile> group1 in @group.GroupBy(g1 => g1.Side))
                {
                    ushort minValue;
                    // Only tiles with a positive MinDistanceAttributeValue and a defined
                    // Comparison take part, and each of them gets the smallest value. Example:
                    // values 5, 3 and 0 leave the 0 tile out and set the other two to 3.
                    List<FormKeTile> listKeTilesInLayer = group1.Where(l => l.GetIsBelow(l.GetLayer(), true) && (0 < l.MinDistanceAttributeValue) && (CompareAttribut.Undefined != l.Comparison)).ToList();
                    if (0 < listKeTilesInLayer.Count)
                    {
                        minValue = listKeTilesInLayer.Min(m => m.MinDistanceAttributeValue);
                        listKeTilesInLayer.ForEach(s => s.MinDistanceAttributeValue = minValue);
                        doit = true;
                    }
                    // Same consolidation for the tiles that are not below their layer, using the
                    // same filter.
                    listKeTilesInLayer = group1.Where(l => !l.GetIsBelow(l.GetLayer(), true) && (0 < l.MinDistanceAttributeValue) && (CompareAttribut.Undefined != l.Comparison)).ToList();
                    if (0 < listKeTilesInLayer.Count)
                    {
                        minValue = listKeTilesInLayer.Min(m => m.MinDistanceAttributeValue);
                        listKeTilesInLayer.ForEach(s => s.MinDistanceAttributeValue = minValue);
                        doit = true;
                    }
                    // Because doit is cumulative, the neck test only matters while no group so far
                    // has been consolidated. Any tile with a non-zero AttributeNeck then marks the
                    // key as well.
                    if (!doit)
                    {
                        if (group1.Any(l => (0 != l.AttributeNeck)))
                        {
                            doit = true;
                        }
                    }
                }
            }
            // Dictionary.Add throws if mainKey already has an entry, so this method may run only
            // once per key while dictComparison holds it.
            dictComparison.Add(mainKey, doit);
        }



        /// <summary>
        /// Three outcomes. With no entry for the key, only Comparison becomes Undefined. With
        /// false, Comparison, the distance value and the inside/within/outside attribute are all
        /// cleared. With true, kaFMA stays unchanged.
        /// </summary>
        private void CheckModultilesForDistanceAttributeValue(KeKey16 mainKey, KAFormModAttrib kaFMA)
        {
            bool comparison;
            if (!dictComparison.TryGetValue(mainKey, out comparison))
            {
                kaFMA.Comparison = CompareAttribut.Undefined;
                return;
            }
            if (!comparison)
            {
                kaFMA.Comparison = CompareAttribut.Undefined;
                kaFMA.DistanceAttributeValue = 0;
                kaFMA.AttributeInsideSpanWithinOutside = 0;
            }
        }



        /// <summary>
        /// Treffer wenn die Bedingungen mit den Ke-Flags übereinstimmen
        /// </summary>
        /// <param name="allocFrontPat"></param>
        /// <param name="allocRearPat"></param>
        /// <param name="symbolNallocTileVRow"></param>
        /// <param name="nColPat"></param>
        /// <param name="startTile"></param>
        /// <param name="repeatTile"></param>
        /// <param name="endTile"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        public bool MatchingRange(INeedleDataNeedleAllocationFront allocFrontPat, INeedleDataNeedleAllocationRear allocRearPat, SymbolId[] symbolNallocTileVRow, int nColPat, int nLength, ref PhxSpan<int> startTile, ref PhxSpan<int> repeatTile, ref PhxSpan<int> endTile, AttribSide side)
        {
            #region Local

            int needleIndexPat;
            int needleIndexTileVRow;
            int startx;
            int endx;
            int hitIndexTileVRow;



            #endregion

            hitIndexTileVRow = 0;

            // The window is nLength needles wide. On the left side it starts at nColPat and grows
            // right; on the right side it ends at nColPat. Example: nColPat 10 and nLength 4 give
            // 10..13 on the left and 7..10 on the right.
            startx = nColPat;
            endx = nColPat + nLength - 1;
            if (AttribSide.RightSide == side)
            {
                startx = nColPat - nLength + 1;
                endx = nColPat;
            }
            // Missing data, or a window that does not fit within 0..NrOfNeedles-1, counts as no
            // match.
            if (null == allocFrontPat || null == allocRearPat || null == symbolNallocTileVRow ||
                (startx < 0) || (srcState.NrOfNeedles <= endx)) { return false; }

            int lengthArrayTileVRow = symbolNallocTileVRow.Length;

            // A Start of -1 marks an absent tile. The start tile sits at the window's entry end:
            // its left edge for the left side and its right end for the right side.
            // hitIndexTileVRow keeps its width so the repeat tiles begin after it.
            if (-1 != startTile.Start) // myStart tile?
            {
                needleIndexPat = startx;
                if (AttribSide.RightSide == side)
                {
                    needleIndexPat = endx - startTile.Count + 1;
                }
                // Stays 0 when there is no start tile, so repeat placement then starts at the very
                // window edge.
                hitIndexTileVRow = startTile.Count;
                needleIndexTileVRow = needleIndexPat;
                // The loop also stops if the tile would reach past the symbol array, so a start
                // tile longer than the array checks only the part that exists.
                for (int h = 0; ((h < startTile.Count) && ((startTile.Start + h) < lengthArrayTileVRow)); h++)
                {
                    // Example for the right side: endx 10 and a start tile of count 2 compare tile
                    // symbols against pattern needles 9 and 10.
                    if (!IsMatching(symbolNallocTileVRow[startTile.Start + h], allocFrontPat[needleIndexTileVRow + h],
                        allocRearPat[needleIndexTileVRow + h]))
                    {
                        return false;
                    }
                }
            }

            //ist ein Kb vorhanden in der Tile?
            if (-1 != repeatTile.Start)
            {
                // A repeat tile made only of SI2 is skipped. IsMatching accepts SI2 for any
                // allocation, so such a tile could never fail.
                bool hasContent = false;
                for (int i = 0; ((i < repeatTile.Count) && ((repeatTile.Start + i) < lengthArrayTileVRow)); i++)
                {
                    if ((SymbolId.SI2 != symbolNallocTileVRow[repeatTile.Start + i]))
                    {
                        hasContent = true;
                        break;
                    }
                }
                if (hasContent)
                {
                    // On the right side, whole repeat blocks are laid leftwards from the needle
                    // just before the start tile. This continues while a block's first needle
                    // stays at or right of startx plus the end tile's width.
                    if (AttribSide.RightSide == side)
                    {
                        needleIndexPat = startx;
                        if (-1 != endTile.Start)
                        {
                            needleIndexPat = needleIndexPat + endTile.Count; //myEnd tile?
                        }
                        // Example: startx 7, endx 10, a start tile of 1 and a repeat of 2 with no
                        // end tile give laststart 9. The first block is 8..9; the next would begin
                        // at 6, which is below 7, so the loop ends with needle 7 left to no
                        // repeat.
                        int laststart = endx - hitIndexTileVRow;
                        needleIndexTileVRow = laststart - repeatTile.Count + 1;
                        while (needleIndexTileVRow >= needleIndexPat)
                        {
                            for (int i = 0; ((i < repeatTile.Count) && ((repeatTile.Start + i) < lengthArrayTileVRow)); i++)
                            {
                                if (!IsMatching(symbolNallocTileVRow[repeatTile.Start + i], allocFrontPat[needleIndexTileVRow + i],
                                    allocRearPat[needleIndexTileVRow + i]))
                                {
                                    return false;
                                }
                            }
                            needleIndexTileVRow = needleIndexTileVRow - repeatTile.Count;
                        }
                    }
                    else
                    {
                        // On the left side, blocks start right after the start tile and advance
                        // rightwards while a whole block fits up to laststart. laststart is
                        // shortened by the end tile's width when there is one.
                        needleIndexPat = startx + hitIndexTileVRow;
                        int laststart = endx;
                        if (-1 != endTile.Start)
                        {
                            laststart = endx - endTile.Count; //myEnd tile?
                        }
                        needleIndexTileVRow = needleIndexPat;
                        // Example: startx 10, endx 17, start tile 2, repeat 3 and end tile 1 give
                        // laststart 16. Block 12..14 is checked, 15..17 does not fit, and needles
                        // 15 and 16 are left unchecked.
                        while ((needleIndexTileVRow + repeatTile.Count - 1) <= laststart)
                        {
                            for (int i = 0; ((i < repeatTile.Count) && ((repeatTile.Start + i) < lengthArrayTileVRow)); i++)
                            {
                                if (!IsMatching(symbolNallocTileVRow[repeatTile.Start + i], allocFrontPat[needleIndexTileVRow + i],
                                    allocRearPat[needleIndexTileVRow + i]))
                                {
                                    return false;
                                }
                            }
                            needleIndexTileVRow = needleIndexTileVRow + repeatTile.Count;
                        }
                    }
                }
            }

            // The end tile sits at the opposite end from the start tile: the right end for the
            // left side and startx for the right side. This loop has no length guard, so
            // endTile.Start plus endTile.Count must stay within the symbol array.
            if (-1 != endTile.Start) // myEnd tile?
            {
                needleIndexPat = startx;
                if (AttribSide.LeftSide == side)
                {
                    needleIndexPat = endx - endTile.Count + 1;
                }
                needleIndexTileVRow = needleIndexPat;
                for (int j = 0; j < endTile.Count; j++)
                {
                    if (!IsMatching(symbolNallocTileVRow[endTile.Start + j], allocFrontPat[needleIndexTileVRow + j],
                        allocRearPat[needleIndexTileVRow + j]))
                    {
                        return false;
                    }
                }
            }

            // Reached only when every present part matched, or when no part is present at all.
            return true;
        }
        private bool IsMatching(SymbolId symbolIdKe, NeedleAllocationId allocIdFrontPattern, NeedleAllocationId allocIdRearPattern)
        {
            #region Local

            //Bit England Flag für ein Ke gelb SymbolId.SI1 @ SI15
            //->        3 Bit für SymbolId.SI1 -> links,       SymbolId.SI15 -> rechts,            SymbolId.SI8 -> links und rechts
            //->        1 Bit für Musterhintergrund SymbolId.SI4 -> im Muster steht Front oder Rear,SymbolId.SI15 -> im Muster steht nur Front
            //->        1 Bit für Bandhintergrund SymbolId.SI12 -> im Band steht Front oder Rear,   SymbolId.SI14 -> im Band steht nur Front

            // Die in der Mitte befindliche Streifenzeile wird um einen Bitwert aufgeteilt:
            // SYMBOLE-RDEFINITION:                           Pattern Band Left Right
            //-------------------------------------------   -------|----|----|-----|
            //- SI 1        Schwarzes L                       1      0    1     0    0 x
            //- SI 2        Schwarzer Hintergrund             0      x    x     x    x
            //- SI 3		   Weißer  Hintergrund               0      x    x     x    x
            //- SI 4		   Grauer  Hintergrund               1      0    0     0    0 x
            //- SI 5		   Graues  R                         1      0    0     0    0 x
            //- SI 8		   Graues  L + R                     1      0    1     1    0 x
            //- SI 9		   Graues  L + R                     0      1    1     1    0 x
            //- SI 12       F od. R Nadel vorhanden           0      1    x     x    x
            //- SI 13	       R Nadel vorhanden                 0      1    x     x    x
            //- SI 14       F Nadel vorhanden                 1      1    0     x    x
            //- SI 15       gelbes R                          1      0    0     1    0
            #endregion

            if (SymbolId.SI5 == symbolIdKe)
            {
                // An allocation byte above 0 counts as an occupied needle and 0 as empty. SI5
                // needs both front and rear occupied.
                if ((byte)allocIdFrontPattern > 0 && (byte)allocIdRearPattern > 0)
                {
                    return true;
                }
            }
            else if (SymbolId.SI12 == symbolIdKe)
            {
                // SI12 needs the front occupied; the rear is ignored.
                if ((byte)allocIdFrontPattern > 0)
                {
                    return true;
                }
            }
            else if (SymbolId.SI14 == symbolIdKe)
            {
                // SI14 needs the front occupied and the rear empty.
                if ((byte)allocIdFrontPattern > 0 && (0 == (byte)allocIdRearPattern))
                {
                    return true;
                }
            }
            else if (SymbolId.SI13 == symbolIdKe)
            {
                // SI13 needs the rear occupied; the front is ignored.
                if ((byte)allocIdRearPattern > 0)
                {
                    return true;
                }
            }
            else if (SymbolId.SI15 == symbolIdKe)
            {
                // SI15 needs the rear empty; the front is ignored.
                if ((byte)allocIdRearPattern == 0)
                {
                    return true;
                }
            }
            else if (SymbolId.SI2 == symbolIdKe)
            {
                // SI2 matches any allocation and works as a wildcard.
                return true;
            }
            else if (SymbolId.SI4 == symbolIdKe)
            {
                // SI4 needs the front empty and the rear occupied.
                if ((0 == (byte)allocIdFrontPattern) && ((byte)allocIdRearPattern > 0))
                {
                    return true;
                }
            }
            else if (SymbolId.SI1 == symbolIdKe)
            {
                // SI1 needs the front empty; the rear is ignored.
                if ((0 == (byte)allocIdFrontPattern))
                {
                    return true;
                }
            }
            else if (SymbolId.SI8 == symbolIdKe)
            {
                // SI8 needs front and rear both empty.
                if ((0 == (byte)allocIdFrontPattern) && (0 == (byte)allocIdRearPattern))
                {
                    return true;
                }
            }
            // Every other symbol, for example SI3 or SI9, never matches. The listed symbols also
            // end here when their condition fails.
            return false;
        }



        /// <summary>
        /// Ermittelt über die Formkante die Form-Modul-Attribute der Arbeitsreihen.
        /// </summary>
        private bool GetNarrowingWideningAttribs(bool isRecognitionNoStep, bool hasCollectMessages)
        {
            // The row range runs from the first to the last working row. An empty working list
            // gives 0..0.
            int start = aListWorkUidRow.FirstOrDefault()?.RowIndex ?? 0;
            int end = aListWorkUidRow.LastOrDefault()?.RowIndex ?? 0;
            // A new ShapeBorder replaces the field on every call, so settings from an earlier call
            // do not carry over.
            shapeBorder = new ShapeBorder(SrcState, SinglePattern, start, end);

            #region Local
            List<List<List<KAFormModAttrib>>> kaFormModAttribRowList = new List<List<List<KAFormModAttrib>>>();
            List<List<List<RangeInfo>>> fmSpecialRowList = null;
            Dictionary<IRowData, List<List<KAFormModAttrib>>> dictPorts = new Dictionary<IRowData, List<List<KAFormModAttrib>>>();
            #endregion

            shapeBorder.IsRecognitionNoStep = isRecognitionNoStep;
            shapeBorder.HasCollectMessages = hasCollectMessages;
            // On success the newly built lists become kaFormModulRowList. On failure the current
            // list is emptied so callers see no stale attributes.
            if (shapeBorder.GetNarrowingWideningAttribs(aListWorkUidRow.ToArray(), ref kaFormModAttribRowList, ref fmSpecialRowList, ref dictPorts, false))
            {
                kaFormModulRowList = kaFormModAttribRowList;
                return true;
            }
            kaFormModulRowList.Clear();
            return false;
        }



        private void PickUpMoveTransferRanges(KAFormModAttrib.KAFormModSubAttrib kaFMS, bool isListChange, bool hasCollectiveLayerObject)
        {
            // A list change forgets the remembered highest row, so it is found again only from the
            // current aFilledRows.
            if (isListChange)
            {
                maxFilledRow = null;
            }
            // Without filled rows nothing is picked up, and maxFilledRow keeps its value.
            if (0 >= aFilledRows.Count) { return; }
            if ((true /* other version: ModuleTypes.SectionNarrowing != kaFMS.FormModKeyKind */) && (true /* other version: ModuleTypes.SectionDropping != kaFMS.FormModKeyKind */) &&
                (true /* other version: ModuleTypes.KeyConeNarrowing != kaFMS.FormModKeyKind */) && (true /* other version: ModuleTypes.KeyConeDropping != kaFMS.FormModKeyKind */)) { return; }

            #region Local
            IRowData aFdtor = null;
            int start = -1;
            int startX;
            bool isInsideNeedle;
            bool isToRight;
            #endregion

            // ermitteln der höchsten Reihe
            foreach (IRowData iRowData in aFilledRows)
            {
                // Null entries are skipped. Because start begins at -1, the row with the highest
                // RowIndex wins, and the first one wins on ties.
                if (null == iRowData) { continue; }
                if (iRowData.RowIndex > start)
                {
                    aFdtor = iRowData;
                    start = iRowData.RowIndex;
                }
            }
            if (null == aFdtor) { return; }

            // maxFilledRow only grows between resets. A later call with lower rows keeps the
            // higher row from before.
            if ((null == maxFilledRow) || (maxFilledRow.RowIndex < aFdtor.RowIndex))
            {
                // merken der höchsten Reihe
                maxFilledRow = aFdtor;
            }

            startX = kaFMS.XInsertPos;

            isInsideNeedle = false;
            if ((false /* other version: ModuleTypes.KeyConeNarrowing == kaFMS.FormModKeyKind */) || (false /* other version: ModuleTypes.KeyConeDropping == kaFMS.FormModKeyKind */))
            {
                isInsideNeedle = true;
                if (ShapeEntryDirection.ToRight == kaFMS.EntryDirection)
                {
                    startX--;
                }
                else
                {
                    startX++;
                }
            }

            isToRight = (ShapeEntryDirection.ToRight == kaFMS.EntryDirection);
            // For non-Kw states the origin row is found backwards. Starting from the row before
            // the one found at the insert position, rows that share aStayR's visual row number are
            // passed over. Example: with 41 and 40 sharing it, the walk from 41 ends at 39.
            if (!srcState.IsStateKw)
            {
                IRowData aStayR = rowColDataCache.GetNextRowUidSameLayer(aFdtor, kaFMS.XInsertPos, kaFMS.NarrowWideningWidth, NoLayer, true, isToRight, false, true);
                IRowData aStayN = aFdtor.State.GetNextRow(aFdtor);
                IRowData aShapeTopLefuBase = rowColDataCache.GetNextValidRowUidInLut(aFdtor.RowId, false);
                if ((null != aShapeTopLefuBase) && (null != aStayR) && (null != aStayN))
                {
                    IRowData aShpPiRLeftPlus1 = rowColDataCache.GetNextRowUidFromPos(aShapeTopLefuBase.RowId, startX, true, isInsideNeedle, isToRight, 1, out _, FormFlags.None, ExpandFlags.None, NoLayer);
                    if (null != aShpPiRLeftPlus1)
                    {
                        IRowData aUPorigen = srcState.GetRowByIndex(aShpPiRLeftPlus1.RowIndex - 1);
                        while ((null != aUPorigen) && (aUPorigen.VisualRowNumber == aStayR.VisualRowNumber))
                        {
                            aUPorigen = srcState.GetRowByIndex(aUPorigen.RowIndex - 1);
                        }
                        moveRange.PickUpMoveTransferRanges(srcState, aStayN, aUPorigen, aStayR, kaFMS, NoLayer);
                    }
                }
            }
            else
            {
                // Kw states handle layers L0 and L1 separately, each with the row after
                // maxFilledRow and the row before that layer's stay row. A tile without a layer
                // and with a collective layer object takes both layers; an explicit kaFMS.Layer
                // takes only its own.
                KwLayer dsplLayer = kaFMS.FKeTile.GetLayer();
#pragma warning disable IDE0038
                bool isEntireProj = (NoLayer == dsplLayer);
#pragma warning restore IDE0038
                if (((NoLayer == dsplLayer) && (hasCollectiveLayerObject)) || (KwLayer.L0 == kaFMS.Layer))
                {
                    IRowData aStayR = rowColDataCache.GetNextRowUidSameLayer(aFdtor, kaFMS.XInsertPos, kaFMS.NarrowWideningWidth, KwLayer.L0, true, isToRight, false, true);
                    if (null != aStayR)
                    {
                        IRowData aStayN = srcState.GetNextRow(maxFilledRow);
                        IRowData aUPorigen = srcState.GetPreviousRow(aStayR);
                        if ((null != aStayN) && (null != aUPorigen))
                        {
                            moveRange.PickUpMoveTransferRanges(srcState, aStayN, aUPorigen, aStayR, kaFMS, KwLayer.L0);
                        }
                    }
                }
                if ((isEntireProj && (hasCollectiveLayerObject)) || (KwLayer.L1 == kaFMS.Layer))
                {
                    IRowData aStayR = rowColDataCache.GetNextRowUidSameLayer(aFdtor, kaFMS.XInsertPos, kaFMS.NarrowWideningWidth, KwLayer.L1, true, isToRight, false, true);
                    if (null != aStayR)
                    {
                        IRowData aStayN = srcState.GetNextRow(maxFilledRow);
                        IRowData aUPorigen = srcState.GetPreviousRow(aStayR);
                        if ((null != aStayN) && (null != aUPorigen))
                        {
                            moveRange.PickUpMoveTransferRanges(srcState, aStayN, aUPorigen, aStayR, kaFMS, KwLayer.L1);
                        }
                    }
                }
            }
        }



        #region Element - Creation

        /// <summary>
        /// Erstellen eines KE ohne Parameter
        /// </summary>
        private IModuleData CreateKnittingElement(int columns, int rows, ModuleTypes keType, FabricType fabricType, NeedleActionId defaultNeedleActionId = NeedleActionId.DontCare, NeedleActionId emptyNeedleActionValue = NeedleActionId.DontCare)
        {
            KnittingTechnology knittingTechnologyFlat = default /* other version: KnittingTechnology.Flat */;
            KnittingTechnology knittingTechnologyTubular = default /* other version: KnittingTechnology.Tubular */;
            // If the collection cannot create a module of keType, null is returned and nothing is
            // set up.
            IModuleData module = PatternData.ModuleCollection.CreateModule(keType);
            if (null == module) { return null; }

            module.Create(columns, rows, false /* other version: FabricType.Flat == fabricType */ ? knittingTechnologyFlat : knittingTechnologyTubular);
            // Undo tracking is switched off for the new module's state.
            module.StateData.IsUndoAbility = false;
            IDefaultNeedleData defaultNeedleData = module.StateData.DefaultNeedleData;
            // Front and rear share one default action and one empty-needle action, both DontCare
            // unless given.
            defaultNeedleData.DefaultNeedleActionFrontValue = defaultNeedleActionId;
            defaultNeedleData.DefaultNeedleActionRearValue = defaultNeedleActionId;
            defaultNeedleData.EmptyNeedleActionFrontValue = emptyNeedleActionValue;
            defaultNeedleData.EmptyNeedleActionRearValue = emptyNeedleActionValue;
            // Applies the default needle values set above to the state's default needle data.
            module.StateData.DefaultNeedleData.InitFrom(defaultNeedleData, true);
            module.MetaData.Name = "Noname";
            // Runs after every setting so the fresh module starts with its modify state reset.
            module.PatternProject.ResetModify();
            return module;
        }
        #endregion

        private void FlatAdditionalRows()
        {
            // Dictionary entries run in parallel while the down and up lists of one entry run in
            // order. Each prepared FormIRowData is copied into the state row with the same uid, so
            // two entries should not target the same row.
            Parallel.ForEach(dictWorkUidRow, pair =>
            {
                pair.Value.ADown.ForEach(d =>
                {
                    if (null != d.FormIRowData)
                    {
                        IRowData toTransferRow = srcState.GetRowByUid(d.RowUid);
                        d.FormIRowData.CopyTo(toTransferRow, true);
                    }
                });
                pair.Value.AUp.ForEach(u =>
                {
                    if (null != u.FormIRowData)
                    {
                        IRowData toTransferRow = srcState.GetRowByUid(u.RowUid);
                        u.FormIRowData.CopyTo(toTransferRow, true);
                    }
                });
            });
            // Parallel.ForEach returns only when all work rows are done. Transfer-range copies
            // therefore run afterwards and overwrite any work-row copy for the same uid.
            Parallel.ForEach(dictTransferRanges, pair =>
            {
                pair.Value.ADown.ForEach(d =>
                {
                    if (null != d.FormIRowData)
                    {
                        IRowData toTransferRow = srcState.GetRowByUid(d.RowUid);
                        d.FormIRowData.CopyTo(toTransferRow, true);
                    }
                });
                pair.Value.AUp.ForEach(u =>
                {
                    if (null != u.FormIRowData)
                    {
                        IRowData toTransferRow = srcState.GetRowByUid(u.RowUid);
                        u.FormIRowData.CopyTo(toTransferRow, true);
                    }
                });
            });
        }

        /// <summary>
        /// Richtet den Zustand an den Formsymbolen aus bzw. faltet bei Kw-Zuständen den Ärmel.
        /// </summary>
        /// <param name="isMergedState"></param>
        private void CheckRowRangesAndAlignment(bool isMergedState)
        {
            #region Row -Alignment
            // For non-Kw states, the first row with form-flag bit 0x2 or 0x4 set triggers one
            // alignment of the whole state, and the loop then stops. Without such a row, or when
            // the state is not of the expected type, nothing is aligned.
            if (!SrcState.IsStateKw)
            {
                foreach (IRowData iRowData in SrcState.Rows)
                {
                    if (iRowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).Any((FormFlags i) => 0 != (((byte)i) & 0x6)))
                    {
                        IStateAlignment stateAlignment = DependencyInjectionFactory.GetInstance<IStateAlignment>();
                        if (isMergedState)
                        {
                            if (!(SrcState is IPatternElementStateData state)) { break; }
                            stateAlignment.AlignMergedStateToShapeSymbols(state);
                            // The row/column cache is refreshed after the state's needle data has
                            // been changed.
                            rowColDataCache.UpdateNeedleDatas();
                            break;
                        }
                        if (!(SrcState is IExpandedStateData state1)) { break; }
                        stateAlignment.AlignExpandedStateToShapeSymbols(state1);
                        rowColDataCache.UpdateNeedleDatas();
                        break;
                    }
                }
            }
            #endregion

            #region Ke-Aga - Alignment
            // Kw states are always folded, with no check for form flags. This happens only if the
            // factory returns an instance and the state has the type matching isMergedState.
            if (SrcState.IsStateKw)
            {
                var kwFoldSleeve = DependencyInjectionFactory.GetInstance<Business.IKwFoldSleeve>();
                if (null != kwFoldSleeve)
                {
                    if (isMergedState)
                    {
                        if (SrcState is IPatternElementStateData state)
                        {
                            kwFoldSleeve.SetStateData(state);
                            kwFoldSleeve.FoldSleeve(false);
                            rowColDataCache.UpdateNeedleDatas();
                        }
                    }
                    else
                    {
                        if (SrcState is IExpandedStateData state)
                        {
                            kwFoldSleeve.SetStateData(state);
                            kwFoldSleeve.FoldSleeve(false);
                            rowColDataCache.UpdateNeedleDatas();
                        }
                    }
                }
            }
            #endregion
        }

        private void AdjustFormPartFlags()
        {
            // Inserted transfer rows from doubling are adjusted at once. If one also lands in the
            // set below it is adjusted again, but a moved flag then follows a tuck and stays put.
            if (null != doublingI)
            {
                foreach (IRowData iRowData in doublingI.AllInsertedRows.Where(i => i.IsTransferRow))
                {
                    AdjustFormPartFlagsInRow(iRowData);
                }
            }

            // The set holds each involved transfer row once. Rows named by work rows, by transfer
            // ranges including their reference row, and by inserted ranges are all gathered before
            // adjusting.
            HashSet<IRowData> hashIRowDataInvolvedState = new();
            foreach (KeyValuePair<uint, ITAssignRow> pair in dictWorkUidRow)
            {
                foreach (IStructStructTranfer d in pair.Value.ADown)
                {
                    IRowData toTransferRow = srcState.GetRowByUid(d.RowUid);
                    if (null != toTransferRow && toTransferRow.IsTransferRow)
                    {
                        hashIRowDataInvolvedState.Add(toTransferRow);
                    }
                }
                foreach (IStructStructTranfer u in pair.Value.AUp)
                {
                    IRowData toTransferRow = srcState.GetRowByUid(u.RowUid);
                    if (null != toTransferRow && toTransferRow.IsTransferRow)
                    {
                        hashIRowDataInvolvedState.Add(toTransferRow);
                    }
                }
            }
            foreach (KeyValuePair<uint, ITAssignRow> pair in dictTransferRanges)
            {
                IRowData iRowData = srcState.GetRowByUid(pair.Value.UidReferenceRow);
                if (null != iRowData && iRowData.IsTransferRow)
                {
                    hashIRowDataInvolvedState.Add(iRowData);
                }
                foreach (IStructStructTranfer d in pair.Value.ADown)
                {
                    iRowData = srcState.GetRowByUid(d.RowUid);
                    if (null != iRowData && iRowData.IsTransferRow)
                    {
                        hashIRowDataInvolvedState.Add(iRowData);
                    }
                }
                foreach (IStructStructTranfer u in pair.Value.AUp)
                {
                    iRowData = srcState.GetRowByUid(u.RowUid);
                    if (null != iRowData && iRowData.IsTransferRow)
                    {
                        hashIRowDataInvolvedState.Add(iRowData);
                    }
                }
            }
            foreach (IRowData iRowData in aInsRowRange)
            {
                if (null != iRowData && iRowData.IsTransferRow)
                {
                    hashIRowDataInvolvedState.Add(iRowData);
                }
            }

            foreach (IRowData iRowData in hashIRowDataInvolvedState)
            {
                // "NewSeparation Bit - Flag has to be placed outside of a KE"
                AdjustFormPartFlagsInRow(iRowData);
            }
        }

        // "FormPiece Bit-Flags have been defined"
        private void AdjustFormPartFlagsInRow(IRowData row)
        {
            // Null rows and rows that are not transfer rows are left unchanged.
            if (null == row) { return; }
            if (!row.IsTransferRow) { return; }

            // Flags are edited in place through a writable copy. CloseDirectData is told whether
            // anything changed, and Set stores the copy back in the row.
            INeedleDataFormPieceSeparationRw needleDataFPS = row.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).GetWriteable();
            FormPieceSeparationFlags[] aFlagBits = needleDataFPS.OpenDirectData();
            row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront /* other version: NeedleAction */).TryGetInternalBuffer(out NeedleActionId[] aNeedleAction);
            bool isRowChanged = false;
            for (int i = 0; i < aFlagBits.Length; i++)
            {
                // Any flag bit set at this needle marks a form-piece separation.
                if (0 != ((byte)aFlagBits[i] & 0xFF))
                {
                    int ind = i;
                    // A flag at needle 0, or directly after a Tuck, stays where it is. Otherwise
                    // the scan goes left to the nearest Tuck, and it gives up if it meets another
                    // flag first.
                    if (0 < i && NeedleActionId.Tuck != aNeedleAction[i - 1])
                    {
                        // no direct Form-begin-line -> has to be moved
                        bool doit = true;
                        ind = i - 1;
                        for (; 0 <= ind; ind--)
                        {
                            if (NeedleActionId.Tuck == aNeedleAction[ind]) { break; }
                            if (0 != ((byte)aFlagBits[ind] & 0xFF))
                            {
                                // not possible to join - Tuck not found
                                doit = false;
                                break;
                            }
                        }
                        // After the scan, ind points at the tuck or at -1, so ind++ is the needle
                        // after it. Example: tuck at 3 and flag at 6 with none at 4 or 5 moves the
                        // flag to 4 and clears 6. With no tuck at all, the flag moves to needle 0.
                        if (doit)
                        {
                            isRowChanged = true;
                            ind++;
                            aFlagBits[ind] = (FormPieceSeparationFlags)((byte)aFlagBits[i] & 0xFF);
                            aFlagBits[i] = (FormPieceSeparationFlags)((byte)aFlagBits[i] & 0x0);
                        }
                    }
                }
            }
            needleDataFPS.CloseDirectData(isRowChanged);
            row.Set(NeedleDataKind.FormPieceSeparation, needleDataFPS);
        }
        #endregion


    }
}
