/*
 * Derives new color-arrangement clones from an existing CaCloneData. The derivations are:
 * resolving vertical rapport repetition counts against the pattern rows, making a copy when there
 * are incremental row numbers, widening rows where color segments are missing, and multiplying the
 * arrangement across several reference pieces. Each applicable step builds a new CaCloneData from
 * the current one with an index from GetNextFreeInternalCaIndex. It replaces the caller's
 * reference through ref and appends the result to allDupCas under the clone's key. A step that
 * does not apply returns true and leaves the clone untouched. Only the rapport step can return
 * false, and on failure it records an error message in caExpandErrorMessages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Translation;

namespace Phx.Components.Technic;

public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
{
    /// <summary>
    /// Computes one repetition count for each open vertical rapport, so the arrangement's reference
    /// rows match the number of pattern rows starting at actualRow. For each reference column the
    /// count is (pattern rows − reference rows outside rapports) ÷ reference rows inside rapports.
    /// For example, 20 pattern rows, 4 outside rows and 8 inside rows give (20−4)/8 = 2. If every
    /// rapport resolves, a repetition clone replaces caClone; otherwise an error message is
    /// recorded against the start row.
    /// </summary>
    private bool CalculateRapportRepetitions(ref CaCloneData caClone, IRowData actualRow)
    {
        // With no rapport inside the arrangement there is nothing to resolve, so the clone stays
        // unchanged and the step counts as successful.
        if (caClone.VerticalRapportsInside.Count == 0)
        {
            return true;
        }

        // The start row's id and index are saved here because actualRow is reused as the out
        // variable of the row walk below. They are needed later for the source row list and for
        // the error pin position.
        uint startRowId = actualRow.RowId;
        int startRowIndex = actualRow.RowIndex;
        int relevantRefRowCnt = (int)caClone.CaData.NumberDesignRowsForStart;

        // Pattern rows are counted only when the arrangement sets no fixed start row count.
        // Otherwise relevantRefRowCnt takes the fixed start row count.
        if (caClone.CaData.NumberDesignRowsForStart == 0)
        {
            // The count grows by one for each further row in the run that carries a CA control
            // with this clone's key. The run ends at a row with no CA key, a row with a different
            // key, or the end of the rows.
            int i = 0;
            while (GetNextRow(actualRow.RowId, State.Rows.Last().RowId, i, out actualRow))
            {
                i = 1;
                IControlDataCA control
                    = actualRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA);

                if (!control.Key.HasValue)
                    break;
                if (control.Key.Value.Key != caClone.CaKey.Key)
                    break;
                relevantRefRowCnt++;

                // Keeps MaxRefRowNumber equal to the running count, so after the loop it holds the
                // final count. If no row matches, it keeps its earlier value.
                caClone.MaxRefRowNumber = relevantRefRowCnt;
            }
        }

        // Sets the srcRowDataList field as a side effect, starting at the saved start row index.
        srcRowDataList = CreateSrcRowList(startRowIndex, caClone);

        // Only the log output and the log file depend on this right; the calculated counts are the
        // same either way.
        bool rightReadable
            = AccessSecurity.IsRightGranted(
                SecurityRights.ReadTechnicTranslation);

        List<string> file
            = new List<string> { "\nRapportberechnung" };

        string calcRapportRow
            = TranslationManager.Translation["CaRapportDescription"]
                .ToString();

        string calcRapport
            = string.Empty;

        bool allRapportsOk = true;

        string logRapport;

        // Rapports that are fixed and already have a non-negative count keep it. Only unresolved
        // (negative) or non-fixed rapports are recalculated.
        foreach (CaCloneData.VerticalRapport rapport
                 in caClone.VerticalRapportsInside
                     .Where(rapport =>
                            rapport.CaRepetitionCnt < 0 ||
                            !rapport.IsFixRepetition))
        {
            // anzRepetitions starts at int.MinValue, meaning no count has been found yet.
            // rapportOrEmpty turns false once any column gives a non-integer result.
            bool rapportOrEmpty = true;
            int anzRepetitions = int.MinValue;
            calcRapport = string.Empty;
            if (rightReadable)
            {
                logRapport
                    = string.Format(
                        calcRapportRow,
                        rapport.CaFirstKnitRowIndex + 1 -
                        caClone.FirstEditRowIndex,
                        rapport.CaLastKnitRowIndex + 1 -
                        caClone.FirstEditRowIndex
                    );
                file.Add(logRapport);

            }
            foreach (CaCloneData.VerticalRapport.VerticalRapportData
                     rapportData in rapport.CaVerticalRapportData)
            {
                // Collects the data of every inside rapport that shares this reference column, not
                // only the current rapport. The HashSet counts each reference row once: L0 {2,3}
                // and L1 {3,4} give 3 relevant rows.
                var rapportDatas
                    = caClone.VerticalRapportsInside
                        .SelectMany(
                            rapport => rapport.CaVerticalRapportData)
                        .Where(
                            relData =>
                                relData.ReferenceColumn ==
                                rapportData.ReferenceColumn);

                var relevantRowIndices
                    = new HashSet<int>();

                foreach (var relData in rapportDatas)
                {
                    foreach (int ind
                             in relData.NumbersL0.Union(
                                 relData.NumbersL1))
                    {
                        relevantRowIndices.Add(ind);
                    }
                }

                int relevantRows = relevantRowIndices.Count;

                // Outside rows are counted only when they are not already counted as inside rows,
                // so no row counts on both sides of the formula.
                var rapportDatasOutside
                    = caClone.VerticalRapportsOutside
                        .SelectMany(
                            rapport => rapport.CaVerticalRapportData)
                        .Where(
                            relData =>
                                relData.ReferenceColumn ==
                                rapportData.ReferenceColumn);
                var desRelevantRowIndices
                    = new HashSet<int>();

                foreach (var relData in rapportDatasOutside)
                {
                    foreach (int ind
                             in relData.NumbersL0.Union(
                                 relData.NumbersL1))
                    {
                        if (!relevantRowIndices.Contains(ind))
                            desRelevantRowIndices.Add(ind);
                    }
                }

                int desRelevantRows = desRelevantRowIndices.Count;

                logRapport
                    = string.Format(
                        calcRapportRow,
                        rapport.CaFirstKnitRowIndex + 1 -
                        caClone.FirstEditRowIndex,
                        rapport.CaLastKnitRowIndex + 1 -
                        caClone.FirstEditRowIndex
                    );
                calcRapport += logRapport;

                logRapport
                    = string.Format(
                        "({0} - {1}) ÷ {2}",
                        relevantRefRowCnt,
                        desRelevantRows, relevantRows);

                calcRapport += logRapport;

                if (rightReadable)
                {
                    int refCol = rapportData.ReferenceColumn;

                    logRapport
                        = string.Format(
                            "\n\nBezugsreihenspalte im CA: {0}", refCol + 1);
                    file.Add(logRapport);

                    logRapport
                        = string.Format(
                            "\n[1]Anzahl relevante Reihen im Muster:{0}",
                            relevantRefRowCnt);
                    file.Add(logRapport);

                    logRapport
                        = string.Format(
                            "\n[2]Anzahl Bezugsreihen im CA außerhalb Rapport:{0}",
                            desRelevantRows);
                    file.Add(logRapport);

                    logRapport
                        = string.Format(
                            "\n[3]Anzahl Bezugsreihen im CA innerhalb Rapport:{0}",
                            relevantRows);
                    file.Add(logRapport);

                    logRapport
                        = string.Format(
                            "\n=> Erhöhung der Bezugsreihennummer für L0 => {0}",
                            rapportData.IncreaseL0);
                    file.Add(logRapport);

                    logRapport
                        = string.Format(
                            "\n=> Erhöhung der Bezugsreihennummer für L1 => {0}",
                            rapportData.IncreaseL1);
                    file.Add(logRapport);

                    file.Add(
                        "\nFormel für Anzahl Wiederholungen: ([1]-[2]) / [3]");
                }

                // When the pattern has no more rows than the outside reference rows, no repetition
                // fits. The rapport fails and the column loop stops. Because anzRepetitions is
                // reset, the rapport keeps its previous count, and the outer loop moves on unless
                // an earlier column already gave a non-integer result.
                if (relevantRefRowCnt <= desRelevantRows)
                {
                    if (rightReadable)
                    {
                        file.Add(
                            "\nFehler: Reihen im Muster <= Anzahl Reihen außerhalb des Rapports\n\n");
                    }

                    allRapportsOk = false;
                    anzRepetitions = int.MinValue;
                    break;
                }

                // A non-integer quotient only rules out this column; the next column is still
                // tried. For example, 21 pattern rows, 4 outside and 8 inside give 17 % 8 = 1.
                if ((relevantRefRowCnt - desRelevantRows) %
                    relevantRows != 0)
                {
                    if (rightReadable)
                    {
                        file.Add(
                            "\nHinweis: Formel ergibt keine ganzzahlige Wiederholung für diesen Rapport\n\n");
                    }

                    rapportOrEmpty = false;
                    continue;
                }

                // When two columns give different integer counts, the smaller one wins. For
                // example, counts of 3 and then 2 leave 2.
                if (anzRepetitions >= 0 &&
                    anzRepetitions !=
                    (relevantRefRowCnt - desRelevantRows) /
                    relevantRows)
                {
                    if (rightReadable)
                    {
                        logRapport
                            = string.Format(
                                "\nAnzahl Wiederholungen für aktuellen Strickbereich: {0}\n",
                                (relevantRefRowCnt - desRelevantRows) /
                                relevantRows);
                        file.Add(logRapport);

                        file.Add(
                            "\nHinweis: Es wurde für den selben Rapport bereits eine andere Anzahl Wiederholungen berechnet.\n" +
                            "Es wird die kleinere Anzahl ausgeführt.\n\n");
                    }

                    anzRepetitions
                        = Math.Min(anzRepetitions,
                            (relevantRefRowCnt - desRelevantRows) /
                            relevantRows);
                }
                else
                {
                    // Takes the first integer result, or the same value again. At this point
                    // relevantRefRowCnt exceeds desRelevantRows and the modulo check has passed,
                    // so the count is at least 1.
                    anzRepetitions
                        = (relevantRefRowCnt - desRelevantRows) /
                            relevantRows;
                    if (rightReadable)
                    {
                        logRapport
                            = string.Format(
                                "\nAnzahl Wiederholungen für aktuellen Strickbereich: {0}\n",
                                anzRepetitions);
                        file.Add(logRapport);
                    }
                }

            }


            // A count found in at least one column is stored on the rapport, even if other columns
            // gave non-integer results.
            if (anzRepetitions >= 0)
            {
                rapport.CaRepetitionCnt = anzRepetitions;
                if (rightReadable)
                {
                    logRapport
                        = string.Format(
                            "\n=> Anzahl Wiederholungen Rapport: {0}",
                            anzRepetitions);
                    file.Add(logRapport);
                    file.Add(
                        "\n=====================================================================\n");
                }
            }
            else
            {
                // No column gave an integer count, so the rapport is marked unresolved. The whole
                // calculation fails and the remaining rapports are skipped.
                if (!rapportOrEmpty)
                {
                    if (rightReadable)
                    {
                        file.Add(
                            "\nFehler: Formel ergibt in keinem Strickbereich eine ganzzahlige Wiederholung für diesen Rapport.\nRapport kann nicht aufgelöst werden.\n\n");
                    }

                    rapport.CaRepetitionCnt = int.MinValue;
                    allRapportsOk = false;

                    break;
                }
            }
        }

        if (rightReadable)
        {
            // The log goes to a fixed file name in the temp folder, so each call overwrites the
            // previous log.
            File.WriteAllLines(
                Path.GetTempPath() +
                "CaCalculateRapportRepetitions.log", file);
        }

        if (allRapportsOk)
        {
            // The repetition clone keeps the symbol count of the first needle data row. This
            // requires at least one row in CachesOfNeedleData.
            int symbolCnt = caClone.CachesOfNeedleData[0].SymbolIdCache.Length;
            var rapportInsert = caClone.CreateRepetitionColumnCloneData();

            int nextId = GetNextFreeInternalCaIndex();

            caClone
                = new CaCloneData(
                    caClone,
                    nextId,
                    false,
                    symbolCnt,
                    rapportInsert);

            // The new clone is added to the list kept for its arrangement key; the caller's
            // reference already points to it through ref.
            allDupCas[caClone.CaKey].Add(caClone);
        }
        else
        {
            // The failure is reported with a search query for the start row and a pin position of
            // (no id, start row id, CA kind).
            string strRow = searchSyntaxGenerator.SearchRowById(startRowId);
            var dataRapport = ((uint?)null,
                startRowId,
                (ControlDataKind?)ControlDataKind.CA);

            // There is one message per kind. Later failures add their pin position and query to
            // the existing message, so every failing start row appears in a single message.
            if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_CaErrorRapportColumn))
            {
                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaErrorRapportColumn]
                            = new ECA_CaErrorRapportColumnMessage(
                                caClone.CaName, State,
                                [strRow],
                                [dataRapport]);
            }
            else
            {
                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaErrorRapportColumn].PinPositions.Add(dataRapport);
                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaErrorRapportColumn].SelectionQueries.Add(strRow);
            }
        }

        return allRapportsOk;
    }

    /// <summary>
    /// When the clone has incremental numbers, replaces it with a copy clone of the same symbol
    /// count, built with the flag set to true. The method always returns true.
    /// </summary>
    private bool EvaluateIncrementalRowNumbers(ref CaCloneData caClone)
    {
        if (!caClone.HasIncrementalNumbers)
        {
            return true;
        }

        int symbolCnt = caClone.CachesOfNeedleData[0].SymbolIdCache.Length;
        var copyCloneData = caClone.CreateCopyCloneData();
        int nextId = GetNextFreeInternalCaIndex();

        caClone
            = new CaCloneData(
                caClone,
                nextId,
                true,
                symbolCnt,
                copyCloneData);

        allDupCas[caClone.CaKey].Add(caClone);

        return true;
    }

    /// <summary>
    /// Widens each needle row by two symbols for every position that has no color segment, then
    /// fills the new columns according to the row's role. The method always returns true.
    /// </summary>
    private bool InsertMissingColorSegments(ref CaCloneData caClone)
    {
        if (!caClone.HasShapeAreasWithoutColorSegments)
        {
            return true;
        }

        int symbolCnt = caClone.CachesOfNeedleData[0].SymbolIdCache.Length;
        var insertSegmentsCloneData =
            caClone.CreateInsertSegmentsCloneData(
                out var missingColorSegmentPositions);
        int nextId = GetNextFreeInternalCaIndex();

        // The width grows by two per missing position. For example, 40 symbols with 3 missing
        // positions become 46.
        caClone
            = new CaCloneData(
                caClone,
                nextId,
                false,
                symbolCnt + missingColorSegmentPositions.Count * 2,
                insertSegmentsCloneData);
        // Positions are processed in list order, and each one is shifted by two for every position
        // before it. For example, positions [5, 12] are written at columns 5–6 and 14–15.
        for (int row = 0; row < caClone.CachesOfNeedleData.Length; row++)
        {
            int cnt = 0;
            foreach (int pos in missingColorSegmentPositions)
            {
                // The conditional, repeat and search rows each receive their own pair of symbols.
                // Every other row gets Masche_1 followed by N_Masche, with the second column set
                // to stitch on both front and rear beds.
                if (row == caClone.ConditionalDataRowIndex)
                {
                    caClone.CachesOfNeedleData[row].SymbolIdCache[pos + cnt * 2] =
                        SymbolId.N_Loch;
                    caClone.CachesOfNeedleData[row].SymbolIdCache[pos + cnt * 2 + 1] =
                        SymbolId.Masche_1;
                }
                else if (row == caClone.RepeatRowIndex)
                {
                    caClone.CachesOfNeedleData[row].SymbolIdCache[pos + cnt * 2] =
                        SymbolId.EI_Spulenfarbwechsel_1;
                    caClone.CachesOfNeedleData[row].SymbolIdCache[pos + cnt * 2 + 1] =
                        SymbolId.Masche_1;
                }
                else if (row == caClone.SearchRowIndex)
                {
                    caClone.CachesOfNeedleData[row].SymbolIdCache[pos + cnt * 2] =
                        SymbolId.N_Loch;
                    caClone.CachesOfNeedleData[row].SymbolIdCache[pos + cnt * 2 + 1] =
                        SymbolId.Masche_1;
                }
                else
                {
                    caClone.CachesOfNeedleData[row].SymbolIdCache[pos + cnt * 2] =
                        SymbolId.Masche_1;
                    caClone.CachesOfNeedleData[row].SymbolIdCache[pos + cnt * 2 + 1] =
                        SymbolId.N_Masche;
                    caClone.CachesOfNeedleData[row].NaFrontCache[pos + cnt * 2 + 1] =
                        NeedleActionId.Stitch; // Strickend ("knitting"), as Knitting -> Stitch
                    caClone.CachesOfNeedleData[row].NaRearCache[pos + cnt * 2 + 1] =
                        NeedleActionId.Stitch; // Strickend ("knitting"), as Knitting -> Stitch
                }

                cnt++;
            }
        }


        allDupCas[caClone.CaKey].Add(caClone);

        return true;
    }

    /// <summary>
    /// First fills the shared substitutionColorsForMts map: each magazine color gets one
    /// replacement color for every reference piece after the first. Then it builds a clone that
    /// holds multipleCnt copies, using that map. Substitutions taken from the pattern rows require
    /// referenzPositions to hold exactly multipleCnt entries. The method always returns true unless
    /// an arrangement lookup returns an unlisted result.
    /// </summary>
    private bool MultipleSizeOfCa(
        int multipleCnt, ref CaCloneData caClone)
    {

        List<Key16> colorKeys = SinglePattern.DesignState.UsedInformation.GetUsedTableKeys(TableKind.Color)
            .Where(colorKey => colorKey.GetTableColorType() == TableColorTypes.MagazinColor).ToList();

        if (colorKeys.Count > 0)
        {
            // Rows are scanned until the map has as many entries as the design uses magazine
            // colors.
            foreach (IRowData row in State.Rows)
            {
                INeedleDataColorIndexFront colorIndexFront
                    = row.GetOrDefault<INeedleDataColorIndexFront>(
                        NeedleDataKind.ColorIndexFront);
                // Rows whose front color index has no magazine color cannot supply a substitution.
                if (colorIndexFront.Occurrences.All(
                        color =>
                            color.GetTableColorType() !=
                            TableColorTypes.MagazinColor))
                    continue;

                // The buffer is indexed by needle position; the span positions below index into it
                // directly.
                colorIndexFront.TryGetInternalBuffer(out Key16[] colorKeysInRow);

                var colorSpans
                    = row
                        .GetInsideShapeSpansWithPieceNumbers();

                if (colorSpans.Count == 0)
                    continue;

                // Only the leading spans that share the first span's piece number are read; the
                // first span of another piece ends the row.
                byte startPiece = colorSpans.First().partNumber;

                foreach (var colorSpan in colorSpans)
                {
                    if (colorSpan.partNumber != startPiece)
                        break;

                    for (int pos = colorSpan.span.Start;
                         pos <
                         colorSpan.span.Start + colorSpan.span.Count;
                         pos++)
                    {
                        if (
                            colorKeysInRow[pos].GetTableColorType() !=
                            TableColorTypes.MagazinColor
                            || substitutionColorsForMts.ContainsKey(
                                colorKeysInRow[pos]))
                        {
                            continue;
                        }

                        if (referenzPositions.Count != multipleCnt)
                            break;

                        // For each further reference piece, the substitute is the color at the
                        // same offset inside that piece: pos + (pieceStart_i − pieceStart_0). For
                        // example, with pieces starting at 10, 60 and 110, position 15 maps to the
                        // colors at 65 and 115.
                        Key16[] arrayPath
                            = new Key16[referenzPositions.Count - 1];
                        int refStart = referenzPositions[0].pieceStart;

                        for (var i = 1;
                             i < referenzPositions.Count;
                             i++)
                        {
                            arrayPath[i - 1]
                                = colorKeysInRow[
                                    pos +
                                    referenzPositions[i].
                                        pieceStart -
                                    refStart];
                        }

                        substitutionColorsForMts.Add(
                            colorKeysInRow[pos],
                            arrayPath);
                    }
                }

                if (colorKeys.Count ==
                    substitutionColorsForMts.Count)
                    break;
            }
        }

        // The list of unused main colors is fetched at most once per call, and only when some
        // arrangement uses magazine colors. Taking a color removes it from the list, so no color
        // is handed out twice.
        List<Key16>? currUnUsedColorsInProject = null;

        // Magazine colors used by the arrangements that were not found in the pattern rows get
        // replacement colors here.
        foreach (Key16 selected in State.UsedInformation.GetUsedColorArrangementsKeys())
        {
            (GetColorArrangementResult result, string _,
                IColorArrangementData casCa) = GetColorArrangement(selected);

            bool test = true;

            // Any of the three failure results skips the arrangement; any other result throws.
            switch (result)
            {
                case GetColorArrangementResult.Success: // other version: Ok
                    break;
                // The other version's failures (NotAllCalculated, NotAllLoaded, UnknownCaColor)
                // share one arm; this version's failures take it (the default throws).
                case GetColorArrangementResult.NotFound:
                case GetColorArrangementResult.CaCheckFailed:
                case GetColorArrangementResult.WrongFabricType:
                    test = false;

                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (test)
            {
                var colors
                    = casCa.UsedInformation.GetUsedTableKeys(TableKind.Color)
                        .Where(color =>
                                   color.GetTableColorType() ==
                                   TableColorTypes.MagazinColor).ToArray();

                if (colors.Any())
                {
                    currUnUsedColorsInProject
                        ??= GetUnUsedMagazinMainColors(
                            State.SinglePattern.Order.PatternProject,
                            State.SinglePattern.Order);

                    foreach (Key16 color in colors)
                    {
                        color.GetColorKeyMainAndSubNumber(out ushort mainColor,
                            out ushort subColor);

                        // A main color without a substitution gets one unused main color per extra
                        // reference piece, each added to the color table. If the unused list runs
                        // out, the remaining slots keep their default Key16 value.
                        if (!substitutionColorsForMts
                                .ContainsKey((Key16)mainColor))
                        {
                            Key16[] mainColorsForMts
                                = new Key16[referenzPositions.Count - 1];

                            for (int i = 1;
                                 i < referenzPositions.Count;
                                 i++)
                            {
                                if (currUnUsedColorsInProject.Count == 0)
                                    break;

                                mainColorsForMts[i - 1]
                                    = currUnUsedColorsInProject.First();

                                currUnUsedColorsInProject.Remove(
                                    currUnUsedColorsInProject.First());

                                ITableItemRefColor newColor
                                    = State.PatternProject.TableColor
                                        .CreateItem();
                                newColor.Key
                                    = mainColorsForMts[i - 1];
                                State.PatternProject.TableColor.Add(
                                    newColor);
                            }

                            substitutionColorsForMts.Add(
                                (Key16)mainColor,
                                mainColorsForMts);
                        }

                        // A sub color gets, for each extra piece, a new key that combines that
                        // piece's substitute main color with the same sub number. The main color's
                        // entry is guaranteed by the step above.
                        if (subColor != 0 && !substitutionColorsForMts.ContainsKey(color))
                        {
                            _ = State.PatternProject.TableColor[(Key16)mainColor];
                            Key16[] subColorsForMts
                                = new Key16[referenzPositions.Count - 1];
                            for (int i = 1;
                                 i < referenzPositions.Count;
                                 i++)
                            {
                                ITableItemRefColor newColor
                                    = State.PatternProject.TableColor.CreateItem();
                                newColor.Key =
                                    ColorTableKeyExtension.CreateColorKey(
                                        newColor.Key,
                                        substitutionColorsForMts[(Key16)mainColor][i - 1].Key,
                                        subColor);

                                State.PatternProject.TableColor.Add(newColor);
                                subColorsForMts[i - 1] = newColor.Key;

                            }

                            substitutionColorsForMts.Add(
                                color,
                                subColorsForMts);
                        }
                    }
                }
            }
        }


        int symbolCnt = caClone.CachesOfNeedleData[0].SymbolIdCache.Length;
        var copyCloneData =
            caClone.CreateMultipleCloneData(
                multipleCnt,
                substitutionColorsForMts);
        int nextId = GetNextFreeInternalCaIndex();

        // Each extra copy adds all columns but two. For example, 22 symbols with multipleCnt 3
        // give 22 + 20·2 = 62.
        symbolCnt
            = symbolCnt +
              (symbolCnt - 2) *
              (multipleCnt - 1);
        caClone
            = new CaCloneData(
                caClone,
                nextId,
                false,
                symbolCnt,
                copyCloneData);

        allDupCas[caClone.CaKey].Add(caClone);

        return true;
    }
}
