/*
 * Inserts form-module elements into a knitting arrangement. InsertKeElementsToArr walks the
 * column, row and attribute lists of form-module attributes and resolves the target arrangement
 * for each module, either the one passed in or one looked up per row. It then picks a tile for
 * each sub attribute and hands every visual row of that tile to the row inserters in two passes.
 * PerformInsert splits one insert into a start part, a repeat part and an end part. It issues one
 * PerformInsertFromKA call per part through a single shared data object, while n_Where tracks
 * where the next part lands. The smaller helpers choose the first or second repeat values, measure
 * a part's offset inside its segment and correct positions for X-position symbols, and
 * GetListFKeTile caches the tiles built per module key.
 */
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Technic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.Business;
using static Phx.Components.Data.PatternData.State.IStateDataBase;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Diese Klasse stellt Funktionien für die US-Package zur Verfügung, um Formmodule mit den US abzuspeichern
    /// und zu liefern
    /// </summary>
    public partial class KACreateUtil : IKACreateUtil
    {
        /// <summary>
        /// Führt den Insert der Formmodule im Shape Editor aus.
        /// </summary>
        private void PerformInsert(IKAArrangement iKARR, int nxStart, int colRepeat, int colRepeat2, int colSearch, KeTileVRow visualRow,
            int lenRepeatReference, int lenRepeat, int lenRepeatReference2, int lenRepeat2, int lenSearch, KAFormModAttrib kaFMA, KAFormModAttrib.KAFormModSubAttrib kaFMS,
            IRowData iKnitRowReferenceKa, IKeData iKeData, IRowData iDestKnitRow, bool additionalBorderPos)
        {
            // GetInsertDatas fills the start part (offsetStart, lenRepeatOld) and the end part
            // (offsetEnd, lenEndOld), while colRepeat and lenRepeat describe the repeat part. Each
            // later block runs only when its own length is positive, so a part with zero length is
            // skipped entirely.
            iKARR.GetInsertDatas(nxStart, colRepeat, colRepeat2, visualRow.VisualRowTileWidth, lenRepeatReference, lenRepeatReference2,
                lenRepeat, lenRepeat2, kaFMS.Side, kaFMA.KwMasterDocking, kaFMA.KwMasterDockingBase,
                out int offsetStart, out int lenRepeatOld, out int offsetEnd, out int lenEndOld);
            // Werte die berücksichtigt werden müssen:
            // * offsetStart = der Offset zum Beginn des KA Segments. lenRepeatOld = alte Breite vom KA Segment.
            // * offsetEnd = der Offset des Segments nach der Wiederholung. lenEndOld = dessen Länge.

            lenRepeat = GetLenRepeat(lenRepeat, lenRepeat2, kaFMA.IsFirstSymbolEntry());
            // Both pairs were already passed to GetInsertDatas above. From here on, the second
            // repeat replaces the first only for entries after the first symbol, and only when it
            // is set. For example, colRepeat2 = 12 with lenRepeat2 = 4 and a non-first entry gives
            // colRepeat 12 and lenRepeat 4; colRepeat2 = -1 keeps the first column.
            colRepeat = GetColRepeat(colRepeat, colRepeat2, kaFMA.IsFirstSymbolEntry());

            // The start column in the destination row. It is shifted by the insert offset and the
            // enable length below, may be shifted again by the search checks, and then becomes the
            // first n_Where.
            int nxCurrentRepeatPos = kaFMS.XInsertPos;
            // The segment is looked up at nxStart in pKAArrangementData. It is then used for the
            // zero-based position, for the enable vector and for the whole-segment copies below.
            IKeKaSegment iMMS = pKAArrangementData.GetSegAtPos(nxStart);

            // Nothing has been written to the destination yet at this point, so returning here
            // leaves the row unchanged.
            if (null == iMMS)
            {
                // Der letzte Insert Anlauf hat das Segment entfernt, dadurch ist das soeben 
                // gesuchte Segment aber nicht mehr gefunden. Machen wir hier einfach die Einfügeaktion ungültig.
                return;
            }

            // For example, take a segment with XStart 10 and Width 8, so its last column is 17,
            // and offsetStart 12 with lenRepeatOld 3. The left side gives 12 - 10 = 2. The right
            // side gives 17 - (12 + 3 - 1) = 3.
            int posColInSeg = GetFirstZeroBasedSegmentPos(iMMS, offsetStart, lenRepeatOld, colRepeat, lenRepeat, offsetEnd, lenEndOld, kaFMS.Side);
            // This offset is added to the start column below. It is also subtracted from the real
            // narrowing or widening width when the repeat count is derived.
            int initInsertOffset = kaFMA.GetInsertOffset(kaFMA.IsFirstSymbolEntry(), posColInSeg, kaFMS.Side);

            // Only a non-null, non-empty match list counts. An empty list falls back to the
            // segment's range marks.
            bool isMatchedVrowSet = visualRow.MatchedList != null && visualRow.MatchedList.Any();
            // Entweder wird mit den gefundenen Matches gearbeitet oder mit den Ranges im Segment.

            bool[][] pBEnablePosition = null;
            int pBEnableLength = 0;
            // The enable vector is fetched only when the segment carries range marks or matches
            // exist. When it stays null, every part is inserted with its plain offset and length
            // and no position masking. pBEnableLength is 0 for the first symbol entry and
            // posColInSeg otherwise.
            if (((iMMS.HasJustIncludeRangeMarks1 || iMMS.HasJustAllRangeMarks) || isMatchedVrowSet) == true)
            {
                pBEnablePosition = iMMS.GetEnableVector();
                pBEnableLength = kaFMA.IsFirstSymbolEntry() ? 0 : posColInSeg;
            }

            //  Die X-Eintrittsrichtungen ToLeft & ToRight
            if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection &&
                false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection &&
                false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
            {
                nxCurrentRepeatPos -= initInsertOffset;
                nxCurrentRepeatPos += pBEnableLength;
            }
            else
            {
                // Default - Eintritt ToRight
                nxCurrentRepeatPos += initInsertOffset; // Unendlich nach Rechts tendierend
                // For example, XInsertPos 40, initInsertOffset 3 and pBEnableLength 2 give a start
                // column of 40 + 3 - 2 = 41.
                nxCurrentRepeatPos -= pBEnableLength;
            }

            // Ende der X-Eintrittsrichtungen ToLeft & ToRight

            if ((0 < lenRepeatOld) && (0 < lenSearch) && (lenSearch < (lenRepeatOld + lenRepeat + lenEndOld)))
            {
                // Wir haben schon Suchausdrücke mit angegeben und das Wiederholungssegment.
                // Steht eine Suche in einem fremden Wiederholungsbereich, dann sollen keine Elemente eingefügt werden.

                if (colSearch != nxStart)
                {
                    // Alle fremden Insert ausblenden. 

                    if (AttribSide.LeftSide == kaFMS.Side ||
                        AttribSide.Undefined == kaFMS.Side)
                    {
                        // On the left or undefined side, a search lying in another repeat area
                        // drops the start part and moves the start back by its width. For example,
                        // 41 - 4 = 37 with lenRepeatOld 4, and lenRepeatOld then becomes 0 so the
                        // start block is skipped.
                        nxCurrentRepeatPos -= lenRepeatOld;
                        lenRepeatOld = 0;

                        // The real narrowing or widening width for this entry decides whether the
                        // repeat part is still needed.
                        int deltaWidth = kaFMS.GetRealRepeatNarrowingWideningWidth(kaFMA.IsFirstSymbolEntry());

                        // With a width of zero or less, the repeat part is dropped as well. A
                        // negative width moves the start further back. For example, lenRepeat 5
                        // and deltaWidth -2 move 37 to 32 and set lenRepeat to 0.
                        if (0 >= deltaWidth)
                        {
                            // Da brauchen wir keine Dehnung nach links. Also den StartRepeat auch rausschmeißen.
                            nxCurrentRepeatPos -= lenRepeat;
                            lenRepeat = 0;
                            if (0 > deltaWidth)
                                // Korrektur den EndRepeat rechts einfügen.
                                nxCurrentRepeatPos -= Math.Abs(deltaWidth);
                        }
                    }
                }

                // These are the last column of the search range and the last column covered from
                // nxStart by the three parts. The lengths used here may already have been zeroed
                // above. Example: colSearch 20 and lenSearch 10 give 29, while nxStart 20 with
                // lengths 3, 4 and 2 gives 28, so they differ and the right-side check runs.
                int stopSegment = colSearch + lenSearch - 1;
                int stopRepeatEnd = nxStart + lenRepeatOld + lenRepeat + lenEndOld - 1;
                if (stopSegment != stopRepeatEnd)
                {
                    // This mirrors the left-side handling, but for the right side the start column
                    // moves forward instead of back.
                    if (AttribSide.RightSide == kaFMS.Side)
                    {
                        // The start part is dropped and its width is added. For example, 41 + 4 =
                        // 45 with lenRepeatOld 4.
                        nxCurrentRepeatPos += lenRepeatOld;
                        lenRepeatOld = 0;

                        // As on the left side, a non-positive width also drops the repeat part. A
                        // negative value pushes the start further forward by its absolute size.
                        int deltaWidth = kaFMS.GetRealRepeatNarrowingWideningWidth(kaFMA.IsFirstSymbolEntry());
                        
                        if (kaFMS.GetRealRepeatNarrowingWideningWidth(kaFMA.IsFirstSymbolEntry()) <= 0)
                        {
                            nxCurrentRepeatPos += lenRepeat;
                            lenRepeat = 0;
                            if (deltaWidth < 0)
                                nxCurrentRepeatPos += Math.Abs(deltaWidth);
                        }

                    }
                }
            }
            // The running destination column. After each part is inserted it is advanced by that
            // part's width, so the next part is placed directly after it.
            int n_Where = nxCurrentRepeatPos;
            // This mask value is handed unchanged to every PerformInsertFromKA call through the
            // shared data object.
            int performInsFromMAMask = 0x19;
            // This stays 0 for the start, rest and end inserts. Only the whole-repeat insert can
            // set it to a negative value.
            int offsetMultipleInsert = 0;
            IPerformInsertFromKAData performInsertFromKAData = null;
            // The data object is created only when at least one part has a width. The fields set
            // here are shared by all later calls, and each part overwrites its position, length,
            // count and vector fields before calling PerformInsertFromKA.
            if ((0 < lenRepeatOld) || (0 < lenRepeat) || (0 < lenEndOld))
            {
                performInsertFromKAData = GetPerformInsertFromKAData();
                performInsertFromKAData.IKA = iKARR.KA;
                performInsertFromKAData.KnitRowReferenceKa = iKnitRowReferenceKa;
                performInsertFromKAData.VisualRow = visualRow.VisualRow - 1;
                performInsertFromKAData.KeData = iKeData;
                performInsertFromKAData.ModulColorLut = iKeData.ColorLut;
                performInsertFromKAData.ColorCount = iKeData.ColorCount;
                performInsertFromKAData.DestState = SrcState;
                performInsertFromKAData.DestKnitRow = iDestKnitRow;
                performInsertFromKAData.ModulNr = kaFMS.FModulKey.Key;
                performInsertFromKAData.ModulPosition = (ushort)visualRow.VisualRowFromNeedle;
                performInsertFromKAData.KnittingSearchRange = visualRow.VisualRowTileWidth;
                performInsertFromKAData.InsertFromMAMask = performInsFromMAMask;
                performInsertFromKAData.TileNumber = visualRow.formKeTile.KeTile.TileNumber;
            }
            //
            // Der StartRepeat
            //
            if ((0 < lenRepeatOld) && ((null != performInsertFromKAData)))
            {
                // By default the start part copies lenRepeatOld source columns from offsetStart.
                // With an enable vector, the whole segment is copied instead and the vector limits
                // which positions are written.
                int positionFromKa = offsetStart;
                int length_ = lenRepeatOld;
                if (pBEnablePosition != null)
                {
                    if (isMatchedVrowSet)
                    {
                        // The vector is cleared first, and then only the start-span matches are
                        // enabled. Their needle positions are made row-relative by subtracting
                        // VisualRowFromNeedle. For example, fromPosKe 105, VisualRowFromNeedle 100
                        // and length 3 enable positions 5 to 7.
                        iKARR.InitEnableVector(iMMS, pBEnablePosition, false);
                        foreach (var item in visualRow.MatchedList.Where(i => i.rangeMark == StartSpanMark)) //Holes first matches
                        {
                            iKARR.MaskEnableVector(iMMS, item.fromPosKe - visualRow.VisualRowFromNeedle, item.length, pBEnablePosition, true);
                        }
                    }
                    else
                    {
                        // Without matches, the segment's start-range mark, chosen by collective
                        // and first-entry state, masks the vector for this side and lenRepeatOld.
                        MaSegmentRange repeatBuildPartType = iMMS.GetTheMaskRangeMark(MaSegmentRange.StartRange, kaFMA.IsCollective(), kaFMA.IsFirstSymbolEntry());
                        iKARR.MaskEnableVector(iMMS, repeatBuildPartType, kaFMS.Side, lenRepeatOld, pBEnablePosition,
                            kaFMA.IsCollective(), out var i_PBEnableLenght);
                    }
                    // Once the vector carries the mask, the copy spans the complete segment from
                    // XStart over Width.
                    length_ = iMMS.Width;
                    positionFromKa = iMMS.XStart;
                }
                // Richtung first Repeat
                if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                    (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
                {   // Der Richtungswechsel von der ToRight auf die ToLeft Richtung für den zweiten Repeat wird hier vorbereitet.
                    n_Where = nxCurrentRepeatPos - length_ + 1;
                }
                // /Richtung first Repeat

                performInsertFromKAData.PositionFromKa = positionFromKa;
                // The delete span is given the same start and length as the insert span, with a
                // single copy.
                performInsertFromKAData.PositionTo = n_Where;
                performInsertFromKAData.Length = length_;
                performInsertFromKAData.XOffset = 0;
                performInsertFromKAData.DeletePositionTo = n_Where;
                performInsertFromKAData.DeleteLength = length_;
                performInsertFromKAData.Count = 1;
                performInsertFromKAData.OffsetMultipleInsert = offsetMultipleInsert;
                performInsertFromKAData.PBEnablePosition = pBEnablePosition;

                // The tile number is set again before each call, with the same value as in the
                // shared setup.
                performInsertFromKAData.TileNumber = visualRow.formKeTile.KeTile.TileNumber;
                PerformInsertFromKA(performInsertFromKAData);
                // Richtung first Repeat
                if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                    (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
                {
                    n_Where = nxCurrentRepeatPos - lenRepeatOld;
                }
                else
                {
                    // The next part starts right after the start part. This is derived from
                    // nxCurrentRepeatPos rather than from n_Where. For example, 37 + 4 = 41.
                    n_Where = nxCurrentRepeatPos + lenRepeatOld;
                }
                // /Richtung first Repeat

            }
            //
            // /Der StartRepeat
            // 
            //
            // Der Repeat
            //
            if ((0 < lenRepeat) && ((null != performInsertFromKAData)))
            {
                // The count of whole repeats and the leftover columns come from the width that
                // remains after the start part and the insert offset. For example, width 20,
                // lenRepeatOld 3, offset 1 and lenRepeat 5 give 16 / 5 = 3 with remainder 1. A
                // negative difference yields a count and a remainder of zero or less under C#
                // truncating division, so neither insert runs.
                int numberWdt = (kaFMS.GetRealRepeatNarrowingWideningWidth(kaFMA.IsFirstSymbolEntry()) - lenRepeatOld - initInsertOffset) / lenRepeat;
                int restWdt = (kaFMS.GetRealRepeatNarrowingWideningWidth(kaFMA.IsFirstSymbolEntry()) - lenRepeatOld - initInsertOffset) % lenRepeat;

                // By default each repeat copies lenRepeat source columns starting at colRepeat.
                int positionFromKa = colRepeat;
                int length_ = lenRepeat;
                offsetMultipleInsert = 0;

                // temp keeps the column before any enable-vector adjustment, so the position after
                // the repeat is derived from it and not from the shifted n_Where.
                int temp = n_Where;
                //
                // Hier kommen die eigentlich sich wiederholenden Repeat rein.
                // 
               if (0 < numberWdt)
                {
                    if (pBEnablePosition != null && iMMS != null)
                    {
                        if (isMatchedVrowSet)
                        {
                            iKARR.InitEnableVector(iMMS, pBEnablePosition, false);
                            // Only repeat-span matches are enabled for the whole-repeat copy.
                            foreach (var item in visualRow.MatchedList.Where(i => i.rangeMark == RepeatSpanMark)) //holes second matches is the whole pattern repeat
                            {
                                iKARR.MaskEnableVector(iMMS, item.fromPosKe - visualRow.VisualRowFromNeedle, item.length, pBEnablePosition, true);
                            }
                        }
                        else
                        {
                            // Without matches, the repeat-range mark masks the vector for
                            // lenRepeat columns on this side.
                            MaSegmentRange repeatBuildPartType = iMMS.GetTheMaskRangeMark(MaSegmentRange.RepeatRange, kaFMA.IsCollective(), kaFMA.IsFirstSymbolEntry());
                            iKARR.MaskEnableVector(iMMS, repeatBuildPartType, kaFMS.Side, lenRepeat, pBEnablePosition,
                                kaFMA.IsCollective(), out var i_PBEnableLenght);
                        }
                        // The whole segment becomes the copy source once the vector limits what is
                        // written.
                        length_ = iMMS.Width;
                        positionFromKa = iMMS.XStart;
                    }
                    // Richtung repeat
                    if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                        (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
                    {
                        n_Where = n_Where - numberWdt * lenRepeat + 1;
                        if (pBEnablePosition != null && iMMS != null)
                        {
                            n_Where += lenRepeat;
                            n_Where -= iMMS.Width;
                            n_Where += lenRepeatOld;
                            offsetMultipleInsert = -(iMMS.Width - lenRepeat);
                        }

                    }
                    else //RoghtEdge and normal value
                    {
                        if (pBEnablePosition != null && iMMS != null)
                        {
                            // The whole-segment copy starts lenRepeatOld columns earlier. The
                            // multiple-insert offset is the negative surplus of the segment over
                            // one repeat, so Width plus this offset equals lenRepeat. For example,
                            // Width 12 and lenRepeat 5 give -7.
                            n_Where -= lenRepeatOld;
                            offsetMultipleInsert = -(iMMS.Width - lenRepeat);
                        }
                    }
                    // / Richtung repeat
                } //if (0 < numberWdt)
                if (0 < numberWdt)
                {   //If there is a whole number of repeat it will insert now
                    performInsertFromKAData.PositionFromKa = positionFromKa;
                    performInsertFromKAData.PositionTo = n_Where;
                    performInsertFromKAData.Length = length_;
                    performInsertFromKAData.XOffset = 0;
                    performInsertFromKAData.DeletePositionTo = n_Where;
                    // One insert call writes all whole repeats. Count is numberWdt and the delete
                    // span is numberWdt times the copy length. For example, 3 copies of 5 columns
                    // delete 15 columns from n_Where.
                    performInsertFromKAData.DeleteLength = numberWdt * length_;
                    performInsertFromKAData.Count = numberWdt;
                    performInsertFromKAData.OffsetMultipleInsert = offsetMultipleInsert;
                    performInsertFromKAData.PBEnablePosition = pBEnablePosition;

                    performInsertFromKAData.TileNumber = visualRow.formKeTile.KeTile.TileNumber;
                    PerformInsertFromKA(performInsertFromKAData);
                    // Richtung repeat
                    if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                        (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
                    {
                        n_Where = temp - (numberWdt * lenRepeat);
                    }
                    else
                    {
                        // The position after the whole repeats uses lenRepeat even when whole
                        // segments were copied. For example, 41 + 3 * 5 = 56.
                        n_Where = temp + (numberWdt * lenRepeat);
                    }
                    // /Richtung repeat
                }//if (0 < numberWdt)

                // Halten wir am temp final fest, aber für die nächsten Taskabarbeitungen.
                temp = n_Where;

                // Nur wenn wir im numberWdt einen Rest haben, machen wir dies inklusive des restWdt....
                // ...Anschließend kommt dann wieder der StopRepeat.
                if (0 < restWdt)
                {
                    // The rest part copies only restWdt columns, taken from the start of the
                    // repeat at colRepeat.
                    offsetMultipleInsert = 0;
                    ushort xoffsetEnd = 0;
                    positionFromKa = colRepeat;
                    length_ = restWdt;

                    if (pBEnablePosition != null && iMMS != null)
                    {
                        if (isMatchedVrowSet)
                        {
                            iKARR.InitEnableVector(iMMS, pBEnablePosition, false);

                            // Only repeat-span matches are considered for the rest. i_missing
                            // counts how many columns are still to be enabled.
                            var ie_desc = visualRow.MatchedList.Where(i => i.rangeMark == RepeatSpanMark);
                            int i_missing = restWdt;
                            if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                                (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
                            {
                                foreach (var item in ie_desc.OrderByDescending(i => i.fromPosKe)) //second matches is the whole pattern repeat
                                {
                                    if (item.toPosState <= temp)
                                    {
                                        int i_RemWdt = Math.Min(item.length, i_missing);

                                        int i_NxStart = 0;
                                        if (i_RemWdt < item.length)
                                        {
                                            i_NxStart = item.length - i_RemWdt;
                                        }
                                        iKARR.MaskEnableVector(iMMS, item.fromPosKe - visualRow.VisualRowFromNeedle + i_NxStart, i_RemWdt, pBEnablePosition, true);
                                        i_missing = i_missing - i_RemWdt;
                                        if (i_missing <= 0) { break; }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var item in ie_desc) //second matches is the whole pattern repeat
                                {
                                    // In the default direction, matches ending at or beyond temp
                                    // are enabled in list order until restWdt columns are covered.
                                    // For example, restWdt 4 and two matches of length 3 enable 3
                                    // and then 1 column, and i_missing goes from 4 to 1 to 0
                                    // before the loop breaks.
                                    if (item.toPosState >= temp)
                                    {
                                        int i_RemWdt = Math.Min(item.length, i_missing);
                                        iKARR.MaskEnableVector(iMMS, item.fromPosKe - visualRow.VisualRowFromNeedle, i_RemWdt, pBEnablePosition, true);
                                        i_missing = i_missing - i_RemWdt;
                                        if (i_missing <= 0) { break; }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without matches, the repeat-range mark masks only restWdt columns of
                            // the vector.
                            MaSegmentRange repeatBuildPartType = iMMS.GetTheMaskRangeMark(
                                MaSegmentRange.RepeatRange, kaFMA.IsCollective(), kaFMA.IsFirstSymbolEntry());
                            iKARR.MaskEnableVector(iMMS, repeatBuildPartType, kaFMS.Side, restWdt, pBEnablePosition,
                                kaFMA.IsCollective(), out var i_PBEnableLenght);
                        }
                    }

                    // Richtung restRepeat
                    if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                        (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
                    {
                        n_Where = temp - restWdt + 1;
                        positionFromKa += lenRepeat - restWdt;

                        if (pBEnablePosition != null && iMMS != null)
                        {
                            length_ = iMMS.Width;
                            positionFromKa = iMMS.XStart;
                            n_Where = temp - iMMS.Width + 1;
                            n_Where += lenRepeatOld;
                        }
                    }
                    else //RoghtEdge and normal value
                    {
                        // In the default direction the rest switches to a whole-segment copy only
                        // for segments with just include range marks. In the other masked cases
                        // the vector is still passed, but the copy keeps colRepeat and restWdt.
                        if (pBEnablePosition != null && iMMS != null && iMMS.HasJustIncludeRangeMarks1)
                        {
                            length_ = iMMS.Width;
                            positionFromKa = iMMS.XStart;
                            // The whole-segment rest copy starts lenRepeatOld columns earlier,
                            // just as the whole-repeat copy does.
                            n_Where -= lenRepeatOld;
                        }
                    }
                    // / Richtung restRepeat

                    performInsertFromKAData.PositionFromKa = positionFromKa;
                    performInsertFromKAData.PositionTo = n_Where;
                    performInsertFromKAData.Length = length_;
                    // The X offset of the rest part stays 0.
                    performInsertFromKAData.XOffset = xoffsetEnd;
                    performInsertFromKAData.DeletePositionTo = n_Where;
                    performInsertFromKAData.DeleteLength = length_;
                    performInsertFromKAData.Count = 1;
                    performInsertFromKAData.OffsetMultipleInsert = offsetMultipleInsert;

                    performInsertFromKAData.TileNumber = visualRow.formKeTile.KeTile.TileNumber;
                    performInsertFromKAData.PBEnablePosition = pBEnablePosition;
                    PerformInsertFromKA(performInsertFromKAData);
                    // Richtung restRepeat
                    if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                        (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
                    {
                        n_Where = temp - restWdt;
                    }
                    else
                    {
                        // The rest advances the running column by its own width. For example, 56 +
                        // 1 = 57.
                        n_Where = temp + restWdt;
                    }
                    // /Richtung restRepeat
                } //wenn (0 < restWdt)
            } //wenn (0 < lenRepeat)
            // With no start or repeat part, the entry position still lies next to where the
            // element belongs. When additionalBorderPos is set, it is corrected for X-position
            // symbols instead.
            if (0 == lenRepeatOld && 0 == lenRepeat)
            {   // Wenn es kein Startelement bzw. Wiederholungselement gibt, dann ist die letze Eintragsposition
                // eine Position davon entfernt, wo das Element wirklich für den x-Wert in den Kef-Bits eintragen lässt.

                // additionalBorderPos ist zur Toleranz gegenüber X-Positionssymbolen für Links- bzw. Rechtssymbole,
                // die in der ersten Spalte stehen.

                if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection &&
                    false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                    (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection &&
                    false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
                {   // ToLeft
                    if (additionalBorderPos)
                    {
                        // This is the same correction as in the other branch. The called method
                        // chooses its formula from the entry direction itself.
                        n_Where = AdjustInsertPositionConsideringXPositonSymbol(visualRow, kaFMS, n_Where);
                    }
                }
                else //RoghtEdge and normal value
                {
                    if (additionalBorderPos)
                    {
                        n_Where = AdjustInsertPositionConsideringXPositonSymbol(visualRow, kaFMS, n_Where);
                    }
                }
            }
            //
            // Der StopRepeat
            //
            if ((0 < lenEndOld) && (null != performInsertFromKAData))
            {
                // By default the end part copies lenEndOld source columns from offsetEnd, with no
                // X offset and no multiple-insert offset.
                offsetMultipleInsert = 0;
                ushort offsetEndOffset = 0;
                int positionFromKa = offsetEnd;
                int length_ = lenEndOld;

                if (pBEnablePosition != null && iMMS != null)
                {
                    if (isMatchedVrowSet)
                    {
                        iKARR.InitEnableVector(iMMS, pBEnablePosition, false);
                        // Only end-span matches are enabled for the end part, after the vector has
                        // been cleared.
                        foreach (var item in visualRow.MatchedList.Where(i => i.rangeMark == EndSpanMark))
                        {
                            iKARR.MaskEnableVector(iMMS, item.fromPosKe - visualRow.VisualRowFromNeedle, item.length, pBEnablePosition, true);
                        }
                    }
                    else
                    {
                        // Without matches, the end-range mark masks the vector for lenEndOld
                        // columns on this side.
                        MaSegmentRange repeatBuildPartType = iMMS.GetTheMaskRangeMark(MaSegmentRange.EndRange, kaFMA.IsCollective(), kaFMA.IsFirstSymbolEntry());
                        iKARR.MaskEnableVector(iMMS, repeatBuildPartType, kaFMS.Side, lenEndOld, pBEnablePosition,
                            kaFMA.IsCollective(), out var i_PBEnableLenght);
                    }
                    // With the vector in place, the end copy also spans the complete segment.
                    length_ = iMMS.Width;
                    positionFromKa = iMMS.XStart;
                }
                // Richtung last Repeat
                if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                    (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
                {
                    n_Where = n_Where - length_ + 1;
                    if (pBEnablePosition != null && iMMS != null)
                    {
                        n_Where += lenRepeatOld + lenRepeat;

                    }
                }
                else //RoghtEdge and normal value
                {
                    if (pBEnablePosition != null && iMMS != null)
                    {
                        // The whole-segment end copy is pulled back by the widths of the start and
                        // repeat parts. For example, 57 - 4 - 5 = 48.
                        n_Where = n_Where - lenRepeatOld - lenRepeat;
                    }
                }
                // /Richtung last Repeat

                performInsertFromKAData.PositionFromKa = positionFromKa;
                performInsertFromKAData.PositionTo = n_Where;
                performInsertFromKAData.Length = length_;
                performInsertFromKAData.XOffset = offsetEndOffset;
                performInsertFromKAData.DeletePositionTo = n_Where;
                performInsertFromKAData.DeleteLength = length_;
                performInsertFromKAData.Count = 1;
                performInsertFromKAData.OffsetMultipleInsert = offsetMultipleInsert;
                performInsertFromKAData.PBEnablePosition = pBEnablePosition;

                performInsertFromKAData.TileNumber = visualRow.formKeTile.KeTile.TileNumber;
                // This is the last insert of the method, so n_Where is not advanced after it.
                PerformInsertFromKA(performInsertFromKAData);
            }
        }

        /// <summary>
        /// Adjusts the insert position considering a X Position Symbol => this symbol can stand also in the first column.
        /// Due to the insert algos a missmatch will occur, see "Formmodule fehlt".
        /// </summary>
        /// <param name="visualRow">Visual Row</param>
        /// <param name="kaFMS">KA datas</param>
        /// <returns>Adjusted X Position for knitframe or jacquard bit frame</returns>
        private static int AdjustInsertPositionConsideringXPositonSymbol(KeTileVRow visualRow,
            KAFormModAttrib.KAFormModSubAttrib kaFMS, int xInsertPos)
        {
            // xInsertPos_ starts at the given column and is shifted by the widths, the cover delta
            // and the correction below.
            int xInsertPos_ = xInsertPos;

            if (((ShapeEntryDirection.ToLeft == kaFMS.EntryDirection &&
                false /* other version: ModuleTypes.Edge == kaFMS.FormModKeyKind */) ||
                (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection &&
                false /* other version: ModuleTypes.LowDepthAreaEdge == kaFMS.FormModKeyKind */)))
            {   // ToLeft Edge
                xInsertPos_ = xInsertPos_ - kaFMS.NarrowWideningWidth - kaFMS.RackStep + 1;
                var x_LoadWidth = visualRow.formKeTile.GetXPositionSymbolCoverWidth(kaFMS.Layer, true);

                if (x_LoadWidth < 0)
                {
                    x_LoadWidth = 0;
                }

                int deltaKaWithXPosition = (visualRow.VisualRowFromNeedle + visualRow.VisualRowTileWidth - 1)
                    - (visualRow.formKeTile.FromNeedleFm + x_LoadWidth);
                xInsertPos_ = xInsertPos_ + deltaKaWithXPosition;

                return xInsertPos_;
            }

            // In the default direction the column moves right by the narrowing or widening width
            // plus the rack step minus one. For example, 50 + 4 + 2 - 1 = 55.
            xInsertPos_ = xInsertPos_ + kaFMS.NarrowWideningWidth + kaFMS.RackStep - 1;

            // A negative cover width for this layer is treated as 0.
            var x_LoadWidth_ = visualRow.formKeTile.GetXPositionSymbolCoverWidth(kaFMS.Layer, true);

            if (x_LoadWidth_ < 0)
            {
                x_LoadWidth_ = 0;
            }

            // The offset is taken between the visual row's first needle and the tile's form start
            // plus the symbol cover. For example, 100 - (98 + 3) = -1, which turns 55 into 54.
            int deltaKaWithXPosition_ = visualRow.VisualRowFromNeedle -
                (visualRow.formKeTile.FromNeedleFm + x_LoadWidth_);

            xInsertPos_ = xInsertPos_ + deltaKaWithXPosition_;
            // The 1x1 correction is subtracted last. For example, a correction of 1 gives 53.
            xInsertPos_ = xInsertPos_ - kaFMS.Get1X1NarrowWideningWidthCorrection();

            return xInsertPos_;
        }

        /// <summary>
        /// Holt den erste (Null basierten) relative Position des Segments innerhalb des Segments.
        /// </summary>
        /// <param name="pMMS">Das Segmentobject.</param>
        /// <param name="colStart">Der Startoffset im eintragenden Formmodul.</param>
        /// <param name="lenStart">Die Weite im Segment.</param>
        /// <param name="colRepeat">Der Offset im eintragenden Repeat.</param>
        /// <param name="lenRepeat">Die Weite des Repeatsegments im Formmodul und im Segment.</param>
        /// <param name="colEnd">Der Offset ab der keine Wiederholung ab eingetragen wird.</param>
        /// <param name="lenEnd">Die Weite des Segments.</param>
        /// <param name="side">Seite links oder rechts.</param>
        /// <returns>Position innerhalb des Segments eingerechnet aller Offset und Weitenangaben.</returns>
        private int GetFirstZeroBasedSegmentPos(IKeKaSegment pMMS, int colStart, int lenStart, int colRepeat, int lenRepeat, int colEnd, int lenEnd,
            AttribSide side)
        {
            // Without a segment, the position is 0.
            if (null == pMMS)
            {
                return 0;
            }

            int segmentStart = pMMS.XStart;
            int segmentEnd = pMMS.XStart + pMMS.Width - 1;
            int colStart_ = colStart;
            int colRepeat_ = colRepeat;
            int colEnd_ = colEnd;

            // The first non-negative column among start, repeat and end decides the result, and a
            // negative column marks that part as absent. The right side returns the distance from
            // the part's last column to the segment end. The left side returns the distance from
            // the segment start to the part's first column.
            if (0 <= colStart_)
            {
                if (AttribSide.RightSide == side)
                {
                    colStart_ = colStart_ + lenStart - 1;
                    return segmentEnd - colStart_;
                }

                return colStart_ - segmentStart;
            }

            // Example with no start part: colStart -1, colRepeat 13, lenRepeat 2, segment 10 to
            // 17. The left side gives 3, and the right side gives 17 - 14 = 3.
            if (0 <= colRepeat_)
            {
                if (AttribSide.RightSide == side)
                {
                    colRepeat_ = colRepeat_ + lenRepeat - 1;
                    return segmentEnd - colRepeat_;
                }

                return colRepeat_ - segmentStart;
            }

            // Only reached when the start and repeat columns are both negative.
            if (0 <= colEnd_)
            {
                if (AttribSide.RightSide == side)
                {
                    colEnd_ = colEnd_ + lenEnd - 1;

                    return segmentEnd - colEnd_;
                }

                return colEnd_ - segmentStart;
            }

            // When all three columns are negative, the position is 0.
            return 0;
        }

        /// <summary>
        /// Holt die Wiederholungsbreite (erste oder zweite).
        /// </summary>
        /// <param name="colRepeat">Erste Wiederholungsbreite ist gültig.</param>
        /// <param name="colRepeat2">Zweite Wiederholungsbreite ist gültig.</param>
        /// <param name="isFirst">True wenn die Wiederholung gültig ist.</param>
        /// <returns>Wiederholungsbreite.</returns>
        private int GetColRepeat(int colRepeat, int colRepeat2, bool isFirst)
        {
            // -1 marks an unset second column. For the first symbol entry the first column is
            // always kept.
            if (-1 != colRepeat2 && !isFirst)
            {
                return colRepeat2;
            }

            return colRepeat;
        }

        /// <summary>
        /// Holt die erste (gültig) oder zweite (gültig) Wiederholungslänge (engl. Reihenzählung).
        /// </summary>
        /// <param name="lenRepeat">Erste Wdt ist gültig.</param>
        /// <param name="lenRepeat2">Zweite Wdt ist gültig.</param>
        /// <param name="isFirst">True wenn die erste Wdt gültig ist.</param>
        /// <returns>Wdt der Wiederholung.</returns>
        private int GetLenRepeat(int lenRepeat, int lenRepeat2, bool isFirst)
        {
            // Only a positive second length replaces the first one, and only for entries after the
            // first symbol.
            if (0 < lenRepeat2 && !isFirst)
            {
                return lenRepeat2;
            }

            return lenRepeat;
        }

        /// <summary>
        /// Fügt alle Formmodul Elemente in ein Gestrickte Arrangement ein (der US).
        /// </summary>
        /// <param name="kArr">
        ///  Wenn man diesen Parameter setzt, dann wird das aktuelle Kniitrow-Arr vom Formmodul ignoriert. Die Formmodulkonstitionsregion wurde ja schließlich vom User entfernt.
        ///Wenn man also dieses Arr mitgibt, dann wird in jedem Fall in diesen KA-Container eingetragen. Er wird sogar gesetzt, auch wenn das Einzutragende Arr gar nicht existiert
        ///(also ein einziges leeres Element).
        /// </param>
        private void InsertKeElementsToArr(IModuleArrangementData kArr, int col = -1)
        {
            // Both stay null until an arrangement is resolved, either from kArr below or per
            // module inside the loop.
            IKAArrangement? iKARR = null;
            IModuleArrangementData? iMaArr = null;

            // With kArr given, one arrangement object is configured once and every module is
            // written into it. The per-module lookup further down is skipped.
            if (null != kArr)
            {
                iKARR = GetKARRObject();
                if (iKARR == null)
                {
                    return;
                }

                // The key, the global flag, the Kw state and the needle count before inserting are
                // copied onto the arrangement object.
                iKARR.KA = kArr;

                iKARR.KaNumber = iKARR.KA.Key.Key;

                iKARR.IsGlobalKA = false;

                iKARR.IsKnitAndWearModePat = SrcState.IsStateKw;

                iKARR.OldSizeKA = iKARR.KA.StateData.NrOfNeedles;

                // An arrangement with one needle or fewer counts as new, and that flag goes to the
                // first reference-row update.
                bool newKA = iKARR.KA.StateData.NrOfNeedles <= 1;
                iKARR.UpdateDataAndSetReferenzRowId(false, newKA);

                // Weil es ein Arr gibt, kann man zuerst dieses holen.
                iMaArr = kArr;
            }

            // Zwei Dimensionale Liste aller Formmodule Col - Row - vgl. Coordinate.
            foreach (var subLiKaFormAttrib in this.kaFormModulRowList)
            {
                // Jede Spalte einzeln
                if (null != subLiKaFormAttrib)
                {
                    // Each column holds a list of rows, and each row holds the attributes of that
                    // row.
                    foreach (var subSubLiKaFormAttrib in subLiKaFormAttrib)
                    {
                        // Die Reihe
                        if (null != subSubLiKaFormAttrib)
                        {
                            // Diese Bool ist wichtig, wenn ein KA abgedeckt wird.
                            bool ok = true;

                            // ok stays true until one module in this row resolves an arrangement.
                            // Later modules of the same row then reuse iMaArr and iKARR, while a
                            // skipped lookup leaves ok true so the next module tries again.
                            foreach (KAFormModAttrib kaModulAttrib in subSubLiKaFormAttrib)
                            {
                                if (null != kaModulAttrib)
                                {
                                    // A module without any sub attribute is skipped.
                                    var subAttrib = kaModulAttrib.ListModSubAttribs.FirstOrDefault();

                                    // Wenn es kein Visible Formmodul ist:
                                    if (null != subAttrib &&
                                      (true /* other version: ModuleTypes.WidenNWRepeatRange != subAttrib.FormModKeyKind */ &&
                                      true /* other version: ModuleTypes.IncludeNWRepeatRange != subAttrib.FormModKeyKind */))
                                    {
                                        if (null == kArr)
                                        {
                                            if (ok)
                                            {
                                                // KA Nummer
                                                int number = kaModulAttrib.MaArrangementNr.Key;

                                                // Wenn globales Arr, dann neu holen.
                                                if (number == 0)
                                                {
                                                    // Arrangement number 0 stands for the global
                                                    // arrangement, which is resolved from the module's
                                                    // visual row.
                                                    number = GetGlobalKnitArr(kaModulAttrib.VisualRow);
                                                }

                                                iMaArr = GetKnitArrOfNumber(number);
                                                iKARR = GetKnittingArrData(number);

                                                // Ohne KA, keine Arbeit mit Formmodulen.
                                                // Und wenn der KA MetaData.ValidOfVersion invalid ist, dann operieren wir auch nicht.
                                                if ((null == iMaArr) ||
                                                    (null == iKARR) ||
                                                    (!iKARR.IsGlobalKA && (0 > iKARR.KA.MetaData.ValidOfVersion)))
                                                {
                                                    // The module is skipped when either lookup fails, or
                                                    // when a non-global arrangement has a negative
                                                    // ValidOfVersion.
                                                    continue;
                                                }

                                                ok = false;

                                            }
                                        }

                                        // Die ModulSubAttribs müssen mindestens einmal berechnet werden.
                                        kaModulAttrib.RecalculateModSubAttribsList();

                                        // After recalculation, a module with an empty
                                        // sub-attribute list inserts nothing.
                                        if (kaModulAttrib.ListModSubAttribs.Any())
                                        {

                                            // The main key is taken from the first sub attribute
                                            // and is used for the minimum-distance check of all
                                            // categories.
                                            KeKey16 mainKey = kaModulAttrib.ListModSubAttribs.FirstOrDefault().MainKey;

                                            // The resolved arrangement is set before any tile
                                            // lookup or visual-row insert of this module.
                                            SetKnitRowArr(iMaArr);

                                            if (null != kaModulAttrib.IKeElemData)
                                            {
                                                // Tiles are built once per module key and then
                                                // served from the cache.
                                                var iKeTilesList = GetListFKeTile(kaModulAttrib.IKeElemData);

                                                // alle Kategorien auf min Abstand prüfen und ggf. für jede Kategorie einzeln einfügen
                                                CheckModultilesForDistanceAttributeValue(mainKey, kaModulAttrib);
                                                // double-Zeile VRows
                                                foreach (var subKAFMS in kaModulAttrib.ListModSubAttribs)
                                                {
                                                    bool isOverlying =
                                                      ShapeNarrowingLook.Overlying != subKAFMS.LyingType;
                                                    if (null == subKAFMS.FKeTile)
                                                    {
                                                        FormKeTile fModul = iKeTilesList.FirstOrDefault();
                                                        if (1 == iKeTilesList.Count && null != fModul && false /* other version: ModuleTypes.KnitWear == fModul.KeData.KeElemData.ModuleType */)
                                                        {
                                                            // nur ein FModul und knitWear Module -> dieses immer nutzen
                                                            subKAFMS.FKeTile = fModul;
                                                        }
                                                        else
                                                        {
                                                            // For a sub attribute without a tile,
                                                            // DetermineFormModul supplies the cover width. The
                                                            // check below treats a tile that is still null as
                                                            // not found.
                                                            subKAFMS.CoverWidth = DetermineFormModul(subKAFMS, kaModulAttrib, iKeTilesList, isOverlying, false);
                                                        }
                                                    }


                                                    // A missing tile produces a message only when
                                                    // shapeBorder collects messages. Either way this sub
                                                    // attribute inserts nothing.
                                                    if (null == subKAFMS.FKeTile)
                                                    {
                                                        // Tile wurde nicht gefunden, dann eine Meldung sammeln.
                                                        if (shapeBorder.HasCollectMessages)
                                                        {
                                                            // The column mark and row index become position ids,
                                                            // and these are turned into a search-point string
                                                            // for the message.
                                                            var x_CoordinateWhereTileNotFound = srcState.GetPositionIdsAtIndex(subKAFMS.ColumnMark, kaModulAttrib.IRow.RowIndex);
                                                            var x_Nr_ListTileNotFound = new List<String>();
                                                            x_Nr_ListTileNotFound.Add(searchSyntaxGenerator.SearchPointById(x_CoordinateWhereTileNotFound.X, x_CoordinateWhereTileNotFound.Y));
                                                            KAF_NoTileFoundMessage kafnotFoundMessage = new KAF_NoTileFoundMessage((object)this.srcState, (IEnumerable<string>)x_Nr_ListTileNotFound, x_CoordinateWhereTileNotFound);
                                                            shapeBorder.MessageList.Add((EvidenceMessage)kafnotFoundMessage);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The module key comes from the chosen tile.
                                                        subKAFMS.FModulKey = subKAFMS.FKeTile.FormModulKey;

                                                        // The left or undefined side measures from the tile
                                                        // end to the form end. The right side measures from
                                                        // the tile start to the form start. The widening
                                                        // tolerance is then added to the larger of the rack
                                                        // step and that width. For example, 2 + max(3, 1) =
                                                        // 5.
                                                        if (AttribSide.LeftSide == subKAFMS.GetAttributeSide() ||
                                                            AttribSide.Undefined == subKAFMS.GetAttributeSide())
                                                        {
                                                            // Nehmen wir die linke Seite.
                                                            subKAFMS.CompleteWidth = subKAFMS.FKeTile.KeTile.ToNeedle - subKAFMS.FKeTile.ToNeedleFm;
                                                        }
                                                        else
                                                        {
                                                            // Nehmen wir die rechte Seite.
                                                            subKAFMS.CompleteWidth = subKAFMS.FKeTile.KeTile.FromNeedle - subKAFMS.FKeTile.FromNeedleFm;
                                                        }

                                                        // Addieren von Weitenans-bzw. Abnahmetoleranze im Formmodullayout, im Shape Drawer.
                                                        subKAFMS.CompleteWidth = subKAFMS.NarrowWideningWidth + Math.Max(subKAFMS.RackStep, subKAFMS.CompleteWidth);

                                                        // Two passes run over the tile's visual rows. Pass 2
                                                        // inserts rows with range marks in list order
                                                        // through InsertRRFormmodulsToMa, when the tile has
                                                        // include range-mark ranges. Pass 1 inserts all
                                                        // other rows, sorted by KeTileVRowComparer, through
                                                        // InsertFormmodulsToMa. The two conditions are
                                                        // complements, so each visual row is inserted in
                                                        // exactly one pass.
                                                        for (int doubleRow = 2; doubleRow > 0; doubleRow--)
                                                        {
                                                            // Herstellen der Original-Abarbeitungs-Reihenfolge des TileVisualRows. Einmal in der Double-Row-Eintragung
                                                            // und im Single Row von oben nach unten.
                                                            int subField = 0;

                                                            var listSortTileRowVis = subKAFMS.FKeTile.KeTileVRowList;
                                                            if (doubleRow <= 1)
                                                            {
                                                                // Sortieren des TileVisualRows in der Double-Row-Eintragung absteigend.
                                                                listSortTileRowVis = subKAFMS.FKeTile.KeTileVRowList.ToList();
                                                                // The sort works on a copy made by ToList, so the
                                                                // order of the tile's own list is not changed.
                                                                KACreateUtil.KeTileVRowComparer keTileVRowBackSorter = new KACreateUtil.KeTileVRowComparer();
                                                                listSortTileRowVis.Sort(keTileVRowBackSorter);

                                                            }
                                                            for (; subField < listSortTileRowVis.Count; subField++)
                                                            {
                                                                // The visual row is read by its index in the list
                                                                // order for this pass.
                                                                KeTileVRow? currentTileVRow = listSortTileRowVis.ElementAtOrDefault(subField);

                                                                if (1 < doubleRow)
                                                                {
                                                                    if (true == subKAFMS.FKeTile.HasIncludeRangeMarkRanges && true == currentTileVRow.HasTileVRowRangeMarks())
                                                                    {
                                                                        InsertRRFormmodulsToMa(iMaArr, subKAFMS, currentTileVRow, kaModulAttrib, col);

                                                                        if (null != iKARR)
                                                                        {
                                                                            // The reference row is refreshed after every single
                                                                            // visual-row insert, with true as its second
                                                                            // argument.
                                                                            iKARR.UpdateDataAndSetReferenzRowId(false, true);
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (false == subKAFMS.FKeTile.HasIncludeRangeMarkRanges || false == currentTileVRow.HasTileVRowRangeMarks())
                                                                    {
                                                                        // -1 is passed when no reference row applies. The
                                                                        // 1xN value is not changed here.
                                                                        int takeOverTransferInReferenceRowId = -1;
                                                                        int takeOverTransition1xNTransferInReferenceRowId = -1;
                                                                        // Only a pure transfer row, meaning transfer with no
                                                                        // knitting and no cast-off or sinking, takes its
                                                                        // reference from the arrangement's last knitting
                                                                        // row. A negative id or an unknown uid leaves the
                                                                        // value at -1.
                                                                        if (true == currentTileVRow.IsTransferInVRow &&
                                                                            false == currentTileVRow.IsKnittingInVRow &&
                                                                            false == currentTileVRow.IsCastOffLoopSinkingInVRow && null != iKARR)
                                                                        {
                                                                            //  either FirstRowId... means 0xffff (signed int 16)
                                                                            //  or RowId UINT16
                                                                            int newEntryKnittingReferenceRowId = iKARR.GetLastKnittingRowId();
                                                                            if (0 <= newEntryKnittingReferenceRowId)
                                                                            {
                                                                                var desctiptionOfReferenceRow = iMaArr.StateData.GetRowByUid((uint)newEntryKnittingReferenceRowId);
                                                                                if (null != desctiptionOfReferenceRow)
                                                                                {
                                                                                    takeOverTransferInReferenceRowId = (int)desctiptionOfReferenceRow.RowId;
                                                                                }
                                                                            }
                                                                        }
                                                                        InsertFormmodulsToMa(iMaArr, subKAFMS, currentTileVRow, kaModulAttrib, col,
                                                                            takeOverTransferInReferenceRowId, takeOverTransition1xNTransferInReferenceRowId);

                                                                        if (null != iKARR)
                                                                        {
                                                                            // As in the first pass, the reference row is
                                                                            // refreshed after each insert.
                                                                            iKARR.UpdateDataAndSetReferenzRowId(false, true);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    } // else / if (null == subKAFMS.FKeTile)
                                                } // foreach (var subKAFMS in kaModulAttrib.ListModSubAttribs)
                                            } // if (null != kaModulAttrib.IKeElemData)
                                        } // if (kaModulAttrib.ListModSubAttribs.Any())
                                    } // wenn (null != subAttrib...
                                } // wenn (null != kaModulAttrib)
                            } // foreach (KAFormModAttrib kaModulAttrib in subSubLiKaFormAttrib)
                            // Outside the Kw state only the first non-null row of each column is
                            // processed.
                            if (false == this.SrcState.IsStateKw)
                            {
                                // Wenn man keinen WirkStrickplan hat, dann nur in den ersten RowKnitRow einfügen/ eintragen.
                                break;
                            }
                        } // Row
                    } // foreach (var subSubLiKaFormAttrib in subLiKaFormAttrib)
                } //wenn (null != subLiKaFormAttrib)
            }
        }

        private List<FormKeTile> GetListFKeTile(IRegionizedModuleData iKeElemData)
        {
            // A null module yields a null list instead of an empty one.
            if (null == iKeElemData)
            {
                return null;
            }
            // Lists are cached by module key, so only the first call per key builds tiles, over
            // rows 0 to NrOfRows - 1. The KeData is cached separately by numeric key and reused
            // when it already exists.
            if (!dictKeTiles.TryGetValue(iKeElemData.Key, out var list))
            {
                var iKeTilesList = iKeElemData.GetTilesOfKe(0, iKeElemData.StateData.NrOfRows - 1).ToArray();
                if (!dictKe.TryGetValue((uint)iKeElemData.Key.Key, out IKeData keData))
                {
                    keData = new KeData(iKeElemData, ik, iKeTilesList);
                    dictKe.Add((uint)iKeElemData.Key.Key, keData);
                }
                list = new List<FormKeTile>();
                foreach (var keTile in iKeTilesList)
                {
                    // Every FormKeTile of one module shares the same KeData and takes that
                    // module's key as its form-module key.
                    var fNKe = new FormKeTile
                    {
                        KeData = keData,
                        KeTile = keTile,
                        FormModulKey = keData.KeElemData.Key
                    };
                    // GetVisualRowCount is called once for each tile while it is built, and its
                    // return value is not used here.
                    ik.GetVisualRowCount(fNKe.KeTile, true);

                    list.Add(fNKe);
                }
                // Minimum distances are computed over the whole list before caching. Because the
                // list is passed by ref, the list left after that call is the one stored and
                // returned.
                CalculateMinDistanceValueForAllTiles(iKeElemData.Key, ref list);
                dictKeTiles.Add(iKeElemData.Key, list);
            }
            return list;
        }
    }
}
