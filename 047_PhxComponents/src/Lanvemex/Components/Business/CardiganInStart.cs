/*
 * Rewrites the start rows of a knitting pattern for two garment kinds, a cardigan and an MTS. In
 * both, the needle ranges come from a row's inside shape spans: the first span, the last span, and
 * the gap between them. The cardigan path first finds an anchor-end row. Without a contour in the
 * first pattern row, it then fills the gap between the spans in the start rows and inserts two
 * rows. Finally it swaps technic colors in the first span. The MTS path only remaps colors, from
 * row 0 up to the top start row, and may add new plating color items to the pattern's tables. Each
 * one-row overload looks up the following row and hands off to the two-row overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using TechnicColors = Phx.Components.Data.PatternData.Tables.ColorRanges.TechnicColors;

namespace Phx.Components.Business
{
    /// <summary>
    /// Methode die controleert welke sprongen er tussen de eerste rij van een cardigan stuk en het einde van het anker zou kunnen zitten.
    /// bij een fout zal deze hetgene aanpassen in de doordruktekening.
    /// Dit zou voor het doordrukken dus ook moeten gebeuren.
    /// </summary>
    class CardiganInStart : ICardiganInStart
    {
       /// <summary>
       /// Update de eerste 2 rijen van het startstuk van een cardigan.
       /// </summary>
       /// <param name="stateData">Patroon.</param>
       /// <param name="topRowOfStart">Eerste rij van het startstuk.</param>
        public void UpdateStartForCardigan(IStateDataBase stateData, IRowData topRowOfStart)
        {
            IRowData topRowOfStartStuk = topRowOfStart;

            // The row after the top start row is fetched with GetNextRow. When there is none, the
            // method returns and the pattern is left unchanged.
            IRowData firstRowOfStartStuk = stateData.GetNextRow(topRowOfStartStuk);
            if (firstRowOfStartStuk == null)
            {
                return;
            }

            // Hands off with the fetched row as firstRowAfterStart, so both overloads share one
            // code path.
            UpdateStartForCardigan(stateData, topRowOfStart, firstRowOfStartStuk);
        }

        /// <summary>
        /// Update de eerste 2 rijen van het startstuk van een cardigan.
        /// </summary>
        /// <param name="stateData">Patroon.</param>
        /// <param name="topRowOfStart">Eerste rij van het startstuk.</param>
        /// <param name="firstRowAfterStart">De eerste rij na het startstuk.</param>
        public void UpdateStartForCardigan(IStateDataBase stateData, IRowData topRowOfStart, IRowData firstRowAfterStart)
        {
            IRowData topRowOfStartStuk = topRowOfStart;
            IRowData firstRowAfterStartStuk = firstRowAfterStart;

            // These spans of the row after the start piece fix every needle range used below: the
            // first span, the last span and the gap between them.
            IReadOnlyList<PhxSpan<int>> insideShapeSpans = firstRowAfterStartStuk.GetInsideShapeSpans();
            INeedleDataFormFlags formFlags = firstRowAfterStartStuk.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
            bool isContainsForm = formFlags.Occurrences.Any(a => false /* other version: (a & FormFlags.StartFormA) != 0 */);

            // Controleer of de bovenste rij van het startstuk gaten bevat
            // Als dit niet zo is dan is bewerking niet nodig(door bv het tot 'loops' samenpersen v. gaten,dubbele rijen e.d.) -> return
            if (insideShapeSpans.Count < 2 && !isContainsForm)
            {
                // With fewer than two inside spans there is no gap between a first and a last span
                // to work on. The method stops before any row is read or written.
                return;
            }

            // The first row of the pattern serves as the reference row. Its inside spans and form
            // flags decide existContour. When existContour is true, this row is also used as the
            // anchor-end row.
            IRowData lastStartStukRowIndex = stateData.Rows.First();
            IReadOnlyList<PhxSpan<int>> startStukInsideShapeSpans = lastStartStukRowIndex.GetInsideShapeSpans();
            bool isEndFormContained =
                lastStartStukRowIndex.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags)
                    .Occurrences.Any(a => false /* other version: (a & FormFlags.StartFormA) != 0 */);
            // Nodig om te bepalen of het startstuk alleen uit eind vorm bestaat
            bool existContour = startStukInsideShapeSpans.Count > 1 | isEndFormContained;

            #region Einde anker
            // Zoek het einde van het anker 
            IRowData firstRowAfterEinde = lastStartStukRowIndex;
            // Without a contour, the anchor end is searched for instead. If no row in the range
            // has a front color key of 207 or 210, the method returns and nothing has been changed
            // yet.
            if (!existContour)
            {
                firstRowAfterEinde = null;
                // The search walks down from the top start row to row 0, and the top row itself is
                // included. For example, with a top row at index 12 and matches in rows 9 and 4,
                // the loop stops at row 9, the highest-index match.
                for (int i = topRowOfStartStuk.RowIndex; i >= 0; i--)
                {
                    IRowData rowAnker = stateData.GetRowByIndex(i);
                    Key16[] colorIndexFrontKeys =
                        rowAnker.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront)
                            .Occurrences.ToArray();
                    if (colorIndexFrontKeys.Any(entry => entry.Key == 207 || entry.Key == 210))
                    {
                        firstRowAfterEinde = rowAnker;
                        break;
                    }
                }
                if (firstRowAfterEinde == null)
                {
                    return;
                }
            }
            #endregion

            #region Aanpassingen horizontale vorm
            // The horizontal-shape changes below run only when the reference row has no contour.
            // With a contour, only the color pass further down applies.
            if (!existContour)
            {
                if (isContainsForm)
                {
                    // The loop covers rows from the top start row down to the anchor-end row, not
                    // including that row. For example, top index 12 and anchor index 4 touch rows
                    // 12 to 5.
                    for (int i = topRowOfStartStuk.RowIndex; i > firstRowAfterEinde.RowIndex; i--)
                    {
                        IRowData rowYorenada = stateData.GetRowByIndex(i);
                        INeedleDataFormFlagsRw wri =
                            rowYorenada.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags)
                                .GetWriteable();
                        // Each needle position of the row's writable form flags is checked. The
                        // result is stored back on the row with Set after the loop.
                        for (int j = 0; j < wri.Length; j++)
                        {
                            if (false /* other version: (formFlags[j] & FormFlags.StartFormA) != 0 */)
                            {
                                wri.AddSeparation(j);
                            }
                        }
                        rowYorenada.Set(NeedleDataKind.FormFlags, wri);
                    }
                }
                else
                {
                    // The fill span is the gap between the first and last inside spans. For
                    // example, a first span of Start 10, Count 5 and a last span of Start 40,
                    // Count 5 give Start 15, Count 40 - 15 = 25. That covers needles 15 to 39.
                    PhxSpan<int> fillSpan = new PhxSpan<int>()
                    {
                        Start = insideShapeSpans.First().Start + insideShapeSpans.First().Count
                    };
                    fillSpan.Count = insideShapeSpans.Last().Start - fillSpan.Start;
                    // einde van het startstuk word aangepast met maken van nieuwe rijen
                    for (int i = topRowOfStartStuk.RowIndex; i > firstRowAfterEinde.RowIndex; i--)
                    {
                        IRowData rowYorenada = stateData.GetRowByIndex(i);

                        // A design state with no pending forms only marks the gap as fully
                        // transparent. The knit data is left as it is.
                        if (stateData is IDesignStateData designState && designState.SinglePattern.PendingForms.Count == 0)
                        {
                            INeedleDataTransparencyRw transWri =
                                rowYorenada.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)
                                    .GetWriteable();

                            // Only needles inside the gap are made transparent. Needles outside it
                            // keep their transparency.
                            transWri.Fill(fillSpan.Start, fillSpan.Count, NeedleTransparency.AllTransparent);

                            rowYorenada.Set(NeedleDataKind.Transparency, transWri);
                        }
                        else
                        {
                            // In every other case, six data planes are rewritten over the gap: the
                            // front and rear needle actions, the front and rear color indexes, the
                            // symbol ids and the KeKey values.
                            INeedleDataNeedleActionRw wrnaf =
                                rowYorenada.GetOrDefault<INeedleDataNeedleActionFront>(
                                    NeedleDataKind.NeedleActionFront).GetWriteable();
                            INeedleDataNeedleActionRw wrnar =
                                rowYorenada.GetOrDefault<INeedleDataNeedleActionRear>(
                                    NeedleDataKind.NeedleActionRear).GetWriteable();
                            INeedleDataColorIndexFrontRw wcf =
                                rowYorenada.GetOrDefault<INeedleDataColorIndexFront>(
                                    NeedleDataKind.ColorIndexFront).GetWriteable();
                            INeedleDataColorIndexRearRw wcr =
                                rowYorenada.GetOrDefault<INeedleDataColorIndexRear>(
                                    NeedleDataKind.ColorIndexRear).GetWriteable();
                            INeedleDataSymbolIdRw wsi =
                                rowYorenada.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                                    .GetWriteable();
                            INeedleDataKeKeyRw wkk =
                                rowYorenada.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();

                            // Both beds get a tuck across the gap, and the colors, symbol and
                            // KeKey entries there are set to their Empty values.
                            wrnaf.Fill(fillSpan.Start, fillSpan.Count, NeedleActionId.Tuck);
                            wrnar.Fill(fillSpan.Start, fillSpan.Count, NeedleActionId.Tuck);
                            wcf.Fill(fillSpan.Start, fillSpan.Count, Key16.Empty);
                            wcr.Fill(fillSpan.Start, fillSpan.Count, Key16.Empty);
                            wsi.Fill(fillSpan.Start, fillSpan.Count, SymbolId.Empty);
                            wkk.Fill(fillSpan.Start, fillSpan.Count, KeKey16.Empty);

                            // The writable data only reaches the row through these Set calls, one
                            // for each changed kind.
                            rowYorenada.Set(NeedleDataKind.NeedleActionFront, wrnaf);
                            rowYorenada.Set(NeedleDataKind.NeedleActionRear, wrnar);
                            rowYorenada.Set(NeedleDataKind.ColorIndexFront, wcf);
                            rowYorenada.Set(NeedleDataKind.ColorIndexRear, wcr);
                            rowYorenada.Set(NeedleDataKind.SymbolId, wsi);
                            rowYorenada.Set(NeedleDataKind.KeKey, wkk);
                        }
                    }
                    // nieuwe rijen worden gemaakt
                    foreach (IRowData createRow in stateData.InsertRows(firstRowAfterEinde.RowIndex, 2, true, false, false))
                    {
                        INeedleDataNeedleActionRw wr_middlef =
                            createRow.GetOrDefault<INeedleDataNeedleActionFront>(
                                NeedleDataKind.NeedleActionFront).GetWriteable();
                        INeedleDataNeedleActionRw wr_middler =
                            createRow.GetOrDefault<INeedleDataNeedleActionRear>(
                                NeedleDataKind.NeedleActionRear).GetWriteable();

                        // Both beds get Undefined as the needle action inside the gap of each new
                        // row, whichever branch follows.
                        wr_middlef.Fill(fillSpan.Start, fillSpan.Count, NeedleActionId.Undefined);
                        wr_middler.Fill(fillSpan.Start, fillSpan.Count, NeedleActionId.Undefined);

                        if (stateData is IDesignStateData stateData1 && stateData1.SinglePattern.PendingForms.Count == 0)
                        {
                            INeedleDataTransparencyRw transWri =
                                createRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)
                                    .GetWriteable();

                            // Needles left of the first span are blocked off. For example, a first
                            // span starting at 3 fills needles 0 to 2. A span starting at 0 leaves
                            // nothing to fill.
                            if (insideShapeSpans[0].Start > 0)
                            {
                                transWri.Fill(0, insideShapeSpans[0].Start, NeedleTransparency.AllTransparent);
                            }

                            PhxSpan<int> frontLastInsideSpan = insideShapeSpans.Last();
                            // Needles right of the last span are blocked off. For example, a last
                            // span of Start 40, Count 5 with 60 needles gives emptystart 45 and
                            // emptycount 15. A span ending exactly at NrOfNeedles fills nothing.
                            if (frontLastInsideSpan.Start + frontLastInsideSpan.Count < stateData.NrOfNeedles)
                            {
                                int emptystart = frontLastInsideSpan.Start + frontLastInsideSpan.Count;
                                int emptycount = stateData.NrOfNeedles - emptystart;
                                transWri.Fill(emptystart, emptycount, NeedleTransparency.AllTransparent);
                            }

                            createRow.Set(NeedleDataKind.Transparency, transWri);
                        }
                        else
                        {
                            // Outside a design state without pending forms, the needles outside
                            // the outer spans get a tuck on both beds instead of transparency.
                            if (insideShapeSpans[0].Start > 0)
                            {
                                wr_middlef.Fill(0, insideShapeSpans[0].Start, NeedleActionId.Tuck);
                                wr_middler.Fill(0, insideShapeSpans[0].Start, NeedleActionId.Tuck);
                            }

                            PhxSpan<int> frontLastInsideSpan = insideShapeSpans.Last();
                            if (frontLastInsideSpan.Start + frontLastInsideSpan.Count < stateData.NrOfNeedles)
                            {
                                int emptystart = frontLastInsideSpan.Start + frontLastInsideSpan.Count;
                                int emptycount = stateData.NrOfNeedles - emptystart;
                                wr_middlef.Fill(emptystart, emptycount, NeedleActionId.Tuck);
                                wr_middler.Fill(emptystart, emptycount, NeedleActionId.Tuck);
                            }
                        }

                        // The needle actions are stored in both branches, because the Undefined
                        // fill of the gap was made before the branch was chosen.
                        createRow.Set(NeedleDataKind.NeedleActionFront, wr_middlef);
                        createRow.Set(NeedleDataKind.NeedleActionRear, wr_middler);
                    }
                }
            }
            #endregion

            #region Aanpassingen kleur
            // With a contour, the color pass starts at the reference row's index. Without one, it
            // starts one row above the anchor-end row, so that row keeps its colors.
            int begintechnischekleuren = existContour ? firstRowAfterEinde.RowIndex : firstRowAfterEinde.RowIndex + 1;
            // The mapper is built from the pattern's color table and gives the replacement for
            // each technic color.
            TechnicColorMapper colormapper = new TechnicColorMapper(stateData.PatternProject.TableColor);
            {
                // The color pass runs upward to the top start row and includes it.
                for (int i = begintechnischekleuren; i <= topRowOfStartStuk.RowIndex; i++)
                {
                    IRowData rowToBeChanged = stateData.GetRowByIndex(i);
                    INeedleDataColorIndexFront wrfront =
                        rowToBeChanged.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                    INeedleDataColorIndexRear wrrear =
                        rowToBeChanged.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                    // Keys equal to 0 are left out, so only real colors are counted.
                    List<Key16> FrontRowAllColors = wrfront.Occurrences.Where(a => a.Key != 0).ToList();
                    List<Key16> RearRowAllColors = wrrear.Occurrences.Where(a => a.Key != 0).ToList();
                    // A row is changed only when its front and its rear each hold exactly one
                    // non-zero color key. Rows with several colors on a side are skipped.
                    if (FrontRowAllColors.Count == 1 && RearRowAllColors.Count == 1)
                    {
                        // Veronderstellingen: *het startstuk bevind zich alleen aan de voorkant (in het geval van cardigans);
                        //                     * Front kleur LET OP!! NIET gerelateerd aan front en rear kleursectie's nrs. 10,13 resp. 11,12
                        //                     * Rear kleur LET OP!! NIET gerelateerd aan front en rear kleursectie's nrs. 10,13 resp. 11,12
                        Key16 frontcolor = FrontRowAllColors.First();
                        Key16 rearcolor = RearRowAllColors.First();
                        // Halen we de kleur op bij 'index van het 1 en het einde van het anker' regel
                        // Er is hier veronderstelt dat de 'middelste kleuren (ac32)' nummering zijn nummering NIET vindt op de 'einde van het anker' regel

                        if (frontcolor.GetTableColorType() == TableColorTypes.TechnicColor)
                        {
                            // The front technic color is replaced only within the first inside
                            // span. Needles in the gap and the last span keep their key.
                            Key16 frontcolormapping = colormapper.GetTechnicReplaceColor((TechnicColors) frontcolor.Key);
                            INeedleDataColorIndexFrontRw wcfr = wrfront.GetWriteable();
                            for (int j = insideShapeSpans.First().Start;
                                j < insideShapeSpans.First().Start + insideShapeSpans.First().Count;
                                j++)
                            {
                                // Only needles that carry the row's single front color are
                                // replaced. For example, key K at needles 10 to 14 becomes the
                                // mapped key there.
                                if (wcfr[j].Key == frontcolor.Key)
                                {
                                    wcfr[j] = frontcolormapping;
                                }
                            }
                            // The row is written back only when its front color was a technic
                            // color.
                            rowToBeChanged.Set(NeedleDataKind.ColorIndexFront, wcfr);
                        }
                        // The rear is handled separately from the front, with the same first-span
                        // range and its own mapped color.
                        if (rearcolor.GetTableColorType() == TableColorTypes.TechnicColor)
                        {
                            Key16 rearcolormapping = colormapper.GetTechnicReplaceColor((TechnicColors) rearcolor.Key);
                            INeedleDataColorIndexRearRw wcrr = wrrear.GetWriteable();
                            for (int j = insideShapeSpans.First().Start;
                                j < insideShapeSpans.First().Start + insideShapeSpans.First().Count;
                                j++)
                            {
                                if (wcrr[j].Key == rearcolor.Key)
                                {
                                    wcrr[j] = rearcolormapping;
                                }
                            }
                            rowToBeChanged.Set(NeedleDataKind.ColorIndexRear, wcrr);
                        }

                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Update de eerste 2 rijen van het startstuk van een MTS.
        /// </summary>
        /// <param name="stateData">Patroon.</param>
        /// <param name="topRowOfStart">Eerste rij van het startstuk.</param>
        public void UpdateStartForMts(IStateDataBase stateData, IRowData topRowOfStart)
        {
            IRowData topRowOfStartStuk = topRowOfStart;

            // As in the cardigan wrapper, a missing next row ends the call with nothing changed.
            IRowData firstRowOfStartStuk = stateData.GetNextRow(topRowOfStartStuk);
            if (firstRowOfStartStuk == null)
            {
                return;
            }

            // Hands off to the two-row MTS overload.
            UpdateStartForMts(stateData, topRowOfStart, firstRowOfStartStuk);
        }

        /// <summary>
        /// Update de eerste 2 rijen van het startstuk van een MTS.
        /// </summary>
        /// <param name="stateData">Patroon.</param>
        /// <param name="topRowOfStart">Eerste rij van het startstuk.</param>
        /// <param name="firstRowAfterStart">De eerste rij na het startstuk.</param>
        public void UpdateStartForMts(IStateDataBase stateData, IRowData topRowOfStart, IRowData firstRowAfterStart)
        {
            IRowData topRowOfStartStuk = topRowOfStart;

            // Both tables can get new entries below, when a remapped plating color has no equal
            // entry yet.
            ITableRefPlatingColor platingcolortable = stateData.PatternProject.TablePlatingColor;
            ITableRefColor colortable = stateData.PatternProject.TableColor;

            // The spans here come from the top start row itself. The cardigan path reads them from
            // the row after it.
            IReadOnlyList<PhxSpan<int>> insideSpans = topRowOfStart.GetInsideShapeSpans();
            if (insideSpans.Count < 2)
            {
                // With fewer than two inside spans there is no separate first and last span, so no
                // color is touched.
                return;
            }

            // This cache maps a plating item's key to its remapped item. It is shared by the front
            // and rear sides and by all rows in this call, so each plating item is resolved and
            // added at most once.
            Dictionary<Key16, ITableItemRefPlatingColor> remappingDictionary = new Dictionary<Key16, ITableItemRefPlatingColor>();
            TechnicColorMapper colormapper = new TechnicColorMapper(colortable);
            {
                // Every row from index 0 up to the top start row, both ends included, is checked.
                for (int i = 0; i <= topRowOfStartStuk.RowIndex; i++)
                {
                    IRowData rowToBeChanged = stateData.GetRowByIndex(i);
                    INeedleDataColorIndexFront wrfront =
                        rowToBeChanged.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                    INeedleDataColorIndexRear wrrear =
                        rowToBeChanged.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                    List<Key16> FrontRowAllColors = wrfront.Occurrences.Where(a => a.Key != 0).ToList();
                    List<Key16> RearRowAllColors = wrrear.Occurrences.Where(a => a.Key != 0).ToList();
                    // As in the cardigan pass, a row is changed only when each side holds exactly
                    // one non-zero color key.
                    if (FrontRowAllColors.Count == 1 && RearRowAllColors.Count == 1)
                    {
                        // Veronderstellingen: *het startstuk bevind zich alleen aan de voorkant (in het geval van cardigans);
                        //                     * Front kleur LET OP!! NIET gerelateerd aan front en rear kleursectie's nrs. 10,13 resp. 11,12
                        //                     * Rear kleur LET OP!! NIET gerelateerd aan front en rear kleursectie's nrs. 10,13 resp. 11,12
                        Key16 frontcolor = FrontRowAllColors.First();
                        Key16 rearcolor = RearRowAllColors.First();
                        // Halen we de kleur op bij 'index van het 1 en het einde van het anker' regel
                        // Er is hier veronderstelt dat de 'middelste kleuren (ac32)' nummering zijn nummering NIET vindt op de 'einde van het anker' regel

                        if (frontcolor.GetTableColorType() == TableColorTypes.TechnicColor)
                        {
                            Key16 frontcolormapping = colormapper.GetTechnicReplaceColor((TechnicColors) frontcolor.Key);
                            INeedleDataColorIndexFrontRw wcfr = wrfront.GetWriteable();
                            // Technic colors other than 207 and 208 are mapped once, and only in
                            // the first inside span.
                            if (frontcolor.Key != 207 && frontcolor.Key != 208)
                            {
                                for (int j = insideSpans.First().Start;
                                    j < insideSpans.First().Start + insideSpans.First().Count;
                                    j++)
                                {
                                    if (wcfr[j].Key == frontcolor.Key)
                                    {
                                        wcfr[j] = frontcolormapping;
                                    }
                                }
                            }
                            else
                            {
                                // Kleuren anpassing in het geval van de kleuren 207,208 oftewel het symbool HAK en split kleuren
                                for (int j = insideSpans.Last().Start;
                                    j < insideSpans.Last().Start + insideSpans.Last().Count;
                                    j++)
                                {
                                    if (wcfr[j].Key == frontcolor.Key)
                                    {
                                        wcfr[j] = frontcolormapping;
                                    }
                                }
                                // For 207 and 208 the last span gets the first mapping, and the
                                // first span gets the mapping applied twice. For example, K
                                // becomes M1 in the last span, and K becomes replace(M1) = M2 in
                                // the first span.
                                frontcolormapping = colormapper.GetTechnicReplaceColor((TechnicColors) frontcolormapping.Key);
                                for (int j = insideSpans.First().Start;
                                    j < insideSpans.First().Start + insideSpans.First().Count;
                                    j++)
                                {
                                    // The match is still on the original key, so the first-span
                                    // needles, untouched by the last-span loop, are the ones
                                    // changed.
                                    if (wcfr[j].Key == frontcolor.Key)
                                    {
                                        wcfr[j] = frontcolormapping;
                                    }
                                }
                            }
                            rowToBeChanged.Set(NeedleDataKind.ColorIndexFront, wcfr);
                        }
                        // A front plating color is remapped as a whole item rather than as a
                        // single technic key.
                        if (frontcolor.GetTableColorType() == TableColorTypes.PlatingColor)
                        {
#region Kleuren anpassing middelste kleuren
                            // The plating table is indexed by the row's color key to get the item
                            // that holds its component color keys.
                            ITableItemRefPlatingColor plationgcolortableitem = platingcolortable[frontcolor];
                            if (!remappingDictionary.ContainsKey(plationgcolortableitem.Key))
                            {
                                // A clone is mapped, so the table's existing item stays as it is.
                                // Each of Color1Key to Color8Key is replaced only when it is a
                                // technic color.
                                ITableItemRefPlatingColor mappedplatingColorItem = plationgcolortableitem.PhxClone();
                                if (mappedplatingColorItem.Color1Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color1Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color1Key.Key);
                                }
                                if (mappedplatingColorItem.Color2Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color2Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color2Key.Key);
                                }
                                if (mappedplatingColorItem.Color3Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color3Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color3Key.Key);
                                }
                                if (mappedplatingColorItem.Color4Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color4Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color4Key.Key);
                                }
                                if (mappedplatingColorItem.Color5Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color5Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color5Key.Key);
                                }
                                if (mappedplatingColorItem.Color6Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color6Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color6Key.Key);
                                }
                                if (mappedplatingColorItem.Color7Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color7Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color7Key.Key);
                                }
                                if (mappedplatingColorItem.Color8Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color8Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color8Key.Key);
                                }
                                // An existing table item equal to the mapped clone is reused, so
                                // no duplicate plating entry is added.
                                ITableItemRefPlatingColor matchingItem = platingcolortable.FirstOrDefault(a => a.IsEqual(mappedplatingColorItem));
                                if (matchingItem != null)
                                {
                                    remappingDictionary[plationgcolortableitem.Key] = matchingItem;
                                }
                                else
                                {
                                    // When there is no match, the clone gets the next free plating
                                    // key and is added to the plating table. A color table item is
                                    // created for that key with a random display color.
                                    mappedplatingColorItem.Key = colortable.GetNextFreePlatingColorKey();
                                    platingcolortable.Add(mappedplatingColorItem);
                                    colortable.CreateItem(mappedplatingColorItem.Key).ItemColor = DataColor.Random;
                                    remappingDictionary[plationgcolortableitem.Key] = mappedplatingColorItem;
                                }
                            }
                            INeedleDataColorIndexFrontRw wri =
                                wrfront.GetWriteable();
                            // When none of the item's color keys is 207 or 208, the first span is
                            // remapped. Otherwise only the last span is remapped, and there is no
                            // second mapping for the first span.
                            if (plationgcolortableitem.ColorKeys.All(a => a.Key != 207 && a.Key != 208))
                            {
                                for (int j = insideSpans.First().Start;
                                    j < insideSpans.First().Start + insideSpans.First().Count;
                                    j++)
                                {
                                    if (wri[j].Key == frontcolor.Key)
                                    {
                                        wri[j] = remappingDictionary[frontcolor].Key;
                                    }
                                }
                            }
                            else
                            {
                                // Kleuren anpassing in het geval van de kleuren 207,208 oftewel het symbool HAK en split kleuren
                                for (int j = insideSpans.Last().Start;
                                    j < insideSpans.Last().Start + insideSpans.Last().Count;
                                    j++)
                                {
                                    if (wri[j].Key == frontcolor.Key)
                                    {
                                        wri[j] = remappingDictionary[frontcolor].Key;
                                    }
                                }
                            }
                            // The front plating change is written back whichever span was
                            // remapped.
                            rowToBeChanged.Set(NeedleDataKind.ColorIndexFront, wri);
