/*
 * Resolves the left and right needle borders of each valid knit area on the current row's Front
 * layer, and in KW mode also its Rear layer, then writes the results into the destination row's
 * needle caches. For each layer, a first pass fills unresolved borders through FindMasterDown and
 * FindMasterUp. If those fail, it takes the spans of original rows from knitAreaSpansPerRow, and
 * it then removes overlaps between neighbouring areas. A second pass turns Invalid needle actions
 * inside each area into Not, marks multi-piece starts and form borders at seams, and collects the
 * leftmost needle of each KW piece. A third pass sets docking flags over the gaps between areas,
 * and after both layers the collected KW minima are encoded as KW form piece separation numbers.
 */
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
    {
        /// <summary>
        /// Changes the KnitAreaItem borders inside the CaFormInfo held by
        /// metaDataOfCurrentRow.Data.Value and writes into cacheDestRowData.NeedleDataCache. Every
        /// cache write also sets the matching is...Changed flag. It reads knitAreaSpansPerRow,
        /// InsertColumnCntLeft and IsKw from the instance.
        /// </summary>
        private void ModifyFormData(MetaDataPerRow metaDataOfCurrentRow, CacheRow cacheDestRowData)
        {
            // Indexed by multi piece number; each entry holds the smallest left needle seen for
            // each KW piece number. It is shared by both layers, so a minimum can come from Front
            // or Rear. The final loop reads slots 1 to MultiFabricPieceCount.
            var kwPieceContinuousMarginalNeedleSeps = new int[State.MultiFabricPieceCount + 1][];
            var row = metaDataOfCurrentRow.Row;
            // Front is always processed first; Rear is reached only when IsKw, either after Front
            // finishes or when Front has no knit areas.
            var currentLayer = ExpandCaData.LayerInfo.Front;
            // Highest KW piece number recorded for any first knit area of a piece; it bounds the
            // final separation loop.
            byte maxTmpPatternKwPieceNumber = 0;
            while (true)
            {
                var knitAreaItems = currentLayer == ExpandCaData.LayerInfo.Rear
                    ? ((ExpandCaData.CaFormInfo)metaDataOfCurrentRow.Data.Value).DestKnitAreaDataLayerRear
                    : ((ExpandCaData.CaFormInfo)metaDataOfCurrentRow.Data.Value).DestKnitAreaDataLayerFront;

                // For an empty layer, Front in KW mode moves on to Rear; in every other case
                // processing leaves the loop, and none of that layer's caches are touched.
                if (knitAreaItems == null || knitAreaItems.Length == 0)
                {
                    if (currentLayer == ExpandCaData.LayerInfo.Front && IsKw)
                    {
                        currentLayer = ExpandCaData.LayerInfo.Rear;
                        continue;
                    }

                    break;
                }

                // Raw right border of the last item handled in the first pass; it is compared with
                // the next item's left border to detect overlap.
                var previousItemRightBorder = int.MinValue;

                for (var i = 0; i < knitAreaItems.Length; i++)
                {
                    var knitAreaItem = knitAreaItems[i];
                    if (!knitAreaItem.IsValid)
                    {
                        continue;
                    }

                    // All areas sharing this area's multi piece and KW piece numbers, including
                    // this one and any invalid ones, handed to the master searches.
                    var joinedKnitAreaItems = knitAreaItems
                        .Where(area => area.TmpPatternMultiPieceNumber == knitAreaItem.TmpPatternMultiPieceNumber
                                       && area.TmpPatternKwPieceNumber == knitAreaItem.TmpPatternKwPieceNumber)
                        .ToList();

                    // Knit position records of this area on this layer, excluding records flagged
                    // as outside the form.
                    var tmpCaKnitPosItems = ((ExpandCaData.CaFormInfo)metaDataOfCurrentRow.Data.Value).CaKnitPosData
                        .Where(cp => cp.Layer == currentLayer
                                     && cp.SrcMultiPieceNumber == knitAreaItem.TmpPatternMultiPieceNumber
                                     && cp.SrcKwPieceNumber == knitAreaItem.TmpPatternKwPieceNumber
                                     && cp.SrcKnitAreaIndexInFabricPiece == knitAreaItem.KnitAreaIndexInFabricPiece
                                     && !cp.IsOutsideForm).ToList();

                    // The left border is resolved in up to three steps and stops at the first
                    // success: FindMasterDown with true, then FindMasterUp starting from the row
                    // index FindMasterDown returned, then FindMasterDown with false. The block
                    // runs only when the border was still int.MaxValue and all three steps failed.
                    if (knitAreaItem.BorderLeft.GetCalculatedPos(0) == int.MaxValue
                        && !FindMasterDown(ExpandCaData.BorderPosition.Left, knitAreaItem, knitAreaItem.KnitAreaIndexInFabricPiece, joinedKnitAreaItems, row.RowIndex, currentLayer, tmpCaKnitPosItems, true, ref knitAreaItem.BorderLeft, out var isMasterFound, out var nextMasterPosRowIndex)
                        && !FindMasterUp(ExpandCaData.BorderPosition.Left, knitAreaItem, knitAreaItem.KnitAreaIndexInFabricPiece, joinedKnitAreaItems, row.RowIndex, nextMasterPosRowIndex, currentLayer, tmpCaKnitPosItems, ref knitAreaItem.BorderLeft)
                        && !FindMasterDown(ExpandCaData.BorderPosition.Left, knitAreaItem, knitAreaItem.KnitAreaIndexInFabricPiece, joinedKnitAreaItems, row.RowIndex, currentLayer, tmpCaKnitPosItems, false, ref knitAreaItem.BorderLeft, out isMasterFound, out nextMasterPosRowIndex))
                    {
                        // Fallback: walk the destination rows from this one onward while they
                        // carry OriginalRow metadata; the first row without it ends the scan.
                        for (var rowIndex = row.RowIndex; rowIndex < State.NrOfRows; rowIndex++)
                        {
                            var originalRowData = State.GetRowByIndex(rowIndex).MetaData.GetCustomMetaData("OriginalRow");
                            if (originalRowData == null)
                            {
                                break;
                            }

                            var origRow = (Phx.Components.Data.PatternData.State.IRowData)originalRowData.Value;
                            // Only original rows knitted on the current layer count; KwLayer L1
                            // maps to Rear and every other value to Front.
                            if ((origRow.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataKwLayer>(Phx.Components.Data.PatternData.State.ControlDataKind.KwLayer).KnittingLayer == Phx.Components.Data.PatternData.State.KwLayer.L1
                                    ? ExpandCaData.LayerInfo.Rear
                                    : ExpandCaData.LayerInfo.Front) == currentLayer)
                            {
                                // The row's spans are grouped by Item2, matched against the multi
                                // piece number, and then by Item3, matched against the KW piece
                                // number. The span at this area's KnitAreaIndexInFabricPiece is
                                // the one used.
                                var firstMatchingArea = knitAreaSpansPerRow[origRow.RowId]
                                    .GroupBy(knitArea => knitArea.Item2)
                                    .ToList()
                                    .FirstOrDefault(knitArea => knitArea.Key == knitAreaItem.TmpPatternMultiPieceNumber);

                                if (firstMatchingArea != null)
                                {
                                    var sameMultiPieceAreas = firstMatchingArea
                                        .Select(knitArea => knitArea)
                                        .ToList()
                                        .GroupBy(knitArea => knitArea.Item3)
                                        .ToList()
                                        .FirstOrDefault(knitArea => knitArea.Key == knitAreaItem.TmpPatternKwPieceNumber);

                                    if (sameMultiPieceAreas != null)
                                    {
                                          var convertedSpans = sameMultiPieceAreas.Select(knitArea => knitArea).ToList();

                                        // An original row with too few spans for this area's index
                                        // ends the scan and keeps whatever border was set so far.
                                        if (convertedSpans.Count <= knitAreaItem.KnitAreaIndexInFabricPiece)
                                        {
                                            break;
                                        }

                                        // The scan does not stop after a hit, so the last matching
                                        // row, before a row without OriginalRow or with too few
                                        // spans, sets the border. The position is the span start
                                        // shifted by InsertColumnCntLeft: Start 10 with
                                        // InsertColumnCntLeft 2 gives 12.
                                        knitAreaItem.BorderLeft =
                                            new ExpandCaData.KnitAreaItem.BorderInformation(true)
                                            {
                                                CalculatedPos = convertedSpans[knitAreaItem.KnitAreaIndexInFabricPiece].Item1.Start + InsertColumnCntLeft
                                            };
                                    }
                                }
                            }
                        }
                    }

                    // Same three-step search and row fallback for the right border, where
                    // int.MinValue marks it as unresolved.
                    if (knitAreaItem.BorderRight.GetCalculatedPos(0) == int.MinValue
                        && !FindMasterDown(ExpandCaData.BorderPosition.Right, knitAreaItem, knitAreaItem.KnitAreaIndexInFabricPiece, joinedKnitAreaItems, row.RowIndex, currentLayer, tmpCaKnitPosItems, true, ref knitAreaItem.BorderRight, out isMasterFound, out var nextMasterPosRowIndex2)
                        && !FindMasterUp(ExpandCaData.BorderPosition.Right, knitAreaItem, knitAreaItem.KnitAreaIndexInFabricPiece, joinedKnitAreaItems, row.RowIndex, nextMasterPosRowIndex2, currentLayer, tmpCaKnitPosItems, ref knitAreaItem.BorderRight)
                        && !FindMasterDown(ExpandCaData.BorderPosition.Right, knitAreaItem, knitAreaItem.KnitAreaIndexInFabricPiece, joinedKnitAreaItems, row.RowIndex, currentLayer, tmpCaKnitPosItems, false, ref knitAreaItem.BorderRight, out isMasterFound, out nextMasterPosRowIndex2))
                    {
                        // Same row walk as for the left border, ending at the first row without
                        // OriginalRow metadata.
                        for (var rowIndex = row.RowIndex; rowIndex < State.NrOfRows; rowIndex++)
                        {
                            var originalRowData =
                                State.GetRowByIndex(rowIndex).MetaData.GetCustomMetaData("OriginalRow");
                            if (originalRowData == null)
                            {
                                break;
                            }

                            var origRow = (Phx.Components.Data.PatternData.State.IRowData)originalRowData.Value;
                            if ((origRow.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataKwLayer>(Phx.Components.Data.PatternData.State.ControlDataKind.KwLayer).KnittingLayer == Phx.Components.Data.PatternData.State.KwLayer.L1
                                    ? ExpandCaData.LayerInfo.Rear
                                    : ExpandCaData.LayerInfo.Front) == currentLayer)
                            {
                                var firstMatchingArea = knitAreaSpansPerRow[origRow.RowId]
                                    .GroupBy(knitArea => knitArea.Item2)
                                    .ToList()
                                    .FirstOrDefault(knitArea => knitArea.Key == knitAreaItem.TmpPatternMultiPieceNumber);

                                if (firstMatchingArea != null)
                                {
                                    var  sameMultiPieceAreas = firstMatchingArea
                                        .Select(knitArea => knitArea)
                                        .ToList()
                                        .GroupBy(knitArea => knitArea.Item3)
                                        .ToList()
                                        .FirstOrDefault(knitArea => knitArea.Key == knitAreaItem.TmpPatternKwPieceNumber);

                                    if (sameMultiPieceAreas != null)
                                    {
                                        var convertedSpans = sameMultiPieceAreas.ToList();

                                        // As on the left side, too few spans in a matching
                                        // original row end the scan.
                                        if (convertedSpans.Count <= knitAreaItem.KnitAreaIndexInFabricPiece)
                                        {
                                            break;
                                        }

                                        // The right border is the last needle of the span: Start
                                        // 10, Count 5 and InsertColumnCntLeft 2 give 10 + 5 - 1 +
                                        // 2 = 16.
                                        knitAreaItem.BorderRight = new ExpandCaData.KnitAreaItem.BorderInformation(false)
                                        {
                                            CalculatedPos = convertedSpans[knitAreaItem.KnitAreaIndexInFabricPiece].Item1.Start +
                                                            convertedSpans[knitAreaItem.KnitAreaIndexInFabricPiece].Item1.Count - 1 + InsertColumnCntLeft
                                        };
                                    }
                                }
                            }
                        }
                    }

                    // Overlap correction uses the raw positions from GetCalculatedPos(0),
                    // comparing against the right border of the item handled just before in this
                    // pass.
                    if (i > 0)
                    {
                        var leftBorder = knitAreaItem.BorderLeft.GetCalculatedPos(0);

                        if (previousItemRightBorder >= leftBorder)
                        {
                            var prevKnitAreaItem = knitAreaItems[i - 1];

                            // A master left border is kept. The previous array entry's right
                            // border is pulled back to leftBorder - 1 unless it is also a master,
                            // in which case the overlap stays: with a previous right of 20 and a
                            // master left of 18 it becomes 17. Both paths skip the update at the
                            // end of the loop, so previousItemRightBorder keeps the earlier value.
                            if (knitAreaItem.BorderLeft.IsMasterPos)
                            {
                                if (prevKnitAreaItem.BorderRight.IsMasterPos)
                                {
                                    continue;
                                }

                                prevKnitAreaItem.BorderRight.CalculatedPos = leftBorder - 1;
                                continue;
                            }

                            // Otherwise this area's left border moves to one past the previous
                            // right border: a previous right of 20 gives a left of 21.
                            knitAreaItem.BorderLeft.CalculatedPos = previousItemRightBorder + 1;
                        }
                    }

                    // Recorded for the next item's overlap check.
                    previousItemRightBorder = knitAreaItem.BorderRight.GetCalculatedPos(0);
                }

                // The second pass starts fresh. The last* values of -1 match no real piece, so the
                // first area always counts as a new multi piece.
                previousItemRightBorder = int.MinValue;

                var lastMultiPieceNumber = -1;
                var lastKwPieceNumber = -1;
                var lastKnitAreaIndexInFabricPiece = -1;

                // The separation cache is created before any area writes to it. The KW loop after
                // the layers depends on this, because minima are recorded only after this point.
                if (cacheDestRowData.NeedleDataCache.FormPieceSeparationCache == null)
                {
                    cacheDestRowData.NeedleDataCache.CreateCache(
                        cacheDestRowData.NeedleDataCache.CurrentNeedleCnt,
                        new Phx.Components.Data.PatternData.State.NeedleDataKind[]
                        {
                            Phx.Components.Data.PatternData.State.NeedleDataKind.FormPieceSeparation
                        });
                }

                foreach (var knitAreaItemLayer in knitAreaItems)
                {
                    // Areas whose borders are still unresolved after the first pass are left out
                    // of all needle writes and seam checks.
                    if ((!knitAreaItemLayer.IsValid)
                        || knitAreaItemLayer.BorderLeft.GetCalculatedPos(0) == int.MaxValue
                        || knitAreaItemLayer.BorderRight.GetCalculatedPos(0) == int.MinValue)
                    {
                        continue;
                    }

                    // Shifted left border; it is used as the needle index into the destination
                    // caches.
                    var leftPos = knitAreaItemLayer.BorderLeft.GetCalculatedPos(InsertColumnCntLeft);
                    // With more than one fabric piece, the first needle of each area that starts a
                    // new multi piece on the Front layer gets that multi piece number encoded.
                    if (State.MultiFabricPieceCount > 1
                        && currentLayer == ExpandCaData.LayerInfo.Front
                        && lastMultiPieceNumber != knitAreaItemLayer.TmpPatternMultiPieceNumber)
                    {
                        Phx.Components.Data.PatternData.State.FormPieceSeparationFlagsEncoder
                            .AddMultiPieceSeparationNumber(
                                ref cacheDestRowData.NeedleDataCache.FormPieceSeparationCache[leftPos],
                                knitAreaItemLayer.TmpPatternMultiPieceNumber);
                        cacheDestRowData.NeedleDataCache.isFormPieceSeparationCacheChanged = true;
                    }

                    // When no area on this layer is used, only the last* trackers advance. Needle
                    // actions, KW minima, seams and docking are all skipped, and
                    // previousItemRightBorder stays int.MinValue.
                    if (knitAreaItems.All(entry => !entry.IsUsed))
                    {
                        lastMultiPieceNumber = knitAreaItemLayer.TmpPatternMultiPieceNumber;
                        lastKwPieceNumber = knitAreaItemLayer.TmpPatternKwPieceNumber;
                        lastKnitAreaIndexInFabricPiece = knitAreaItemLayer.KnitAreaIndexInFabricPiece;
                        continue;
                    }

                    // For the first knit area of a KW piece, keep the smallest left needle per
                    // multi piece and KW piece. TmpPatternKwPieceNumber must be below 32 to fit
                    // the array.
                    if (IsKw && knitAreaItemLayer.KnitAreaIndexInFabricPiece == 0)
                    {
                        if (kwPieceContinuousMarginalNeedleSeps[knitAreaItemLayer.TmpPatternMultiPieceNumber] == null)
                        {
                            // A new array starts with every slot at int.MaxValue, which the final
                            // loop reads as no separator.
                            kwPieceContinuousMarginalNeedleSeps[knitAreaItemLayer.TmpPatternMultiPieceNumber] =
                                new int[32];
                            for (var j = 0;
                                 j < 32;
                                 j++)
                            {
                                kwPieceContinuousMarginalNeedleSeps[knitAreaItemLayer.TmpPatternMultiPieceNumber][j] =
                                    int.MaxValue;
                            }

                            kwPieceContinuousMarginalNeedleSeps[knitAreaItemLayer.TmpPatternMultiPieceNumber][
                                    knitAreaItemLayer.TmpPatternKwPieceNumber]
                                = leftPos;
                        }
                        else
                        {
                            // A later area of the same piece, for example on the Rear layer, only
                            // lowers the stored needle.
                            var curSep =
                                kwPieceContinuousMarginalNeedleSeps[knitAreaItemLayer.TmpPatternMultiPieceNumber][
                                    knitAreaItemLayer.TmpPatternKwPieceNumber];
                            kwPieceContinuousMarginalNeedleSeps[knitAreaItemLayer.TmpPatternMultiPieceNumber][
                                    knitAreaItemLayer.TmpPatternKwPieceNumber]
                                = System.Math.Min(leftPos, curSep);
                        }

                        maxTmpPatternKwPieceNumber = System.Math.Max(maxTmpPatternKwPieceNumber,
                            knitAreaItemLayer.TmpPatternKwPieceNumber);
                    }


                    // Needle offsets recorded as outside the form for this area's in-form records.
                    // They are stored without the InsertColumnCntLeft shift, which is why the loop
                    // below looks up i - InsertColumnCntLeft.
                    var outsidePositions = ((ExpandCaData.CaFormInfo)metaDataOfCurrentRow.Data.Value).CaKnitPosData
                        .Where(cp => cp.Layer == currentLayer
                                     && cp.SrcMultiPieceNumber == knitAreaItemLayer.TmpPatternMultiPieceNumber
                                     && cp.SrcKwPieceNumber == knitAreaItemLayer.TmpPatternKwPieceNumber
                                     && cp.SrcKnitAreaIndexInFabricPiece == knitAreaItemLayer.KnitAreaIndexInFabricPiece
                                     && !cp.IsOutsideForm).ToList().SelectMany(tmpKnitPosData =>
                            tmpKnitPosData.OutsideFormPositions).ToList();

                    // Every needle from the left to the right border inclusive, except outside
                    // positions, gets its Invalid front and rear actions turned into Not. Actions
                    // already present are kept.
                    for (var i = knitAreaItemLayer.BorderLeft.GetCalculatedPos(InsertColumnCntLeft);
                         i <= knitAreaItemLayer.BorderRight.GetCalculatedPos(InsertColumnCntLeft);
                         i++)
                    {
                        if (outsidePositions.Contains(i - InsertColumnCntLeft))
                        {
                            continue;
                        }

                        if (cacheDestRowData.NeedleDataCache.NaFrontCache[i] == Phx.Components.Data.PatternData.State.NeedleActionId.Invalid)
                        {
                            cacheDestRowData.NeedleDataCache.NaFrontCache[i] = Phx.Components.Data.PatternData.State.NeedleActionId.Not;
                            cacheDestRowData.NeedleDataCache.isNaFrontCacheChanged = true;
                        }

                        if (cacheDestRowData.NeedleDataCache.NaRearCache[i] == Phx.Components.Data.PatternData.State.NeedleActionId.Invalid)
                        {
                            cacheDestRowData.NeedleDataCache.NaRearCache[i] = Phx.Components.Data.PatternData.State.NeedleActionId.Not;
                            cacheDestRowData.NeedleDataCache.isNaRearCacheChanged =
                                true;
                        }
                    }

                    // Seam handling applies only when this area starts on the needle right after
                    // the previous handled area's right border, for example a previous right of 16
                    // and a left of 17.
                    if (previousItemRightBorder == knitAreaItemLayer.BorderLeft.GetCalculatedPos(InsertColumnCntLeft) - 1)
                    {
                        var leftShapeFlagsInternal = knitAreaItemLayer.BorderLeft.GetCalculatedPos(InsertColumnCntLeft);

                        // prevF and currF tell whether the needle on each side of the seam carries
                        // a front or rear action other than empty or Not, or a non-empty KeKey.
                        var prevF = !Phx.Components.Data.PatternData.State.NeedleActionIdExtensionInData.IsEmptyOrNANot(
                                        cacheDestRowData.NeedleDataCache.NaFrontCache[previousItemRightBorder]) ||
                                    !Phx.Components.Data.PatternData.State.NeedleActionIdExtensionInData.IsEmptyOrNANot(
                                        cacheDestRowData.NeedleDataCache.NaRearCache[previousItemRightBorder]) ||
                                    cacheDestRowData.NeedleDataCache.KeKeyCache[previousItemRightBorder].Key !=
                                    Phx.Components.Data.KeKey16.Empty.Key;

                        var currF = !Phx.Components.Data.PatternData.State.NeedleActionIdExtensionInData.IsEmptyOrNANot(
                                        cacheDestRowData.NeedleDataCache.NaFrontCache[leftShapeFlagsInternal]) ||
                                    !Phx.Components.Data.PatternData.State.NeedleActionIdExtensionInData.IsEmptyOrNANot(
                                        cacheDestRowData.NeedleDataCache.NaRearCache[leftShapeFlagsInternal]) ||
                                    cacheDestRowData.NeedleDataCache.KeKeyCache[leftShapeFlagsInternal].Key !=
                                    Phx.Components.Data.KeKey16.Empty.Key;

                        // A seam between two filled needles of the same multi piece needs no
                        // separator; in every other case the source rows decide.
                        if (lastMultiPieceNumber != knitAreaItemLayer.TmpPatternMultiPieceNumber || !prevF || !currF)
                        {
                            var insertNeedleSeparator = false;
                            // The previous side is checked unless only the current needle is
                            // filled, and the current side is checked unless only the previous
                            // needle is filled. With prevF true and currF false, only the previous
                            // side is checked; with prevF false and currF true, only the current
                            // side; with both false, both can be checked.
                            if (prevF || !currF)
                            {
                                // The previous area's first in-form knit position record is found
                                // through the last* trackers.
                                var prevCaKnitPosItem =
                                    ((ExpandCaData.CaFormInfo)metaDataOfCurrentRow.Data.Value).CaKnitPosData.
                                    FirstOrDefault(cp => cp.Layer == currentLayer
                                                         && cp.SrcMultiPieceNumber == lastMultiPieceNumber
                                                         && cp.SrcKwPieceNumber == lastKwPieceNumber
                                                         && cp.SrcKnitAreaIndexInFabricPiece ==
                                                         lastKnitAreaIndexInFabricPiece
                                                         && !cp.IsOutsideForm);

                                if (prevCaKnitPosItem != null)
                                {
                                    prevCaKnitPosItem.SrcRow.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataFormFlags>(
                                        Phx.Components.Data.PatternData.State.NeedleDataKind.FormFlags).
                                        TryGetInternalBuffer(out var formFlags);

                                    // A separator is needed if the source row flags the previous
                                    // area's right border needle as a form border.
                                    insertNeedleSeparator = (formFlags[prevCaKnitPosItem.SrcKnitAreaBorderRightPos] &
                                                             Phx.Components.Data.PatternData.FormFlags.FormBorder) >
                                                            0;
                                    if (!insertNeedleSeparator)
                                    {
                                        prevCaKnitPosItem.SrcRow
                                            .GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataNeedleAction>(
                                                Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleAction).
                                            TryGetInternalBuffer(out var na);

                                        // Failing that, a separator is still needed if the source
                                        // needle action at that needle is Invalid.
                                        insertNeedleSeparator =
                                            na[prevCaKnitPosItem.SrcKnitAreaBorderRightPos] ==
                                            Phx.Components.Data.PatternData.State.NeedleActionId.Invalid;
                                    }
                                }
                            }

                            if (!insertNeedleSeparator)
                            {
                                if (currF || !prevF)
                                {
                                    // Current side: the first in-form knit position record of this
                                    // area.
                                    var tmpCaKnitPosItem = ((ExpandCaData.CaFormInfo)metaDataOfCurrentRow.Data.Value)
                                        .CaKnitPosData.FirstOrDefault(cp =>
                                            cp.Layer == currentLayer
                                            && cp.SrcMultiPieceNumber == knitAreaItemLayer.TmpPatternMultiPieceNumber
                                            && cp.SrcKwPieceNumber == knitAreaItemLayer.TmpPatternKwPieceNumber
                                            && cp.SrcKnitAreaIndexInFabricPiece ==
                                            knitAreaItemLayer.KnitAreaIndexInFabricPiece
                                            && !cp.IsOutsideForm);
                                    if (tmpCaKnitPosItem != null)
                                    {
                                        tmpCaKnitPosItem.SrcRow.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataFormFlags>(
                                            Phx.Components.Data.PatternData.State.NeedleDataKind.FormFlags).
                                            TryGetInternalBuffer(out var formFlags);

                                        // This checks the source needle just left of the current
                                        // area, so SrcKnitAreaBorderLeftPos must be at least 1.
                                        insertNeedleSeparator = (formFlags[tmpCaKnitPosItem.SrcKnitAreaBorderLeftPos - 1] &
                                                                 Phx.Components.Data.PatternData.FormFlags.FormBorder) >
                                                                0;

                                        if (!insertNeedleSeparator)
                                        {
                                            tmpCaKnitPosItem.SrcRow
                                                .GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataNeedleAction>(
                                                    Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleAction).
                                                TryGetInternalBuffer(out var na);

                                            // As on the previous side, an Invalid source needle
                                            // action also asks for a separator.
                                            insertNeedleSeparator =
                                                na[tmpCaKnitPosItem.SrcKnitAreaBorderLeftPos - 1] ==
                                                Phx.Components.Data.PatternData.State.NeedleActionId.Invalid;
                                        }
                                    }
                                }
                            }

                            // The FormBorder flag goes on the previous area's right border needle.
                            // Front layers use FormFlags and Rear layers use FormFlagsL1, and each
                            // cache is created on first use.
                            if (insertNeedleSeparator)
                            {
                                if (currentLayer == ExpandCaData.LayerInfo.Front)
                                {
                                    if (cacheDestRowData.NeedleDataCache.ShapeFlagsCache == null)
                                    {
                                        cacheDestRowData.NeedleDataCache.CreateCache(
                                            cacheDestRowData.NeedleDataCache.CurrentNeedleCnt,
                                            new Phx.Components.Data.PatternData.State.NeedleDataKind[]
                                            {
                                                Phx.Components.Data.PatternData.State.NeedleDataKind.FormFlags
                                            });
                                    }

                                    cacheDestRowData.NeedleDataCache.ShapeFlagsCache[previousItemRightBorder] |=
                                        Phx.Components.Data.PatternData.FormFlags.FormBorder;
                                    cacheDestRowData.NeedleDataCache.isShapeFlagsCacheChanged = true;
                                }

                                if (currentLayer == ExpandCaData.LayerInfo.Rear)
                                {
                                    if (cacheDestRowData.NeedleDataCache.ShapeFlagsL1Cache == null)
                                    {
                                        cacheDestRowData.NeedleDataCache.CreateCache(
                                            cacheDestRowData.NeedleDataCache.CurrentNeedleCnt,
                                            new Phx.Components.Data.PatternData.State.NeedleDataKind[]
                                            {
                                                Phx.Components.Data.PatternData.State.NeedleDataKind.FormFlagsL1
                                            });
                                    }

                                    cacheDestRowData.NeedleDataCache.ShapeFlagsL1Cache[previousItemRightBorder] |=
                                        Phx.Components.Data.PatternData.FormFlags.FormBorder;
                                    cacheDestRowData.NeedleDataCache.isShapeFlagsL1CacheChanged = true;
                                }
                            }
                        }
                    }

                    // These trackers drive the seam and multi-piece checks for the next area.
                    previousItemRightBorder = knitAreaItemLayer.BorderRight.GetCalculatedPos(InsertColumnCntLeft);
                    lastMultiPieceNumber = knitAreaItemLayer.TmpPatternMultiPieceNumber;
                    lastKwPieceNumber = knitAreaItemLayer.TmpPatternKwPieceNumber;
                    lastKnitAreaIndexInFabricPiece = knitAreaItemLayer.KnitAreaIndexInFabricPiece;
                }

                // Docking pass: each gap before a valid area gets that area's left docking symbol,
                // or else the previous area's right docking symbol. A gap with neither gets no
                // flag.
                var prevDock = ExpandCaData.DockingSymbols.Undefined;

                if (knitAreaItems.Any(knitArea => knitArea.IsUsed))
                {
                    var start = 0;

                    foreach (var knitAreaItem in knitAreaItems)
                    {
                        if (!knitAreaItem.IsValid)
                        {
                            continue;
                        }

                        // With areas at 5..9 and 15..20 after the shift, the gaps are start 0 with
                        // width 5 and start 10 with width 5.
                        var width = knitAreaItem.BorderLeft.GetCalculatedPos(InsertColumnCntLeft) - start;

                        if (knitAreaItem.BorderLeft.DockingInfo != ExpandCaData.DockingSymbols.Undefined)
                        {
                            // The last argument selects the Front layer's flags; any other layer
                            // passes false.
                            cacheDestRowData.NeedleDataCache.SetDirectShapeDockingFlag(start, width,
                                knitAreaItem.BorderLeft.DockingInfo,
                                currentLayer == ExpandCaData.LayerInfo.Front);
                        }
                        else
                        {
                            if (prevDock != ExpandCaData.DockingSymbols.Undefined)
                            {
                                cacheDestRowData.NeedleDataCache.SetDirectShapeDockingFlag(start, width, prevDock,
                                    currentLayer == ExpandCaData.LayerInfo.Front);
                            }
                        }

                        // The next gap begins one past this area's right border and inherits its
                        // right docking symbol.
                        start = knitAreaItem.BorderRight.GetCalculatedPos(InsertColumnCntLeft) + 1;
                        prevDock = knitAreaItem.BorderRight.DockingInfo;
                    }

                    // The tail after the last right border up to NrOfNeedles uses the last right
                    // docking symbol. With 30 needles and a last right border of 20, it starts at
                    // 21 with width 9.
                    if (prevDock != ExpandCaData.DockingSymbols.Undefined)
                    {
                        var width2 = State.NrOfNeedles - start;
                        cacheDestRowData.NeedleDataCache.SetDirectShapeDockingFlag(start, width2, prevDock,
                            currentLayer == ExpandCaData.LayerInfo.Front);
                    }
                }

                // Non-KW rows finish after Front, and KW rows loop once more for Rear.
                if (!IsKw
                    || currentLayer != ExpandCaData.LayerInfo.Front)
                {
                    break;
                }

                currentLayer = ExpandCaData.LayerInfo.Rear;
            }

            // After both layers, each recorded KW piece minimum becomes a KW separation number at
            // that needle in FormPieceSeparationCache.
            if (IsKw)
            {
                for (var multiPieceNumber = (byte)1; multiPieceNumber <= State.MultiFabricPieceCount; multiPieceNumber++)
                {
                    // Multi pieces whose first knit area never recorded a needle have no array and
                    // are skipped.
                    if (kwPieceContinuousMarginalNeedleSeps[multiPieceNumber] == null)
                    {
                        continue;
                    }

                    // KW piece number 0 is never emitted; numbers run from 1 up to the highest one
                    // recorded.
                    for (var kwPieceNumber = (byte)1; kwPieceNumber <= maxTmpPatternKwPieceNumber; kwPieceNumber++)
                    {
                        var  currentSeparatorValue = kwPieceContinuousMarginalNeedleSeps[multiPieceNumber][kwPieceNumber];
                        // int.MaxValue is the initial fill and means this KW piece had no first
                        // knit area on this row.
                        if (currentSeparatorValue == int.MaxValue)
                        {
                            continue;
                        }

                        Phx.Components.Data.PatternData.State.FormPieceSeparationFlagsEncoder
                            .AddKwFormPieceSeparationNumber(
                                ref cacheDestRowData.NeedleDataCache.FormPieceSeparationCache[
                                    currentSeparatorValue],
                                kwPieceNumber);
                        cacheDestRowData.NeedleDataCache.isFormPieceSeparationCacheChanged =
                            true;
                    }
                }
            }
        }
    }
}
