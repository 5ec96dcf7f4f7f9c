/*
 * Expands one CA block into destination rows. For each CA row from the first edit row on, and for
 * each colour segment and valid layer, it finds the source row the segment refers to and the spans
 * of that row that carry the segment's colours or jacquard key. Each span is recorded as a knit
 * position item, together with its repetition, border and additional column ranges, in a per-row
 * CaFormInfo. Each accepted row is appended to expandedState with a visual row number, copied CA
 * control data, racking data and stitch length flags, and vertical rapports inside the CA send the
 * loop back to repeat rows. The method reads the shared fields srcRowDataList, validLayers,
 * patternFormInfo and State, and writes CacheDestRowData, expandedState,
 * TmpInsertColumnCntLeft/Right, the recorded row index lists and caColorsNotFound. When no row is
 * produced, it records or extends an error range for the CA instead.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
    {
        #region Methods

        /// <summary>
        /// Returns false only when a colour segment that needs a colour search has no search
        /// colours. In that case the loop stops at once: rows already appended to expandedState
        /// stay there, and actualRow is not updated. Otherwise it returns true. prevRackingValue
        /// comes in from the caller and, after each accepted row, holds that row's rear racking
        /// value or 0, so consecutive calls can chain it. startRowIndex is added to expandedState
        /// positions whenever a row index is recorded.
        /// </summary>
        private bool ExpandKnitRows(CaCloneData caClone, int startRowIndex, ref IRowData actualRow, ref sbyte prevRackingValue)
        {
            // Replaced with an empty list on every call, so colour data from an earlier CA block
            // does not carry over into this one.
            CalculatedColorDataList = new List<CalculatedColorData>();
            // Set when a segment's pattern form info is marked invalid. In KW mode the row loop
            // checks it after each CA row and stops once no form info is valid any more.
            bool formInfoInvalidated = false;

            // One needle data cache per source row, filled in srcRowDataList order. Reference row
            // number n uses entry n - 1, which becomes refNeedleData in the colour branch.
            CacheNeedleData[] caCacheNeedleList = new CacheNeedleData[srcRowDataList.Count];
            CacheControlData[] caCacheControlList = new CacheControlData[srcRowDataList.Count];

            // Runs in srcRowDataList order, so cache index i always belongs to
            // srcRowDataList[i].CopyRow.
            int index = 0;
            foreach (SrcRowData rowData in srcRowDataList)
            {
                caCacheNeedleList[index] = new CacheNeedleData(rowData.CopyRow, State.NrOfNeedles);
                caCacheControlList[index] = new CacheControlData(rowData.CopyRow, availableControlData);
                index++;
            }
            // Reference row numbers from GetNr are 1-based: number n maps to srcRowDataList[n -
            // 1], so valid numbers run from 1 up to this count. A larger number is treated as
            // pointing past the source rows and invalidates the matching form info.
            int maxValidRefRowNr = srcRowDataList.Count;

            int refRowNumber, actVisualRowNumber;
            bool actRowKnitOk;
            int actRepetition, maxActRepetition, referenceColFromCache;
            bool?[][] evaluateRowValid;
            bool isFirstEditRow;
            CacheNeedleData conditionalNeeldeDataCache;

            actRowKnitOk = true;
            actVisualRowNumber = -1;
            actRepetition = 0;
            // The last column of the first needle cache is the reference column; with
            // CurrentNeedleCnt 200 that is column 199. Its symbol in each CA row drives the
            // RapportIn reset and the vertical rapport jump at the end of each iteration.
            referenceColFromCache = caClone.CachesOfNeedleData[0].CurrentNeedleCnt - 1;
            maxActRepetition = -1;
            // Tri-state memo indexed [reference column][reference row number]: null means not
            // evaluated yet, false means FindFirstAndLastColorPosition found none of the colours,
            // and true means it did. It is allocated once per call, so a false entry makes every
            // later CA row and segment with the same reference column skip that source row. The
            // inner length is count + 1 so the 1-based row numbers can index it directly.
            evaluateRowValid = new bool?[caClone.CachesOfNeedleData[0].CurrentNeedleCnt][];
            for (int i = 0; i < caClone.CachesOfNeedleData[0].CurrentNeedleCnt; i++)
            {
                evaluateRowValid[i] = new bool?[maxValidRefRowNr + 1];
            }
            // Only the first row accepted in this call gets IsStart = true on its CA control data.
            isFirstEditRow = true;
            // With no conditional data row (index -1), the group narrowing in the repetition and
            // additional column steps is skipped, and the full CA column ranges are used.
            conditionalNeeldeDataCache = caClone.ConditionalDataRowIndex == -1 ? null : caClone.CachesOfNeedleData[caClone.ConditionalDataRowIndex];
            int caRowIndex = caClone.FirstEditRowIndex;

            // Walks the CA rows from the first edit row to the end of the control caches. The
            // vertical rapport handling at the bottom can move caRowIndex back, so a row may be
            // processed more than once.
            while (caRowIndex < caClone.CachesOfControlData.Length)
            {
                // A new destination row is created only after the previous iteration accepted its
                // row. After a rejected row, the CacheDestRowData of that row is kept and filled
                // again for this CA row. On that path both entries of usedForKnitStitchLength stay
                // null, but they are read only after acceptance, and by then both have been
                // replaced by the needle cache arrays.
                bool[][] usedForKnitStitchLength = new bool[2][];
                if (actRowKnitOk)
                {
                    CacheDestRowData = new CacheRow(null, State.NrOfNeedles, availableControlData);
                    usedForKnitStitchLength[0] = new bool[State.NrOfNeedles];
                    usedForKnitStitchLength[1] = new bool[State.NrOfNeedles];
                }

                // The CA's own needle cache for this row. Its needle actions and symbols decide
                // how the additional columns are trimmed, and its reference column symbol decides
                // the rapport handling.
                CacheNeedleData currentRepCache = caClone.CachesOfNeedleData[caRowIndex];

                // A RapportIn symbol in the reference column restarts the repetition counter that
                // the vertical rapport jump compares against.
                if (currentRepCache.SymbolIdCache[referenceColFromCache] == SymbolId.RapportIn)
                    actRepetition = 0;

                // These hold the last source row referenced in this CA row and whether any
                // reference was not an additional row. Both are handed to CalculateRackingData
                // once the row is accepted.
                IRowData lastMemberInDesignStateRefRow = null;
                bool rowMembeInDesignStateFound = false;
                bool isKnitRow = caClone.CacheIfKnitRow[caRowIndex];
                bool needFromKn = false;
                bool useElectronicShanksFound = false;
                // Id of the source row whose colour index and jacquard buffers are loaded.
                // uint.MaxValue forces the first colour segment of each CA row to load them; later
                // segments that reference the same row reuse the loaded buffers.
                uint actKnittingRepeatNeedleActionRowIdFront = uint.MaxValue;
                INeedleDataColorIndexFront actKnittingRepeatColorIndexFront = null;
                Key16[] actKnittingRepeatColorIndexFrontBuffer = null;
                JKey16[] actJackquardBuffer = null;

                // Visual row index of the CA row. It is compared with the previous accepted row's
                // index to decide whether the visual row number advances.
                int caMlRowIndex = caClone.CachesOfControlData[caRowIndex].RowNumberVisualCache;
                // Collects everything found for this CA row: destination knit areas, knit position
                // items and shape data. It is finally stored on the destination row's metadata.
                ExpandCaData.CaFormInfo caFormInfo = new ExpandCaData.CaFormInfo(caClone, caRowIndex, isKnitRow, IsKw);
                // The row starts as accepted only when the form info has shape define data.
                // Otherwise it is accepted only if a repetition range, border or additional column
                // step below sets actRowKnitOk back to true.
                actRowKnitOk = (caFormInfo.CaShapeDefineData.Count != 0);

                // Pattern border segments are only attached to destination knit areas; they are
                // never searched for colours. A segment counts only when the CA has any data in
                // its columns on this row.
                foreach (CaSegment segment in caClone.Segments.Where(segment => segment.CaSegmentKind == CaSegmentKind.PatternBorderSegment))
                {
                    if (caClone.IsDataInArea(CaAttribs.AnyData, segment.CaSegmentColumns.Start, segment.CaSegmentColumns.Count, caRowIndex, out _))
                    {
                        // Segments whose L0 area index lies beyond the front knit area array are
                        // ignored, so no out-of-range access happens here.
                        if (segment.CaShapeAreaIndexL0 < caFormInfo.DestKnitAreaDataLayerFront.Length)
                        {
                            ExpandCaData.KnitAreaItem knitAreaItem = caFormInfo.DestKnitAreaDataLayerFront[segment.CaShapeAreaIndexL0];
                            // The symbol in the segment's first column of the repeat row decides
                            // the side: left-to-right shanks become the area's left border,
                            // right-to-left shanks its right border. The column range covers the
                            // whole segment; start 12 with count 4 gives columns 12 to 15.
                            if (caClone.CachesOfNeedleData[caClone.RepeatRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] == SymbolId.ElectronicShanksBorderLeftToRight)
                                knitAreaItem.BorderLeft.CaPatternBorderData = new ExpandCaData.CaAdditionalDataItem
                                {
                                    CaKindOfAddData = SymbolId.ElectronicShanksBorderLeftToRight,
                                    CaStartAddColumn = segment.CaSegmentColumns.Start,
                                    CaEndAddColumn = segment.CaSegmentColumns.Start + segment.CaSegmentColumns.Count - 1,
                                    IsLeftToRight = true
                                };
                            if (caClone.CachesOfNeedleData[caClone.RepeatRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] == SymbolId.ElectronicShanksBorderRightToLeft)
                                knitAreaItem.BorderRight.CaPatternBorderData = new ExpandCaData.CaAdditionalDataItem
                                {
                                    CaKindOfAddData = SymbolId.ElectronicShanksBorderRightToLeft,
                                    CaStartAddColumn = segment.CaSegmentColumns.Start,
                                    CaEndAddColumn = segment.CaSegmentColumns.Start + segment.CaSegmentColumns.Count - 1,
                                    IsLeftToRight = false
                                };
                        }
                    }
                }

                // Cursor for GetNextColorSegment, which advances it through the colour segments of
                // the CA.
                int searchPos = 0;
                bool returnValue;
                // Remembers, per colour, the last combination evaluated in this CA row: reference
                // row number, multi piece number, form piece number, area index and jacquard key.
                // A segment whose colours hit an identical entry is not searched again, so the
                // same spans are not added twice. The dictionary is recreated for each CA row.
                Dictionary<Key16, (int, byte, byte, int, JKey16)> searchColorsEvaluated = new Dictionary<Key16, (int, byte, byte, int, JKey16)>();
                // Each colour segment is evaluated once per valid layer. GetNr supplies the
                // 1-based reference row number for the segment's reference column and layer,
                // whether the reference covers only the knit area, and whether it is an additional
                // row.
                while (caClone.GetNextColorSegment(ref searchPos, out CaSegment colorSearchSegment))
                {
                    foreach (ExpandCaData.LayerInfo layer in validLayers)
                    {
                        bool isKnitAreaOnly, isAdditionalRow;
                        // A segment with no reference on this layer in this CA row contributes
                        // nothing.
                        if (caClone.GetNr(colorSearchSegment.CaReferenceColumn, caRowIndex, layer, out refRowNumber, out isKnitAreaOnly, out isAdditionalRow))
                        {
                            ExpandCaData.PatternFormInfo tmpPatternFormInfo = null;
                            // In KW mode a segment inside the form is matched to its pattern form
                            // info by layer, multi piece number, KW piece number and the area
                            // index of that layer (L0 for front, L1 for rear). Segments outside
                            // the form, and all segments of non-KW patterns, have no form info and
                            // skip every check against it.
                            if (IsKw && !colorSearchSegment.IsOutsideForm)
                            {
                                tmpPatternFormInfo = patternFormInfo.FirstOrDefault(formInfo => formInfo.Layer == layer && formInfo.MultiPieceNumber == colorSearchSegment.CaMultiPieceNumber &&
                                                                                       formInfo.KwPieceNumber == colorSearchSegment.CaFormPieceNumber && formInfo.KnitAreaIndexInFabricPiece == (layer == ExpandCaData.LayerInfo.Front ?
                                                                                                                                                                                                  colorSearchSegment.CaShapeAreaIndexInFabricPieceL0 : colorSearchSegment.CaShapeAreaIndexInFabricPieceL1));
                            }

                            // A reference past the last source row cannot be read. It invalidates
                            // the matching form info and drops this layer.
                            if (refRowNumber > maxValidRefRowNr)
                            {
                                if (tmpPatternFormInfo != null)
                                {
                                    tmpPatternFormInfo.IsValid = false;
                                    formInfoInvalidated = true;
                                }
                                continue;
                            }

                            // A row already known not to contain the colours for this reference
                            // column is skipped without searching again.
                            if (evaluateRowValid[colorSearchSegment.CaReferenceColumn][refRowNumber] == false)
                            {
                                continue;
                            }

                            // Converts the 1-based reference row number to the source row list
                            // position.
                            IRowData copyRefRow = srcRowDataList[refRowNumber - 1].CopyRow;
                            lastMemberInDesignStateRefRow = copyRefRow;
                            IControlDataKwLayer controlDataKwLayer;
                            int tmpAreaPosInReferencedRowLeft;
                            int tmpAreaPosInReferencedRowRight;
                            CacheNeedleData refNeedleData;
                            HashSet<Key16> replacementColors;
                            int tmpSearchColorPosInReferencedRowLeft, tmpSearchColorPosInReferencedRowRight;
                            bool noCaDataFound, controlDataCacheFilled, needleDataCacheFilled, colorAreaHasAdditionalData;
                            NeedleDataKind[] needDatas;
                            FormFlags[] formFlags;

                            if (tmpPatternFormInfo != null)
                            {
                                // A segment with usable form info clears the flag. The KW break
                                // after the row therefore depends on the form-info checks that ran
                                // last in this CA row.
                                formInfoInvalidated = false;
                                // Reaching the form's maximum pattern row through a colour
                                // reference marks it as worked. The knit-area-only branch uses
                                // that mark to drop references once no shape area of the piece
                                // reaches this CA row.
                                if (!isKnitAreaOnly && copyRefRow.RowId == tmpPatternFormInfo.MaxPatternRow.RowId)
                                {
                                    tmpPatternFormInfo.MaxPatternRowWorked = true;
                                }
                                // A reference row lying past the form's maximum pattern row
                                // invalidates the form info, and the reference is dropped.
                                if (copyRefRow.RowIndex > tmpPatternFormInfo.MaxPatternRow.RowIndex)
                                {
                                    tmpPatternFormInfo.IsValid = false;
                                    formInfoInvalidated = true;
                                    continue;
                                }
                            }

                            // Additional-row references do not count as design-state members for
                            // CalculateRackingData.
                            if (!isAdditionalRow)
                            {
                                rowMembeInDesignStateFound = true;
                            }

                            // In KW mode a reference row tagged for layer L0 is used only for the
                            // front layer. A row tagged L1 is skipped for the front layer in any
                            // mode. Rows without KW layer data are used for every layer.
                            controlDataKwLayer = copyRefRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                            if (IsKw && (controlDataKwLayer != null && (controlDataKwLayer.KnittingLayer == KwLayer.L0 && layer == ExpandCaData.LayerInfo.Rear)))
                            {
                                continue;
                            }
                            else if ((controlDataKwLayer != null && (controlDataKwLayer.KnittingLayer == KwLayer.L1 && layer == ExpandCaData.LayerInfo.Front)))
                            {
                                continue;
                            }

                            // GetKnitAreaPositions gives the left and right borders of the
                            // segment's knit area in the reference row. When it fails, nothing is
                            // recorded for this layer.
                            if (GetKnitAreaPositions(colorSearchSegment, srcRowDataList[refRowNumber - 1].KnitAreaSpansWithPieceNumbers, layer, out tmpAreaPosInReferencedRowLeft, out tmpAreaPosInReferencedRowRight))
                            {
                                // Area index of the segment within its fabric piece, taken from L0
                                // for the front layer and from L1 for the rear layer.
                                int knitAreaIndexInFabricPiece = layer == ExpandCaData.LayerInfo.Front ? colorSearchSegment.CaShapeAreaIndexInFabricPieceL0 : colorSearchSegment.CaShapeAreaIndexInFabricPieceL1;
                                // Knit-area-only references record just the area borders. Colour
                                // positions stay -1 because no colour span is searched.
                                if (isKnitAreaOnly)
                                {
                                    // After the maximum pattern row was worked, the reference is
                                    // kept only if some shape area of the same multi piece and
                                    // form piece has a LastCaRowIndexOfNumber entry whose row
                                    // number is within the source rows and whose CA row index is
                                    // at or after this CA row. For example, an entry (3, 10) keeps
                                    // the reference for CA rows up to 10, provided at least 3
                                    // source rows exist.
                                    if (tmpPatternFormInfo != null && tmpPatternFormInfo.MaxPatternRowWorked == true)
                                    {
                                        List<CaCloneData.CaShapeArea> allCaShapeAreas = (layer == ExpandCaData.LayerInfo.Rear ? caClone.CaShapeAreasByFabricPieceL1 : caClone.CaShapeAreasByFabricPieceL0).SelectMany(area => area.AsReadOnly()).ToList();
                                        CaSegment currentSegment = colorSearchSegment;
                                        IEnumerable<CaCloneData.CaShapeArea> allAreasInPiece = allCaShapeAreas.Where(area => area.CaMultiPieceNumber == currentSegment.CaMultiPieceNumber && area.CaFormPieceNumber == currentSegment.CaFormPieceNumber);
                                        int actCaRowIndex = caRowIndex;
                                        if (!allAreasInPiece.SelectMany(caShapeArea => caShapeArea.LastCaRowIndexOfNumber).Where(valuePair => valuePair.Key <= maxValidRefRowNr && valuePair.Value >= actCaRowIndex).Any())
                                        {
                                            continue;
                                        }
                                    }

                                    ExpandCaData.CaKnitPosItem knitPosItem = new ExpandCaData.CaKnitPosItem
                                    {
                                        SrcRow = copyRefRow,
                                        SrcMultiPieceNumber = colorSearchSegment.CaMultiPieceNumber,
                                        SrcKwPieceNumber = colorSearchSegment.CaFormPieceNumber,
                                        SrcKnitAreaIndexInFabricPiece = knitAreaIndexInFabricPiece,
                                        SrcKnitAreaBorderLeftPos = tmpAreaPosInReferencedRowLeft,
                                        SrcKnitAreaBorderRightPos = tmpAreaPosInReferencedRowRight,
                                        SrcColorFromPos = -1,
                                        SrcColorToPos = -1,
                                        Layer = layer,
                                        CaSegmentUsed = colorSearchSegment,
                                        IsOutsideForm = colorSearchSegment.IsOutsideForm
                                    };
                                    // Added as-is; the actRowKnitOk flag is not touched here.
                                    caFormInfo.CaKnitPosData.Add(knitPosItem);
                                    // Marks the matching destination knit area as used. Areas are
                                    // filtered by the item's piece numbers and then indexed by its
                                    // area index in the fabric piece, with out-of-range indices
                                    // ignored. Front and rear use their own area arrays.
                                    if (layer == ExpandCaData.LayerInfo.Front)
                                    {
                                        List<ExpandCaData.KnitAreaItem> knitAreaItems = caFormInfo.DestKnitAreaDataLayerFront.Where(knitArea => knitArea.TmpPatternMultiPieceNumber == knitPosItem.SrcMultiPieceNumber && knitArea.TmpPatternKwPieceNumber == knitPosItem.SrcKwPieceNumber).ToList();
                                        if (knitPosItem.SrcKnitAreaIndexInFabricPiece < knitAreaItems.Count)
                                            knitAreaItems[knitPosItem.SrcKnitAreaIndexInFabricPiece].IsUsed = true;
                                    }
                                    else
                                    {
                                        List<ExpandCaData.KnitAreaItem> knitAreaItems = caFormInfo.DestKnitAreaDataLayerRear.Where(knitArea => knitArea.TmpPatternMultiPieceNumber == knitPosItem.SrcMultiPieceNumber && knitArea.TmpPatternKwPieceNumber == knitPosItem.SrcKwPieceNumber).ToList();
                                        if (knitPosItem.SrcKnitAreaIndexInFabricPiece < knitAreaItems.Count)
                                            knitAreaItems[knitPosItem.SrcKnitAreaIndexInFabricPiece].IsUsed = true;
                                    }
                                }
                                else
                                {
                                    // Needle data cache of the referenced source row, passed to
                                    // EvaluateCaData for every repetition range.
                                    refNeedleData = caCacheNeedleList[refRowNumber - 1];

                                    // A segment without search colours ends the whole expansion
                                    // with false here, even when other segments or CA rows remain.
                                    if (colorSearchSegment.SearchColors.Count == 0)
                                    {
                                        return false;
                                    }
                                    else if (copyRefRow.RowId != actKnittingRepeatNeedleActionRowIdFront)
                                    {
                                        actKnittingRepeatColorIndexFront = copyRefRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                                        actKnittingRepeatColorIndexFront.TryGetInternalBuffer(out actKnittingRepeatColorIndexFrontBuffer);
                                        copyRefRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out actJackquardBuffer);
                                        copyRefRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out Key16[] _);
                                        copyRefRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out Key16[] _);
                                        actKnittingRepeatNeedleActionRowIdFront = copyRefRow.RowId;
                                    }

                                    // Reset per reference. It becomes true only when the CA has no
                                    // data in the segment's colour columns.
                                    noCaDataFound = false;

                                    // With no jacquard key and placeholder colours defined,
                                    // EvaluateColorsInRow resolves the segment's search colours
                                    // against this reference row between the area borders.
                                    // Otherwise the segment's own search colours are used.
                                    replacementColors = colorSearchSegment.JacKey.Key <= 0 && caClone.PlaceHolderColors.Count != 0 ? EvaluateColorsInRow(copyRefRow.RowId, actKnittingRepeatColorIndexFrontBuffer, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, colorSearchSegment.SearchColors, caClone, colorSearchSegment, layer).ToHashSet() : colorSearchSegment.SearchColors;
                                    // The search runs only if none of the colours was already
                                    // evaluated in this CA row with the same row, pieces, area
                                    // index and jacquard key.
                                    if (!replacementColors.Any(tmpSearchColor => searchColorsEvaluated.ContainsKey(tmpSearchColor) && searchColorsEvaluated[tmpSearchColor].Item1 == refRowNumber && searchColorsEvaluated[tmpSearchColor].Item2 == colorSearchSegment.CaMultiPieceNumber && searchColorsEvaluated[tmpSearchColor].Item3 == colorSearchSegment.CaFormPieceNumber &&
                                                                                 searchColorsEvaluated[tmpSearchColor].Item4 == (layer == ExpandCaData.LayerInfo.Rear ? colorSearchSegment.CaShapeAreaIndexInFabricPieceL1 : colorSearchSegment.CaShapeAreaIndexInFabricPieceL0) && searchColorsEvaluated[tmpSearchColor].Item5.Key == colorSearchSegment.JacKey.Key))
                                    {
                                        // Every resolved colour is re-registered with the current
                                        // combination, and any older entry for that colour is
                                        // replaced.
                                        foreach (Key16 searchColors in replacementColors)
                                        {
                                            if (searchColorsEvaluated.ContainsKey(searchColors))
                                            {
                                                searchColorsEvaluated.Remove(searchColors);
                                            }
                                            searchColorsEvaluated.Add(searchColors, (refRowNumber, colorSearchSegment.CaMultiPieceNumber, colorSearchSegment.CaFormPieceNumber, layer == ExpandCaData.LayerInfo.Rear ? colorSearchSegment.CaShapeAreaIndexInFabricPieceL1 : colorSearchSegment.CaShapeAreaIndexInFabricPieceL0, colorSearchSegment.JacKey));
                                        }

                                        // Yields the leftmost and rightmost positions of the
                                        // colours, or of the jacquard key, within the area. These
                                        // two positions later decide which spans may take the left
                                        // and right border columns.
                                        returnValue = FindFirstAndLastColorPosition(
                                            actKnittingRepeatColorIndexFrontBuffer,
                                            actJackquardBuffer,
                                            tmpAreaPosInReferencedRowLeft,
                                            tmpAreaPosInReferencedRowRight,
                                            colorSearchSegment.JacKey,
                                            replacementColors,
                                            out tmpSearchColorPosInReferencedRowLeft,
                                            out tmpSearchColorPosInReferencedRowRight);

                                        // A miss is stored for this reference column and row, so
                                        // later CA rows and segments with the same reference
                                        // column skip it.
                                        if (returnValue == false)
                                        {
                                            evaluateRowValid[colorSearchSegment.CaReferenceColumn][refRowNumber] = false;
                                        }
                                        else
                                        {
                                            evaluateRowValid[colorSearchSegment.CaReferenceColumn][refRowNumber] = true;
                                            // IsDataInArea reports whether the CA has any data in
                                            // the segment's colour columns on this row, and
                                            // whether extra data is present there. Extra data on a
                                            // segment with IsJacAndStitchLengthUseFromKe set flags
                                            // the row for rowIndicesJacMlFound.
                                            if (caClone.IsDataInArea(CaAttribs.AnyData, colorSearchSegment.CaColorColumns.Start, colorSearchSegment.CaColorColumns.Count, caRowIndex, out colorAreaHasAdditionalData))
                                            {
                                                if (colorAreaHasAdditionalData && colorSearchSegment.IsJacAndStitchLengthUseFromKe == true)
                                                {
                                                    needFromKn = true;
                                                }
                                            }
                                            else
                                            {
                                                // Without CA data in the colour columns, an
                                                // additional-row reference is dropped. A normal
                                                // reference is still kept, but noCaDataFound makes
                                                // the range loops only widen the used positions and
                                                // skip EvaluateCaData.
                                                if (isAdditionalRow)
                                                {
                                                    continue;
                                                }
                                                noCaDataFound = true;
                                            }

                                            // Both destination caches are filled at most once per
                                            // reference, before its first span, and the later
                                            // spans of the same reference reuse them.
                                            controlDataCacheFilled = false;
                                            needleDataCacheFilled = false;
                                            // Only the SourceRow needle data kind is copied into
                                            // the destination needle cache.
                                            needDatas = new NeedleDataKind[] { /* other version: NeedleDataKind.SourceRowRear, */ NeedleDataKind.SourceRow };
                                            // Form flags of the reference row, used for the span
                                            // search, EvaluateCaData and SuppressBinding.
                                            copyRefRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out formFlags);
                                            // FindSpansInPattern returns the column spans of the
                                            // reference row, between the area borders, that carry
                                            // the jacquard key or one of the colours; it is also
                                            // given the form flags and IsOutsideForm. Each span
                                            // becomes its own knit position item.
                                            foreach (PhxSpan<int> foundColumn in FindSpansInPattern(colorSearchSegment.JacKey, replacementColors, actJackquardBuffer, actKnittingRepeatColorIndexFrontBuffer, formFlags, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, colorSearchSegment.IsOutsideForm))
                                            {
                                                int searchColorLeftPos, searchColorRightPos;
                                                int sumSliceFoundL, sumSliceFoundR;
                                                Key16 datastMinColorToLeft, datastMaxColorToLeft;
                                                bool suppressBindingLeft, suppressBindingRight;
                                                int borderCntLeft, borderCntRight;
                                                int f, t;
                                                CaSegment.ColorColumnRange tmpCaColumnBest;
                                                int f1, f2, f3, t1, t2, t3;
                                                ControlDataKind[] useControlData;
                                                ExpandCaData.CaKnitPosItem knitPosItem2;

                                                if (controlDataCacheFilled == false)
                                                {
                                                    // For an additional row, only the carriage direction
                                                    // and CA control data are taken from the reference
                                                    // row. A normal reference takes all the control data
                                                    // it uses.
                                                    useControlData = isAdditionalRow ?
                                                                     copyRefRow.UsedControlData.Where(cdk => false /* other version: cdk == ControlDataKind.NeedleAction */ || false /* other version: cdk == ControlDataKind.NeedleRuleFront */ || false /* other version: cdk == ControlDataKind.NeedleRuleRear */ || cdk == ControlDataKind.CarriageDirection || cdk == ControlDataKind.CA || false /* other version: cdk == ControlDataKind.EChannelCr */ || false /* other version: cdk == ControlDataKind.EChannelKd */).ToArray() :
                                                                     copyRefRow.UsedControlData.ToArray();

                                                    // The original row must be set before FillCacheData,
                                                    // which fills the cache from the row stored here.
                                                    CacheDestRowData.ControlDataCache.OriginalRow = copyRefRow;
                                                    CacheDestRowData.ControlDataCache.FillCacheData(useControlData);

                                                    controlDataCacheFilled = true;
                                                }

                                                // Fills only the SourceRow kind from position 0 of
                                                // the reference row.
                                                if (needleDataCacheFilled == false)
                                                {
                                                    CacheDestRowData.NeedleDataCache.OriginalRow = copyRefRow;
                                                    CacheDestRowData.NeedleDataCache.FillCacheData(needDatas, 0, true);

                                                    needleDataCacheFilled = true;
                                                }

                                                // Source columns of the span, inclusive: a span with
                                                // Start 20 and Count 20 covers columns 20 to 39.
                                                knitPosItem2 = new ExpandCaData.CaKnitPosItem
                                                {
                                                    SrcRow = copyRefRow,
                                                    SrcMultiPieceNumber = colorSearchSegment.CaMultiPieceNumber,
                                                    SrcKwPieceNumber = colorSearchSegment.CaFormPieceNumber,
                                                    SrcKnitAreaIndexInFabricPiece = knitAreaIndexInFabricPiece,
                                                    SrcKnitAreaBorderLeftPos = tmpAreaPosInReferencedRowLeft,
                                                    SrcKnitAreaBorderRightPos = tmpAreaPosInReferencedRowRight,
                                                    SrcColorFromPos = foundColumn.Start,
                                                    SrcColorToPos = foundColumn.Start + foundColumn.Count - 1,
                                                    Layer = layer,
                                                    CaSegmentUsed = colorSearchSegment,
                                                    IsOutsideForm = colorSearchSegment.IsOutsideForm
                                                };
                                                // Min/max sentinels. If sumSliceFoundL/R still hold
                                                // int.MaxValue/int.MinValue at the end, no knit data
                                                // was found and the binding step is skipped.
                                                // searchColorLeftPos/RightPos end up as
                                                // SrcUsedMinPos/MaxPos, and sumSliceFoundL/R as
                                                // SrcUsedMinPosWithKnitData/MaxPosWithKnitData.
                                                sumSliceFoundL = int.MaxValue;
                                                sumSliceFoundR = int.MinValue;
                                                searchColorLeftPos = int.MaxValue;
                                                searchColorRightPos = int.MinValue;
                                                // For colour segments these hold the colours at the
                                                // span's first and last columns; a border found
                                                // later may replace them. They select which left and
                                                // right additional column range matches.
                                                // Jacquard-keyed segments use key 0, which makes the
                                                // first range be taken.
                                                datastMinColorToLeft = colorSearchSegment.JacKey.Key > 0 ? (Key16)0 : actKnittingRepeatColorIndexFront[knitPosItem2.SrcColorFromPos];
                                                datastMaxColorToLeft = colorSearchSegment.JacKey.Key > 0 ? (Key16)0 : actKnittingRepeatColorIndexFront[knitPosItem2.SrcColorToPos];
                                                suppressBindingLeft = false;
                                                suppressBindingRight = false;

                                                // Multi repetition ranges cover the inside of the
                                                // span, after the columns taken by the simple left
                                                // and right repetition of the range's colour. For
                                                // example, span 20 to 39 with 4 left and 4 right
                                                // columns gives f 24 and t 35.
                                                foreach (CaSegment.ColorColumnRange rangeLeft in colorSearchSegment.CaMultiRepetitionColumns)
                                                {
                                                    if (rangeLeft.CaColumnCnt > 0)
                                                    {
                                                        // Ranges marked ElasticFlatKnitting or FlatKnitting
                                                        // are passed to EvaluateCaData with caDataGood
                                                        // false.
                                                        bool caDataGood = rangeLeft.CaRepetitionSymbol != SymbolId.ElasticFlatKnitting && rangeLeft.CaRepetitionSymbol != SymbolId.FlatKnitting;
                                                        // Any non-empty repetition range makes the row
                                                        // accepted, even if EvaluateCaData finds nothing.
                                                        actRowKnitOk = true;
                                                        f = knitPosItem2.SrcColorFromPos + colorSearchSegment.GetCntColorColumns(rangeLeft.SingleSearchColor, CaSegment.ColorColumnKind.SimpleRepetitionLeft, 0, null);
                                                        t = knitPosItem2.SrcColorToPos - colorSearchSegment.GetCntColorColumns(rangeLeft.SingleSearchColor, CaSegment.ColorColumnKind.SimpleRepetitionRight, 0, null);
                                                        // Without CA data, the range only widens the used
                                                        // positions and no CA data is applied.
                                                        if (noCaDataFound)
                                                        {
                                                            searchColorLeftPos = Math.Min(searchColorLeftPos, f);
                                                            searchColorRightPos = Math.Max(searchColorRightPos, t);
                                                        }
                                                        else
                                                        {
                                                            Key16 searchColor = rangeLeft.SingleSearchColor;
                                                            // With placeholder colours, the range colour is
                                                            // resolved against the reference row. If several
                                                            // colours result, only the first is used.
                                                            if (caClone.PlaceHolderColors.Count != 0)
                                                                searchColor = EvaluateColorsInRow(copyRefRow.RowId, actKnittingRepeatColorIndexFrontBuffer, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, new HashSet<Key16> { rangeLeft.SingleSearchColor }, caClone, colorSearchSegment, layer).FirstOrDefault();

                                                            // EvaluateCaData receives the source range f..t and
                                                            // the CA column range start..start+count-1. It
                                                            // updates the four position bounds and
                                                            // useElectronicShanksFound through its ref
                                                            // parameters. A true useElectronicShanksFound later
                                                            // puts the row into rowIndicesProtectedMlFound.
                                                            EvaluateCaData(conditionalNeeldeDataCache, currentRepCache, refNeedleData, CacheDestRowData, caDataGood, isAdditionalRow, isKnitRow, colorSearchSegment.JacKey.Key > 0, colorSearchSegment.IsOutsideForm, f, t, rangeLeft.CaColumnStart, rangeLeft.CaColumnStart + rangeLeft.CaColumnCnt - 1, rangeLeft.CaRepetitionSymbol, searchColor, ref searchColorLeftPos, ref searchColorRightPos, ref sumSliceFoundL, ref sumSliceFoundR, knitPosItem2.OutsideFormPositions, knitPosItem2.SrcKnitAreaBorderLeftPos, knitPosItem2.SrcKnitAreaBorderRightPos, caClone, colorSearchSegment, layer, formFlags, ref useElectronicShanksFound);
                                                        }
                                                    }
                                                }

                                                // Simple left repetition takes the first s columns
                                                // of the span, clipped to the span.
                                                foreach (CaSegment.ColorColumnRange rangeLeft in colorSearchSegment.CaSimpleRepetitionColumnsLeft)
                                                {
                                                    if (rangeLeft.CaColumnCnt > 0)
                                                    {
                                                        Key16 searchColor = rangeLeft.SingleSearchColor;
                                                        if (caClone.PlaceHolderColors.Count != 0)
                                                            searchColor = EvaluateColorsInRow(copyRefRow.RowId, actKnittingRepeatColorIndexFrontBuffer, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, new HashSet<Key16> { rangeLeft.SingleSearchColor }, caClone, colorSearchSegment, layer).FirstOrDefault();

                                                        actRowKnitOk = true;
                                                        // s counts the simple-left columns for this colour.
                                                        // The same count also offsets the conditional lookup
                                                        // below.
                                                        int s = colorSearchSegment.GetCntColorColumns(rangeLeft.SingleSearchColor, CaSegment.ColorColumnKind.SimpleRepetitionLeft, 0, null);
                                                        f = knitPosItem2.SrcColorFromPos;
                                                        // From 20 with s 4 gives 20 to 23; a span 20 to 22
                                                        // with s 4 gives 20 to 22.
                                                        t = Math.Min(knitPosItem2.SrcColorToPos, knitPosItem2.SrcColorFromPos + s - 1);
                                                        if (noCaDataFound)
                                                        {
                                                            searchColorLeftPos = Math.Min(searchColorLeftPos, f);
                                                            searchColorRightPos = Math.Max(searchColorRightPos, t);
                                                        }
                                                        if (noCaDataFound == false)
                                                        {
                                                            f1 = rangeLeft.CaColumnStart;
                                                            t1 = rangeLeft.CaColumnCnt;
                                                            // With conditional data, the CA range is narrowed to
                                                            // the first contiguous run of columns whose
                                                            // conditional value equals ucv. Symbols 2701 to 2799
                                                            // map to 1 to 99 by subtracting 2700, and all others
                                                            // map to 0. For example, range 50 to 55 mapping to
                                                            // 0,3,3,5,3,0 with ucv 3 gives f1 51 and t1 2.
                                                            if (conditionalNeeldeDataCache != null)
                                                            {
                                                                // ucv is read at the first source column after the
                                                                // left part (from + s), e.g. 24 for from 20 and s 4.
                                                                ushort ucv = CacheDestRowData.MetaData.CaConditionalData[knitPosItem2.SrcColorFromPos + s];
                                                                bool foundGroup = false;
                                                                for (int a = rangeLeft.CaColumnStart; a < rangeLeft.CaColumnStart + rangeLeft.CaColumnCnt; a++)
                                                                {
                                                                    ushort ucv2 = 0;
                                                                    if ((ushort)conditionalNeeldeDataCache.SymbolIdCache[a] >= 2700 + 1 && (ushort)conditionalNeeldeDataCache.SymbolIdCache[a] <= 2700 + 99)
                                                                    {
                                                                        ucv2 = (ushort)((ushort)conditionalNeeldeDataCache.SymbolIdCache[a] - 2700);
                                                                    }
                                                                    if (ucv == ucv2)
                                                                    {
                                                                        if (!foundGroup)
                                                                        {
                                                                            f1 = a;
                                                                            t1 = 0;
                                                                        }
                                                                        t1++;
                                                                        foundGroup = true;
                                                                    }
                                                                    else if (foundGroup)
                                                                    {
                                                                        // Only the first run counts. The scan stops at the
                                                                        // first mismatch after a match, so in the example
                                                                        // the later 3 at column 54 is not joined.
                                                                        break;
                                                                    }
                                                                }
                                                                // No matching column gives t1 0, so EvaluateCaData
                                                                // is skipped for this range.
                                                                if (!foundGroup)
                                                                {
                                                                    t1 = 0;
                                                                }
                                                            }
                                                            if (t1 > 0)
                                                            {
                                                                // Simple-left ranges pass true where the multi
                                                                // repetition step passes caDataGood.
                                                                EvaluateCaData(conditionalNeeldeDataCache, currentRepCache, refNeedleData, CacheDestRowData, true, isAdditionalRow, isKnitRow, colorSearchSegment.JacKey.Key > 0, colorSearchSegment.IsOutsideForm, f, t, f1, f1 + t1 - 1, rangeLeft.CaRepetitionSymbol, searchColor, ref searchColorLeftPos, ref searchColorRightPos, ref sumSliceFoundL, ref sumSliceFoundR, knitPosItem2.OutsideFormPositions, knitPosItem2.SrcKnitAreaBorderLeftPos, knitPosItem2.SrcKnitAreaBorderRightPos, caClone, colorSearchSegment, layer, formFlags, ref useElectronicShanksFound);
                                                            }
                                                        }
                                                    }
                                                }

                                                // Simple right repetition takes the last s2 columns
                                                // of the span, but never starts inside the left
                                                // part.
                                                foreach (CaSegment.ColorColumnRange rangeLeft in colorSearchSegment.CaSimpleRepetitionColumnsRight)
                                                {
                                                    if (rangeLeft.CaColumnCnt > 0)
                                                    {
                                                        actRowKnitOk = true;
                                                        int s1 = colorSearchSegment.GetCntColorColumns(rangeLeft.SingleSearchColor, CaSegment.ColorColumnKind.SimpleRepetitionLeft, 0, null);
                                                        int s2 = colorSearchSegment.GetCntColorColumns(rangeLeft.SingleSearchColor, CaSegment.ColorColumnKind.SimpleRepetitionRight, 0, null);
                                                        // f is the larger of the end of the left part and
                                                        // the start of the last s2 columns. For example,
                                                        // span 20 to 39 with s1 4 and s2 4 gives 36 to 39,
                                                        // while a short span 20 to 25 gives 24 to 25.
                                                        f = Math.Max(knitPosItem2.SrcColorFromPos + s1, knitPosItem2.SrcColorToPos - s2 + 1);
                                                        t = knitPosItem2.SrcColorToPos;
                                                        if (noCaDataFound == true)
                                                        {
                                                            searchColorLeftPos = Math.Min(searchColorLeftPos, f);
                                                            searchColorRightPos = Math.Max(searchColorRightPos, t);
                                                        }
                                                        else
                                                        {
                                                            Key16 searchColor = rangeLeft.SingleSearchColor;
                                                            if (caClone.PlaceHolderColors.Count != 0)
                                                                searchColor = EvaluateColorsInRow(copyRefRow.RowId, actKnittingRepeatColorIndexFrontBuffer, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, new HashSet<Key16> { rangeLeft.SingleSearchColor }, caClone, colorSearchSegment, layer).FirstOrDefault();

                                                            f1 = rangeLeft.CaColumnStart;
                                                            t1 = rangeLeft.CaColumnCnt;
                                                            if (conditionalNeeldeDataCache != null)
                                                            {
                                                                // ucv is read at the last source column before the
                                                                // right part (to - s2), e.g. 35 for span end 39 and
                                                                // s2 4. The group narrowing that follows matches the
                                                                // left side.
                                                                ushort ucv = CacheDestRowData.MetaData.CaConditionalData[knitPosItem2.SrcColorToPos - s2];
                                                                bool foundGroup = false;
                                                                for (int a = rangeLeft.CaColumnStart; a < rangeLeft.CaColumnStart + rangeLeft.CaColumnCnt; a++)
                                                                {
                                                                    ushort ucv2 = 0;
                                                                    if ((ushort)conditionalNeeldeDataCache.SymbolIdCache[a] >= 2700 + 1 && (ushort)conditionalNeeldeDataCache.SymbolIdCache[a] <= 2700 + 99)
                                                                    {
                                                                        ucv2 = (ushort)((ushort)conditionalNeeldeDataCache.SymbolIdCache[a] - 2700);
                                                                    }
                                                                    if (ucv == ucv2)
                                                                    {
                                                                        if (!foundGroup)
                                                                        {
                                                                            f1 = a;
                                                                            t1 = 0;
                                                                        }
                                                                        t1++;
                                                                        foundGroup = true;
                                                                    }
                                                                    else if (foundGroup)
                                                                    {
                                                                        break;
                                                                    }
                                                                }
                                                                if (!foundGroup)
                                                                {
                                                                    t1 = 0;
                                                                }
                                                            }
                                                            if (t1 > 0)
                                                            {
                                                                // Simple-right ranges pass false where the other
                                                                // steps pass caDataGood or true.
                                                                EvaluateCaData(conditionalNeeldeDataCache, currentRepCache, refNeedleData, CacheDestRowData, false, isAdditionalRow, isKnitRow, colorSearchSegment.JacKey.Key > 0, colorSearchSegment.IsOutsideForm, f, t, f1, f1 + t1 - 1, rangeLeft.CaRepetitionSymbol, searchColor, ref searchColorLeftPos, ref searchColorRightPos, ref sumSliceFoundL, ref sumSliceFoundR, knitPosItem2.OutsideFormPositions, knitPosItem2.SrcKnitAreaBorderLeftPos, knitPosItem2.SrcKnitAreaBorderRightPos, caClone, colorSearchSegment, layer, formFlags, ref useElectronicShanksFound);
                                                            }
                                                        }
                                                    }
                                                }

                                                // Stay 0 unless a border is found. The additional
                                                // column positions are shifted outward by these
                                                // counts.
                                                borderCntLeft = 0;
                                                borderCntRight = 0;
                                                // Left border columns apply only to the span that
                                                // starts at the leftmost colour position of the
                                                // area.
                                                if (colorSearchSegment.CaBorderColumnsLeft.Count != 0 && knitPosItem2.SrcColorFromPos == tmpSearchColorPosInReferencedRowLeft)
                                                {
                                                    int borderStart = colorSearchSegment.CaBorderColumnsLeft.First().CaColumnStart;
                                                    int borderCnt = colorSearchSegment.CaBorderColumnsLeft.Select(c => c.CaColumnCnt).Sum();

                                                    // The border is searched only when the CA has data
                                                    // in the whole left border column block of this row;
                                                    // the block runs from the first border range's start
                                                    // and spans the sum of their counts.
                                                    if (caClone.IsDataInArea(CaAttribs.AnyData, borderStart, borderCnt, caRowIndex, out _))
                                                    {
                                                        // The carriage direction comes from entry 3 of the
                                                        // CA row's control data. Left-to-right searches
                                                        // earlier knit rows of State for the left border,
                                                        // nearest first; right-to-left searches later knit
                                                        // rows in row order.
                                                        IControlDataCarriageDirectionRw carriageDir1 = (IControlDataCarriageDirectionRw)caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[3];
                                                        if (carriageDir1.CarriageDirectionInstruction == CarriageDirection.LeftToRight)
                                                        {
                                                            // Position of the referenced source row in State.
                                                            // The neighbouring rows are picked relative to it.
                                                            int currentRowIndex = State.GetRowByUid(copyRefRow.RowId).RowIndex;
                                                            foreach (IRowData actKnitRow in State.Rows.AsEnumerable().Reverse().Where(row => row.RowIndex < currentRowIndex && row.IsKnitRow))
                                                            {
                                                                IRowData tmpActKnitRow;

                                                                // Auto CA rows are copied themselves. Other rows are
                                                                // copied from the row stored in their OriginalRow
                                                                // metadata, and rows without that metadata are
                                                                // passed over. The copy goes into a row made by
                                                                // CreateUnattachedRow.
                                                                if (((IControlDataCA)actKnitRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA)).IsAuto)
                                                                {
                                                                    tmpActKnitRow = State.CreateUnattachedRow(false);
                                                                    actKnitRow.CopyTo(tmpActKnitRow, true);
                                                                }
                                                                else
                                                                {
                                                                    CustomMetaDataItem rowMetaData = actKnitRow.MetaData.GetCustomMetaData("OriginalRow");
                                                                    if (rowMetaData == null)
                                                                    {
                                                                        continue;
                                                                    }

                                                                    tmpActKnitRow = State.CreateUnattachedRow(false);
                                                                    ((IRowData)rowMetaData.Value).CopyTo(tmpActKnitRow, true);
                                                                }

                                                                INeedleDataColorIndex tmpColorIndex = tmpActKnitRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
                                                                INeedleDataJacquardKey tmpJacKey = tmpActKnitRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                                                                int foundSearchPos = -1;

                                                                // Finds the first range of the jacquard key, or of
                                                                // any search colour, that overlaps the span. Its
                                                                // start is where that key or colour begins in the
                                                                // neighbouring row.
                                                                if (colorSearchSegment.JacKey.Key > 0)
                                                                {
                                                                    var parent = tmpJacKey.GetRanges().FirstOrDefault(tmpRange => tmpRange.Value.Key == colorSearchSegment.JacKey.Key && tmpRange.Span.Start <= knitPosItem2.SrcColorToPos && tmpRange.Span.Start + tmpRange.Span.Count - 1 >= knitPosItem2.SrcColorFromPos);
                                                                    if (parent != null)
                                                                    {
                                                                        foundSearchPos = parent.Span.Start;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Placeholder colours are resolved against the
                                                                    // referenced row, not the neighbouring row, before
                                                                    // matching.
                                                                    HashSet<Key16> borderSearchColors = caClone.PlaceHolderColors.Count == 0 ? colorSearchSegment.SearchColors : EvaluateColorsInRow(copyRefRow.RowId, actKnittingRepeatColorIndexFrontBuffer, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, colorSearchSegment.SearchColors, caClone, colorSearchSegment, layer);

                                                                    var parent = tmpColorIndex.GetRanges().FirstOrDefault(tmpRange => borderSearchColors.Any(color => color.Key == tmpRange.Value.Key) && tmpRange.Span.Start <= knitPosItem2.SrcColorToPos && tmpRange.Span.Start + tmpRange.Span.Count - 1 >= knitPosItem2.SrcColorFromPos);
                                                                    if (parent != null)
                                                                    {
                                                                        foundSearchPos = parent.Span.Start;
                                                                    }
                                                                }

                                                                // Only the first usable neighbouring row is
                                                                // examined. If it has no overlapping range, or its
                                                                // range starts at or right of the span, the search
                                                                // ends without a border.
                                                                if (foundSearchPos == -1)
                                                                {
                                                                    break;
                                                                }

                                                                if (foundSearchPos >= knitPosItem2.SrcColorFromPos)
                                                                {
                                                                    break;
                                                                }

                                                                // The border covers the neighbouring row's columns
                                                                // from the range start up to just before the span.
                                                                // For example, span start 20 and range start 16 give
                                                                // border columns 16 to 19 and borderCntLeft 4.
                                                                actRowKnitOk = true;
                                                                knitPosItem2 = knitPosItem2 ?? new ExpandCaData.CaKnitPosItem();
                                                                if (knitPosItem2.CaAdditionalDataLeft == null)
                                                                {
                                                                    knitPosItem2.CaAdditionalDataLeft = new ExpandCaData.CaAdditionalDataItem { PatternPos = knitPosItem2.SrcColorFromPos - 1, IsLeftToRight = false, IsAdditionalRow = isAdditionalRow };
                                                                }

                                                                knitPosItem2.CaSegmentUsed = colorSearchSegment;
                                                                knitPosItem2.CaAdditionalDataLeft.CaBorderColumns = colorSearchSegment.CaBorderColumnsLeft;
                                                                knitPosItem2.CaAdditionalDataLeft.SrcBorderRow = tmpActKnitRow;
                                                                knitPosItem2.CaAdditionalDataLeft.SrcBorderFromPos = foundSearchPos;
                                                                knitPosItem2.CaAdditionalDataLeft.SrcBorderToPos = knitPosItem2.SrcColorFromPos - 1;
                                                                borderCntLeft = knitPosItem2.CaAdditionalDataLeft.SrcBorderToPos - knitPosItem2.CaAdditionalDataLeft.SrcBorderFromPos + 1;

                                                                if (colorSearchSegment.JacKey.Key > 0)
                                                                {
                                                                    break;
                                                                }

                                                                // For colour segments, the colour at the border's
                                                                // first column replaces datastMinColorToLeft, so the
                                                                // left additional columns are matched against the
                                                                // colour further out.
                                                                datastMinColorToLeft = tmpColorIndex[knitPosItem2.CaAdditionalDataLeft.SrcBorderFromPos];
                                                                break;
                                                            }
                                                        }
                                                        else if (carriageDir1.CarriageDirectionInstruction == CarriageDirection.RightToLeft)
                                                        {
                                                            // Same matching as the left-to-right branch; only
                                                            // the search order differs: later knit rows, in
                                                            // ascending order.
                                                            int currentRowIndex = State.GetRowByUid(copyRefRow.RowId).RowIndex;
                                                            foreach (IRowData actKnitRow in State.Rows.Where(row => row.RowIndex > currentRowIndex && row.IsKnitRow))
                                                            {
                                                                IRowData tmpActKnitRow;

                                                                if (((IControlDataCA)actKnitRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA)).IsAuto)
                                                                {
                                                                    tmpActKnitRow = State.CreateUnattachedRow(false);
                                                                    actKnitRow.CopyTo(tmpActKnitRow, true);
                                                                }
                                                                else
                                                                {
                                                                    CustomMetaDataItem rowMetaData = actKnitRow.MetaData.GetCustomMetaData("OriginalRow");
                                                                    if (rowMetaData == null)
                                                                    {
                                                                        continue;
                                                                    }

                                                                    tmpActKnitRow = State.CreateUnattachedRow(false);
                                                                    ((IRowData)rowMetaData.Value).CopyTo(tmpActKnitRow, true);
                                                                }

                                                                INeedleDataColorIndex tmpColorIndex = tmpActKnitRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
                                                                INeedleDataJacquardKey tmpJacKey = tmpActKnitRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                                                                int foundSearchPos = -1;

                                                                if (colorSearchSegment.JacKey.Key > 0)
                                                                {
                                                                    var parent = tmpJacKey.GetRanges().FirstOrDefault(tmpRange => tmpRange.Value.Key == colorSearchSegment.JacKey.Key && tmpRange.Span.Start <= knitPosItem2.SrcColorToPos && tmpRange.Span.Start + tmpRange.Span.Count - 1 >= knitPosItem2.SrcColorFromPos);
                                                                    if (parent != null)
                                                                    {
                                                                        foundSearchPos = parent.Span.Start;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    HashSet<Key16> borderSearchColors = caClone.PlaceHolderColors.Count == 0 ? colorSearchSegment.SearchColors : EvaluateColorsInRow(copyRefRow.RowId, actKnittingRepeatColorIndexFrontBuffer, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, colorSearchSegment.SearchColors, caClone, colorSearchSegment, layer);

                                                                    var parent = tmpColorIndex.GetRanges().FirstOrDefault(tmpRange => borderSearchColors.Any(color => color.Key == tmpRange.Value.Key) && tmpRange.Span.Start <= knitPosItem2.SrcColorToPos && tmpRange.Span.Start + tmpRange.Span.Count - 1 >= knitPosItem2.SrcColorFromPos);
                                                                    if (parent != null)
                                                                    {
                                                                        foundSearchPos = parent.Span.Start;
                                                                    }
                                                                }

                                                                if (foundSearchPos == -1)
                                                                {
                                                                    break;
                                                                }

                                                                if (foundSearchPos >= knitPosItem2.SrcColorFromPos)
                                                                {
                                                                    break;
                                                                }

                                                                actRowKnitOk = true;
                                                                knitPosItem2 = knitPosItem2 ?? new ExpandCaData.CaKnitPosItem();
                                                                if (knitPosItem2.CaAdditionalDataLeft == null)
                                                                {
                                                                    knitPosItem2.CaAdditionalDataLeft = new ExpandCaData.CaAdditionalDataItem { PatternPos = knitPosItem2.SrcColorFromPos - 1, IsLeftToRight = false, IsAdditionalRow = isAdditionalRow };
                                                                }

                                                                knitPosItem2.CaSegmentUsed = colorSearchSegment;
                                                                knitPosItem2.CaAdditionalDataLeft.CaBorderColumns = colorSearchSegment.CaBorderColumnsLeft;
                                                                knitPosItem2.CaAdditionalDataLeft.SrcBorderRow = tmpActKnitRow;
                                                                knitPosItem2.CaAdditionalDataLeft.SrcBorderFromPos = foundSearchPos;
                                                                knitPosItem2.CaAdditionalDataLeft.SrcBorderToPos = knitPosItem2.SrcColorFromPos - 1;
                                                                borderCntLeft = knitPosItem2.CaAdditionalDataLeft.SrcBorderToPos - knitPosItem2.CaAdditionalDataLeft.SrcBorderFromPos + 1;

                                                                if (colorSearchSegment.JacKey.Key > 0)
                                                                {
                                                                    break;
                                                                }

                                                                datastMinColorToLeft = tmpColorIndex[knitPosItem2.CaAdditionalDataLeft.SrcBorderFromPos];
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                                // Merges the knit-data bounds into the used-position
                                                // bounds before the additional columns widen them
                                                // further.
                                                searchColorLeftPos = Math.Min(searchColorLeftPos, sumSliceFoundL);
                                                searchColorRightPos = Math.Max(searchColorRightPos, sumSliceFoundR);

                                                // Left additional columns: with key 0 the first
                                                // range is taken, otherwise the first range whose
                                                // resolved colour equals datastMinColorToLeft. No
                                                // match leaves t2 at 0, and the whole left step is
                                                // skipped.
                                                tmpCaColumnBest = null;
                                                f2 = -1;
                                                t2 = 0;
                                                if (colorSearchSegment.CaAdditionalColumnsLeft.Count != 0)
                                                {
                                                    if (datastMinColorToLeft.Key == 0)
                                                    {
                                                        tmpCaColumnBest = colorSearchSegment.CaAdditionalColumnsLeft.FirstOrDefault();
                                                    }
                                                    else
                                                    {
                                                        foreach (CaSegment.ColorColumnRange range in colorSearchSegment.CaAdditionalColumnsLeft)
                                                        {
                                                            Key16 sr2 = range.SingleSearchColor;
                                                            if (caClone.PlaceHolderColors.Count != 0)
                                                                sr2 = EvaluateColorsInRow(copyRefRow.RowId, actKnittingRepeatColorIndexFrontBuffer, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, new HashSet<Key16> { range.SingleSearchColor }, caClone, colorSearchSegment, layer).FirstOrDefault();

                                                            if (sr2.Key == datastMinColorToLeft.Key)
                                                            {
                                                                tmpCaColumnBest = range;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if (tmpCaColumnBest != null)
                                                    {
                                                        f2 = tmpCaColumnBest.CaColumnStart;
                                                        t2 = tmpCaColumnBest.CaColumnCnt;
                                                        // The group narrowing works as for simple
                                                        // repetition, with ucv read at the span's first
                                                        // column.
                                                        if (conditionalNeeldeDataCache != null)
                                                        {
                                                            ushort ucv = CacheDestRowData.MetaData.CaConditionalData[knitPosItem2.SrcColorFromPos];
                                                            bool foundGroup = false;
                                                            for (int a = tmpCaColumnBest.CaColumnStart; a < tmpCaColumnBest.CaColumnStart + tmpCaColumnBest.CaColumnCnt; a++)
                                                            {
                                                                ushort ucv2 = 0;
                                                                if ((ushort)conditionalNeeldeDataCache.SymbolIdCache[a] >= 2700 + 1 && (ushort)conditionalNeeldeDataCache.SymbolIdCache[a] <= 2700 + 99)
                                                                {
                                                                    ucv2 = (ushort)((ushort)conditionalNeeldeDataCache.SymbolIdCache[a] - 2700);
                                                                }
                                                                if (ucv == ucv2)
                                                                {
                                                                    if (!foundGroup)
                                                                    {
                                                                        f2 = a;
                                                                        t2 = 0;
                                                                    }
                                                                    t2++;
                                                                    foundGroup = true;
                                                                }
                                                                else if (foundGroup)
                                                                {
                                                                    break;
                                                                }
                                                            }
                                                            if (!foundGroup)
                                                            {
                                                                t2 = 0;
                                                            }
                                                        }
                                                    }
                                                }
                                                // Scans the chosen CA columns from the left. For
                                                // non-shape borders, a column where front and rear
                                                // both stitch with no symbol is dropped from the
                                                // left; f2++ and t2-- keep f2 + t2 fixed. A column
                                                // where both tuck is passed over. The first other
                                                // column stops the scan and sets searchPos2 to the
                                                // number of columns from it to the range end.
                                                if (t2 > 0)
                                                {
                                                    int searchPos2 = 0;
                                                    // These four symbols make the range a shape border.
                                                    // Shape borders keep their plain stitch columns and
                                                    // may reach past column 0.
                                                    bool isElectronicShanksLeft = tmpCaColumnBest.CaRepetitionSymbol == SymbolId.ElectronicShanksBorder;
                                                    bool isShapeBorderLeft = isElectronicShanksLeft || tmpCaColumnBest.CaRepetitionSymbol == SymbolId.FlatKnitStitchLength || tmpCaColumnBest.CaRepetitionSymbol == SymbolId.SlantingRibElbow || tmpCaColumnBest.CaRepetitionSymbol == SymbolId.RibElbow;
                                                    // For example, range 60 to 65 with 60 and 61 plain
                                                    // stitch and 62 another action gives f2 62, t2 4 and
                                                    // searchPos2 4 for a non-shape border.
                                                    for (int a = f2; a < f2 + t2; a++)
                                                    {
                                                        if (currentRepCache.NaFrontCache[a] == NeedleActionId.Not || currentRepCache.NaFrontCache[a] != NeedleActionId.Stitch || currentRepCache.NaRearCache[a] != NeedleActionId.Stitch || (ushort)currentRepCache.SymbolIdCache[a] != 0)
                                                        {
                                                            if (currentRepCache.NaFrontCache[a] != NeedleActionId.Tuck || currentRepCache.NaRearCache[a] != NeedleActionId.Tuck)
                                                            {
                                                                searchPos2 = f2 + t2 - a;
                                                                break;
                                                            }
                                                        }
                                                        if (currentRepCache.NaFrontCache[a] == NeedleActionId.Stitch && currentRepCache.NaRearCache[a] == NeedleActionId.Stitch)
                                                        {
                                                            if (!isShapeBorderLeft)
                                                            {
                                                                t2--;
                                                                f2++;
                                                            }
                                                        }
                                                    }

                                                    // A shape border that would start left of column 0
                                                    // requests extra columns on the left. For example,
                                                    // from 3 with no border and t2 5 gives -2, so
                                                    // TmpInsertColumnCntLeft becomes at least 2.
                                                    if (isShapeBorderLeft && (knitPosItem2.SrcColorFromPos - borderCntLeft - t2 < 0))
                                                    {
                                                        TmpInsertColumnCntLeft = Math.Max(TmpInsertColumnCntLeft, Math.Abs(knitPosItem2.SrcColorFromPos - borderCntLeft - t2));
                                                    }

                                                    // Entered only when something remains. A non-shape
                                                    // range trimmed to zero columns adds nothing.
                                                    if (isShapeBorderLeft || t2 > 0)
                                                    {
                                                        actRowKnitOk = true;
                                                        // Uses the untrimmed column count of the chosen
                                                        // range.
                                                        knitPosItem2.AddShapeBorderPosLeftCnt = isShapeBorderLeft ? tmpCaColumnBest.CaColumnCnt : 0;
                                                        // leftPos3 is the first source column the additional
                                                        // columns would occupy, left of any border. For
                                                        // example, from 20 with border 4 and t2 3 gives 13.
                                                        int searchColorleftPos3 = Math.Min(searchColorLeftPos, knitPosItem2.SrcColorFromPos - borderCntLeft - t2);
                                                        // The knit-data bound moves only when the scan
                                                        // stopped on a column, and it uses searchPos2
                                                        // instead of t2.
                                                        int sumSliceFoundL3 = searchPos2 == 0 ? sumSliceFoundL : Math.Min(sumSliceFoundL, knitPosItem2.SrcColorFromPos - borderCntLeft - searchPos2);

                                                        if (isShapeBorderLeft)
                                                        {
                                                            if (isElectronicShanksLeft)
                                                            {
                                                                // Electronic shanks may not reach into a knit area
                                                                // that ends at or before this area's left border.
                                                                // The last such area listed in the reference row is
                                                                // checked.
                                                                IEnumerable<(PhxSpan<int>, byte, byte)> KnitAreaSpansBeforeLeft = srcRowDataList[refRowNumber - 1].KnitAreaSpansWithPieceNumbers.Where(knitArea => knitArea.Item1.Start + knitArea.Item1.Count <= knitPosItem2.SrcKnitAreaBorderLeftPos);
                                                                if (KnitAreaSpansBeforeLeft.Any())
                                                                {
                                                                    var lastAreaBeforeKnitArea = KnitAreaSpansBeforeLeft.Last();
                                                                    // If that area's end (start + count) lies right of
                                                                    // leftPos3, the overlap is cut from t2 and
                                                                    // searchPos2. For example, an area 0 to 9 ends at
                                                                    // 10, so leftPos3 7 gives diff 3 and leftPos3
                                                                    // becomes 10.
                                                                    if (lastAreaBeforeKnitArea.Item1.Start + lastAreaBeforeKnitArea.Item1.Count > searchColorleftPos3)
                                                                    {
                                                                        int diff = (lastAreaBeforeKnitArea.Item1.Start + lastAreaBeforeKnitArea.Item1.Count) - searchColorleftPos3;
                                                                        t2 -= diff;
                                                                        searchPos2 -= diff;
                                                                        searchColorleftPos3 = lastAreaBeforeKnitArea.Item1.Start + lastAreaBeforeKnitArea.Item1.Count;
                                                                        sumSliceFoundL3 = Math.Max(sumSliceFoundL3, lastAreaBeforeKnitArea.Item1.Start + lastAreaBeforeKnitArea.Item1.Count);
                                                                    }
                                                                }
                                                            }
                                                            // Shape border bounds may lie left of the area
                                                            // border, and even below 0, which matches the insert
                                                            // count above. The right bounds reach at least the
                                                            // column before the span.
                                                            searchColorLeftPos = searchColorleftPos3;
                                                            searchColorRightPos = Math.Max(searchColorRightPos, knitPosItem2.SrcColorFromPos - 1);
                                                            sumSliceFoundL = sumSliceFoundL3;
                                                            sumSliceFoundR = Math.Max(sumSliceFoundR, knitPosItem2.SrcColorFromPos - 1);
                                                        }
                                                        else
                                                        {
                                                            // Non-shape additional columns are clamped to the
                                                            // area's left border.
                                                            searchColorLeftPos = Math.Max(knitPosItem2.SrcKnitAreaBorderLeftPos, searchColorleftPos3);
                                                            searchColorRightPos = Math.Max(searchColorRightPos, knitPosItem2.SrcColorFromPos - 1);
                                                            sumSliceFoundL = Math.Max(knitPosItem2.SrcKnitAreaBorderLeftPos, sumSliceFoundL3);
                                                            sumSliceFoundR = Math.Max(sumSliceFoundR, knitPosItem2.SrcColorFromPos - 1);
                                                        }

                                                        // CA columns are recorded only if some remain after
                                                        // trimming and clipping.
                                                        if (t2 > 0)
                                                        {
                                                            knitPosItem2 = knitPosItem2 != null ? knitPosItem2 : new ExpandCaData.CaKnitPosItem();
                                                            if (knitPosItem2.CaAdditionalDataLeft == null)
                                                            {
                                                                knitPosItem2.CaAdditionalDataLeft = new ExpandCaData.CaAdditionalDataItem { PatternPos = knitPosItem2.SrcColorFromPos - 1, IsLeftToRight = false, IsAdditionalRow = isAdditionalRow };
                                                            }

                                                            knitPosItem2.CaAdditionalDataLeft.CaStartAddColumn = f2;
                                                            knitPosItem2.CaAdditionalDataLeft.CaEndAddColumn = f2 + t2 - 1;
                                                            knitPosItem2.CaAdditionalDataLeft.CaKindOfAddData = tmpCaColumnBest.CaRepetitionSymbol;
                                                        }
                                                        // On knit rows, binding on the left is suppressed
                                                        // when the scan stopped on a column or shape border
                                                        // columns remain.
                                                        if (isKnitRow)
                                                        {
                                                            if (searchPos2 > 0 || (isShapeBorderLeft && t2 > 0))
                                                            {
                                                                suppressBindingLeft = true;
                                                            }
                                                        }
                                                    }
                                                }

                                                // Right border columns mirror the left side. They
                                                // apply only to the span ending at the rightmost
                                                // colour position. Left-to-right searches later knit
                                                // rows in order, and right-to-left searches earlier
                                                // ones, nearest first.
                                                if (colorSearchSegment.CaBorderColumnsRight.Count != 0 && knitPosItem2.SrcColorToPos == tmpSearchColorPosInReferencedRowRight)
                                                {
                                                    int borderStart = colorSearchSegment.CaBorderColumnsRight.First().CaColumnStart;
                                                    int borderCnt = colorSearchSegment.CaBorderColumnsRight.Select(c => c.CaColumnCnt).Sum();
                                                    if (caClone.IsDataInArea(CaAttribs.AnyData, borderStart, borderCnt, caRowIndex, out _))
                                                    {
                                                        IControlDataCarriageDirectionRw carriageDir1 = (IControlDataCarriageDirectionRw)caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[3];
                                                        if (carriageDir1.CarriageDirectionInstruction == CarriageDirection.LeftToRight)
                                                        {
                                                            int currentRowIndex = State.GetRowByUid(copyRefRow.RowId).RowIndex;
                                                            // Same row copy and range lookup as on the left, but
                                                            // the count of the found range is kept to get its
                                                            // end.
                                                            foreach (IRowData actKnitRow in State.Rows.Where(row => row.RowIndex > currentRowIndex && row.IsKnitRow))
                                                            {
                                                                IRowData tmpActKnitRow;

                                                                if (((IControlDataCA)actKnitRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA)).IsAuto)
                                                                {
                                                                    tmpActKnitRow = State.CreateUnattachedRow(false);
                                                                    actKnitRow.CopyTo(tmpActKnitRow, true);
                                                                }
                                                                else
                                                                {
                                                                    CustomMetaDataItem rowMetaData = actKnitRow.MetaData.GetCustomMetaData("OriginalRow");
                                                                    if (rowMetaData == null)
                                                                    {
                                                                        continue;
                                                                    }

                                                                    tmpActKnitRow = State.CreateUnattachedRow(false);
                                                                    ((IRowData)rowMetaData.Value).CopyTo(tmpActKnitRow, true);
                                                                }

                                                                INeedleDataColorIndex tmpColorIndex = tmpActKnitRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
                                                                INeedleDataJacquardKey tmpJacKey = tmpActKnitRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                                                                int foundSearchPos = -1;
                                                                int foundSearchNr = 0;

                                                                if (colorSearchSegment.JacKey.Key > 0)
                                                                {
                                                                    var parent = tmpJacKey.GetRanges().FirstOrDefault(tmpRange => tmpRange.Value.Key == colorSearchSegment.JacKey.Key && tmpRange.Span.Start <= knitPosItem2.SrcColorToPos && tmpRange.Span.Start + tmpRange.Span.Count - 1 >= knitPosItem2.SrcColorFromPos);
                                                                    if (parent != null)
                                                                    {
                                                                        foundSearchPos = parent.Span.Start;
                                                                        foundSearchNr = parent.Span.Count;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    HashSet<Key16> borderSearchColors = caClone.PlaceHolderColors.Count == 0 ? colorSearchSegment.SearchColors : EvaluateColorsInRow(copyRefRow.RowId, actKnittingRepeatColorIndexFrontBuffer, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, colorSearchSegment.SearchColors, caClone, colorSearchSegment, layer);

                                                                    var parent = tmpColorIndex.GetRanges().FirstOrDefault(tmpRange => borderSearchColors.Any(color => color.Key == tmpRange.Value.Key) && tmpRange.Span.Start <= knitPosItem2.SrcColorToPos && tmpRange.Span.Start + tmpRange.Span.Count - 1 >= knitPosItem2.SrcColorFromPos);
                                                                    if (parent != null)
                                                                    {
                                                                        foundSearchPos = parent.Span.Start;
                                                                        foundSearchNr = parent.Span.Count;
                                                                    }
                                                                }

                                                                if (foundSearchPos == -1)
                                                                {
                                                                    break;
                                                                }

                                                                // The found range must reach past the span's end,
                                                                // otherwise no right border is taken. For example,
                                                                // span end 39 and a range 30 to 44 give border
                                                                // columns 40 to 44 and borderCntRight 5.
                                                                if (foundSearchPos + foundSearchNr - 1 <= knitPosItem2.SrcColorToPos)
                                                                {
                                                                    break;
                                                                }

                                                                actRowKnitOk = true;
                                                                knitPosItem2 = knitPosItem2 ?? new ExpandCaData.CaKnitPosItem();
                                                                if (knitPosItem2.CaAdditionalDataRight == null)
                                                                {
                                                                    // PatternPos is the column just right of the span,
                                                                    // and the direction flag is the opposite of the left
                                                                    // side's.
                                                                    knitPosItem2.CaAdditionalDataRight = new ExpandCaData.CaAdditionalDataItem { PatternPos = knitPosItem2.SrcColorToPos + 1, IsLeftToRight = true, IsAdditionalRow = isAdditionalRow };
                                                                }

                                                                knitPosItem2.CaSegmentUsed = colorSearchSegment;
                                                                knitPosItem2.CaAdditionalDataRight.CaBorderColumns = colorSearchSegment.CaBorderColumnsRight;
                                                                knitPosItem2.CaAdditionalDataRight.SrcBorderRow = tmpActKnitRow;
                                                                knitPosItem2.CaAdditionalDataRight.SrcBorderFromPos = knitPosItem2.SrcColorToPos + 1;
                                                                knitPosItem2.CaAdditionalDataRight.SrcBorderToPos = foundSearchPos + foundSearchNr - 1;
                                                                borderCntRight = knitPosItem2.CaAdditionalDataRight.SrcBorderToPos - knitPosItem2.CaAdditionalDataRight.SrcBorderFromPos + 1;

                                                                if (colorSearchSegment.JacKey.Key > 0)
                                                                {
                                                                    break;
                                                                }

                                                                // For colour segments, the colour at the border's
                                                                // last column replaces datastMaxColorToLeft for the
                                                                // right additional column match.
                                                                datastMaxColorToLeft = tmpColorIndex[knitPosItem2.CaAdditionalDataRight.SrcBorderToPos];
                                                                break;
                                                            }
                                                        }
                                                        else if (carriageDir1.CarriageDirectionInstruction == CarriageDirection.RightToLeft)
                                                        {
                                                            int currentRowIndex = State.GetRowByUid(copyRefRow.RowId).RowIndex;
                                                            // Same matching as the left-to-right branch; only
                                                            // the search order differs: earlier knit rows,
                                                            // nearest first.
                                                            foreach (IRowData actKnitRow in State.Rows.AsEnumerable().Reverse().Where(row => row.RowIndex < currentRowIndex && row.IsKnitRow))
                                                            {
                                                                IRowData tmpActKnitRow;

                                                                if (((IControlDataCA)actKnitRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA)).IsAuto)
                                                                {
                                                                    tmpActKnitRow = State.CreateUnattachedRow(false);
                                                                    actKnitRow.CopyTo(tmpActKnitRow, true);
                                                                }
                                                                else
                                                                {
                                                                    CustomMetaDataItem rowMetaData = actKnitRow.MetaData.GetCustomMetaData("OriginalRow");
                                                                    if (rowMetaData == null)
                                                                    {
                                                                        continue;
                                                                    }

                                                                    tmpActKnitRow = State.CreateUnattachedRow(false);
                                                                    ((IRowData)rowMetaData.Value).CopyTo(tmpActKnitRow, true);
                                                                }

                                                                INeedleDataColorIndex tmpColorIndex = tmpActKnitRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
                                                                INeedleDataJacquardKey tmpJacKey = tmpActKnitRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                                                                int foundSearchPos = -1;
                                                                int foundSearchNr = 0;

                                                                if (colorSearchSegment.JacKey.Key > 0)
                                                                {
                                                                    var parent = tmpJacKey.GetRanges().FirstOrDefault(tmpRange => tmpRange.Value.Key == colorSearchSegment.JacKey.Key && tmpRange.Span.Start <= knitPosItem2.SrcColorToPos && tmpRange.Span.Start + tmpRange.Span.Count - 1 >= knitPosItem2.SrcColorFromPos);
                                                                    if (parent != null)
                                                                    {
                                                                        foundSearchPos = parent.Span.Start;
                                                                        foundSearchNr = parent.Span.Count;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    HashSet<Key16> borderSearchColors = caClone.PlaceHolderColors.Count == 0 ? colorSearchSegment.SearchColors : EvaluateColorsInRow(copyRefRow.RowId, actKnittingRepeatColorIndexFrontBuffer, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, colorSearchSegment.SearchColors, caClone, colorSearchSegment, layer);

                                                                    var parent = tmpColorIndex.GetRanges().FirstOrDefault(tmpRange => borderSearchColors.Any(color => color.Key == tmpRange.Value.Key) && tmpRange.Span.Start <= knitPosItem2.SrcColorToPos && tmpRange.Span.Start + tmpRange.Span.Count - 1 >= knitPosItem2.SrcColorFromPos);
                                                                    if (parent != null)
                                                                    {
                                                                        foundSearchPos = parent.Span.Start;
                                                                        foundSearchNr = parent.Span.Count;
                                                                    }
                                                                }

                                                                if (foundSearchPos == -1)
                                                                {
                                                                    break;
                                                                }

                                                                if (foundSearchPos + foundSearchNr - 1 <= knitPosItem2.SrcColorToPos)
                                                                {
                                                                    break;
                                                                }

                                                                actRowKnitOk = true;
                                                                knitPosItem2 = knitPosItem2 ?? new ExpandCaData.CaKnitPosItem();
                                                                if (knitPosItem2.CaAdditionalDataRight == null)
                                                                {
                                                                    knitPosItem2.CaAdditionalDataRight = new ExpandCaData.CaAdditionalDataItem { PatternPos = knitPosItem2.SrcColorToPos + 1, IsLeftToRight = true, IsAdditionalRow = isAdditionalRow };
                                                                }

                                                                knitPosItem2.CaSegmentUsed = colorSearchSegment;
                                                                knitPosItem2.CaAdditionalDataRight.CaBorderColumns = colorSearchSegment.CaBorderColumnsRight;
                                                                knitPosItem2.CaAdditionalDataRight.SrcBorderRow = tmpActKnitRow;
                                                                knitPosItem2.CaAdditionalDataRight.SrcBorderFromPos = knitPosItem2.SrcColorToPos + 1;
                                                                knitPosItem2.CaAdditionalDataRight.SrcBorderToPos = foundSearchPos + foundSearchNr - 1;
                                                                borderCntRight = knitPosItem2.CaAdditionalDataRight.SrcBorderToPos - knitPosItem2.CaAdditionalDataRight.SrcBorderFromPos + 1;

                                                                if (colorSearchSegment.JacKey.Key > 0)
                                                                {
                                                                    break;
                                                                }

                                                                datastMaxColorToLeft = tmpColorIndex[knitPosItem2.CaAdditionalDataRight.SrcBorderToPos];
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                                // Right additional columns are chosen as on the
                                                // left, by first range or by matching
                                                // datastMaxColorToLeft.
                                                tmpCaColumnBest = null;
                                                f3 = -1;
                                                t3 = 0;
                                                if (colorSearchSegment.CaAdditionalColumnsRight.Count != 0)
                                                {
                                                    if (datastMaxColorToLeft.Key == 0)
                                                    {
                                                        tmpCaColumnBest = colorSearchSegment.CaAdditionalColumnsRight.FirstOrDefault();
                                                    }
                                                    else
                                                    {
                                                        foreach (CaSegment.ColorColumnRange range in colorSearchSegment.CaAdditionalColumnsRight)
                                                        {
                                                            Key16 sr3 = range.SingleSearchColor;
                                                            if (caClone.PlaceHolderColors.Count != 0)
                                                                sr3 = EvaluateColorsInRow(copyRefRow.RowId, actKnittingRepeatColorIndexFrontBuffer, tmpAreaPosInReferencedRowLeft, tmpAreaPosInReferencedRowRight, new HashSet<Key16> { range.SingleSearchColor }, caClone, colorSearchSegment, layer).FirstOrDefault();

                                                            if (sr3.Key == datastMaxColorToLeft.Key)
                                                            {
                                                                tmpCaColumnBest = range;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if (tmpCaColumnBest != null)
                                                    {
                                                        f3 = tmpCaColumnBest.CaColumnStart;
                                                        t3 = tmpCaColumnBest.CaColumnCnt;

                                                        if (conditionalNeeldeDataCache != null)
                                                        {
                                                            // The group narrowing reads ucv at the span's last
                                                            // column.
                                                            ushort ucv = CacheDestRowData.MetaData.CaConditionalData[knitPosItem2.SrcColorToPos];
                                                            bool foundGroup = false;
                                                            for (int a = tmpCaColumnBest.CaColumnStart; a < tmpCaColumnBest.CaColumnStart + tmpCaColumnBest.CaColumnCnt; a++)
                                                            {
                                                                ushort ucv2 = 0;
                                                                if ((ushort)conditionalNeeldeDataCache.SymbolIdCache[a] >= 2700 + 1 && (ushort)conditionalNeeldeDataCache.SymbolIdCache[a] <= 2700 + 99)
                                                                {
                                                                    ucv2 = (ushort)((ushort)conditionalNeeldeDataCache.SymbolIdCache[a] - 2700);
                                                                }
                                                                if (ucv == ucv2)
                                                                {
                                                                    if (!foundGroup)
                                                                    {
                                                                        f3 = a;
                                                                        t3 = 0;
                                                                    }
                                                                    t3++;
                                                                    foundGroup = true;
                                                                }
                                                                else if (foundGroup)
                                                                {
                                                                    break;
                                                                }
                                                            }
                                                            if (!foundGroup)
                                                            {
                                                                t3 = 0;
                                                            }
                                                        }
                                                    }
                                                }

                                                // Scans the chosen CA columns from the right. Plain
                                                // stitch columns are dropped from the right for
                                                // non-shape borders by t3-- alone. Tuck columns are
                                                // passed over, and the first other column sets
                                                // searchPos3 to its count from the range start.
                                                if (t3 > 0)
                                                {
                                                    int searchPos3 = 0;
                                                    bool isElectronicShanksRight = tmpCaColumnBest.CaRepetitionSymbol == SymbolId.ElectronicShanksBorder;
                                                    bool isShapeBorderRight = isElectronicShanksRight || tmpCaColumnBest.CaRepetitionSymbol == SymbolId.FlatKnitStitchLength || tmpCaColumnBest.CaRepetitionSymbol == SymbolId.SlantingRibElbow || tmpCaColumnBest.CaRepetitionSymbol == SymbolId.RibElbow;
                                                    // For example, range 70 to 75 with 75 and 74 plain
                                                    // stitch and 73 another action gives t3 4 (70 to 73)
                                                    // and searchPos3 4.
                                                    for (int a = f3 + t3 - 1; a >= f3; a--)
                                                    {
                                                        if (currentRepCache.NaFrontCache[a] == NeedleActionId.Not || currentRepCache.NaFrontCache[a] != NeedleActionId.Stitch || currentRepCache.NaRearCache[a] != NeedleActionId.Stitch || (ushort)currentRepCache.SymbolIdCache[a] != 0)
                                                        {
                                                            if (currentRepCache.NaFrontCache[a] != NeedleActionId.Tuck || currentRepCache.NaRearCache[a] != NeedleActionId.Tuck)
                                                            {
                                                                searchPos3 = a - f3 + 1;
                                                                break;
                                                            }
                                                        }

                                                        if (currentRepCache.NaFrontCache[a] == NeedleActionId.Stitch && currentRepCache.NaRearCache[a] == NeedleActionId.Stitch)
                                                        {
                                                            if (!isShapeBorderRight)
                                                            {
                                                                t3--;
                                                            }
                                                        }
                                                    }

                                                    // A shape border that would run past the last needle
                                                    // requests extra columns on the right. For example,
                                                    // 200 needles with span end 197, no border and t3 4
                                                    // gives 201 - 199 = 2.
                                                    if (isShapeBorderRight && (knitPosItem2.SrcColorToPos + borderCntRight + t3 >= State.NrOfNeedles))
                                                    {
                                                        TmpInsertColumnCntRight = Math.Max(TmpInsertColumnCntRight, (int)Math.Abs((knitPosItem2.SrcColorToPos + borderCntRight + t3) - (State.NrOfNeedles - 1)));
                                                    }

                                                    if (isShapeBorderRight || t3 > 0)
                                                    {
                                                        actRowKnitOk = true;
                                                        knitPosItem2.AddShapeBorderPosRightCnt = isShapeBorderRight ? tmpCaColumnBest.CaColumnCnt : 0;
                                                        // rightPos3 is the last source column the additional
                                                        // columns would occupy, right of any border. For
                                                        // example, span end 39 with border 5 and t3 3 gives
                                                        // 47.
                                                        int searchColorRightPos3 = Math.Max(searchColorRightPos, knitPosItem2.SrcColorToPos + borderCntRight + t3);
                                                        // As on the left, the knit-data bound moves only
                                                        // when the scan stopped, and it uses searchPos3.
                                                        int searchColorRightPos4 = searchPos3 == 0 ? sumSliceFoundR : Math.Max(sumSliceFoundR, knitPosItem2.SrcColorToPos + borderCntRight + searchPos3);

                                                        if (isShapeBorderRight)
                                                        {
                                                            if (isElectronicShanksRight)
                                                            {
                                                                // Electronic shanks may not reach into a knit area
                                                                // that starts right of this area's right border; the
                                                                // first such area listed is checked.
                                                                IEnumerable<(PhxSpan<int>, byte, byte)> KnitAreaSpansAfterRight = srcRowDataList[refRowNumber - 1].KnitAreaSpansWithPieceNumbers.Where(knitArea => knitArea.Item1.Start > knitPosItem2.SrcKnitAreaBorderRightPos);
                                                                if (KnitAreaSpansAfterRight.Any())
                                                                {
                                                                    var firstAreaAfterKnitArea = KnitAreaSpansAfterRight.First();
                                                                    // The overlap is cut from t3 and searchPos3. For
                                                                    // example, an area starting at 45 with rightPos3 47
                                                                    // gives diff 3 and rightPos3 44.
                                                                    if (firstAreaAfterKnitArea.Item1.Start <= searchColorRightPos3)
                                                                    {
                                                                        int diff = searchColorRightPos3 - firstAreaAfterKnitArea.Item1.Start + 1;
                                                                        t3 -= diff;
                                                                        searchPos3 -= diff;
                                                                        searchColorRightPos3 = firstAreaAfterKnitArea.Item1.Start - 1;
                                                                        searchColorRightPos4 = Math.Min(searchColorRightPos4, firstAreaAfterKnitArea.Item1.Start - 1);
                                                                    }
                                                                }
                                                            }

                                                            // Shape border bounds may lie past the area border
                                                            // and the last needle. The left bounds reach at
                                                            // least the column after the span.
                                                            searchColorLeftPos = Math.Min(searchColorLeftPos, knitPosItem2.SrcColorToPos + 1);
                                                            searchColorRightPos = searchColorRightPos3;
                                                            sumSliceFoundL = Math.Min(sumSliceFoundL, knitPosItem2.SrcColorToPos + 1);
                                                            sumSliceFoundR = searchColorRightPos4;
                                                        }
                                                        else
                                                        {
                                                            // Non-shape additional columns are clamped to the
                                                            // area's right border.
                                                            searchColorLeftPos = Math.Min(searchColorLeftPos, knitPosItem2.SrcColorToPos + 1);
                                                            searchColorRightPos = Math.Min(knitPosItem2.SrcKnitAreaBorderRightPos, searchColorRightPos3);
                                                            sumSliceFoundL = Math.Min(sumSliceFoundL, knitPosItem2.SrcColorToPos + 1);
                                                            sumSliceFoundR = Math.Min(knitPosItem2.SrcKnitAreaBorderRightPos, searchColorRightPos4);
                                                        }

                                                        // CA columns are recorded only if some remain after
                                                        // trimming and clipping.
                                                        if (t3 > 0)
                                                        {
                                                            knitPosItem2 = knitPosItem2 != null ? knitPosItem2 : new ExpandCaData.CaKnitPosItem();
                                                            if (knitPosItem2.CaAdditionalDataRight == null)
                                                            {
                                                                knitPosItem2.CaAdditionalDataRight = new ExpandCaData.CaAdditionalDataItem { PatternPos = knitPosItem2.SrcColorToPos + 1, IsLeftToRight = true, IsAdditionalRow = isAdditionalRow };
                                                            }

                                                            knitPosItem2.CaAdditionalDataRight.CaStartAddColumn = f3;
                                                            knitPosItem2.CaAdditionalDataRight.CaEndAddColumn = f3 + t3 - 1;
                                                            knitPosItem2.CaAdditionalDataRight.CaKindOfAddData = tmpCaColumnBest.CaRepetitionSymbol;
                                                        }

                                                        // On knit rows, binding on the right is suppressed
                                                        // when the scan stopped on a column or shape border
                                                        // columns remain.
                                                        if (isKnitRow)
                                                        {
                                                            if (searchPos3 > 0 || (isShapeBorderRight && t3 > 0))
                                                            {
                                                                suppressBindingRight = true;
                                                            }
                                                        }
                                                    }
                                                }
                                                // Final bounds of the span. They may have been
                                                // widened by repetition ranges, borders and
                                                // additional columns on both sides.
                                                knitPosItem2.SrcUsedMinPos = searchColorLeftPos;
                                                knitPosItem2.SrcUsedMaxPos = searchColorRightPos;
                                                knitPosItem2.SrcUsedMinPosWithKnitData = sumSliceFoundL;
                                                knitPosItem2.SrcUsedMaxPosWithKnitData = sumSliceFoundR;
                                                // The item is added even when nothing widened its
                                                // bounds; the sentinel values then remain in them.
                                                caFormInfo.CaKnitPosData.Add(knitPosItem2);

                                                // Binding flags are set only for knit rows that
                                                // produced knit data, meaning both sentinels were
                                                // replaced. Otherwise the item keeps its default
                                                // flags.
                                                if (isKnitRow && sumSliceFoundL != int.MaxValue && sumSliceFoundR != int.MinValue)
                                                {
                                                    // Additional rows always suppress binding on both
                                                    // sides. Otherwise each side not already suppressed
                                                    // asks SuppressBinding, using the span edge and the
                                                    // area border on that side.
                                                    if (isAdditionalRow)
                                                    {
                                                        suppressBindingLeft = true;
                                                        suppressBindingRight = true;
                                                    }
                                                    if (suppressBindingLeft == false)
                                                    {
                                                        suppressBindingLeft = SuppressBinding(knitPosItem2.SrcColorFromPos, tmpAreaPosInReferencedRowLeft, actKnittingRepeatColorIndexFront, formFlags, true);
                                                    }
                                                    if (suppressBindingRight == false)
                                                    {
                                                        suppressBindingRight = SuppressBinding(knitPosItem2.SrcColorToPos, tmpAreaPosInReferencedRowRight, actKnittingRepeatColorIndexFront, formFlags, false);
                                                    }

                                                    knitPosItem2.DoSuppressBindingLeft = suppressBindingLeft;
                                                    knitPosItem2.DoSuppressBindingRight = suppressBindingRight;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Accepted rows are finished and appended. A rejected row leaves CacheDestRowData
                // to be reused by the next CA row.
                if (actRowKnitOk)
                {
                    // Must run before CalculateRackingData, which gets the same caFormInfo.
                    CalculateKnitAreaData(caFormInfo);

                    // The base is the last expanded row's visual number, or 1 when expandedState
                    // is empty, and it advances only when the CA row's visual index differs from
                    // the previous accepted row's. For example, last number 7 and accepted rows
                    // with indices 4, 4, 5 give 8, 8, 9. Because actVisualRowNumber starts at -1,
                    // the first accepted row of each call advances unless its index is -1.
                    int virtRowNumber = expandedState.Count == 0 ? 1 : expandedState[expandedState.Count - 1].VisualRowNumber;
                    if (caMlRowIndex != actVisualRowNumber)
                    {
                        virtRowNumber++;
                    }
                    CacheDestRowData.VisualRowNumber = virtRowNumber;
                    expandedState.Add(CacheDestRowData);
                    // Used only as an "at least one row was added" marker for the error recording
                    // after the loop.
                    maxActRepetition = expandedState.Count;

                    if (needFromKn)
                    {
                        // Recorded as the absolute row index: the position in expandedState plus
                        // startRowIndex.
                        rowIndicesJacMlFound.Add(expandedState.Count - 1 + startRowIndex);
                    }

                    if (useElectronicShanksFound)
                    {
                        // Set when any EvaluateCaData call of this row reported electronic shanks.
                        rowIndicesProtectedMlFound.Add(expandedState.Count - 1 + startRowIndex);
                    }

                    // Copies the CA row's control data onto the destination row, controlled by
                    // copyCaControlData and the pattern's table cycle.
                    CacheDestRowData.ControlDataCache.CopyDirectData(caClone.CachesOfControlData[caRowIndex], copyCaControlData, true, PatternProject.TableCycle);

                    // Receives the racking value of the previous accepted row, or the caller's
                    // value for the first row.
                    CalculateRackingData(prevRackingValue, caFormInfo, caClone, caRowIndex, lastMemberInDesignStateRefRow, rowMembeInDesignStateFound);

                    // The next row's previous racking value is this row's rear racking value, or 0
                    // when the row has none.
                    prevRackingValue = 0;
                    if (((IControlDataRackingRearValueRw)CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingRearValue])?.Value != null)
                        prevRackingValue = ((IControlDataRackingRearValueRw)CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingRearValue]).Value.Value;

                    // Rows whose copied control data has no CA entry get a writable clone of
                    // actualRow's CA data, so IsStart can be set on it.
                    if (CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.CA] == null)
                    {
                        CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.CA] = (IControlDataCARw)(actualRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA).PhxClone()).GetWriteable();
                    }

                    ((IControlDataCARw)CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.CA]).IsStart = isFirstEditRow;
                    // Cleared after the first accepted row, so IsStart is true only on that row.
                    isFirstEditRow = false;

                    // The suppress array is optional. When it exists, only rows flagged in it get
                    // DoSuppressKnitIn.
                    if (caClone.CacheDoSuppressKnitIn != null && caClone.CacheDoSuppressKnitIn[caRowIndex])
                    {
                        CacheDestRowData.MetaData.DoSuppressKnitIn = true;
                    }

                    // Keeps the whole form info of this CA row on the destination row's metadata.
                    CacheDestRowData.MetaData.CaInternalInformation = caFormInfo;

                    // Replaces the fresh arrays with the needle cache's
                    // stitch-length-from-control-column arrays before storing them in the
                    // metadata.
                    usedForKnitStitchLength[0] = CacheDestRowData.NeedleDataCache.StitchLengthFrontFromControlColumnCache;
                    usedForKnitStitchLength[1] = CacheDestRowData.NeedleDataCache.StitchLengthRearFromControlColumnCache;
                    CacheDestRowData.MetaData.StitchLengthFromControlColumn = usedForKnitStitchLength;
                    // Only accepted rows update this, so a rejected row does not affect the next
                    // visual number.
                    actVisualRowNumber = caMlRowIndex;
                }

                // Vertical rapport: when the reference column carries any symbol, a rapport ending
                // at this row with repetitions left sends the loop back to its first row.
                if ((ushort)currentRepCache.SymbolIdCache[referenceColFromCache] != 0)
                {
                    // For example, a rapport over rows 5 to 8 with CaRepetitionCnt 3, reached at
                    // row 8 with actRepetition 0: the test 3 > 1 jumps back with actRepetition 1,
                    // then 3 > 2 jumps with 2, then 3 > 3 fails. Rows 5 to 8 thus run three times
                    // before row 9.
                    CaCloneData.VerticalRapport verticalRapportInside = caClone.VerticalRapportsInside.FirstOrDefault(rapport => rapport.CaLastKnitRowIndex == caRowIndex && rapport.CaRepetitionCnt > actRepetition + 1);
                    if (verticalRapportInside != null)
                    {
                        // Set one below the first row because caRowIndex++ follows.
                        caRowIndex = verticalRapportInside.CaFirstKnitRowIndex - 1;
                        actRepetition++;
                    }
                }

                // In KW mode the expansion stops early once a form info was invalidated in this
                // row and no form info is valid any more.
                if (IsKw && formInfoInvalidated)
                {
                    if (!patternFormInfo.Any(formInfo => formInfo.IsValid))
                    {
                        break;
                    }
                }

                // Also applied after a rapport jump, which is why the jump target is one less.
                caRowIndex++;
            }


            // No row was accepted in this call, so the source row range of this block is recorded
            // as a CA colour error.
            if (maxActRepetition == -1)
            {
                uint[] srcFront1stBufferRowJkey;
                uint[] srcFront1stLastRowJkey;

                // SourceRow buffers of the first and last source rows hold design-state row ids
                // per needle.
                srcRowDataList[0].CopyRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).TryGetInternalBuffer(out srcFront1stBufferRowJkey);
                srcRowDataList.Last().CopyRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).TryGetInternalBuffer(out srcFront1stLastRowJkey);

                // The first entry that is not uint.MaxValue is taken as the row id of each end.
                uint edItemFirta = srcFront1stBufferRowJkey.FirstOrDefault(rowId => rowId != uint.MaxValue);
                uint edItemLlrfv = srcFront1stLastRowJkey.FirstOrDefault(rowId => rowId != uint.MaxValue);

                // Visual row numbers of both ends in the design state. The error is recorded only
                // if both rows are found.
                int? visNumRefRowFirst = SinglePattern.DesignState.GetRowByUid(edItemFirta)?.VisualRowNumber;
                int? visNumRefRowLast = SinglePattern.DesignState.GetRowByUid(edItemLlrfv)?.VisualRowNumber;

                // For example, a last entry for the same CA key covering visual rows 10 to 14 and
                // a new range 15 to 18 is extended to 10 to 18. A new range starting at 16, or one
                // for another CA key, adds a separate entry.
                if (visNumRefRowFirst != null && visNumRefRowLast != null)
                {
                    if (caColorsNotFound.Count > 0 && caColorsNotFound[caColorsNotFound.Count - 1].CaKey.Key == caClone.CaKey.Key && caColorsNotFound[caColorsNotFound.Count - 1].EndErrorVisRowDesignState + 1 == visNumRefRowFirst)
                    {
                        caColorsNotFound[caColorsNotFound.Count - 1].EndErrorVisRowDesignState = visNumRefRowLast.GetValueOrDefault();
                    }
                    else
                    {
                        // A new error entry with the CA's key and name and the visual row range of
                        // this block.
                        CaColorsNotFound caColorNotFound = new CaColorsNotFound
                        {
                            CaKey = caClone.CaKey,
                            CaName = caClone.CaName,
                            StartErrorVisRowDesignState = visNumRefRowFirst.GetValueOrDefault(),
                            EndErrorVisRowDesignState = visNumRefRowLast.GetValueOrDefault()
                        };

                        caColorsNotFound.Add(caColorNotFound);
                    }
                }
            }

            // The last source row becomes the caller's current row. This also happens when no row
            // was accepted.
            actualRow = srcRowDataList[srcRowDataList.Count - 1].CopyRow;

            // true means every segment that needed colours had them, whether or not any row was
            // produced.
            return true;
        }

        #endregion
    }
}