#endregion
                        }
                        // The rear technic color follows the same rules as the front: one mapping
                        // in the first span, or, for 207 and 208, a mapping in the last span and a
                        // double mapping in the first span.
                        if (rearcolor.GetTableColorType() == TableColorTypes.TechnicColor)
                        {
                            Key16 rearcolormapping = colormapper.GetTechnicReplaceColor((TechnicColors) rearcolor.Key);
                            INeedleDataColorIndexRearRw wcrr = wrrear.GetWriteable();
                            if (rearcolor.Key != 207 && rearcolor.Key != 208)
                            {
                                for (int j = insideSpans.First().Start;
                                    j < insideSpans.First().Start + insideSpans.First().Count;
                                    j++)
                                {
                                    if (wcrr[j].Key == rearcolor.Key)
                                    {
                                        wcrr[j] = rearcolormapping;
                                    }
                                }
                            }
                            else
                            {
                                // Kleuren anpassing in het geval van de kleuren 207,208 oftewel het symbool HAK en split kleuren
                                for (int j = insideSpans.Last().Start;
                                    j < insideSpans.Last().Start + insideSpans.Last().Count;
                                    j++)
                                {
                                    if (wcrr[j].Key == rearcolor.Key)
                                    {
                                        wcrr[j] = rearcolormapping;
                                    }
                                }
                                // The second lookup maps the already mapped key again, in the same
                                // way as the front at the matching step.
                                rearcolormapping = colormapper.GetTechnicReplaceColor((TechnicColors) rearcolormapping.Key);
                                for (int j = insideSpans.First().Start;
                                    j < insideSpans.First().Start + insideSpans.First().Count;
                                    j++)
                                {
                                    if (wcrr[j].Key == rearcolor.Key)
                                    {
                                        wcrr[j] = rearcolormapping;
                                    }
                                }
                            }
                            rowToBeChanged.Set(NeedleDataKind.ColorIndexRear, wcrr);
                        }
                        // A rear plating color is remapped through the same cache as the front.
                        if (rearcolor.GetTableColorType() == TableColorTypes.PlatingColor)
                        {
#region Kleuren anpassing middelste kleuren
                            // If the front of this row or an earlier row already resolved the same
                            // plating item, the cached result is used and no new table entry is
                            // made.
                            ITableItemRefPlatingColor plationgcolortableitem = platingcolortable[rearcolor];
                            if (!remappingDictionary.ContainsKey(plationgcolortableitem.Key))
                            {
                                ITableItemRefPlatingColor mappedplatingColorItem = plationgcolortableitem.PhxClone();
                                if (mappedplatingColorItem.Color1Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color1Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color1Key.Key);
                                }
                                if (mappedplatingColorItem.Color2Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color2Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color2Key.Key);
                                }
                                if (mappedplatingColorItem.Color3Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color3Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color3Key.Key);
                                }
                                if (mappedplatingColorItem.Color4Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color4Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color4Key.Key);
                                }
                                if (mappedplatingColorItem.Color5Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color5Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color5Key.Key);
                                }
                                if (mappedplatingColorItem.Color6Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color6Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color6Key.Key);
                                }
                                if (mappedplatingColorItem.Color7Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color7Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color7Key.Key);
                                }
                                if (mappedplatingColorItem.Color8Key.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    mappedplatingColorItem.Color8Key = colormapper.GetTechnicReplaceColor((TechnicColors) mappedplatingColorItem.Color8Key.Key);
                                }
                                // As for the front, an equal existing plating item is reused
                                // before any new item is created.
                                ITableItemRefPlatingColor matchingItem = platingcolortable.FirstOrDefault(a => a.IsEqual(mappedplatingColorItem));
                                if (matchingItem != null)
                                {
                                    remappingDictionary[plationgcolortableitem.Key] = matchingItem;
                                }
                                else
                                {
                                    mappedplatingColorItem.Key = colortable.GetNextFreePlatingColorKey();
                                    platingcolortable.Add(mappedplatingColorItem);
                                    colortable.CreateItem(mappedplatingColorItem.Key).ItemColor = DataColor.Random;
                                    remappingDictionary[plationgcolortableitem.Key] = mappedplatingColorItem;
                                }
                            }
                            INeedleDataColorIndexRearRw wri =
                                wrrear.GetWriteable();
                            // The span choice is the same as for the front: the first span when no
                            // color key is 207 or 208, and the last span otherwise.
                            if (plationgcolortableitem.ColorKeys.All(a => a.Key != 207 && a.Key != 208))
                            {
                                for (int j = insideSpans.First().Start;
                                    j < insideSpans.First().Start + insideSpans.First().Count;
                                    j++)
                                {
                                    if (wri[j].Key == rearcolor.Key)
                                    {
                                        wri[j] = remappingDictionary[rearcolor].Key;
                                    }
                                }
                            }
                            else
                            {
                                // Kleuren anpassing in het geval van de kleuren 207,208 oftewel het symbool HAK en split kleuren
                                for (int j = insideSpans.Last().Start;
                                    j < insideSpans.Last().Start + insideSpans.Last().Count;
                                    j++)
                                {
                                    if (wri[j].Key == rearcolor.Key)
                                    {
                                        wri[j] = remappingDictionary[rearcolor].Key;
                                    }
                                }
                            }
                            // The rear plating change is stored on the row, and this finishes the
                            // row.
                            rowToBeChanged.Set(NeedleDataKind.ColorIndexRear, wri);
#endregion
                        }
                    }
                }
            }
        }
    }
}
