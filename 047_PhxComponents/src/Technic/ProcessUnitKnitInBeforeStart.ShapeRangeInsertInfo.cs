using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
    {
        /// <summary>
        /// Rechnet für einen Shape-Range die Einfügepositionen aus. Erstellt eine InsertInfo-Objekt für jeden shape-range und
        /// fügt diese der InsertRangeInfoList hinzu
        /// </summary>
        /// <param name="srListForShapeRange">Liste von SearchAndRepeatRowInfo-Einträgen die für diesen shape-range relevant sind</param>
        /// <param name="shapeInfo">ShapeInfo des ausenliegenden Ausschnittes</param>
        /// <param name="maxShapeRangeIndex">
        /// ShapeRangeIndex des ausenliegenden Bereiches über den zwei Teile verrechnet werden.
        /// Wenn der ShapeRangeIndex von dem shape-range gleich null ist oder diesen Index ist, dann muss an dieser Position
        /// trotzdem der Mustereinzug ausgeführt werden da sonst am hinteren Wert (statt dem letzten Ind) einfach ein einzelner
        /// YC eingefügt wird
        /// </param>
        /// <returns>true bei Fehlerfreier Ausführung</returns>
        private bool ComputeInsertInfoForShapeRange(List<SearchAndRepeatRowInfo> srListForShapeRange, ShapeRangeInfo shapeInfo, int maxShapeRangeIndex)
        {
            // Wenn keine Einfügeinformation eingelesen werden konnte, oder der Ausschnitt sich außerhalb vom Schnittteil befindet
            // nichts tun die for Schleife durchlaufen
            if (srListForShapeRange.Count == 0 || srListForShapeRange[0].outside != shapeInfo.outside)
                return false;

            // Outside regions are handled entirely in this block and it always returns true. The
            // span passed is the whole shape span for every entry, because no split spans are
            // computed for outside regions.
            if (shapeInfo.outside)
            {
                // Anfang Nicht Frontyarn um die richtigen Einfügepunkte zu berechnen
                int shapeRangeIndex = srListForShapeRange.ElementAt(0).shapeRangeIndex;
                // Wird für Jacken/Mützen zweiteilig benutzt. Holt sich die richtigen shapeRangeIndex der Schnittteile, bspw der linke Vorderteil kennt nur Vorderteil 1 Index=0,
                // als shape-index aber wird index=0 oder 26 verwendet, abhängig von dem rechten oder linken Vorderteil. Damit das Sonderfall-Einschnittverfahren nur auf dem ersten
                // oder letzten Index angewandt wird, muss der shapeRangeIndex von Vorderteil 2 verwendet werden.
                if (keForTwoPieces && shapeRangeIndex != 0 && shapeRangeIndex != maxShapeRangeIndex)
                    return true;

                // Only one, two or three entries are handled here. With four or more entries
                // nothing is added, but the method still returns true.
                if (srListForShapeRange.Count == 1)
                {
                    // A single entry gets the whole span with the first flag true.
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), shapeInfo.span, shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.Outside, false);
                }
                else if (srListForShapeRange.Count == 2)
                {
                    // A zero symbol on the first entry swaps the order, so entry 1 is computed
                    // before entry 0. In that case both calls pass true as the first flag.
                    // Otherwise entry 0 goes first with true and entry 1 follows with false.
                    if ((ushort)srListForShapeRange.ElementAt(0).symbol == 0)
                    {
                        ComputeInsertInfoForRange(srListForShapeRange.ElementAt(1), shapeInfo.span, shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.Outside, false);
                        ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), shapeInfo.span, shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.Outside, false);
                    }
                    else
                    {
                        ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), shapeInfo.span, shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.Outside, false);
                        ComputeInsertInfoForRange(srListForShapeRange.ElementAt(1), shapeInfo.span, shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.Outside, false);
                    }

                }
                else if (srListForShapeRange.Count == 3)
                {
                    // With three entries the middle entry comes first, then entry 0, both with
                    // true. Entry 2 comes last with false.
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(1), shapeInfo.span, shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.Outside, false);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), shapeInfo.span, shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.Outside, false);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(2), shapeInfo.span, shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.Outside, false);
                }

                // This path reports success even when the count matched none of the cases above.
                return true;
                // Ende Nicht Frontyarn um die richtigen Einfügepunkte zu berechnen
            }

            // In jedem shapeRange stehen auch die Bedingungen für den Kombihäken drin, shapeRange[0].reducecombhook findet aber im letzten Eintrag machen, muss das hier deshalb berücksichtigt werden
            int widthReducedCombHook = dataByFabricPieces[shapeInfo.multiPieceNumber].widthReducedCombHook;

            // Auf-die-2Einteilen
            Phx.Components.Data.PhxSpan<int>[] spans = ComputeShapeSpans(srListForShapeRange, shapeInfo);

            // Each mark kind below needs its own minimum number of search areas. If there are too
            // few, it adds a KeNotEnoughSearchAreas message and returns false before anything is
            // computed.
            KeMarkKind keMarkKind = GetKeMarkKind();

            // Search-area indices and span indices do not line up one to one here: entry 2 is
            // paired with spans[1]. Keep this pairing if ComputeShapeSpans changes how many spans
            // it returns.
            if (keMarkKind == KeMarkKind.Mark1Piece08)
            {
                // ab hier nur noch shapeRange.DefStart aus ShapeData verwenden
                // in srList muss man nun anhand der index eines srEntries die Einfügepunkte zuordnen
                // srListInnerRange.Last.outsideReducecombhook bestimmt die reducedCombHook-Nadel-Stellung
                // sichergehen das mind. 3 srEntries in srListInnerRange vorhanden sind
                if (srListForShapeRange.Count < 3)
                {
                    AddMessage(new KIS_KeNotEnoughSearchAreasMessage(ke.MetaData.Name, null));
                    return false;
                }
                // The order of these calls matters. The flag on the next line goes to whatever is
                // last in insertRangeList, so it must directly follow the entry it is meant for.
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), spans[0], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, true);
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(2), spans[1], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, false);
                // This marks the most recently added range. Moving or inserting a
                // ComputeInsertInfoForRange call before this line would move the flag onto a
                // different range.
                insertRangeList.Last().shiftReducedCombHook = true; // für die Betimmung der reducedCombHook Nadeln
                // This is applied after the comb-hook flag is set. The width comes from the fabric
                // piece this shape range belongs to.
                SetRangeForReducedCombHook(widthReducedCombHook);
            }
            else if (keMarkKind == KeMarkKind.Mark1Piece016)
            {
                // ab hier nur noch shapeRange.DefStart aus ShapeData verwenden
                // in srList muss man nun anhand der index eines srEntries die Einfügepunkte zuordnen
                // srListInnerRange.Last.outsideReducecombhook bestimmt die reducedCombHook-Nadel-Stellung
                // sichergehen das mind. 5 srEntries in srListInnerRange vorhanden sind
                if (srListForShapeRange.Count < 5)
                {
                    AddMessage(new KIS_KeNotEnoughSearchAreasMessage(ke.MetaData.Name, null));
                    return false;
                }
                // unterscheidung ob ich links oder rechts die yc seite reingerechnet habe
                if (hasOneYcOnTrackRight)
                {
                    // With the carrier counted on the right, only the outer entries are used:
                    // entry 0 with spans[0] and entry 4 with spans[3]. Entries 1 to 3 are skipped.
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), spans[0], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.Always, true);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(4), spans[3], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.OuterGroup, false);
                    insertRangeList.Last().shiftReducedCombHook = true; // für die Betimmung der reducedCombHook Nadeln
                    SetRangeForReducedCombHook(widthReducedCombHook);
                }
                else
                {
                    // These first three steps are the same as in the right-hand case. They must
                    // stay first so that the comb-hook flag lands on the entry 4 range and not on
                    // the inner ones added afterwards.
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), spans[0], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.Always, true);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(4), spans[3], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.OuterGroup, false);
                    insertRangeList.Last().shiftReducedCombHook = true; // für die Betimmung der reducedCombHook Nadeln
                    SetRangeForReducedCombHook(widthReducedCombHook);

                    // The inner entries are added right to left, entry 3 before entry 2. Both pass
                    // true as the last argument.
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(3), spans[2], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, true);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(2), spans[1], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, true);
                }
            }
            else if (keMarkKind == KeMarkKind.Mark1Piece88)
            {
                // ab hier nur noch shapeRange.DefStart aus ShapeData verwenden
                // in srList muss man nun anhand der index eines srEntries die Einfügepunkte zuordnen
                // srListInnerRange.Last.outsideReducecombhook bestimmt die reducedCombHook-Nadel-Stellung
                // sichergehen das mind. 5 srEntries in srListInnerRange vorhanden sind
                // Seiteninfo Wichtig: diese wird an den letzten seiteninfo-Wert gehängt, somit müssen
                // die seiteninformationen ändern
                if (srListForShapeRange.Count < 5)
                {
                    AddMessage(new KIS_KeNotEnoughSearchAreasMessage(ke.MetaData.Name, null));
                    return false;
                }
                // Here search-area and span indices match. Entries 1 and 3 are only used when the
                // left or right extension exists, so a count of 5 is always required, even without
                // extensions.
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), spans[0], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                if (hasLeftExtension)
                {
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(1), spans[1], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                }
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(2), spans[2], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(4), spans[4], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, false);
                // This runs after entry 4 and before the right extension. That way the RS18 flag
                // below goes onto the entry 4 range.
                SetRangeForReducedCombHook(widthReducedCombHook);

                // This must stay ahead of the right-extension call. Otherwise the flag would go to
                // the extension range instead.
                insertRangeList.Last().insertReducedCombHookRS18 = true; // Positionen Einsträge rachten: Kombi-Häkchennadel wird an letzter innere Austrickstelle angerechnet

                if (hasRightExtension)
                {
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(3), spans[3], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, false);
                }
            }
            else if (keMarkKind == KeMarkKind.Mark1Piece1616)
            {
                // ab hier nur noch shapeRange.DefStart aus ShapeData verwenden
                // in srList muss man nun anhand der index eines srEntries die Einfügepunkte zuordnen
                // srListInnerRange.Last.outsideReducecombhook bestimmt die reducedCombHook-Nadel-Stellung
                // sichergehen das mind. 9 srEntries in srListInnerRange vorhanden sind
                // Seiteninfo Wichtig: diese wird an den letzten seiteninfo-Wert gehängt, somit müssen
                // die seiteninformationen ändern
                if (srListForShapeRange.Count < 9)
                {
                    AddMessage(new KIS_KeNotEnoughSearchAreasMessage(ke.MetaData.Name, null));
                    return false;
                }
                // The entries are split into a left group (0 to 4) and a right group (5 to 8).
                // Nine areas are needed even when neither extension is present.
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), spans[0], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.OuterGroup, false);
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(1), spans[1], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(2), spans[2], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                if (hasLeftExtension)
                {
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(3), spans[3], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                }
                // Entry 4 is the only left-side range with InsertKind.Always and the last argument
                // true.
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(4), spans[4], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.Always, true);
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(8), spans[8], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.OuterGroup, false);
                // The reduced comb hook and the RS18 flag are set after entry 8, the first
                // right-side range. The remaining right ranges are added later, so they never
                // receive the flag.
                SetRangeForReducedCombHook(widthReducedCombHook);

                insertRangeList.Last().insertReducedCombHookRS18 = true; // Positionen Einsträge rachten: Kombi-Häkchennadel wird an letzter innere Austrickstelle angerechnet

                // The inner right entries go in descending order: 7, then 6, then 5 if the right
                // extension exists. This mirrors the left side.
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(7), spans[7], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, true);
                ComputeInsertInfoForRange(srListForShapeRange.ElementAt(6), spans[6], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, true);

                if (hasRightExtension)
                {
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(5), spans[5], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, true);
                }
            }
            else if (keMarkKind == KeMarkKind.Mark2Pieces88)
            {
                // ab hier nur noch shapeRange.DefStart aus ShapeData verwenden
                // in srList muss man nun anhand der index eines srEntries die Einfügepunkte zuordnen
                // srListInnerRange.Last.outsideReducecombhook bestimmt die reducedCombHook-Nadel-Stellung
                // sichergehen das mind. 3 srEntries in srListInnerRange vorhanden sind
                // Seiteninfo Wichtig: diese wird an den letzten seiteninfo-Wert gehängt, somit müssen
                // die seiteninformationen ändern
                if (srListForShapeRange.Count < 3)
                {
                    AddMessage(new KIS_KeNotEnoughSearchAreasMessage(ke.MetaData.Name, null));
                    return false;
                }
                // unterscheidung ob es der linke oder der rechte ausschnitt war
                if (srListForShapeRange.ElementAt(0).shapeRangeIndex == 1)
                {
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), spans[0], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(2), spans[1], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                }
                else
                {
                    // For the other piece, entry 2 is computed first with false, and entry 0
                    // follows with true.
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(2), spans[1], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, false);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), spans[0], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                }
            }
            else if (keMarkKind == KeMarkKind.Mark2Pieces1616)
            {
                // ab hier nur noch shapeRange.DefStart aus ShapeData verwenden
                // in srList muss man nun anhand der index eines srEntries die Einfügepunkte zuordnen
                // srListInnerRange.Last.outsideReducecombhook bestimmt die reducedCombHook-Nadel-Stellung
                // sichergehen das mind. 5 srEntries in srListInnerRange vorhanden sind
                // Seiteninfo Wichtig: diese wird an den letzten seiteninfo-Wert gehängt, somit müssen
                // die seiteninformationen ändern
                if (srListForShapeRange.ElementAt(0).shapeRangeIndex == 1)
                {
                    if (srListForShapeRange.Count < 5)
                    {
                        AddMessage(new KIS_KeNotEnoughSearchAreasMessage(ke.MetaData.Name, null));
                        return false;
                    }

                    // The left piece is processed in ascending order with the first flag true.
                    // Only entry 0 is OuterGroup and only entry 4 is Always, and the last argument
                    // is false throughout.
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), spans[0], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.OuterGroup, false);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(1), spans[1], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(2), spans[2], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                    if (hasLeftExtension)
                    {
                        ComputeInsertInfoForRange(srListForShapeRange.ElementAt(3), spans[3], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.InnerGroup, false);
                    }
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(4), spans[4], shapeInfo.span, shapeInfo.multiPieceNumber, true, InsertKind.Always, false);
                }
                else // für Mütze:
                {
                    if (srListForShapeRange.Count < 5)
                    {
                        AddMessage(new KIS_KeNotEnoughSearchAreasMessage(ke.MetaData.Name, null));
                        return false;
                    }

                    // The other piece is processed as a mirror: from entry 4 down to entry 0, with
                    // the first flag false. Entry 1 takes the place of the left extension here and
                    // depends on hasRightExtension.
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(4), spans[4], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.OuterGroup, false);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(3), spans[3], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, false);
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(2), spans[2], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, false);
                    if (hasRightExtension)
                    {
                        ComputeInsertInfoForRange(srListForShapeRange.ElementAt(1), spans[1], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.InnerGroup, false);
                    }
                    ComputeInsertInfoForRange(srListForShapeRange.ElementAt(0), spans[0], shapeInfo.span, shapeInfo.multiPieceNumber, false, InsertKind.Always, false);

                }
            }
            // Mark kinds not listed above fall through to here and report success without adding
            // any insert ranges.
            return true;
        }
    }
}
