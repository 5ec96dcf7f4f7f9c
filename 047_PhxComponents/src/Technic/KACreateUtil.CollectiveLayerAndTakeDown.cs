/*
 * Pairs Knit&Add form modules into collective layers, sets take-down opening on narrowing rows,
 * and shifts module positions when needles are appended on the left. CheckForCollectiveLayer walks
 * the row, column and module grid in kaFormModulRowList. For each unpaired module it looks for a
 * partner with the same entry direction and form numbers whose needle range overlaps, using
 * FindRightFormModAttrib, and links the two through KaFmLayerC. OpenCloseTakeDown works from
 * listNarrowingRows and the configuration data. CheckDimensions stores the append counts and
 * offsets every sub-attribute position, and ResetEntryDone clears EntryDone across the same grid.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    ///     Klasse KACreateUtil bietet Funktionalität um Knit&Add Module zu generieren.
    /// </summary>
    public partial class KACreateUtil : IKACreateUtil
    {
        /// <summary>
        /// Für zusammengehörige KAModule überprüfen ob der zugehörige Gasamerker gesetzt ist
        /// </summary>
        private void CheckForCollectiveLayer()
        {
            // Pairing is done only in KW mode; otherwise every KaFmLayerC stays as it is.
            if (!IsKwMode)
                return;
            // The grid is indexed row, then column, then module list; rows and columns can be null
            // and are skipped both here and in the inner search.
            List<List<KAFormModAttrib>>[] rowSnapshot = kaFormModulRowList.ToArray();
            for (int row = 0; row < rowSnapshot.Length; row++)
            {
                if (rowSnapshot[row] == null)
                    continue;
                List<List<KAFormModAttrib>> rowColumns = rowSnapshot[row];
                for (int col = 0; col < rowColumns.Count; col++)
                {
                    List<KAFormModAttrib> columnModules = rowColumns.ElementAt(col);
                    if (columnModules == null)
                        continue;
                    foreach (KAFormModAttrib formModAttrib in columnModules)
                    {
                        // Only unpaired modules search for a partner. Pairing sets KaFmLayerC on
                        // both sides, so a module already claimed as a partner is skipped when the
                        // outer loop reaches it.
                        if (formModAttrib.KaFmLayerC == null)
                        {
                            // found marks a successful link. geasert marks a candidate that
                            // matched the basic criteria but failed a later check. Either flag
                            // ends the search for this module.
                            bool found = false;
                            bool geasert = false;

                            // The search starts at column 0 of the current row, so same-row
                            // columns left of col are candidates too; rows above the current one
                            // are never searched.
                            for (int r = row; r < rowSnapshot.Length; r++)
                            {
                                if (rowSnapshot[r] != null)
                                {
                                    List<List<KAFormModAttrib>> candidateRowColumns = rowSnapshot[r];
                                    for (int c = 0; c < candidateRowColumns.Count; c++)
                                    {
                                        // The module's own cell is skipped as a whole, so other
                                        // modules in the same list are never partners.
                                        if (row != r || col != c)
                                        {
                                            List<KAFormModAttrib> lstfma = candidateRowColumns.ElementAt(c);
                                            if (lstfma != null)
                                            {
                                                foreach (KAFormModAttrib fma in lstfma)
                                                {
                                                    // A candidate must be unpaired, have the same entry
                                                    // direction, MultiFormNr and KwFormNr, and have a
                                                    // needle range that overlaps the range of this
                                                    // module widened by the candidate's racking step.
                                                    if (fma.KaFmLayerC == null && fma.EntryDirection == formModAttrib.EntryDirection && fma.MultiFormNr == formModAttrib.MultiFormNr && fma.KwFormNr == formModAttrib.KwFormNr && FindRightFormModAttrib(formModAttrib, fma))
                                                    {
                                                        // The partner must lie on a different layer at index
                                                        // 0 but share module kind and collective flag, and
                                                        // the row range must be valid; a mismatch here sets
                                                        // geasert.
                                                        if (fma.GetLayer(0) != formModAttrib.GetLayer(0)
                                                            && fma.GetFormModKeyKind(0) == formModAttrib.GetFormModKeyKind(0)
                                                            && fma.IsCollective() == formModAttrib.IsCollective()
                                                            && fma.IsRowUpperRangeValid(formModAttrib)
                                                            )
                                                        {
                                                            // When both carry a collective layer, they also need
                                                            // the same border position and complete narrowing
                                                            // widths within 1. For example, 12 and 13 pair, but
                                                            // 12 and 14 set geasert and end the search unpaired.
                                                            if (formModAttrib.HasFormModulCollectiveLayer() && fma.HasFormModulCollectiveLayer())
                                                            {
                                                                if (formModAttrib.GetBorderPosition() == fma.GetBorderPosition() && Math.Abs(formModAttrib.GetCompleteNarrWidWidth() - fma.GetCompleteNarrWidWidth()) <= 1)
                                                                {
                                                                    // The link is mutual, which keeps both modules out
                                                                    // of later searches.
                                                                    formModAttrib.KaFmLayerC = fma;
                                                                    fma.KaFmLayerC = formModAttrib;
                                                                    found = true;
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    geasert = true;
                                                                    break;
                                                                }
                                                            }
                                                            // Reached when at most one of the two carries a
                                                            // collective layer; such pairs are linked without
                                                            // the border and width check.
                                                            formModAttrib.KaFmLayerC = fma;
                                                            fma.KaFmLayerC = formModAttrib;
                                                            found = true;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            // The first candidate that passes the basic criteria
                                                            // decides the outcome: if it fails, no further
                                                            // candidates are tried.
                                                            geasert = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                // Leaves the column loop once the module is decided.
                                                if (found || geasert)
                                                    break;
                                            }
                                        }
                                    }
                                    // Leaves the row loop as well, so the next module of the outer
                                    // loop is processed.
                                    if (found || geasert)
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Sucht einen unteren oder oberen Kollektiven-Form Modul-Eintrag.
        /// </summary>
        private bool FindRightFormModAttrib(KAFormModAttrib kaFMA1, KAFormModAttrib kaFMA2)
        {
            // The range of kaFMA1 runs from the left border to mark position 0 when entering to
            // the right. Otherwise it runs from mark position 0 to the right border.
            int nLeftNeedle;
            int nRightNeedle;

            if (ShapeEntryDirection.ToRight == kaFMA1.EntryDirection)
            {
                nLeftNeedle = kaFMA1.BorderPositionLeft;
                nRightNeedle = kaFMA1.GetMarkPosition(0);
            }
            else
            {
                nLeftNeedle = kaFMA1.GetMarkPosition(0);
                nRightNeedle = kaFMA1.BorderPositionRight;
            }
            ModuleTypes moduleType = kaFMA1.GetFormModKeyKind(0);

            // Swaps the edges so that nLeftNeedle <= nRightNeedle holds for the comparisons below.
            if (nLeftNeedle > nRightNeedle)
            {
                var nY = nLeftNeedle;
                nLeftNeedle = nRightNeedle;
                nRightNeedle = nY;
            }

            if (ShapeEntryDirection.ToRight == kaFMA1.EntryDirection)
            {
                if (false /* other version: ModuleTypes.Softening_DoubleRackTo == moduleType */ || false /* other version: ModuleTypes.Softening_DoubleRackBack == moduleType */)
                {
                    if (nLeftNeedle - Math.Abs(kaFMA2.GetMaxRackingStep()) < 0)
                        nLeftNeedle = 0;
                    else
                        nLeftNeedle = nLeftNeedle - Math.Abs(kaFMA2.GetMaxRackingStep());
                }
                else
                {
                    // For ToRight entry, the right edge is widened by the absolute maximum racking
                    // step of kaFMA2, capped at the last needle. For example, with 100 needles, a
                    // range of 10..40 and a step of -3 gives 10..43, and a right edge of 98 gives
                    // 99.
                    if (nRightNeedle + Math.Abs(kaFMA2.GetMaxRackingStep()) >= this.SrcState.NrOfNeedles)
                        nRightNeedle = this.SrcState.NrOfNeedles - 1;
                    else
                        nRightNeedle = nRightNeedle + Math.Abs(kaFMA2.GetMaxRackingStep());
                }
            }
            else if (ShapeEntryDirection.ToLeft == kaFMA1.EntryDirection)
            {
                if (false /* other version: ModuleTypes.Softening_DoubleRackTo == moduleType */ || false /* other version: ModuleTypes.Softening_DoubleRackBack == moduleType */)
                {
                    if (nRightNeedle + Math.Abs(kaFMA2.GetMaxRackingStep()) >= this.SrcState.NrOfNeedles)
                        nRightNeedle = this.SrcState.NrOfNeedles - 1;
                    else
                        nRightNeedle = nRightNeedle + Math.Abs(kaFMA2.GetMaxRackingStep());
                }
                else
                {
                    // For ToLeft entry, the left edge is widened by the absolute racking step and
                    // floored at 0. For example, 20..50 with a step of 5 gives 15..50, and 2..50
                    // gives 0..50.
                    if (nLeftNeedle - Math.Abs(kaFMA2.GetMaxRackingStep()) < 0)
                        nLeftNeedle = 0;
                    else
                        nLeftNeedle = nLeftNeedle - Math.Abs(kaFMA2.GetMaxRackingStep());
                }
            }
            else
                return false;

            int nLeftNeedle2;
            int nRightNeedle2;

            // The range of kaFMA2 is built the same way but is not widened.
            if (ShapeEntryDirection.ToRight == kaFMA2.EntryDirection)
            {
                nLeftNeedle2 = kaFMA2.BorderPositionLeft;
                nRightNeedle2 = kaFMA2.GetMarkPosition(0);
            }
            else
            {
                nLeftNeedle2 = kaFMA2.GetMarkPosition(0);
                nRightNeedle2 = kaFMA2.BorderPositionRight;
            }
            if (nLeftNeedle2 > nRightNeedle2)
            {
                var nY = nLeftNeedle2;
                nLeftNeedle2 = nRightNeedle2;
                nRightNeedle2 = nY;
            }

            // Fails if either edge of the widened kaFMA1 range lies outside needles
            // 0..NrOfNeedles-1.
            if (nLeftNeedle < 0 || nLeftNeedle >= this.SrcState.NrOfNeedles || nRightNeedle < 0 || nRightNeedle >= this.SrcState.NrOfNeedles)
                return false;

            // Fails only when kaFMA2 lies entirely to the right or entirely to the left; touching
            // edges count as overlap. For example, 10..43 against 43..60 passes, but against
            // 44..60 it fails.
            if ((nLeftNeedle2 > nRightNeedle && nRightNeedle2 > nRightNeedle) || (nLeftNeedle2 < nLeftNeedle && nRightNeedle2 < nLeftNeedle))
                return false;

            return true;
        }

        /// <summary>
        /// Collects the KwLayer at column nx for successive rows found through rowColDataCache,
        /// starting from row. It returns false as soon as a lookup yields null, leaving the layers
        /// gathered so far in layerSequence.
        /// </summary>
        private bool GetLayerSequenceKnitRows(IRowData row, int nx, int count, out List<KwLayer> layerSequence)
        {
            layerSequence = new List<KwLayer>();
            // The first lookup passes true for the seventh flag, while later lookups pass false.
            var nRow = rowColDataCache.GetNextRowUidSameLayer(row, nx, 1, NoLayer, true, true, true, true, false);
            if (nRow == null)
            {
                return false;
            }
            // One layer is always added after a successful first lookup, so a count of 0 or 1
            // yields a single entry.
            layerSequence.Add(rowColDataCache.GetKwLayer(nRow, nx));

            for (int i = 1; i < count; i++)
            {
                // Each step continues from the row found before, not from the original row.
                nRow = rowColDataCache.GetNextRowUidSameLayer(nRow, nx, 1, NoLayer, true, true, false, true, false);
                if (nRow == null)
                {
                    return false;
                }
                layerSequence.Add(rowColDataCache.GetKwLayer(nRow, nx));
            }
            return true;
        }

        #region ========= Static Methods =========
        /// <summary>
        /// Jeder KA-Module ist für sich statisch zu bestimmen (KAFormModEntry.cs)
        /// </summary>
        private static void ResetEntryDone(List<List<List<KAFormModAttrib>>> kaFormModulRowList)
        {
            // A null list is ignored; null rows, columns and modules inside it are skipped.
            if (kaFormModulRowList == null) return;

            foreach (var rowColumns in kaFormModulRowList)
            {
                if (rowColumns == null) continue;
                foreach (var columnModules in rowColumns)
                {
                    if (columnModules == null) continue;
                    foreach (var fma in columnModules)
                    {
                        // Clearing EntryDone lets each module's entry be determined anew.
                        if (fma != null) fma.EntryDone = false;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// In KW state, marks every rowCountTo-th row of listNarrowingRows for opening the main
        /// take-down. For example, with a count of 3, rows 3, 6 and 9 (counting from 1) are marked.
        /// </summary>
        private void OpenCloseTakeDown()
        {
            if (!this.SrcState.IsStateKw) return;
            //Öffnung der Doppelrichter
            int rowCountTo = 0;
            Phx.Components.Data.PatternData.Config.IConfigurationData configData = this.SrcState.FindConfigurationData();
            rowCountTo = configData.KwOpenMainTakeDownAfterNarrowingCount;
            // A configured count of zero or less disables the opening entirely.
            if (rowCountTo <= 0)
                return;
            int counter = 0;
            foreach (IRowData row in this.listNarrowingRows)
            {
                counter++;
                if (counter >= rowCountTo)
                {
                    // Takes the row's take-down control data in writeable form; changes only reach
                    // the row through row.Set below.
                    IControlDataTakeDownMainOpenRw writeable = row.GetOrDefault<IControlDataTakeDownMainOpen>(ControlDataKind.TakeDownMainOpen).GetWriteable();
                    // Restarting the count after each marked row spaces the openings evenly.
                    counter = 0;
                    // Only the WaitingTime method changes the row; any other configured method
                    // leaves it as it was.
                    switch (configData.KwOpenMainTakeDownMethod)
                    {
                        // other version (KwOpenMainTakeDownKind.IO): case Phx.Components.Data.PatternData.Config.KwOpenMainTakeDownKind.IO:
                            // other version (KwOpenMainTakeDownKind.IO): // The IO method opens with no closing delay; the WaitingTime method
                            // other version (KwOpenMainTakeDownKind.IO): // uses the configured seconds as the delay. Any other method leaves
                            // other version (KwOpenMainTakeDownKind.IO): // the row unchanged.
                            // other version (KwOpenMainTakeDownKind.IO): writeable.SetClosingDelayTime(0);
                            // other version (KwOpenMainTakeDownKind.IO): writeable.SetTakeDownMainOpenInstruction(IControlDataEnums.TakeDownMainOpen.Open);
                            // other version (KwOpenMainTakeDownKind.IO): // The writeable copy must be set back on the row for the change to
                            // other version (KwOpenMainTakeDownKind.IO): // take effect.
                            // other version (KwOpenMainTakeDownKind.IO): row.Set(ControlDataKind.TakeDownMainOpen, (IControlDataBaseRw)writeable);
                            // other version (KwOpenMainTakeDownKind.IO): break;
                        case Phx.Components.Data.PatternData.Config.KwOpenMainTakeDownKind.WaitingTime:
                            // The closing delay comes from the configured waiting seconds.
                            writeable.SetClosingDelayTime(configData.KwOpenMainTakeDownWaitingTimeSeconds);
                            writeable.SetTakeDownMainOpenInstruction(IControlDataEnums.TakeDownMainOpen.Open);
                            // Writes the modified data back to the row under the same kind.
                            row.Set(ControlDataKind.TakeDownMainOpen, (IControlDataBaseRw)writeable);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Prüft die zu erwartenden Abmessungen des Endergebnisses.
        /// </summary>
        private void CheckDimensions(int appendLeft, int appendRight)
        {
            // A negative count on either side returns before anything is stored.
            if (appendLeft < 0 || appendRight < 0)
                return;
            // The counts are stored before the parameterless CheckDimensions runs.
            this.appendCountLeft = appendLeft;
            this.appendCountRight = appendRight;
            this.CheckDimensions();
            int leftWidening = appendLeft;
            // Positions only move when needles are appended on the left; appending on the right
            // alone shifts nothing.
            if (leftWidening <= 0)
                return;
            foreach (List<List<KAFormModAttrib>> kaFormModAttribListList in this.kaFormModulRowList)
            {
                if (kaFormModAttribListList != null)
                {
                    foreach (List<KAFormModAttrib> kaFormModAttribList in kaFormModAttribListList)
                    {
                        if (kaFormModAttribList != null)
                        {
                            foreach (KAFormModAttrib kaFormModAttrib in kaFormModAttribList)
                            {
                                if (kaFormModAttrib != null)
                                {
                                    foreach (KAFormModAttrib.KAFormModSubAttrib modSubAttrib in kaFormModAttrib.ListModSubAttribs)
                                    {
                                        if (modSubAttrib != null)
                                        {
                                            // Every position of each sub-attribute moves by the
                                            // same left append. For example, with appendLeft 4, an
                                            // XInsertPos of 10 and a ColumnMark of 25 become 14
                                            // and 29.
                                            modSubAttrib.XInsertPos += leftWidening;
                                            modSubAttrib.BorderPosition += leftWidening;
                                            modSubAttrib.BorderPositionOffset += leftWidening;
                                            modSubAttrib.ColumnMark += leftWidening;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
