/*
 * Prepares and checks data for ProcessUnitExpandCa. GetPatternFormData stores each row's
 * inside-shape knit-area spans by row id and builds pattern-form entries per layer, piece and
 * knit-area index. GetReferencePositions then reads those stored spans together with the rows'
 * source needles to compute per-piece start and end references, so it must run after
 * GetPatternFormData. EvaluateGoreData hands gore, tech and cut-edge form flags from source rows
 * or the previous row to EvaluateShapeFlags for every destination knit area, front layer first and
 * rear layer as well for Kw patterns. CollectErrorMessages turns collected row indices into
 * grouped messages in caExpandErrorMessages, and GetUnUsedMagazinMainColors lists main colours 129
 * to 168 that no pattern of an order uses.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
    {
        private readonly Dictionary<Key16, List<CaCloneData>> allDupCas = new();
        private readonly HashSet<int> usedInternalCaIndices = new();
        /// <summary>
        /// Holds at most one message per kind; CollectErrorMessages creates a kind's message for
        /// its first row run and appends the pin and query of every later run to that same message.
        /// </summary>
        private readonly Dictionary<ProcessUnitExpandCaMessageKind, EvidenceMessage> caExpandErrorMessages = new();

        private void EvaluateGoreData(MetaDataPerRow metaDataOfCurrentRow, CacheRow cacheDestRowData)
        {
            var row = metaDataOfCurrentRow.Row;
            var currentLayer = ExpandCaData.LayerInfo.Front;
            // Makes at most two passes: the front layer, then the rear layer only when IsKw is
            // set; every other path leaves through a break.
            while (true)
            {
                // Data.Value must hold an ExpandCaData.CaFormInfo, otherwise this explicit cast
                // throws InvalidCastException.
                var caFormInfo = (ExpandCaData.CaFormInfo)metaDataOfCurrentRow.Data.Value;

                var knitAreas = currentLayer == ExpandCaData.LayerInfo.Rear
                    ? caFormInfo.DestKnitAreaDataLayerRear
                    : caFormInfo.DestKnitAreaDataLayerFront;

                // A layer without destination knit areas adds nothing: a Kw pattern moves from
                // front to rear, and in any other case the method ends.
                if (knitAreas == null || knitAreas.Length == 0)
                {
                    if (currentLayer == ExpandCaData.LayerInfo.Front && IsKw)
                    {
                        currentLayer = ExpandCaData.LayerInfo.Rear;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    foreach (var knitAreaItemLayer in knitAreas)
                    {
                        // Keeps the positions of this layer that belong to the current knit area,
                        // matched by both piece numbers and the area's index within its fabric
                        // piece; positions marked IsOutsideForm are left out.
                        var caKnitPosItems = caFormInfo.CaKnitPosData.Where(cp => cp.Layer == currentLayer &&
                                                                                 cp.SrcMultiPieceNumber == knitAreaItemLayer.TmpPatternMultiPieceNumber &&
                                                                                 cp.SrcKwPieceNumber == knitAreaItemLayer.TmpPatternKwPieceNumber &&
                                                                                 cp.SrcKnitAreaIndexInFabricPiece == knitAreaItemLayer.KnitAreaIndexInFabricPiece && cp.IsOutsideForm == false).ToList();

                        caKnitPosItems.SelectMany(tmpKnitPosData => tmpKnitPosData.OutsideFormPositions).ToList();

                        // Only positions that take a colour from a source position
                        // (SrcColorFromPos >= 0) contribute their source row, and the HashSet
                        // keeps each row once even when several positions share it.
                        var srcRows = caKnitPosItems.Where(knitPosItem => knitPosItem.SrcColorFromPos >= 0).Select(knitPosItem => knitPosItem.SrcRow).ToHashSet();

                        if (srcRows.Any())
                        {
                            foreach (var srcRow in srcRows)
                            {
                                // The form flags come from the row stored as "OriginalRow" custom
                                // metadata; a source row without that entry contributes nothing.
                                var custom = srcRow.MetaData.GetCustomMetaData("OriginalRow");
                                if (custom != null)
                                {
                                    var fData = ((IRowData)custom.Value).GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
                                    // Shape flags are evaluated only when at least one needle
                                    // carries a left or right gore, left or right tech, or
                                    // cut-edge bit; the needle actions here come from the
                                    // destination row's cache, and InsertColumnCntLeft is passed
                                    // as the last argument, whereas the previous-row branch passes
                                    // 0.
                                    if (fData.Occurrences.Any(tmpFormFlag => (tmpFormFlag & FormFlags.LeftGore) != 0 || (tmpFormFlag & FormFlags.LeftTech) != 0 || (tmpFormFlag & FormFlags.RightGore) != 0 || (tmpFormFlag & FormFlags.RightTech) != 0 || (tmpFormFlag & FormFlags.CutEdge) != 0))
                                    {
                                        EvaluateShapeFlags(cacheDestRowData, fData.ToArray(), cacheDestRowData.NeedleDataCache.NaFrontCache,
                                                           cacheDestRowData.NeedleDataCache.NaRearCache, currentLayer,
                                                           knitAreaItemLayer.BorderLeft.GetCalculatedPos(InsertColumnCntLeft),
                                                           knitAreaItemLayer.BorderRight.GetCalculatedPos(InsertColumnCntLeft), InsertColumnCntLeft);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no coloured source row, the flags are taken from the row before
                            // the current one; when there is no previous row nothing is evaluated
                            // for this knit area.
                            var previousRow = State.GetPreviousRow(row);

                            if (previousRow != null)
                            {
                                FormFlags[] formData = null;
                                // The front pass reads FormFlags and the rear pass FormFlagsL1;
                                // formData stays null unless at least one gore, tech or cut-edge
                                // bit is present.
                                if (currentLayer == ExpandCaData.LayerInfo.Front)
                                {
                                    var fData = previousRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
                                    if (fData.Occurrences.Any(tmpFormFlag => (tmpFormFlag & FormFlags.LeftGore) != 0 || (tmpFormFlag & FormFlags.LeftTech) != 0 || (tmpFormFlag & FormFlags.RightGore) != 0 || (tmpFormFlag & FormFlags.RightTech) != 0 || (tmpFormFlag & FormFlags.CutEdge) != 0))
                                    {
                                        formData = fData.ToArray();
                                    }
                                }
                                else
                                {
                                    var fData = previousRow.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1);
                                    if (fData.Occurrences.Any(tmpFormFlag => (tmpFormFlag & FormFlags.LeftGore) != 0 || (tmpFormFlag & FormFlags.LeftTech) != 0 || (tmpFormFlag & FormFlags.RightGore) != 0 || (tmpFormFlag & FormFlags.RightTech) != 0 || (tmpFormFlag & FormFlags.CutEdge) != 0))
                                    {
                                        formData = fData.ToArray();
                                    }
                                }

                                if (formData != null)
                                {
                                    // In this branch both needle-action arrays are read from the
                                    // previous row itself rather than from the destination cache.
                                    var naFrontData = previousRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).ToArray();
                                    var naRearData = previousRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).ToArray();
                                    EvaluateShapeFlags(cacheDestRowData, formData, naFrontData, naRearData, currentLayer, 
                                                       knitAreaItemLayer.BorderLeft.GetCalculatedPos(InsertColumnCntLeft), 
                                                       knitAreaItemLayer.BorderRight.GetCalculatedPos(InsertColumnCntLeft), 0);
                                }
                            }
                        }
                    }
                    // After a front pass on a Kw pattern the loop repeats for the rear layer; in
                    // every other case processing ends here.
                    if (!IsKw || currentLayer != ExpandCaData.LayerInfo.Front)
                    {
                        break;
                    }
                    currentLayer = ExpandCaData.LayerInfo.Rear;
                }
            }
        }

        /// <summary>
        /// Rebuilds knitAreaSpansPerRow and patternFormInfo from scratch, so earlier contents are
        /// discarded. GetReferencePositions reads knitAreaSpansPerRow by row id and therefore
        /// depends on this running first.
        /// </summary>
        private void GetPatternFormData()
        {
            knitAreaSpansPerRow  = new Dictionary<uint, IReadOnlyList<(PhxSpan<int> KnitAreaHorizontalSpan, byte PieceNumber, byte KwPieceNumber)>>();
            this.patternFormInfo = new List<ExpandCaData.PatternFormInfo>();
            // Rows are visited from the highest index down, so the row that first creates a
            // pattern-form entry, stored as MaxPatternRow, is the highest-index row containing
            // that knit area.
            for (var tmpRowIndex = State.Rows.Count - 1; tmpRowIndex >= 0; tmpRowIndex--)
            {
                var currentRow = State.GetRowByIndex(tmpRowIndex);

                var knitAreaSpansWithPieceNumbers = currentRow.GetInsideShapeSpansWithPieceNumbers();
                // Dictionary.Add throws ArgumentException if two rows share a RowId.
                this.knitAreaSpansPerRow.Add(currentRow.RowId, knitAreaSpansWithPieceNumbers);

                var kwRowData = currentRow.GetOrDefault<IControlDataKwLayer>(
                    ControlDataKind.CN_ColorFront | ControlDataKind.CN_ColorRear | ControlDataKind.KwLayer);
                // Rows knitted on layer L1 count as rear; every other layer value counts as front.
                var currentLayer = kwRowData.KnittingLayer == KwLayer.L1 ? ExpandCaData.LayerInfo.Rear : ExpandCaData.LayerInfo.Front;

                byte? tmpMultiPieceNumber = null;
                byte? tmpKwPieceNumber = null;
                int tmpKnitAreaIndexInFabricPiece = 0;
                foreach (var knitAreaSpan in knitAreaSpansWithPieceNumbers)
                {
                    // The index within a fabric piece counts consecutive spans with the same piece
                    // and Kw piece numbers and restarts at 0 on a change: spans of pieces 1,1,2,1
                    // get indices 0,1,0,0, and the fourth then matches the entry made by the
                    // first.
                    if (tmpMultiPieceNumber != knitAreaSpan.partNumber || tmpKwPieceNumber != knitAreaSpan.kwPrimaryPatternPartNumber)
                    {
                        tmpKnitAreaIndexInFabricPiece = 0;
                    }

                    var patternForm = this.patternFormInfo.FirstOrDefault(patternForm => patternForm.Layer == currentLayer &&
                                                                                     patternForm.MultiPieceNumber == knitAreaSpan.partNumber &&
                                                                                     patternForm.KwPieceNumber == knitAreaSpan.kwPrimaryPatternPartNumber &&
                                                                                     patternForm.KnitAreaIndexInFabricPiece == tmpKnitAreaIndexInFabricPiece);

                    // An entry is created only for a key combination not seen yet; lower-index
                    // rows with the same layer, pieces and index reuse it and leave MaxPatternRow
                    // unchanged.
                    if (patternForm == null)
                    {
                        patternForm = new ExpandCaData.PatternFormInfo(knitAreaSpan.partNumber,
                                                                       knitAreaSpan.kwPrimaryPatternPartNumber,
                                                                       tmpKnitAreaIndexInFabricPiece, currentLayer) { MaxPatternRow = currentRow };
                        this.patternFormInfo.Add(patternForm);
                    }

                    tmpKnitAreaIndexInFabricPiece++;

                    tmpMultiPieceNumber = knitAreaSpan.partNumber;
                    tmpKwPieceNumber = knitAreaSpan.kwPrimaryPatternPartNumber;
                }
            }

        }


        /// <summary>
        /// For fabrics with more than one piece, derives one ReferenzPositions per piece from the
        /// first row that has knit areas and a source needle at both ends. With one piece or none
        /// it returns without touching referenzPositions. A row missing from knitAreaSpansPerRow
        /// makes the indexer throw KeyNotFoundException.
        /// </summary>
        private void GetReferencePositions()
        {
            if (State.MultiFabricPieceCount <= 1)
            {
                return;
            }
            // int.MaxValue marks "not found". Both variables live outside the row loop, so a value
            // found in an earlier row is kept when a later row lacks it.
            var pieceFirstNeedle = int.MaxValue;
            var pieceLastNeedle = int.MaxValue;

            foreach (var row in State.Rows)
            {
                IReadOnlyList<(PhxSpan<int> KnitAreaHorizontalSpan, byte PieceNumber, byte KwPieceNumber)> knitAreaSpansWithPieceNumbers = knitAreaSpansPerRow[row.RowId];

                if (knitAreaSpansWithPieceNumbers.Count == 0)
                {
                    continue;
                }

                var srcNeedle = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);

                // ushort.MaxValue marks a needle without a source needle; the first other needle
                // from the left supplies its source needle number directly.
                for (var tmpNeedleIndex = 0; tmpNeedleIndex < State.NrOfNeedles; tmpNeedleIndex++)
                {
                    if (srcNeedle[tmpNeedleIndex] != ushort.MaxValue)
                    {
                        pieceFirstNeedle = srcNeedle[tmpNeedleIndex];
                        break;
                    }
                }

                // Scanning from the right, the last source needle becomes a distance from the
                // design state's right edge: with 100 design needles and source needle 90 this is
                // 100 - 1 - 90 = 9.
                for (var tmpNeedleIndex = (int)State.NrOfNeedles - 1; tmpNeedleIndex >= 0; tmpNeedleIndex--)
                {
                    if (srcNeedle[tmpNeedleIndex] != ushort.MaxValue)
                    {
                        pieceLastNeedle = SinglePattern.DesignState.NrOfNeedles - 1 - srcNeedle[tmpNeedleIndex];
                        break;
                    }
                }

                // Example: spans of one piece starting at 10 and 40, each 20 wide, with first
                // source needle 3 and right distance 9, give pieceStart = 10 - 3 = 7 and pieceEnd
                // = 40 + 20 - 1 + 9 = 68. First and Last follow the row's span order, which
                // GroupBy keeps within each group.
                if (pieceFirstNeedle != int.MaxValue && pieceLastNeedle != int.MaxValue)
                {
                    // The list is replaced rather than extended, and the return below means only
                    // this one row defines the references.
                    this.referenzPositions = new List<ReferenzPositions>();
                    var gServiceData = knitAreaSpansWithPieceNumbers.GroupBy(knitArea => knitArea.PieceNumber).ToList();
                    foreach (var serviceData in gServiceData)
                    {
                        List<(PhxSpan<int> KnitAreaHorizontalSpan, byte PieceNumber, byte KwPieceNumber)> knitAreasOfPiece = serviceData.Select(knitArea => knitArea).ToList();
                        var tmpReferenceData = new ReferenzPositions
                        {
                            pieceStart = knitAreasOfPiece.First().KnitAreaHorizontalSpan.Start - pieceFirstNeedle,
                            pieceEnd = knitAreasOfPiece.Last().KnitAreaHorizontalSpan.Start + knitAreasOfPiece.Last().KnitAreaHorizontalSpan.Count - 1 + pieceLastNeedle
                        };
                        this.referenzPositions.Add(tmpReferenceData);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Turns rowIndicesJacMlFound into an ECA_JacWithConflictingML message and
        /// rowIndicesProtectedMlFound into an ECA_ProtectedMLFound message. Each run of consecutive
        /// row indices becomes one selection query from its first to its last row id, plus one pin
        /// at the run's first row with ControlDataKind.WhiteBlanking.
        /// </summary>
        private void CollectErrorMessages()
        {
            // The MaxValue markers mean that no run is open.
            var tmpRowStart = uint.MaxValue;
            var tmpRowEnd = uint.MaxValue;
            var tmpRowPin = uint.MaxValue;
            var tmpRowIndex = int.MaxValue;

            foreach (var rowIndex in rowIndicesJacMlFound)
            {
                var row = State.GetRowByIndex(rowIndex);

                // An index without a row is skipped, and the next row found then opens a new run,
                // because its index no longer follows directly on the run's last index.
                if (row == null)
                {
                    continue;
                }

                if (tmpRowStart == uint.MaxValue)
                {
                    tmpRowStart = row.RowId;
                    tmpRowEnd = row.RowId;
                    tmpRowPin = row.RowId;
                    tmpRowIndex = row.RowIndex;
                }
                else if (row.RowIndex == tmpRowIndex + 1)
                {
                    // A row extends the run only when its index is exactly one past the run's last
                    // index in iteration order: indices 3,4,5,9 form runs 3..5 and 9, and a
                    // repeated index such as 4,4 opens a new run.
                    tmpRowEnd = row.RowId;
                    tmpRowIndex++;
                }
                else
                {
                    // A gap closes the open run: the first closed run creates the message, and
                    // each later run adds its pin and query to the message that already exists.
                    var selectionQueryClip = searchSyntaxGenerator.SearchRowsById(tmpRowStart, tmpRowEnd);
                    (uint? row, uint rowId, ControlDataKind? dataType) pinPosition = (null, tmpRowPin, ControlDataKind.WhiteBlanking);
                    if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML))
                    {
                        var pinPositions = new List<(uint? row, uint rowId, ControlDataKind? dataType)>
                        {
                            pinPosition
                        };

                        var selectionQueries = new List<string>
                        {
                            selectionQueryClip
                        };

                        caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML] =
                            new ECA_JacWithConflictingMLMessage(State, selectionQueries, pinPositions);
                    }
                    else
                    {
                        caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML].PinPositions.Add(pinPosition);
                        caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML].SelectionQueries.Add(selectionQueryClip);
                    }

                    // The row that broke the run opens the next one.
                    tmpRowStart = row.RowId;
                    tmpRowEnd = row.RowId;
                    tmpRowPin = row.RowId;
                    tmpRowIndex = row.RowIndex;
                }
            }

            // Inside the loop a run is only reported when a gap follows it, so the last open run
            // is reported here; all three markers are set together when a run opens.
            if (tmpRowStart != uint.MaxValue && tmpRowEnd != uint.MaxValue && tmpRowPin != uint.MaxValue)
            {
                var selectionQueryClip = searchSyntaxGenerator.SearchRowsById(tmpRowStart, tmpRowEnd);
                (uint? row, uint rowId, ControlDataKind? dataType) pinPosition = (null, tmpRowPin, ControlDataKind.WhiteBlanking);
                if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML))
                {
                    var pinPositions = new List<(uint? row, uint rowId, ControlDataKind? dataType)>
                    {
                        pinPosition
                    };

                    var selectionQueries = new List<string>
                    {
                        selectionQueryClip
                    };

                    caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML] =
                        new ECA_JacWithConflictingMLMessage(State, selectionQueries, pinPositions);
                }
                else
                {
                    caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML].PinPositions.Add(pinPosition);
                    caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML].SelectionQueries.Add(selectionQueryClip);
                }
            }

            // Resetting the markers lets the protected pass start with no open run.
            tmpRowStart = uint.MaxValue;
            tmpRowEnd = uint.MaxValue;
            tmpRowPin = uint.MaxValue;
            tmpRowIndex = int.MaxValue;

            // Same grouping as the pass above, reported under ECA_ProtectedMLFound.
            foreach (var rowIndex in rowIndicesProtectedMlFound)
            {
                var row = State.GetRowByIndex(rowIndex);

                if (row != null)
                {
                    if (tmpRowStart == uint.MaxValue)
                    {
                        tmpRowStart = row.RowId;
                        tmpRowEnd = row.RowId;
                        tmpRowPin = row.RowId;
                        tmpRowIndex = row.RowIndex;
                    }
                    else if (row.RowIndex == tmpRowIndex + 1)
                    {
                        tmpRowEnd = row.RowId;
                        tmpRowIndex++;
                    }
                    else
                    {
                        var selectionQueryClip = searchSyntaxGenerator.SearchRowsById(tmpRowStart, tmpRowEnd);
                        (uint? row, uint rowId, ControlDataKind? dataType) pinPosition = (null, tmpRowPin, ControlDataKind.WhiteBlanking);
                        if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound))
                        {
                            var pinPositions = new List<(uint? row, uint rowId, ControlDataKind? dataType)>
                            {
                                pinPosition
                            };

                            var selectionQueries = new List<string>
                            {
                                selectionQueryClip
                            };
                            caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound] = new ECA_ProtectedMLFoundMessage(State, selectionQueries, pinPositions);
                        }
                        else
                        {
                            caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound].PinPositions.Add(pinPosition);
                            caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound].SelectionQueries.Add(selectionQueryClip);
                        }

                        tmpRowStart = row.RowId;
                        tmpRowEnd = row.RowId;
                        tmpRowPin = row.RowId;
                        tmpRowIndex = row.RowIndex;
                    }
                }
            }

            // Reports the last open protected run.
            if (tmpRowStart != uint.MaxValue && tmpRowEnd != uint.MaxValue && tmpRowPin != uint.MaxValue)
            {
                var selectionQueryClip = searchSyntaxGenerator.SearchRowsById(tmpRowStart, tmpRowEnd);
                (uint? row, uint rowId, ControlDataKind? dataType) pinPosition = (null, tmpRowPin, ControlDataKind.WhiteBlanking);
                if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound))
                {
                    var pinPositions = new List<(uint? row, uint rowId, ControlDataKind? dataType)>
                    {
                        pinPosition
                    };

                    var selectionQueries = new List<string>
                    {
                        selectionQueryClip
                    };
                    caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound] = new ECA_ProtectedMLFoundMessage(State, selectionQueries, pinPositions);
                }
                else
                {
                    caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound].PinPositions.Add(pinPosition);
                    caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_ProtectedMLFound].SelectionQueries.Add(selectionQueryClip);
                }
            }
        }

        /// <summary>
        /// Holds a Ca key and name with start and end rows in the design state; both rows start at
        /// Int32.MaxValue until they are set.
        /// </summary>
        private class CaColorsNotFound
        {
            public Key16 CaKey = new Key16(0);
            public String CaName = "";
            public int StartErrorVisRowDesignState = Int32.MaxValue;
            public int EndErrorVisRowDesignState = Int32.MaxValue;
        }


        /// <summary>
        /// Read-only bundle of a row, an original row id and that row's knit-area spans; the
        /// constructor keeps the references it is given.
        /// </summary>
        class SrcRowData
        {
            public readonly IRowData CopyRow;
            public readonly uint OrigRowId;
            public readonly IReadOnlyList<(PhxSpan<int> KnitAreaHorizontalSpan, byte PieceNumber, byte KwPieceNumber)> KnitAreaSpansWithPieceNumbers;

            public SrcRowData(IRowData row, uint origRowId, IReadOnlyList<(PhxSpan<int> KnitAreaHorizontalSpan, byte PieceNumber, byte KwPieceNumber)> knitAreaSpans)
            {
                CopyRow = row;
                OrigRowId = origRowId;
                KnitAreaSpansWithPieceNumbers = knitAreaSpans;
            }
        }

        /// <summary>
        /// Returns, for colours in the project's colour table, Key16 values built from the main
        /// number alone, covering main numbers 129 to 168 whose colour no single pattern of the
        /// order uses in its design state, its expanded state or any colour arrangement that
        /// resolves.
        /// </summary>
        private List<Key16> GetUnUsedMagazinMainColors(IPatternProjectData patternProject, IOrderData order)
        {
            var tmpUnUsedMagazinMainColors = new List<Key16>();
            foreach (var colorItem in patternProject.TableColor)
            {
                var tmpColorKeyMainNr = colorItem.Key.GetColorKeyMainNumber();
                var tmpColorNeedsToBeCloned = false;

                // Colours whose main number lies outside 129 to 168 inclusive are ignored
                // completely.
                if (tmpColorKeyMainNr >= 129 && tmpColorKeyMainNr <= 168)
                {
                    // One use anywhere in the order is enough; the breaks below end the search at
                    // the first hit.
                    foreach (var item in order.SinglePatterns)
                    {
                        if (item.DesignState.UsedInformation.IsTableKeyUsed(TableKind.Color, colorItem.Key))
                        {
                            tmpColorNeedsToBeCloned = true;
                            break;
                        }

                        // When ExpandedState is null, only the design state and the arrangements
                        // are checked.
                        if (item.ExpandedState != null && item.ExpandedState.UsedInformation.IsTableKeyUsed(TableKind.Color, colorItem.Key))
                        {
                            tmpColorNeedsToBeCloned = true;
                            break;
                        }

                        foreach (var arrangementKey in item.UsedInformation.GetUsedColorArrangementsKeys())
                        {
                            (GetColorArrangementResult result, string arrangementInfo, IColorArrangementData colorArrangement) = GetColorArrangement(arrangementKey);

                            var tmpColorArrRegardMainColor = true;
                            switch (result)
                            {
                                case GetColorArrangementResult.Success:
                                    break;
                                // Arrangements that cannot be resolved are ignored, so they never
                                // mark a colour as used.
                                // (the other version's NotExisting, NotAssigned, ErrorWhenGetting:
                                // this version's failures take the arm; the default throws)
                                case GetColorArrangementResult.NotFound:
                                case GetColorArrangementResult.CaCheckFailed:
                                case GetColorArrangementResult.WrongFabricType:
                                    tmpColorArrRegardMainColor = false;
                                    break;
                                // Any other result throws, so a new GetColorArrangementResult
                                // value has to be added to this switch.
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            if (tmpColorArrRegardMainColor == false)
                            {
                                continue;
                            }

                            // colorArrangement is read only after Success.
                            if (colorArrangement.UsedInformation.IsTableKeyUsed(TableKind.Color, colorItem.Key))
                            {
                                tmpColorNeedsToBeCloned = true;
                                break;
                            }
                        }

                        if (tmpColorNeedsToBeCloned)
                        {
                            break;
                        }
                    }

                    // Several table colours can share a main number, and each one adds or removes
                    // the same key, so the last such colour in table order decides: if the first
                    // colour with main number 130 is used and a later one is not, the first leaves
                    // the list unchanged and the second adds Key16(130).
                    if (tmpColorNeedsToBeCloned)
                    {
                        if (tmpUnUsedMagazinMainColors.Contains(new Key16(tmpColorKeyMainNr)))
                        {
                            tmpUnUsedMagazinMainColors.Remove(new Key16(tmpColorKeyMainNr));
                        }
                    }
                    else
                    {
                        // The Contains check keeps each main number in the list at most once.
                        if (!tmpUnUsedMagazinMainColors.Contains(new Key16(tmpColorKeyMainNr)))
                        {
                            tmpUnUsedMagazinMainColors.Add(new Key16(tmpColorKeyMainNr));
                        }
                    }
                }
            }

            return tmpUnUsedMagazinMainColors;
        }
    }
}
