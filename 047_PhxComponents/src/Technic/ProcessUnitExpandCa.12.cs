/*
 * Sets the knitting layer of the destination row and finds the left or right border position of a
 * knit area by searching neighbouring rows of the pattern state. CalculateKwLayer writes the
 * cached, writable KwLayer control data based on which layers the CA knit positions use.
 * FindMasterDown walks backward from a start row and FindMasterUp walks forward. Rows carrying
 * CaFormInfo metadata are matched through FindKnitAreaWithCa, and all other rows through the spans
 * in knitAreaSpansPerRow and FindKnitArea. Both searches write the found position and docking info
 * into the caller's borderInfo, shifted by InsertColumnCntLeft, and report success when that
 * position is neither int.MaxValue nor int.MinValue.
 */
namespace Phx.Components.Technic;

using System;
using System.Collections.Generic;
using System.Linq;
using static ExpandCaData;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;

public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
{
    /// <summary>
    /// Writes the destination row's knitting layer into the control-data cache: L0 when only front
    /// CA positions exist, L1 when only rear ones exist, and L0L1 when both occur or neither does.
    /// </summary>
    private void CalculateKwLayer(IRowData actualRow, CaFormInfo caFormInfo)
    {
        // The cache array is indexed by ControlDataKind cast to int, and the layer set below goes
        // into this shared slot of the destination row.
        var controlDataModuleNoBases = this.CacheDestRowData.ControlDataCache.ControlDataBaseRws;
        // Only an empty slot is seeded. An entry already present keeps its other data, and only
        // its knitting layer is overwritten below.
        if (controlDataModuleNoBases[(int)ControlDataKind.KwLayer] == null)
        {
            // Seeds the slot from the source row's KwLayer entry, or its default, via PhxClone and
            // GetWriteable. The cast to IControlDataKwLayerRw below relies on this slot holding
            // such an object.
            controlDataModuleNoBases[(int)ControlDataKind.KwLayer] =
                actualRow.GetOrDefault(ControlDataKind.KwLayer).PhxClone().GetWriteable();
        }

        // Bei beinder Warenseite, also KwLayer steht auf definiert, alles gut, 
        // Sonst bei einer Warenseite definierter Layer,
        // Defaultgröße für KwLayer 255 -> undefiniert
        if (caFormInfo.CaKnitPosData.Any(knitPosData => knitPosData.Layer == ExpandCaData.LayerInfo.Front) !=
            caFormInfo.CaKnitPosData.Any(knitPosData => knitPosData.Layer == ExpandCaData.LayerInfo.Rear))
        {
            ((IControlDataKwLayerRw)this.CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.KwLayer]).SetKnittingLayer(
                caFormInfo.CaKnitPosData.Any(knitPosData => knitPosData.Layer == ExpandCaData.LayerInfo.Front)
                    ? KwLayer.L0
                    : KwLayer.L1);
        }
        else
        {
            ((IControlDataKwLayerRw)this.CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.KwLayer]).SetKnittingLayer(
                KwLayer.L0L1);
        }
    }

    /// <summary>
    /// Walks rows backward from startRowIndex - 1 to row 0 and writes into borderInfo the border of
    /// the first row whose matching knit area yields a set position. With doBreakAtTransferPos, a
    /// shape-transfer border on a CA row stops the search and is reported through shapeTransferPos
    /// instead. If nothing is set, a fallback uses the CA source border. Returns true when
    /// borderInfo holds a real position, which is also the case if it already held one on entry and
    /// no row changed it.
    /// </summary>
    private bool FindMasterDown(
        BorderPosition borderPosition,
        KnitAreaItem currentKnitArea,
        int knitAreaIndexInFabricPiece,
        List<KnitAreaItem> knitAreasInFabricPiece,
        int startRowIndex,
        LayerInfo layerInfo,
        List<CaKnitPosItem> caKnitPosData,
        bool doBreakAtTransferPos,
        ref KnitAreaItem.BorderInformation borderInfo,
        out bool isCorrectKnitAreaFound,
        out int shapeTransferPos)
    {
        // Both out values start as "not found". shapeTransferPos stays int.MinValue unless a
        // transfer border stops the search, and the fallback after the loop runs only in that
        // case.
        isCorrectKnitAreaFound = false;
        shapeTransferPos = int.MinValue;

        // Hilfsvariable zum Nachvollziehen, warum eine aktuelle Werkstückreihe übersprungen wurde
        // dadurch eine Abbruchbedingung programmiert werden kann
        var errCode = ErrorCodeBorderPosition.Undefined;

        // Endlosschleife bis erste Reihe
        for (var i = startRowIndex - 1; i >= 0; i--) // -> zurück
        {
            // Rows carrying CA metadata are handled in the block below, and every path there ends
            // in break or continue. Only rows without metadata reach the span search further down.
            var row = this.State.GetRowByIndex(i);

            // Assigned by FindKnitAreaWithCa only on success, and read only after a successful
            // match.
            var correctKnitArea = (KnitAreaItem)null;
            // The metadata value is cast to CaFormInfo, so the entry under this key must hold that
            // type.
            var internalInfo = row.MetaData.GetCustomMetaData("CaInternalInformation");
            if (internalInfo != null)
            {
                // Stays null when layerInfo is neither Front nor Rear, which ends the search at
                // the check below.
                List<KnitAreaItem> correctKnitAreasOfRow = null;
                if (layerInfo == ExpandCaData.LayerInfo.Front)
                {
                    // Keeps only front-layer areas with the same multi-piece and KW-piece numbers
                    // as the current knit area, so borders of other pieces in the row are ignored.
                    correctKnitAreasOfRow = ((CaFormInfo)internalInfo.Value)
                                            .DestKnitAreaDataLayerFront.Where(
                                                ka => ka.TmpPatternMultiPieceNumber ==
                                                      currentKnitArea.TmpPatternMultiPieceNumber &&
                                                      ka.TmpPatternKwPieceNumber ==
                                                      currentKnitArea.TmpPatternKwPieceNumber).ToList();
                }
                else if (layerInfo == ExpandCaData.LayerInfo.Rear)
                {
                    correctKnitAreasOfRow = ((CaFormInfo)internalInfo.Value)
                                            .DestKnitAreaDataLayerRear.Where(
                                                ka => ka.TmpPatternMultiPieceNumber ==
                                                      currentKnitArea.TmpPatternMultiPieceNumber &&
                                                      ka.TmpPatternKwPieceNumber ==
                                                      currentKnitArea.TmpPatternKwPieceNumber).ToList();
                }

                // A CA row with no area of this piece ends the backward search without setting
                // borderInfo, leaving the result to the fallback after the loop.
                if (correctKnitAreasOfRow == null || correctKnitAreasOfRow.Count == 0)
                {
                    break;
                }

                // Always int.MinValue here, so FindKnitArea bounds its fast pass only by CA data
                // and never by a shape position.
                var shapePos = int.MinValue;

                if (
                    !this.FindKnitAreaWithCa(correctKnitAreasOfRow, borderPosition, knitAreaIndexInFabricPiece,
                        knitAreasInFabricPiece, caKnitPosData, shapePos, ref correctKnitArea, ref errCode))
                {
                    // Undefined and PossibleNextRow both move on to the next older row. Any other
                    // code, such as NoChance, ends the search.
                    if (errCode == ErrorCodeBorderPosition.Undefined)
                    {
                        continue;
                    }

                    // keine korrekte Stelle in der jetzigen Reihe gefunden
                    // mögliche Neueinstellung des Randes von oben -> weiter
                    if (errCode == ErrorCodeBorderPosition.PossibleNextRow)
                    {
                        continue;
                    }

                    // keine korrekte Stelle in der jetzigen Teilereihe gefunden und keine anderen Teilereihen zur Randbestimmung
                    // wenn Zugeordnet mit spalte = 0 noch ok
                    break;
                }

                // Set as soon as a matching area exists, even if its border is unset and the loop
                // goes on.
                isCorrectKnitAreaFound = true;
                if (borderPosition == ExpandCaData.BorderPosition.Left)
                {
                    // With doBreakAtTransferPos, a shape-transfer border ends the search and
                    // reports its position via shapeTransferPos without touching borderInfo. This
                    // also suppresses the fallback after the loop.
                    if (doBreakAtTransferPos && correctKnitArea.BorderLeft.IsShapeTransfer)
                    {
                        shapeTransferPos = correctKnitArea.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft);
                        break;
                    }

                    // int.MaxValue marks an unset left border, so this row gives no position and
                    // the search moves to the next older row.
                    if (correctKnitArea.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft) == int.MaxValue)
                    {
                        continue;
                    }

                    var borderPosLeft =
                        correctKnitArea.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft);
                    // With CA data, the border is widened to the leftmost used source needle. For
                    // example, border 12 with SrcUsedMinPos 8 gives 8, while SrcUsedMinPos 15
                    // keeps 12.
                    if (caKnitPosData.Count != 0)
                    {
                        var minUsedPos = caKnitPosData.First().SrcUsedMinPos;
                        borderInfo.CalculatedPos = minUsedPos <
                                                   borderPosLeft
                            ? minUsedPos
                            : borderPosLeft;
                    }
                    else
                    {
                        borderInfo.CalculatedPos = borderPosLeft;
                    }

                    borderInfo.DockingInfo = correctKnitArea.BorderLeft.DockingInfo;
                    break;
                }

                // Any borderPosition other than Left or Right skips the row.
                if (borderPosition != ExpandCaData.BorderPosition.Right)
                {
                    continue;
                }

                // The same transfer stop as on the left side, applied to the right border.
                if (doBreakAtTransferPos && correctKnitArea.BorderRight.IsShapeTransfer)
                {
                    shapeTransferPos = correctKnitArea.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft);
                    break;
                }

                // int.MinValue marks an unset right border, so this row is skipped.
                if (correctKnitArea.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft) == int.MinValue)
                {
                    continue;
                }

                borderInfo.CalculatedPos = correctKnitArea.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft);
                var borderPosRight = correctKnitArea.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft);
                // Widened to the rightmost used source needle. For example, border 30 with
                // SrcUsedMaxPos 34 gives 34.
                if (caKnitPosData.Count != 0)
                {
                    var maxUsedPos = caKnitPosData.Last().SrcUsedMaxPos;
                    borderInfo.CalculatedPos = maxUsedPos >
                                               borderPosRight
                        ? maxUsedPos
                        : borderPosRight;
                }
                else
                {
                    borderInfo.CalculatedPos = borderPosRight;
                }

                borderInfo.DockingInfo = correctKnitArea.BorderRight.DockingInfo;
                break;
            }

            // get part knitting layer
            var kwLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
            // Rows without CA metadata that knit only on the other layer are passed over: front
            // searches skip L1 rows and rear searches skip L0 rows, while L0L1 rows are checked
            // for both.
            if (layerInfo == ExpandCaData.LayerInfo.Front && kwLayer.KnittingLayer == KwLayer.L1)
            {
                continue;
            }

            if (layerInfo == ExpandCaData.LayerInfo.Rear && kwLayer.KnittingLayer == KwLayer.L0)
            {
                continue;
            }

            // A start module ends the backward search, so no border is read from this row or any
            // older one.
            if (this.IsAnyStartModuleInRow(row))
            {
                break;
            }

            // Each stored span carries the master and KW piece positions used by the filter below.
            var knitAreaSpans = this.knitAreaSpansPerRow[row.RowId];
            List<(PhxSpan<int> Span, byte MasterPos, byte KwPos)> shiftedKnitAreaSpans;
            // When columns were inserted on the left, every span start moves right by
            // InsertColumnCntLeft and the count is kept. For example, start 10 with 2 inserted
            // columns becomes 12.
            if (this.InsertColumnCntLeft > 0)
            {
                shiftedKnitAreaSpans = new List<(PhxSpan<int> Span, byte MasterPos, byte KwPos)>();
                foreach (var knitAreaSpan in knitAreaSpans)
                {
                    var newKnitAreaSpan = knitAreaSpan;
                    newKnitAreaSpan.span.Start += this.InsertColumnCntLeft;
                    shiftedKnitAreaSpans.Add(newKnitAreaSpan);
                }
            }
            else
            {
                shiftedKnitAreaSpans = new List<(PhxSpan<int> Span, byte MasterPos, byte KwPos)>(knitAreaSpans);
            }

            // Keeps only spans of the current knit area's multi-piece and KW piece, in stored
            // order, which FindKnitArea walks from the left or right end.
            var knitAreaSpansCa = shiftedKnitAreaSpans.Where(
                    shapeSpan =>
                        shapeSpan.MasterPos == currentKnitArea.TmpPatternMultiPieceNumber &&
                        shapeSpan.KwPos == currentKnitArea.TmpPatternKwPieceNumber)
                                                      .Select(area => area.Span)
                                                      .ToList();

            // find correct part of current row
            if (
                !this.FindKnitArea(knitAreaSpansCa, borderPosition, knitAreaIndexInFabricPiece,
                    knitAreasInFabricPiece, caKnitPosData, int.MinValue, out var knitAreaIndex, ref errCode))
            {
                // Unlike the CA-row path, a failed span search here always ends the loop.
                break;
            }

            isCorrectKnitAreaFound = true;
            // A left border is the span's first needle and a right border its last. For example,
            // start 12 with count 5 gives 12 or 16.
            var pos = borderPosition == ExpandCaData.BorderPosition.Left
                ? knitAreaSpansCa[knitAreaIndex].Start
                : knitAreaSpansCa[knitAreaIndex].Start + knitAreaSpansCa[knitAreaIndex].Count - 1;
            // Widened to the used CA source needles, as in the CA-row path.
            if (caKnitPosData.Count != 0)
            {
                pos = borderPosition == ExpandCaData.BorderPosition.Left
                    ? Math.Min(pos, caKnitPosData.First().SrcUsedMinPos)
                    : Math.Max(pos, caKnitPosData.Last().SrcUsedMaxPos);
            }

            // Docking info is read one needle outside the border, so left 12 reads 11 and right 16
            // reads 17.
            var dockingPos = borderPosition == ExpandCaData.BorderPosition.Left ? pos - 1 : pos + 1;
            borderInfo.CalculatedPos = pos;
            borderInfo.DockingInfo = this.GetDockingInfo(row, dockingPos, layerInfo);
            break;
        }

        // The fallback runs only without a transfer stop and while borderInfo still holds a
        // sentinel. It takes the CA source knit-area border, but only if that border is
        // non-negative.
        if (shapeTransferPos == int.MinValue &&
            (borderInfo.GetCalculatedPos(this.InsertColumnCntLeft) == int.MaxValue || borderInfo.GetCalculatedPos(this.InsertColumnCntLeft) == int.MinValue))
        {
            // Suche nach reiner Gestrickanfangsposition
            if (caKnitPosData.Count != 0)
            {
                if (borderPosition == ExpandCaData.BorderPosition.Left)
                {
                    if (caKnitPosData.First().SrcKnitAreaBorderLeftPos >= 0)
                    {
                        borderInfo.CalculatedPos = caKnitPosData.First().SrcKnitAreaBorderLeftPos;
                        // Docking info comes from the first entry's source row, one needle left of
                        // SrcColorFromPos.
                        borderInfo.DockingInfo = this.GetDockingInfo(caKnitPosData.First().SrcRow,
                            caKnitPosData.First().SrcColorFromPos - 1,
                            layerInfo);
                    }
                }
                else if (borderPosition == ExpandCaData.BorderPosition.Right)
                {
                    if (caKnitPosData.Last().SrcKnitAreaBorderRightPos >= 0)
                    {
                        borderInfo.CalculatedPos = caKnitPosData.Last().SrcKnitAreaBorderRightPos;
                        // Docking info is read from the last entry's source row at SrcColorFromPos
                        // - 1, the same offset the left side uses.
                        borderInfo.DockingInfo = this.GetDockingInfo(caKnitPosData.Last().SrcRow,
                            caKnitPosData.Last().SrcColorFromPos - 1,
                            layerInfo);
                    }
                }
            }
        }

        // Either sentinel, int.MaxValue or int.MinValue, counts as unset for both sides.
        return borderInfo.GetCalculatedPos(this.InsertColumnCntLeft) != int.MaxValue && borderInfo.GetCalculatedPos(this.InsertColumnCntLeft) != int.MinValue;
    }

    /// <summary>
    /// Walks rows forward from startRowIndex + 1 to the last row. On CA rows it accepts only a
    /// border flagged as master position or a shape transfer, and on other rows it takes the first
    /// matching span. Unlike FindMasterDown, shapePos is passed to the area match, a start module
    /// does not stop the search, and there is no fallback after the loop.
    /// </summary>
    private bool FindMasterUp(
        BorderPosition borderPosition,
        KnitAreaItem currentKnitArea,
        int knitAreaIndexInFabricPiece,
        List<KnitAreaItem> knitAreasInFabricPiece,
        int startRowIndex,
        int shapePos,
        LayerInfo layerInfo,
        List<CaKnitPosItem> caKnitPosData,
        ref KnitAreaItem.BorderInformation borderInfo)
    {
        // Hilfsvariable zum Nachvollziehen, warum eine aktuelle Werkstückreihe übersprungen wurde
        // dadurch eine Abbruchbedingung programmiert werden kann
        var errCode = ErrorCodeBorderPosition.Undefined;

        // Endlosschleife bis letzte Reihe
        for (var i = startRowIndex + 1; i < this.State.NrOfRows; i++)
        {
            // Rows with CA metadata are handled in the block below and never reach the span
            // search, since every path there ends in break or continue.
            var row = this.State.GetRowByIndex(i);

            // Assigned by FindKnitAreaWithCa only on success.
            var correctKnitArea = (KnitAreaItem)null;

            // The value under this key is cast to CaFormInfo below.
            var internalInfo = row.MetaData.GetCustomMetaData("CaInternalInformation");
            if (internalInfo != null)
            {
                List<KnitAreaItem> correctKnitAreasOfRow = null;
                if (layerInfo == ExpandCaData.LayerInfo.Front)
                {
                    // A CA row without any front-layer areas ends the forward search.
                    if (((CaFormInfo)internalInfo.Value).DestKnitAreaDataLayerFront.Length == 0)
                    {
                        break;
                    }

                    correctKnitAreasOfRow = ((CaFormInfo)internalInfo.Value)
                                            .DestKnitAreaDataLayerFront.Where(
                                                ka => ka.TmpPatternMultiPieceNumber ==
                                                      currentKnitArea.TmpPatternMultiPieceNumber &&
                                                      ka.TmpPatternKwPieceNumber ==
                                                      currentKnitArea.TmpPatternKwPieceNumber).ToList();
                }
                else if (layerInfo == ExpandCaData.LayerInfo.Rear)
                {
                    // A CA row without any rear-layer areas ends the forward search.
                    if (((CaFormInfo)internalInfo.Value).DestKnitAreaDataLayerRear.Length == 0)
                    {
                        break;
                    }

                    correctKnitAreasOfRow = ((CaFormInfo)internalInfo.Value)
                                            .DestKnitAreaDataLayerRear.Where(
                                                ka => ka.TmpPatternMultiPieceNumber ==
                                                      currentKnitArea.TmpPatternMultiPieceNumber &&
                                                      ka.TmpPatternKwPieceNumber ==
                                                      currentKnitArea.TmpPatternKwPieceNumber).ToList();
                }

                // Also reached when layerInfo is neither Front nor Rear, which ends the search
                // with borderInfo unchanged.
                if (correctKnitAreasOfRow == null || correctKnitAreasOfRow.Count == 0)
                {
                    break;
                }

                if (!this.FindKnitAreaWithCa(correctKnitAreasOfRow, borderPosition, knitAreaIndexInFabricPiece,
                        knitAreasInFabricPiece, caKnitPosData, shapePos, ref correctKnitArea, ref errCode))
                {
                    // Undefined and PossibleNextRow move on to the next newer row. Other codes end
                    // the search, and borderInfo keeps its entry value.
                    if (errCode == ErrorCodeBorderPosition.Undefined)
                    {
                        continue;
                    }

                    // keine korrekte Stelle in der jetzigen Reihe gefunden
                    // mögliche Neueinstellung des Randes von oben -> weiter
                    if (errCode == ErrorCodeBorderPosition.PossibleNextRow)
                    {
                        continue;
                    }

                    // keine korrekte Stelle in der jetzigen Reihe gefunden und keine neue zu erwarten
                    // folglich den letzten nehmen
                    break;
                }

                // On a CA row, only a master-position border or a shape transfer sets the result.
                // Any other border falls through to the continue below.
                if (borderPosition == ExpandCaData.BorderPosition.Left)
                {
                    // A master-position border is taken as is, together with its own docking info.
                    if (correctKnitArea.BorderLeft.IsMasterPos)
                    {
                        borderInfo.CalculatedPos =
                            correctKnitArea.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft);
                        borderInfo.DockingInfo = correctKnitArea.BorderLeft.DockingInfo;
                        break;
                    }
                    else if (correctKnitArea.BorderLeft.IsShapeTransfer &&
                             caKnitPosData.Count != 0 &&
                             caKnitPosData.First().SrcKnitAreaBorderLeftPos >= 0)
                    {
                        // At a shape transfer, the CA source left border is used instead, provided
                        // CA data exists and that border is non-negative. Docking info is then
                        // Undefined.
                        borderInfo.CalculatedPos = caKnitPosData.First().SrcKnitAreaBorderLeftPos;
                        borderInfo.DockingInfo = DockingSymbols.Undefined;
                        break;
                    }
                }
                else if (borderPosition == ExpandCaData.BorderPosition.Right)
                {
                    // The same rules as for Left, applied to the right border.
                    if (correctKnitArea.BorderRight.IsMasterPos)
                    {
                        borderInfo.CalculatedPos =
                            correctKnitArea.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft);
                        borderInfo.DockingInfo = correctKnitArea.BorderRight.DockingInfo;
                        break;
                    }
                    else if (correctKnitArea.BorderRight.IsShapeTransfer &&
                             caKnitPosData.Count != 0 &&
                             caKnitPosData.Last().SrcKnitAreaBorderRightPos >= 0)
                    {
                        // Uses the last CA entry's source right border, and docking info is
                        // Undefined.
                        borderInfo.CalculatedPos = caKnitPosData.Last().SrcKnitAreaBorderRightPos;
                        borderInfo.DockingInfo = DockingSymbols.Undefined;
                        break;
                    }
                }

                // Zuordnung zu einem bestimmten Werkstück
                // hier keine Position gefunden, da nicht belegt -> nächster Aufruf nächste Werkstückreihe
                continue;
            }

            // get knitting layer
            var kwLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
            // Rows knitting only on the other layer are skipped, as in FindMasterDown.
            if (layerInfo == ExpandCaData.LayerInfo.Front && kwLayer.KnittingLayer == KwLayer.L1)
            {
                continue;
            }

            if (layerInfo == ExpandCaData.LayerInfo.Rear && kwLayer.KnittingLayer == KwLayer.L0)
            {
                continue;
            }

            // Each stored span carries the master and KW piece positions used by the filter below.
            var knitAreaSpans = this.knitAreaSpansPerRow[row.RowId];
            List<(PhxSpan<int> Span, byte MasterPos, byte KwPos)> shiftedKnitAreaSpans;
            // Inserted left columns shift every span start by InsertColumnCntLeft.
            if (this.InsertColumnCntLeft > 0)
            {
                shiftedKnitAreaSpans = new List<(PhxSpan<int> Span, byte MasterPos, byte KwPos)>();
                foreach (var knitAreaSpan in knitAreaSpans)
                {
                    var newKnitAreaSpan = knitAreaSpan;
                    newKnitAreaSpan.span.Start += this.InsertColumnCntLeft;
                    shiftedKnitAreaSpans.Add(newKnitAreaSpan);
                }
            }
            else
            {
                shiftedKnitAreaSpans = new List<(PhxSpan<int> Span, byte MasterPos, byte KwPos)>(knitAreaSpans);
            }

            // Keeps only spans of the current knit area's pieces, in stored order.
            var knitAreaSpansCa = shiftedKnitAreaSpans.Where(
                    shapeSpan =>
                        shapeSpan.MasterPos == currentKnitArea.TmpPatternMultiPieceNumber &&
                        shapeSpan.KwPos == currentKnitArea.TmpPatternKwPieceNumber)
                                                      .Select(area => area.Span)
                                                      .ToList();

            // finde zugehörigen Teil der jetzigen Reihe
            if (
                !this.FindKnitArea(knitAreaSpansCa, borderPosition, knitAreaIndexInFabricPiece,
                    knitAreasInFabricPiece, caKnitPosData, shapePos, out var knitAreaIndex, ref errCode))
            {
                // A failed span search on a non-CA row ends the forward search.
                break;
            }

            // The span's first needle for Left and its last needle for Right.
            var pos = borderPosition == ExpandCaData.BorderPosition.Left
                ? knitAreaSpansCa[knitAreaIndex].Start
                : knitAreaSpansCa[knitAreaIndex].Start + knitAreaSpansCa[knitAreaIndex].Count - 1;
            if (caKnitPosData.Count != 0)
            {
                pos = borderPosition == ExpandCaData.BorderPosition.Left
                    ? Math.Min(pos, caKnitPosData.First().SrcUsedMinPos)
                    : Math.Max(pos, caKnitPosData.Last().SrcUsedMaxPos);
            }

            // Docking info is read one needle outside the found border.
            var dockingPos = borderPosition == ExpandCaData.BorderPosition.Left ? pos - 1 : pos + 1;
            borderInfo.CalculatedPos = pos;
            borderInfo.DockingInfo = this.GetDockingInfo(row, dockingPos, layerInfo);
            break;
        }

        // Success means a real position exists, with int.MaxValue and int.MinValue both counting
        // as unset.
        return borderInfo.GetCalculatedPos(this.InsertColumnCntLeft) != int.MaxValue && borderInfo.GetCalculatedPos(this.InsertColumnCntLeft) != int.MinValue;
    }

    /// <summary>
    /// Turns each CA knit area into a needle span, filling unset borders with the bed edges, and
    /// lets FindKnitArea choose one. The chosen area is returned through knitAreaOfRow. On failure,
    /// knitAreaOfRow is left untouched and errCode carries FindKnitArea's reason.
    /// </summary>
    private bool FindKnitAreaWithCa(
        List<KnitAreaItem> tmpAreasOfRowWithCa,
        BorderPosition borderPosition,
        int knitAreaIndexInFabricPiece,
        List<KnitAreaItem> knitAreasInFabricPiece,
        List<CaKnitPosItem> caKnitPosData,
        int shapePos,
        ref KnitAreaItem knitAreaOfRow,
        ref ErrorCodeBorderPosition errCode)
    {
        // Built in input order, so the index chosen by FindKnitArea maps straight back to
        // tmpAreasOfRowWithCa.
        var tmpAreasOfRow = new List<PhxSpan<int>>();
        foreach (var area in tmpAreasOfRowWithCa)
        {
            var leftPos = area.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft);
            var rightPos = area.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft);
            PhxSpan<int> span;
            // int.MaxValue as the left position means the area is open at its start. The span then
            // runs from needle 0 to rightPos, so rightPos 9 gives start 0 and count 10.
            if (leftPos == int.MaxValue) // Area Anfang
            {
                // With both sides unset, the span gets start -1 and count 0. Its last needle, -2,
                // never passes FindKnitArea's overlap test against a non-negative left bound.
                if (rightPos == int.MinValue)
                {
                    // Normalwert für ende vorhanden + einlegen des Zusatzrandes -> besser die gesamte Maschine nehmen
                    span = new PhxSpan<int>(-1, 0);
                }
                else
                {
                    span = new PhxSpan<int>(0, rightPos + 1);
                }
            }
            else if (rightPos == int.MinValue) // Area Ende
            {
                // With the right side open, the span runs from leftPos to the last needle. For
                // example, 200 needles and leftPos 150 give count 50, covering needles 150 to 199.
                span = new PhxSpan<int>(leftPos, this.State.NrOfNeedles - leftPos);
            }
            else
            {
                // With both borders set, left 5 and right 9 give start 5 and count 5.
                span = new PhxSpan<int>(leftPos, rightPos - leftPos + 1);
            }

            tmpAreasOfRow.Add(span);
        }

        if (this.FindKnitArea(tmpAreasOfRow, borderPosition, knitAreaIndexInFabricPiece, knitAreasInFabricPiece,
                caKnitPosData, shapePos, out var checkedIndex, ref errCode))
        {
            knitAreaOfRow = tmpAreasOfRowWithCa[checkedIndex];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks one span index for the requested border, scanning from the left end for Left and from
    /// the right end for Right. A fast pass runs only when CA data or a shape position supplies
    /// bounds. It accepts the first span that overlaps those bounds and lies clear of the
    /// neighbouring knit area in the fabric piece. Otherwise IsCorrectKnitArea decides span by
    /// span. Returns false with knitAreaIndex -1 when neither pass accepts.
    /// </summary>
    private bool FindKnitArea(
        List<PhxSpan<int>> tmpAreasOfTmpRow,
        BorderPosition borderPosition,
        int knitAreaIndexInFabricPiece,
        List<KnitAreaItem> knitAreasInFabricPiece,
        List<CaKnitPosItem> caKnitPosData,
        int shapePos,
        out int knitAreaIndex,
        ref ErrorCodeBorderPosition errCode)
    {
        knitAreaIndex = -1;
        // wenn kein Ca vorhanden, ist das der ganze Bereich
        Int32 borderLeft = 0;
        // Without CA data or a shape position, the bounds cover the whole bed, from needle 0 to
        // NrOfNeedles - 1.
        Int32 borderRight = this.State.NrOfNeedles - 1;

        var caAvailable = false;
        if (caKnitPosData.Count != 0)
        {
            // The first CA entry supplies the left bound and the last entry the right bound.
            borderLeft = caKnitPosData.First().SrcKnitAreaBorderLeftPos;
            borderRight = caKnitPosData.Last().SrcKnitAreaBorderRightPos;
            caAvailable = true;
        }
        else
        {
            // A shape position replaces only the bound on the searched side. For example, Left
            // with shapePos 40 gives bounds 40 to NrOfNeedles - 1.
            if (shapePos != int.MinValue)
            {
                if (borderPosition == ExpandCaData.BorderPosition.Left)
                {
                    borderLeft = shapePos;
                }
                else
                {
                    borderRight = shapePos;
                }

                caAvailable = true;
            }
        }

        // The starting index is 0 for Left and the last index for Right. With an empty list this
        // is 0 or -1, and both loops run zero times.
        var slowEntry =
            borderPosition == ExpandCaData.BorderPosition.Left
                ? 0
                : tmpAreasOfTmpRow.Count - 1;
        if (caAvailable) // Schnelleintritt bei Kaauswertung
        {
            // Steps by +1 for Left and -1 for Right, and stops once i leaves the list.
            for (var i = slowEntry;
                 i >= 0 &&
                 i < tmpAreasOfTmpRow.Count;
                 i = borderPosition == ExpandCaData.BorderPosition.Left ? i + 1 : i - 1)
            {
                // Overlap test: the span starts at or before the right bound and ends at or after
                // the left bound. For example, bounds 10 to 40 and a span at 30 with count 20,
                // covering needles 30 to 49, overlap.
                if (tmpAreasOfTmpRow[i].Start <= borderRight &&
                    tmpAreasOfTmpRow[i].Start + tmpAreasOfTmpRow[i].Count - 1 >= borderLeft)
                {
                    var leftMax = int.MaxValue;
                    var rightMin = int.MinValue;
                    // The neighbour is the previous knit area of the fabric piece for Left and the
                    // next one for Right, read without column shift. The first area on Left and
                    // the last on Right have no neighbour.
                    if (borderPosition == ExpandCaData.BorderPosition.Left && knitAreaIndexInFabricPiece > 0)
                    {
                        leftMax = knitAreasInFabricPiece[knitAreaIndexInFabricPiece - 1].BorderLeft.GetCalculatedPos(0);
                        rightMin = knitAreasInFabricPiece[knitAreaIndexInFabricPiece - 1].BorderRight.GetCalculatedPos(0);
                    }
                    else if (borderPosition == ExpandCaData.BorderPosition.Right &&
                             knitAreaIndexInFabricPiece < knitAreasInFabricPiece.Count - 1)
                    {
                        leftMax = knitAreasInFabricPiece[knitAreaIndexInFabricPiece + 1].BorderLeft.GetCalculatedPos(0);
                        rightMin =
                            knitAreasInFabricPiece[knitAreaIndexInFabricPiece + 1].BorderRight.GetCalculatedPos(0);
                    }

                    // Without a neighbour, or when either neighbour border is unset, the fast pass
                    // accepts nothing for this span.
                    if (leftMax != int.MaxValue && rightMin != int.MinValue)
                    {
                        // Accepted when the span lies wholly right of the neighbour's right border
                        // or wholly left of its left border. For example, a neighbour at 0 to 25
                        // and a span starting at 30 is accepted.
                        if (tmpAreasOfTmpRow[i].Start > rightMin ||
                            tmpAreasOfTmpRow[i].Start + tmpAreasOfTmpRow[i].Count - 1 < leftMax)
                        {
                            knitAreaIndex = i;
                            return true;
                        }
                    }
                }
            }
        }

        for (var i = slowEntry;
             i >= 0 &&
             i < tmpAreasOfTmpRow.Count;
             i = borderPosition == ExpandCaData.BorderPosition.Left ? i + 1 : i - 1)
        {
            // errCode is reset for each span, so after the loop it holds the reason for the last
            // span checked.
            errCode = ErrorCodeBorderPosition.Undefined;
            if (
                IsCorrectKnitArea(borderPosition, knitAreaIndexInFabricPiece,
                    knitAreasInFabricPiece.Count, i,
                    tmpAreasOfTmpRow.Count,
                    borderPosition == ExpandCaData.BorderPosition.Left, ref errCode))
            {
                knitAreaIndex = i;
                return true;
            }

            // PossibleNextRow stops the scan at once, and the callers read errCode to decide
            // whether another row is tried.
            if (errCode == ErrorCodeBorderPosition.PossibleNextRow)
            {
                break;
            }

            // NoChance also stops the scan, and the callers then end their row search.
            if (errCode == ErrorCodeBorderPosition.NoChance)
            {
                break;
            }
        }

        // Also reached with an empty list. In that case errCode keeps its incoming value, because
        // the slow loop never ran.
        return false;
    }
}
