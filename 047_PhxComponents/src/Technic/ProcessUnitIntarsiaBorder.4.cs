namespace Phx.Components.Technic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Problem definition:
/// 10,446  / 2 - 1
/// 19,337 / 3 - 1
/// 
/// T1:
/// 10,438
/// 2148
/// 
/// T2:
/// 18,861
/// 7793
/// 
/// T3:
/// 2100
/// 1034
/// 
/// JAC:
/// 10,446		Rev 11.01.01	16b[]			Re: Grenze nach links, Wenden (Ursprung Bereich 10,472)
/// 10,440		Rev 11.01.01	8b[]			Re: Grenze nach rechts, Wenden (Ursprung Bereich 10,472)
/// 
/// 19,337		Rev 11.01.01	16b[]			Re: Grenze nach links, Wenden (Ursprung Bereich 18,860)
/// 18,856  	Rev 11.01.01	8b[]			Re: Grenze nach rechts, Wenden (Ursprung Bereich 18,860)
/// 
/// 2039		Rev 11.01.01	16b[]			Re: Grenze nach links (Ursprung Bereich 2100)
/// 2083		Rev 11.01.01	8b[]			Re: Grenze nach rechts (Ursprung Bereich 2100)
/// 
/// Begriffserklärungen
/// Bereich: Untereinanderliegende Reihen bzw. Masche, welcher die Grenze bildet (siehe Beispiele)
/// Ursprung einer Grenze: Die erste/zweite Reihe bzw. Masche eines Bereiches, welcher die Farbe der Grenze bestimmt (siehe Beispiele oben)
/// 
/// die designFarbe ist hier egal
/// </summary>
public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
{
    private BorderRangeInfo? ComputeBorderRangeLeft(YcRangeInfo ycRangeAct, int actRowIndex, bool isMultigauge)
    {
        // wenn die borderproc beim rapp wäre, dann würde der rapp schon die border bearbeiten, dies ist nachgewiesen, bei den Reihen die am Rapp Anfang liegen.
        // hier auch nachgewiesen. Auch bei einer Wendung wird nichts gemacht, wenn es wenden sind, diese liegen neben dem rapp Anfang. Derzeit werden nur Grenzen am Rapp Anfang nicht gemacht.
        // für Multicolor gilt dies wohl auch, man müsste noch genau Prüfen wie die Grenze rein kommt.
        if (! isMultigauge)
        {
            // For single-gauge areas a left neighbour that is outside or already a border ends
            // processing here.
            if (ycRangeAct.LeftNeighbor.isOutside ||
                ycRangeAct.LeftNeighbor.isBorder)
            {
                return null; 
            }
        }

        var actRowData = this.patternDataByRowIndex[actRowIndex];
        // Rows locked with Block or Start get no left border.
        if (actRowData.CdControlData[(int)ControlDataKind.LockRearrangeRow] is IControlDataLockRearrangeRow locked)
        {
            if (locked.LockInstruction == LockInstructionKind.Block ||
                locked.LockInstruction == LockInstructionKind.Start)
            {
                return null; // gesperrte Reihen, bei denen doch Grenzen durch den Nähkopf gemacht werden sollen werden überarbeitet.
            }
        }

        int referenceRowIndex = -1;
        // Multigauge on either side always creates a border, even when no feed range is found, in
        // which case the feed stays empty.
        bool createBorderRange = isMultigauge || ycRangeAct.LeftNeighbor.isMultigauge; // wenn keines von beidenEinmaltuch,danndieillenBorerstden weil keine koppelausageMein
        bool isShortening = false;
        // A step form is used only when the left neighbour is not multigauge; later branches can
        // still switch it off.
        bool withStepForm = ! ycRangeAct.LeftNeighbor.isMultigauge; // dadurch kommt in die Druckform 1 rein, wenn die rechte seite multigauge ist, was aber auch falsch sein könnte.
        PhxSpan<int> rangeFeeding = PhxSpan<int>.Empty;

        switch (ycRangeAct.Direction)
        {
            case CarriageDirection.RightToLeft:
            {
                // Multigauge rows look two matching rows back, others one.
                if (this.FindPrevRowWithColor(actRowIndex, ycRangeAct, out referenceRowIndex, out var ycRefRow, isMultigauge ? 2 : 1))
                {
                    // The reference row only counts if one of its colours matches the first colour
                    // of this area.
                    if (ycRefRow.UsedColors.Any(entry => entry.SingleYcDefinitionColor == ycRangeAct.UsedColors.First().SingleYcDefinitionColor))
                    {
                        var ycRefRowLeftBorderRefPos = ycRefRow.Span.Start;
                        // When both rows have a multigauge left neighbour, the left edge of the
                        // earlier border from the reference row, if one was recorded, replaces the
                        // reference area's start.
                        if (ycRangeAct.LeftNeighbor.isMultigauge && ycRefRow.LeftNeighbor.isMultigauge)
                        {
                            withStepForm = false;
                            var referenceBorderRow = this.borderRanges.FirstOrDefault(borderRange => borderRange.insertRowIndex == referenceRowIndex && borderRange.PatternSpan == ycRefRow.Span && borderRange.isLeft);
                            if (referenceBorderRow is not null)
                            {
                                ycRefRowLeftBorderRefPos = referenceBorderRow.FirstLastPositionAfterFeedCorrection;
                            }
                        }

                        // Example: reference edge 10 and area start 14 give an extending feed from
                        // 10 with length 4.
                        if (ycRangeAct.Span.Start > ycRefRowLeftBorderRefPos)
                        {
                            createBorderRange = true;
                            rangeFeeding = new PhxSpan<int>(ycRefRowLeftBorderRefPos, ycRangeAct.Span.Start - ycRefRowLeftBorderRefPos);
                        }
                        else if ((isMultigauge || ycRangeAct.LeftNeighbor.isMultigauge) && ycRangeAct.Span.Start < ycRefRowLeftBorderRefPos) // Multi Gauge müssen immer eine Grenze haben.
                        {
                            isShortening = true;
                            rangeFeeding = new PhxSpan<int>(ycRangeAct.Span.Start, ycRefRowLeftBorderRefPos - ycRangeAct.Span.Start);
                        }
                    }
                }
                else // In dem Case, dass es eine Multi Gauge ist und keine korespondierende Reihe gefunden wird, dann soll ja was passieren. 
                {
                    if (isMultigauge)
                    {
                        withStepForm = false;
                    }
                }

                break;
            }
            case CarriageDirection.LeftToRight:
            {
                // A multigauge area running left to right gets a border without a step form and
                // without a reference row, so referenceRowIndex stays -1.
                if (isMultigauge)
                {
                    withStepForm = false; // Wenn eine doppelte ist, dann soll auch keine Step Form gezogen werden. 
                }
                else if (this.FindNextRowWithColor(actRowIndex, ycRangeAct, out referenceRowIndex, out var ycRefRow) &&
                    ycRefRow.UsedColors.Any(entry => entry.SingleYcDefinitionColor == ycRangeAct.UsedColors.First().SingleYcDefinitionColor))
                {
                    if (ycRangeAct.LeftNeighbor.isMultigauge) // es gibt doppelte rechts in der nächsten Reihe mit der milttelgrossen T3 Breite, diese müssen bearbeitet werden.
                    {
                        // Shape span of this row that starts at or left of the area and reaches at
                        // least to its end; FirstOrDefault gives a default span if none fits.
                        var patternSpanShapeToLastAct = patternDataByRowIndex[actRowIndex]
                            .shapeSpans.FirstOrDefault(shapeSpan => shapeSpan.ShapeSpan.Start <= ycRangeAct.Span.Start &&
                                ! (shapeSpan.ShapeSpan.Start + shapeSpan.ShapeSpan.Count < ycRangeAct.Span.Start + ycRangeAct.Span.Count)).ShapeSpan;
                        // Only right-side multigauge borders from this visual row through the
                        // visual row after the reference row take part in the mirror search.
                        var validBorderRanges = this.borderRanges
                            .Where(borderRange => borderRange.isMultigauge &&
                                borderRange.isLeft == false &&
                                borderRange.originalVisRow >= actRowData.visualRowNumber &&
                                borderRange.originalVisRow <= patternDataByRowIndex[referenceRowIndex].visualRowNumber + 1)
                            .ToArray();

                        BorderRangeInfo? borderRangeInActRowToSelfMirror = null,
                                         borderRangeInPrevRowToActMirror = null,
                                         borderRangeInPrevRowToNextMirror = null;

                        bool hasBorderRangeInNextRowFlush = false;

                        for (int i = 0; i < validBorderRanges.Length; i++)
                        {
                            PhxSpan<int> checkShapeToAct;
                            int checkRowToNextMirror;

                            // A multigauge right border is taken as the "next mirror" only if it
                            // lies strictly between the current and reference rows, ends exactly
                            // where the reference area starts, and its shape still reaches past
                            // the start of the current shape; the first such match ends the
                            // search.
                            if (validBorderRanges[i].insertRowIndex > actRowIndex &&
                                  validBorderRanges[i].insertRowIndex < referenceRowIndex &&
                                 (validBorderRanges[i].PatternSpan.Start + validBorderRanges[i].PatternSpan.Count) == ycRefRow.Span.Start)
                            {
                                checkRowToNextMirror = validBorderRanges[i].insertRowIndex;
                                checkShapeToAct = this.patternDataByRowIndex[checkRowToNextMirror].shapeSpans.FirstOrDefault(shapeSpan => shapeSpan.ShapeSpan.Start <= validBorderRanges[i].PatternSpan.Start &&
                                    ! (shapeSpan.ShapeSpan.Start + shapeSpan.ShapeSpan.Count < validBorderRanges[i].PatternSpan.Start + validBorderRanges[i].PatternSpan.Count)).ShapeSpan;

                                if (checkShapeToAct.Start + checkShapeToAct.Count > patternSpanShapeToLastAct.Start)
                                {
                                    borderRangeInPrevRowToNextMirror = validBorderRanges[i];
                                    break;
                                }
                            }

                            if (validBorderRanges[i].insertRowIndex < actRowIndex &&
                                validBorderRanges[i].originalVisRow == actRowData.visualRowNumber &&
                                (validBorderRanges[i].PatternSpan.Start + validBorderRanges[i].PatternSpan.Count) == ycRangeAct.Span.Start)
                            {
                                // Among right borders inserted before this row for the same visual
                                // row and ending exactly at this area's start, the one inserted
                                // latest wins.
                                if (borderRangeInActRowToSelfMirror == null ||
                                     borderRangeInActRowToSelfMirror.insertRowIndex < validBorderRanges[i].insertRowIndex)
                                {
                                    checkRowToNextMirror = validBorderRanges[i].insertRowIndex;
                                    checkShapeToAct = this.patternDataByRowIndex[checkRowToNextMirror].shapeSpans.FirstOrDefault(shapeSpan => shapeSpan.ShapeSpan.Start <= validBorderRanges[i].PatternSpan.Start &&
                                        ! (shapeSpan.ShapeSpan.Start + shapeSpan.ShapeSpan.Count < validBorderRanges[i].PatternSpan.Start + validBorderRanges[i].PatternSpan.Count)).ShapeSpan;

                                    if (checkShapeToAct.Start + checkShapeToAct.Count > patternSpanShapeToLastAct.Start)
                                    {
                                        borderRangeInActRowToSelfMirror = validBorderRanges[i];
                                    }
                                }
                            }
                            else if (!hasBorderRangeInNextRowFlush &&
                                      validBorderRanges[i].insertRowIndex > referenceRowIndex &&
                                      validBorderRanges[i].originalVisRow == (patternDataByRowIndex[referenceRowIndex].visualRowNumber + 1) &&
                                      validBorderRanges[i].PatternSpan.Start < ycRefRow.Span.Start)
                            {
                                // Among these candidates the one reaching furthest right is kept,
                                // judged by the end of its pattern span.
                                if (borderRangeInPrevRowToActMirror == null ||
                                    ((borderRangeInPrevRowToActMirror.PatternSpan.Start + borderRangeInPrevRowToActMirror.PatternSpan.Count) < (validBorderRanges[i].PatternSpan.Start + validBorderRanges[i].PatternSpan.Count)))
                                {
                                    // hier müssen nur die Ranges gesucht werden, wenn nur ein akt rechts und ein gegenüber multigauge sind
                                    if ((validBorderRanges[i].PatternSpan.Start + validBorderRanges[i].PatternSpan.Count) > ycRefRow.Span.Start)
                                    {
                                        hasBorderRangeInNextRowFlush = true; // Wenn es solche Borders in der direkt folgenden Reihe gibt, dann kann man es aussen vorlassen. 
                                        borderRangeInPrevRowToActMirror = null;
                                    }
                                    else
                                    {
                                        // A candidate is dropped if any colour area in the rows
                                        // between the reference row and its insert row starts left
                                        // of the reference area and reaches past the candidate's
                                        // end.
                                        var ingoreNormalColorRange = new List<YcRangeInfo>();
                                        for (int idx = referenceRowIndex + 1; idx < validBorderRanges[i].insertRowIndex; idx++)
                                        {
                                            ingoreNormalColorRange.AddRange(this.patternDataByRowIndex[idx].ycRangesOfRow);
                                        }

                                        if (! ingoreNormalColorRange.Any(ycRange => ycRange.Span.Start < ycRefRow.Span.Start && (ycRange.Span.Start + ycRange.Span.Count) > (validBorderRanges[i].PatternSpan.Start + validBorderRanges[i].PatternSpan.Count)))
                                        {
                                            checkRowToNextMirror = validBorderRanges[i].insertRowIndex;
                                            checkShapeToAct = this.patternDataByRowIndex[checkRowToNextMirror].shapeSpans.FirstOrDefault(shapeSpan => shapeSpan.ShapeSpan.Start <= validBorderRanges[i].PatternSpan.Start &&
                                                ! (shapeSpan.ShapeSpan.Start + shapeSpan.ShapeSpan.Count < validBorderRanges[i].PatternSpan.Start + validBorderRanges[i].PatternSpan.Count)).ShapeSpan;

                                            if (checkShapeToAct.Start + checkShapeToAct.Count > patternSpanShapeToLastAct.Start)
                                            {
                                                borderRangeInPrevRowToActMirror = validBorderRanges[i];
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // With no next-mirror border, the feed runs from one stitch right of the
                        // leftmost of the two other mirror positions up to the area start;
                        // int.MaxValue marks that neither was found.
                        if (borderRangeInPrevRowToNextMirror == null) // border Ranges sind schwierig zu verfolgen, weil diese frequentiert wenden können z.B. NL_49_VCA_REA_DIRTY, Gruppe NL46_4_99. 
                        {
                            int rightMirrorBorderPos = int.MaxValue;
                            if (borderRangeInActRowToSelfMirror != null)
                            {
                                rightMirrorBorderPos = borderRangeInActRowToSelfMirror.FirstLastPositionAfterFeedCorrection;
                            }
                            if (borderRangeInPrevRowToActMirror != null)
                            {
                                rightMirrorBorderPos = Math.Min(rightMirrorBorderPos, borderRangeInPrevRowToActMirror.FirstLastPositionAfterFeedCorrection);
                            }

                            // Example: mirror position 20 and area start 25 give a feed from 21 of
                            // length 4; at start 21 or less no feed is set.
                            if (rightMirrorBorderPos != int.MaxValue && (rightMirrorBorderPos + 1) < ycRangeAct.Span.Start)
                            {
                                rangeFeeding = new PhxSpan<int>(rightMirrorBorderPos + 1, ycRangeAct.Span.Start - (rightMirrorBorderPos + 1));
                            }
                        }
                        else // Wenn es eine passende Grenze in der Vorreihe gibt, dann nicht bearbeiten. 
                        {
                            withStepForm = false;
                            // Example: mirror position 30, area start 35 gives feed 31 with length
                            // 4. Mirror position 40, area start 35 gives a shortening feed from 35
                            // with length 6, so the mirror position is included. Mirror position
                            // 34 (exactly start minus one) sets no feed but still creates the
                            // border.
                            if (borderRangeInPrevRowToNextMirror.FirstLastPositionAfterFeedCorrection + 1 < ycRangeAct.Span.Start)
                            {
                                var feedStart = borderRangeInPrevRowToNextMirror.FirstLastPositionAfterFeedCorrection + 1;
                                var feedRange = ycRangeAct.Span.Start - feedStart;
                                rangeFeeding = new PhxSpan<int>(feedStart, feedRange);
                            }
                            else if (borderRangeInPrevRowToNextMirror.FirstLastPositionAfterFeedCorrection >= ycRangeAct.Span.Start)
                            {
                                // hier soll der Grenzfeed zu kurz gemacht werden
                                var feedStart = ycRangeAct.Span.Start;
                                var feedRange = borderRangeInPrevRowToNextMirror.FirstLastPositionAfterFeedCorrection - feedStart + 1;
                                rangeFeeding = new PhxSpan<int>(feedStart, feedRange);
                                isShortening = true;
                            }
                            createBorderRange = true; // Für die Ursprungs Reihe neue Solin Form zuweisen, weil eine NC Grenze zu weit geht
                        }
                    }
                    else if (ycRangeAct.Span.Start > ycRefRow.Span.Start)
                    {
                        createBorderRange = true;
                        rangeFeeding = new PhxSpan<int>(ycRefRow.Span.Start, ycRangeAct.Span.Start - ycRefRow.Span.Start);
                    }
                }
                break;
            }
            default:
                break;
        }

        // The recorded border is added to borderRanges, so later calls of this method and the
        // mirror search see it.
        if (createBorderRange)
        {
            var actColor = (Key16)ycRangeAct.UsedColors.First().SingleDesignColor;
            var tableItem = this.tableCp[actColor];

            byte formStepToUse = 0;
            // Without a step form the step value stays 0.
            if(withStepForm)
            {
                formStepToUse = isMultigauge ? tableItem.BorderProcessing.GetStepMultiGauge() : tableItem.BorderProcessing.GetStepLeft();
            }

            // The final true marks this border as a left border, which the isLeft searches above
            // rely on.
            var borderRange = new BorderRangeInfo(ycRangeAct.Span, actRowIndex, actRowData.rowId, true)
            {
                originalVisRow = actRowData.visualRowNumber,
                isMultigauge = isMultigauge,
                isNeighborMultigauge = ycRangeAct.LeftNeighbor.isMultigauge,
                isJac = actRowData.ndJacKey[ycRangeAct.Span.Start].Key > 0,
                designColor = (Key16)ycRangeAct.UsedColors.First().DesignColor,
                singleDesignColor = (Key16)ycRangeAct.UsedColors.First().SingleDesignColor,
                ycDefinitionColor = (Key16)ycRangeAct.UsedColors.First().YcDefinitionColor,
                feedRange = rangeFeeding, // fine feed range
                referenceRowIndex = referenceRowIndex,
                isShortening = isShortening,

                feedKeyOrId = tableItem.BorderProcessing.GetLeftCorrectingKnittingElement(), // 16,337 ist richtig, ich brauche nur fix die Information, welche Richtung ich raus bekomme, Block erübrigt sich dann
                stepByFPM = formStepToUse,
                feedTransitionCoarseToFineKeyOrId = tableItem.BorderProcessing.GetMultiGaugeKnittingElement(),
            };

            this.borderRanges.Add(borderRange);
            return borderRange;
        }

        return null;
    }
}
