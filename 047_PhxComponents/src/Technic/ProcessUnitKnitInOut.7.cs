/*
 * Copies a knitting element (KE) pattern into the production pattern held in State, and can add a
 * single kick-back row. ComputeInsertRanges turns a requested insert span into a list of
 * InsertInfo pieces by walking the tile's repeat ranges. It handles the empty ranges first,
 * starting with the one that holds the start point, and then fills whatever is left from the first
 * non-empty range. ComputeInsertInfoForRange does the splitting for one range: it cuts the span
 * into a leading partial piece, a number of full repetitions and a trailing rest, in an order set
 * by the range symbol. SetKeDataToPattern reads an InfoForInsert (rows plus pieces) and writes
 * needle data, colours, control data and shape flags from the chosen source state into State.
 * SetKickBackRow loads the kick-back KE into the shared field keForKickBack, inserts one row,
 * hands it to SetKeDataToPattern, and records it in kickBackRowsInserted and insertedRows.
 */
namespace Phx.Components.Technic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Components.Technic.Messages;
    using Phx.Extensions;


    /// <summary>
    /// Wendet Kettenmuster in ein bestehendes Produktionsmuster ein.
    /// </summary>
    public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
    {
        /// <summary>
        /// Fügt die KickBack-Reihe ein, die dann von der übergebenen Reihe (in das Muster) eingelesen wird.
        /// </summary>
        /// <param name="insertInfo"> Informationen die zum Einfügen des KickBacks benötigt werden.</param>
        private void SetKickBackRow(InsertInfoKickBack insertInfo)
        {
            // Herausfinden, ob ein Kickback möglich ist - Dazu KE mit (auf der Maschine programmierten) Kickback laden
            // kick-back KE einfügen
            // KE einfügen
            // Nadeln bekommen Nadelaktionen
            // Kickback-Reihe übernimmt Daten aus der Reihe in die gekickbackt wird

            if (keForKickBack is null)
            {
                // The kick-back KE is looked up only while keForKickBack is null, using this fixed
                // id. The result is then kept in the field, so later calls reuse it.
                var defaultId = new UnionKeKeyOrId(Guid.Parse("29879013-34a6-4df5-9cc9-e5ca055e9e54"));

                var (status, keKeyOrId, keWithResult) = GetKnittingElement(defaultId);
                // The field is assigned before the status is evaluated. Whether a later call
                // repeats the lookup therefore depends only on whether GetKnittingElement returned
                // null, not on the status.
                keForKickBack = keWithResult;

                switch (status)
                {
                    // Both success statuses go on to the insertion below.
                    case GetKnittingElementResult.Success:
                        break;

                    case GetKnittingElementResult.SuccessAndLocalized:
                        break;

                    case GetKnittingElementResult.NotFound:
                        this.AddMessage(new KIO_KeMissingForKickingMessage(null));

                        return;

                    case GetKnittingElementResult.KeCheckFailed:
                        // invalidModules remembers keys that were already reported, so each
                        // invalid KE produces its message only once across calls.
                        if (!invalidModules.Contains(keKeyOrId))
                        {
                            this.AddMessage(new KIO_IvalidKnittingElementMessage(keKeyOrId, null));
                            invalidModules.Add(keKeyOrId);
                        }

                        return;

                    case GetKnittingElementResult.RegionNotFound:
                        this.AddMessage(new KIO_RegionNotFoundMessage(keKeyOrId, null));

                        return;

                    // This case also reports each key only once. Unlike the other failure cases it
                    // breaks instead of returning, so the kick-back row is still built with the KE
                    // that was loaded.
                    case GetKnittingElementResult.WrongFabricType:
                        if (!invalidModules.Contains(keKeyOrId))
                        {
                            this.AddMessage(new KIO_WrongFabricTypeMessage(keKeyOrId, null));
                            invalidModules.Add(keKeyOrId);
                        }

                        break;

                    case GetKnittingElementResult.LocalizeFailed:
                        this.AddMessage(new KIO_LocalizeFailedMessage(keKeyOrId, null));

                        return;

                    default:
                        // Any status not listed above throws.
                        throw new ArgumentOutOfRangeException();
                }
            }

            var info = new InfoForInsert
            {
                insertRangesOfKe = [],
            };

            // A single piece takes the whole KE row (from needle 0, NrOfNeedles long, once) and
            // places it at posKickBack. Example: a 10-needle kick-back KE with posKickBack 40 is
            // written into the 10 pattern needles starting at 40.
            var tmp = new InsertInfo
            {
                designColor = insertInfo.designColor,
                ycDefinitionColor = insertInfo.ycDefinitionColor,
                countInsert = 1,
                fromPosKe = 0,
                length = keForKickBack.StateData.NrOfNeedles,
                toPosState = insertInfo.posKickBack,
            };
            info.insertRangesOfKe.Add(tmp);

            info.rows = [];

            // The source row is the first technical row of the kick-back KE, tagged with
            // KickBackHook. Find yields null if the KE has no technical row.
            var rowInfo = new RowInfo
            {
                rowInKe = new RowWithSymbolId
                {
                    row = keForKickBack.StateData.Rows.ToList().Find(e => e.IsTechnicalRow),
                    symbolId = SymbolId.KickBackHook
                },
            };

            // For knit-in, the row is inserted only if the rows that follow within the same visual
            // row pass the checks below. For knit-out (the else branch), it is always inserted.
            if (insertInfo.isKnitIn)
            {
                var insertRow = true;
                // VisualRowNumber is used one-based here, so subtracting 1 gives the index into
                // visualRowRanges. Example: visual row 3 reads the third range.
                var searchRowIndex = insertInfo.row.VisualRowNumber - 1;
                var searchRange = visualRowRanges.ElementAt(searchRowIndex);

                // Scans from the row after insertInfo.row up to the end of its visual row range.
                // The scan stops as soon as insertRow turns false.
                for (var indexVisualRow = State.GetNextRow(insertInfo.row).RowIndex; indexVisualRow <= searchRange.To && insertRow; indexVisualRow++)
                {
                    var rowInPattern = this.State.GetRowByIndex(indexVisualRow);

                    // Check ob eine Reihe von einem vorhergehenden KickBack verwendet wurd
                    var list = (List<YcRangeInfo>)rowInPattern.MetaData.GetCustomMetaData("YcColorRanges")?.Value;
                    // The cast expects the metadata value to be a List<YcRangeInfo>. If the entry
                    // is missing, the result is null and this check is skipped.
                    if (list is not null)
                    {
                        // This applies when the row already uses the same main yarn-carrier
                        // colour. The row is vetoed if any of its range colours is also among the
                        // inlay colours stored for it in knitInRowsWithInlayThread.
                        if (list.Any(x => x.SingleMainYcColor == insertInfo.ycDefinitionColor.Key))
                        {
                            foreach (var yaRange in list)
                            {
                                if (this.knitInRowsWithInlayThread.TryGetValue(rowInPattern, out var yarnColor))
                                {
                                    if (yarnColor.Contains(yaRange.SingleMainYcColor))
                                    {
                                        // die Reihe wird komplett wenn der Farbring in mehreren Reihen verwendet wird
                                        insertRow = false;
                                        break;
                                    }
                                }
                            }

                            // This break leaves the whole row scan, not just the colour check,
                            // whether or not insertRow was cleared. Later rows and this row's
                            // needle check are therefore not examined.
                            break;
                        }
                    }

                    // Selects the inside-shape span that contains posKickBack, meaning Start <=
                    // pos <= Start + Count - 1. When no span matches, FirstOrDefault returns a
                    // default span with Count 0, which skips the needle check.
                    PhxSpan<int> rangeToCheck = rowInPattern.GetInsideShapeSpans().FirstOrDefault(s => s.Start <= insertInfo.posKickBack && !(s.Start + s.Count - 1 < insertInfo.posKickBack));

                    if (rangeToCheck.Count != 0)
                    {
                        int start;
                        int end;

                        // For FrontToBack the range checked runs from the span start to
                        // posKickBack - 1; otherwise it runs from posKickBack + 1 to the span end.
                        // Example: span 20..59 with pos 40 checks 20..39 for FrontToBack and
                        // 41..59 otherwise.
                        if (insertInfo.direction == TileKnittingDirection.FrontToBack)
                        {
                            start = rangeToCheck.Start;
                            end = insertInfo.posKickBack - 1;
                        }
                        else
                        {
                            start = insertInfo.posKickBack + 1;
                            end = rangeToCheck.Start + rangeToCheck.Count - 1;
                        }

                        var frontNAF = rowInPattern.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                        var rearNAF = rowInPattern.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                        // The rear racking value shifts the index at which rear needle actions are
                        // read in the loop below.
                        var valueRackedRear = rowInPattern.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.Value;

                        for (var inOffset = start; inOffset <= end; inOffset++)
                        {
                            // A raising action on any front needle in the range vetoes the row.
                            if (this.sharedMethods.IsNeedleRaisingAction(frontNAF[inOffset]))
                            {
                                insertRow = false;
                                break;
                            }

                            // A rear needle is read at inOffset minus the racking value, and
                            // indices outside 0..NrOfNeedles-1 are skipped. Example: racking 2 and
                            // inOffset 5 checks rear needle 3; inOffset 1 gives -1 and is skipped.
                            var frontOffset = inOffset - valueRackedRear;

                            if (frontOffset >= 0 && frontOffset < this.State.NrOfNeedles && this.sharedMethods.IsNeedleRaisingAction(rearNAF[frontOffset]))
                            {
                                insertRow = false;
                                break;
                            }
                        }
                    }
                }

                if (insertRow)
                {
                    // Inserts one row at the index of insertInfo.row, with the first InsertRows
                    // flag set to true; the knit-out branch passes false there. First takes that
                    // single new row.
                    rowInfo.rowInPattern =
                        this.State.InsertRows(insertInfo.row.RowIndex, 1, true, false, false)
                            .First();

                    // Control data from savedRefRow is applied first. SetKeDataToPattern then
                    // copies every control data kind except RowWeftMeter from the KE row into this
                    // row.
                    this.CopyControlDataFromOrgRowToInsertedRow(this.savedRefRow, rowInfo.rowInPattern);

                    info.rows.Add(rowInfo);
                    this.kickBackRowsInserted.Add(rowInfo.rowInPattern);
                    // The shape information outside the form comes from the row the kick-back
                    // belongs to.
                    this.sharedMethods.CopyOutsideFormInformation(insertInfo.row, rowInfo.rowInPattern, false, -1);
                    // Because isKickBack is true, SetKeDataToPattern uses keForKickBack as its
                    // source. isRowInserted is true, and keWithMatching and otherColorsInRange are
                    // false.
                    this.SetKeDataToPattern(info, false, insertInfo.isKnitIn, true, insertInfo.isPlating, insertInfo.isAutarkic, true, false);

                    // The carriage direction is set opposite to insertInfo.direction. This happens
                    // after SetKeDataToPattern, so the direction copied from the KE control data
                    // is replaced.
                    var cdRacking = rowInfo.rowInPattern.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();

                    if (insertInfo.direction == TileKnittingDirection.FrontToBack)
                    {
                        cdRacking.SetCarriageDirectionInstruction(CarriageDirection.BackToFront);
                    }
                    else
                    {
                        cdRacking.SetCarriageDirectionInstruction(CarriageDirection.FrontToBack);
                    }

                    // The changed direction value is written back into the row through Set.
                    rowInfo.rowInPattern.Set(ControlDataKind.CarriageDirection, cdRacking);

                    this.insertedRows.Add(rowInfo.rowInPattern);
                }
            }
            else
            {
                // Knit-out inserts the row without any checks and then runs the same steps as the
                // knit-in branch.
                rowInfo.rowInPattern =
                    this.State.InsertRows(insertInfo.row.RowIndex, 1, false, false, false)
                        .First();

                this.CopyControlDataFromOrgRowToInsertedRow(this.savedRefRow, rowInfo.rowInPattern);

                info.rows.Add(rowInfo);
                this.kickBackRowsInserted.Add(rowInfo.rowInPattern);
                this.sharedMethods.CopyOutsideFormInformation(insertInfo.row, rowInfo.rowInPattern, false, -1);
                this.SetKeDataToPattern(info, false, insertInfo.isKnitIn, true, insertInfo.isPlating, insertInfo.isAutarkic, true, false);

                var cdRacking = rowInfo.rowInPattern.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();

                if (insertInfo.direction == TileKnittingDirection.FrontToBack)
                {
                    cdRacking.SetCarriageDirectionInstruction(CarriageDirection.BackToFront);
                }
                else
                {
                    cdRacking.SetCarriageDirectionInstruction(CarriageDirection.FrontToBack);
                }

                rowInfo.rowInPattern.Set(ControlDataKind.CarriageDirection, cdRacking);

                this.insertedRows.Add(rowInfo.rowInPattern);
            }
        }
        
        /// <summary>
        /// Berechnet die Bereiche zum Einfügen.
        /// </summary>
        /// <param name="insertInfo"> Informationen die zum einfügen notwedig sind.</param>
        /// <param name="actInsertRangesOfKe"> Liste der Bereiche des KE im AST und die benötigen Informationen.</param>
        /// <param name="isKnot">Boolean ob geknotet wird</param>
        /// <returns> Boolean ob Bereiche ausreichen / gefunden wurden </returns>
        private bool ComputeInsertRanges(KnitInsertInfo insertInfo, List<InsertInfo> actInsertRangesOfKe, bool isKnot)
        {
            // Collects the empty (None) repeat ranges in the order in which they will be filled.
            var repeatRowRanges = new List<RepeatRowRange>();

            // Bereich an dem in dem Ke im AST gesucht werden kann ab Wiederholung:Alles
            var searchRangesInCurrTileKe = this.currTile.SearchRowRanges;

            // Treats all search row ranges as one span: Start comes from the first range and Count
            // is the sum of all counts. Example: ranges 4..7 and 8..15 give Start 4, Count 12.
            // First throws when the list is empty.
            PhxSpan<int> searchRange = default;
            searchRange.Start = searchRangesInCurrTileKe.First().Span.Start;
            searchRangesInCurrTileKe.ForEach(e =>
            {
                searchRange.Count += e.Span.Count;
            });

            // Startwert für den Index des Strichpunktes
            var startPunkt = -1;

            // Index der Reihe des StartPunktes
            var rowIndexKe = currTile.RowList.Find(row => row.SymbolId == SymbolId.StartPoint).RowIndex;

            // Datensymbols der Reihe verkürzen auf den suchbereich ->

            var symbolsinsearchRange = regionizedKe.StateData.GetRowByIndex(rowIndexKe).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).Skip(searchRange.Start).Take(searchRange.Count)
                .ToList();

            // The start point is searched only within the search range of the start-point row.
            // startPunkt becomes an absolute needle index. Example: Start 4 and list index 3 give
            // 7. If there is no start point, the method returns false without adding any piece.
            if (symbolsinsearchRange.Contains(SymbolId.StartPunkt))
            {
                // Index des StartPunktes. Wird genutzt um mit dem Multiplikator beim Knoten das Einfügen zu ermöglichen.
                startPunkt = symbolsinsearchRange.ToList().FindIndex(e => e == SymbolId.StartPunkt) + searchRange.Start;
            }
            else
            {
                return false;
            }

            // removes the repeat ranges that start behind the search range
            // and trims those that reach past its end so that we dont get
            // problems when building the repeat drum
            var counter = 0;
            // Loops over a copy so the live list can change, and it changes
            // currTile.RepeatRowRanges for good. counter follows the index in the live list and is
            // not advanced after RemoveAt, because the next entry moves into that slot.
            foreach (var repeatRange in currTile.RepeatRowRanges.ToList())
            {
                var searchRangeEnd = searchRange.Start + searchRange.Count - 1;

                if (repeatRange.Span.Start > searchRangeEnd)
                {
                    currTile.RepeatRowRanges.RemoveAt(counter);
                    continue;
                }

                // Ranges that run past the search end are cut back to it. Example: search end 15
                // and a range at 12 with Count 6 (12..17) becomes Count 4 (12..15).
                if (repeatRange.Span.Start + repeatRange.Span.Count - 1 > searchRangeEnd)
                {
                    var newSpan = new PhxSpan<int>()
                    {
                        Start = repeatRange.Span.Start,
                        Count = searchRangeEnd - repeatRange.Span.Start + 1
                    };
                    currTile.RepeatRowRanges[counter].Span = newSpan;
                }

                counter++;
            }

            // Block mit allen Bereichen außer den Leerbereichen
            var orangeAndBlack = currTile.RepeatRowRanges.Where(e => e.Symbol != SymbolId.None).ToList();

            // Erzeugen der Liste der Leerbereiche -> immer erst die Ranges die den Startpunkt enthalten.
            foreach (var repeatRange in currTile.RepeatRowRanges.Where(e => e.Symbol == SymbolId.None))
            {
                var repeatRangeEnd = repeatRange.Span.Start + repeatRange.Span.Count - 1;

                // Empty ranges that contain startPunkt are moved to the front so they are filled
                // first. If several contain it, the one seen last ends up first.
                if (repeatRange.Span.Start <= startPunkt && repeatRangeEnd >= startPunkt)
                {
                    repeatRowRanges.Insert(0, repeatRange);
                }
                else
                {
                    repeatRowRanges.Add(repeatRange);
                }
            }

            // Anpassung des Einfügebereiches wenn geknotet wird. Reicht eine Strich bis in das geknotete Gitter muss das Gitter auch aud den Strich reichen.
            // Dies wird hier mit dem Multiplikator "i" verrechnet, welcher auf den Endwert (des geknoteten Gitters) addiert wird.
            if (isKnot)
            {
                // When knotting, only the start of insertInfo.span moves and Count stays the same.
                // Example: search 4..15 with startPunkt 7: on the left side i = 3 and Start drops
                // by 3; on the right side i = 15 - 7 = 8 and Start rises by 8.
                int i;
                if (insertInfo.side == Side.Left)
                {
                    i = startPunkt - searchRange.Start;
                    insertInfo.span.Start -= i;
                }
                else
                {
                    i = searchRange.Start + searchRange.Count - startPunkt - 1;
                    insertInfo.span.Start += i;
                }
            }
            else
            {
                // Strich verschiebt sich nach unten. Durch einfälle im Striche käme es zu ungewünschten Verschiebungen.
                // Deshalb werden die Werte rechts und links vom Startpunkt ermittelt und später je nach Fall auf die linke / rechte Seite (wo aktuell gekniotet wird) addiert.
                if (currTile.AttribValues.Directions is not null)
                {
                    // Without knotting, the side is chosen from the tile directions and from
                    // knit-in versus knit-out. If Directions is null, the span is left unchanged.
                    // Example: search 4..15 with startPunkt 7: the first branch adds 8 to Count;
                    // the other branch lowers Start by 3 and adds 3 to Count.
                    if (currTile.AttribValues.Directions.Contains(CarriageDirection.FrontToBack) && insertInfo.isKnitIn ||
                        currTile.AttribValues.Directions.Contains(CarriageDirection.BackToFront) && !insertInfo.isKnitIn)
                    {
                        // Multiplikation mit "i" ergibt sich aus der Breite nach rechts. (Der Wert muss invertiert werden, da "i" die linke Seite ist). Wird gebraucht um das Offset auf die andere seite zu anzupassen.
                        var i = searchRange.Start + searchRange.Count - startPunkt - 1;
                        insertInfo.span.Count += i; // <- Offset.
                    }
                    else
                    {
                        // Multiplikation mit "i" ergibt sich aus der Breite nach links. (Der Wert muss invertiert werden, da "i" die rechte Seite ist).
                        var i = startPunkt - searchRange.Start;

                        // Anpassung des Startwertes für den Searchrange. Zusätzliches Offset.
                        insertInfo.span.Start -= i;

                        // Count um den Betrag aus der Offsetberechnung erweitern
                        insertInfo.span.Count += i;
                    }
                }
            }

            // insertRange is a local copy that shrinks as pieces are assigned; insertInfo.span
            // itself is not changed by the loop.
            var insertRange = insertInfo.span;
            foreach (var repeatRange in repeatRowRanges)
            {
                // Stops early with true once the span is used up.
                if (insertRange.Count <= 0)
                {
                    return true;
                }

                // Each empty range either adds one piece with countInsert 1 or adds nothing. It
                // adds nothing when it sits neither at the start nor at the end of the search
                // range.
                var toContinue = this.ComputeInsertInfoForRange(repeatRange, insertRange, searchRange, actInsertRangesOfKe, insertInfo);

                // The length of the most recent piece is taken off the remaining span. That piece
                // may come from an earlier range if this one added none. The start moves forward
                // only when toContinue is true, because an end-aligned piece sits at the far end
                // of insertRange.
                if (actInsertRangesOfKe.Any())
                {
                    if (toContinue)
                    {
                        insertRange.Start += actInsertRangesOfKe.Last().length;
                    }

                    insertRange.Count -= actInsertRangesOfKe.Last().length;
                }
            }

            // Letzte Art der Füllung
            if (insertRange.Count > 0)
            {
                // Whatever is still left is filled from the first non-empty repeat range, using
                // all pieces that range produces.
                if (orangeAndBlack.Any())
                {
                    this.ComputeInsertInfoForRange(orangeAndBlack.First(), insertRange, searchRange, actInsertRangesOfKe, insertInfo);
                }
            }

            // Returns true even when no piece was added.
            return true;
        }

        /// <summary>
        /// Berechnete die Bereiche zum Einfügen (für eine Art)
        /// </summary>
        /// <param name="rangeFromKe">Repeat Bereich aus dem KE im AST (Art nach der Pushdown im einzufügenden Muster)</param>
        /// <param name="insertRange">Bereich wo eingefügt werden soll</param>
        /// <param name="searchRowRange">Bereich der in den RepeatRangen des Tile-Flags gesucht werden soll</param>
        /// <param name="actInsertRangesOfKe">Liste der Bereiche mit den Informationen</param>
        /// <param name="insertInfo">Informationen die zum einfügen notwedig sind.</param>
        private bool ComputeInsertInfoForRange(RepeatRowRange rangeFromKe, PhxSpan<int> insertRange, PhxSpan<int> searchRowRange, List<InsertInfo> actInsertRangesOfKe, KnitInsertInfo insertInfo)
        {
            // toContinue turns false only for an empty range that ends at the end of the search
            // range.
            var toContinue = true;

            // Leerbereich
            if (rangeFromKe.Symbol == SymbolId.None)
            {
                // Empty-range pieces are always copied once, with at most insertRange.Count
                // needles.
                var tmpInfo = new InsertInfo
                {
                    designColor = insertInfo.designColor,
                    ycDefinitionColor = insertInfo.ycDefinitionColor,
                    countInsert = 1
                };

                // Leerbereich der am Anfang steht
                if (rangeFromKe.Span.Start == searchRowRange.Start)
                {
                    // A range at the search start is copied from its own start into the beginning
                    // of insertRange.
                    tmpInfo.length = Math.Min(rangeFromKe.Span.Count, insertRange.Count);
                    tmpInfo.fromPosKe = rangeFromKe.Span.Start;
                    tmpInfo.toPosState = insertRange.Start;
                    actInsertRangesOfKe.Add(tmpInfo);
                }

                // Leerbereich der am Ende steht
                else if (rangeFromKe.Span.Start + rangeFromKe.Span.Count == searchRowRange.Start + searchRowRange.Count)
                {
                    toContinue = false;

                    var offset = 0;
                    if (insertRange.Count < rangeFromKe.Span.Count)
                    {
                        offset = rangeFromKe.Span.Count - insertRange.Count;
                    }

                    tmpInfo.length = Math.Min(rangeFromKe.Span.Count, insertRange.Count);
                    tmpInfo.fromPosKe = rangeFromKe.Span.Start + offset;
                    tmpInfo.toPosState = insertRange.Start + insertRange.Count - tmpInfo.length;
                    actInsertRangesOfKe.Add(tmpInfo);
                }
            }

            // Streifen
            if (rangeFromKe.Symbol == SymbolId.Stripes)
            {
                // Stripes: full repetitions first, then a rest taken from the start of the range.
                // Example: period 4 with insertRange Start 30, Count 10 gives 2 repetitions of 4
                // at 30 and a rest of 2 at 38.
                var completeReps = insertRange.Count / rangeFromKe.Span.Count;
                var rest = insertRange.Count % rangeFromKe.Span.Count;

                if (completeReps > 0)
                {
                    var tmpInfo = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = completeReps,
                        length = rangeFromKe.Span.Count,
                        toPosState = insertRange.Start,
                        fromPosKe = rangeFromKe.Span.Start,
                    };
                    actInsertRangesOfKe.Add(tmpInfo);
                }

                if (rest > 0)
                {
                    var tmpInfo = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = rest,
                        toPosState = insertRange.Start + (completeReps * rangeFromKe.Span.Count),
                        fromPosKe = rangeFromKe.Span.Start,
                    };
                    actInsertRangesOfKe.Add(tmpInfo);
                }
            }

            // Shifted
            if (rangeFromKe.Symbol == SymbolId.Shifted)
            {
                var insertRangeStart = insertRange.Start;
                var insertRangeCount = insertRange.Count;

                // Shifted: the first piece fills up to the next multiple of the period, shifted by
                // shiftValue. Example: period 4, Start 10, shiftValue 1: (10/4 + 1) * 4 = 12, then
                // 12 - 10 + 1 = 3, and 3 % 4 = 3, so a piece of 3 is taken from the last 3 KE
                // needles.
                var remainingEntriesFirstRow = (((insertRangeStart / rangeFromKe.Span.Count) + 1) * rangeFromKe.Span.Count) - insertRangeStart + this.shiftValue;

                // The modulo makes the partial piece 0 when the start already lines up. Example:
                // Start 8 with shift 0 gives 12 - 8 = 4, and 4 % 4 = 0.
                remainingEntriesFirstRow %= rangeFromKe.Span.Count;

                remainingEntriesFirstRow = Math.Min(remainingEntriesFirstRow, insertRange.Count);

                if (remainingEntriesFirstRow > 0)
                {
                    var tmpInfo = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = remainingEntriesFirstRow,
                        toPosState = insertRangeStart,
                        fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - remainingEntriesFirstRow
                    };
                    actInsertRangesOfKe.Add(tmpInfo);
                    insertRangeStart += remainingEntriesFirstRow;
                    insertRangeCount -= remainingEntriesFirstRow;
                }

                // Continuing the example with Count 10: 7 needles remain from 13, giving 1
                // repetition at 13 and a rest of 3 at 17.
                var completeReps = insertRangeCount / rangeFromKe.Span.Count;
                var rest = insertRangeCount % rangeFromKe.Span.Count;

                if (completeReps > 0)
                {
                    var tmpInfo = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = completeReps,
                        length = rangeFromKe.Span.Count,
                        toPosState = insertRangeStart,
                        fromPosKe = rangeFromKe.Span.Start,
                    };
                    actInsertRangesOfKe.Add(tmpInfo);
                }

                if (rest > 0)
                {
                    var tmpInfo = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = rest,
                        toPosState = insertRangeStart + (completeReps * rangeFromKe.Span.Count),
                        fromPosKe = rangeFromKe.Span.Start,
                    };
                    actInsertRangesOfKe.Add(tmpInfo);
                }
            }

            // Orange Bereich
            if (rangeFromKe.Symbol == SymbolId.RestLeftInverted)
            {
                // RestLeftInverted puts the rest first, taken from the end of the range, and the
                // full repetitions after it. Example: period 4 with Start 30, Count 10 gives a
                // rest of 2 from KE start + 2 at 30, then 2 repetitions at 32.
                var completeReps = insertRange.Count / rangeFromKe.Span.Count;
                var rest = insertRange.Count % rangeFromKe.Span.Count;

                if (rest > 0)
                {
                    var tmpInfo = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = rest,
                        toPosState = insertRange.Start,
                        fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - rest,
                    };
                    actInsertRangesOfKe.Add(tmpInfo);
                }

                if (completeReps > 0)
                {
                    var tmpInfo = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = completeReps,
                        length = rangeFromKe.Span.Count,
                        toPosState = insertRange.Start + rest,
                        fromPosKe = rangeFromKe.Span.Start,
                    };
                    actInsertRangesOfKe.Add(tmpInfo);
                }
            }

            // Orange Bereich InvertedShifted
            if (rangeFromKe.Symbol == SymbolId.RestRightInverted)
            {
                var insertRangeStart = insertRange.Start;
                var insertRangeCount = insertRange.Count;

                // RestRightInverted sizes the first piece so that later repetitions end exactly at
                // NrOfNeedles, i.e. (NrOfNeedles - Start) mod period, capped by Count. Example:
                // 100 needles, period 4, Start 30: 70 / 4 = 17 and 70 - 68 = 2, so a 2-needle
                // piece goes at 30 and the rest starts at 32.
                var shiftedReps = (this.State.NrOfNeedles - insertRangeStart) / rangeFromKe.Span.Count;

                var lastEntriesFirstRow = Math.Min(this.State.NrOfNeedles - insertRangeStart - (shiftedReps * rangeFromKe.Span.Count), insertRangeCount);

                if (lastEntriesFirstRow > 0)
                {
                    var tmpInfo = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = lastEntriesFirstRow,
                        toPosState = insertRange.Start,
                        fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - lastEntriesFirstRow,
                    };
                    actInsertRangesOfKe.Add(tmpInfo);
                    insertRangeStart += lastEntriesFirstRow;
                    insertRangeCount -= lastEntriesFirstRow;
                }

                var completeReps = insertRangeCount / rangeFromKe.Span.Count;
                var rest = insertRangeCount % rangeFromKe.Span.Count;

                if (completeReps > 0)
                {
                    var tmpInfo = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = completeReps,
                        length = rangeFromKe.Span.Count,
                        toPosState = insertRangeStart,
                        fromPosKe = rangeFromKe.Span.Start,
                    };
                    actInsertRangesOfKe.Add(tmpInfo);
                }

                if (rest > 0)
                {
                    var tmpInfo = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = rest,
                        toPosState = insertRangeStart + (completeReps * rangeFromKe.Span.Count),
                        fromPosKe = rangeFromKe.Span.Start,
                    };
                    actInsertRangesOfKe.Add(tmpInfo);
                }
            }

            // Tells ComputeInsertRanges whether the remaining span should move its start forward.
            return toContinue;
        }

        /// <summary>
        /// set the ke data to the pattern
        /// </summary>
        /// <param name="infoForInsert">all needed information</param>
        /// <param name="keWithMatching">if the ke is matched</param>
        /// <param name="isKnitIn">is the KnitIn</param>
        /// <param name="isKickBack">if this is a KickBack</param>
        /// <param name="isPlating">if plating is active</param>
        /// <param name="isAutarkic">if plating is autarchy</param>
        /// <param name="isRowInserted">if the row is a inserted row</param>
        /// <param name="otherColorsInRange">if other colors are matched in the range</param>
        private void SetKeDataToPattern(InfoForInsert infoForInsert, bool keWithMatching, bool isKnitIn, bool isKickBack, bool isPlating, bool isAutarkic, bool isRowInserted, bool otherColorsInRange)
        {
            // A fixed NeedleDataKind value that is passed to every InsertTo call below.
            const NeedleDataKind needleDataKindsToCopy = (NeedleDataKind)6755433800798200;

            // Control data is copied for every ControlDataKind except RowWeftMeter.
            var controlDataKindsToCopy = ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).ToList().FindAll(entry => entry != ControlDataKind.RowWeftMeter).ToArray();

            IStateDataBase stateInsert;
            // With matching, the source is matchingPe and XY source offsets are written; without
            // matching, the source is regionizedKe. A kick-back replaces the source with
            // keForKickBack, but HasWriteXYSrcOffsetData keeps the value set here.
            if (keWithMatching)
            {
                this.keInsert.HasWriteXYSrcOffsetData = true;
                stateInsert = this.matchingPe.StateData;
            }
            else
            {
                this.keInsert.HasWriteXYSrcOffsetData = false;
                stateInsert = this.regionizedKe.StateData;
            }

            if (isKickBack)
            {
                stateInsert = this.keForKickBack.StateData;
            }

            // The shape spans are read once from the first pattern row and used to clear every
            // row. First throws if rows is empty.
            var shapeSpans = infoForInsert.rows.First().rowInPattern.GetInsideShapeSpans().ToList();

            foreach (var entry in infoForInsert.rows)
            {
                // Angebdlich eine API Ungereimtheit erst die KE Reihe.
                var inPosInsert = new Position<int>(0, 0);
                var inPosState = new Position<int>(0, 0);
                // Y picks the KE source row and the pattern target row. X is set again for each
                // piece.
                inPosInsert.Y = entry.rowInKe.row.RowIndex;
                inPosState.Y = entry.rowInPattern.RowIndex;

                foreach (var info in infoForInsert.insertRangesOfKe)
                {
                    inPosInsert.X = info.fromPosKe;
                    inPosState.X = info.toPosState;

                    // Copies length needles countInsert times, starting at KE needle fromPosKe and
                    // pattern needle toPosState.
                    this.keInsert.InsertTo(stateInsert, this.State, inPosInsert, inPosState, info.length, info.countInsert, needleDataKindsToCopy, false, false, EdgingType.Exact, false);

                    if (entry.rowInPattern.IsKnitRow)
                    {
                        // Colours are set only on knit rows, across countInsert * length needles.
                        // Example: 2 repetitions of 4 colour 8 needles starting at toPosState.
                        this.SetColorToRange(entry.rowInPattern, info.toPosState, info.countInsert * info.length, info.designColor, info.ycDefinitionColor);
                    }

                    // ClearOutside runs after every piece, using the same shape spans each time.
                    this.ClearOutside(entry.rowInPattern, shapeSpans, isRowInserted);
                }

                // Control data is copied once per row, after all pieces, from the KE row into the
                // pattern row.
                this.keInsert.InsertControlDataTo(stateInsert, this.State, inPosInsert.Y, inPosState.Y, controlDataKindsToCopy, true, true, false, false);

                IRowData copiedRow;
                // Shape flags come from the previous row, or from the next row when the row is at
                // index 0.
                if (entry.rowInPattern.RowIndex > 0)
                {
                    copiedRow = this.State.GetPreviousRow(entry.rowInPattern);
                }
                else
                {
                    copiedRow = this.State.GetNextRow(entry.rowInPattern);
                }

                this.sharedMethods.CopyShapeFlags(copiedRow, entry.rowInPattern);
                // Each written row is recorded in changedRows.
                this.changedRows.Add(entry.rowInPattern);
            }
        }
    }
}
