/*
 * Picks a form module tile for a knitting arrangement and inserts it into the arrangement editor.
 * DetermineFormModul narrows a candidate list of FormKeTile by cover width, side, lying position,
 * docking, neck and width. It then chooses one tile, either by preference order or by distance and
 * comparison flags. The result goes into kaFMS.FKeTile, and the chosen comparison and neck can be
 * copied back into kaFMA. InsertFormmodulsToMa and InsertRRFormmodulsToMa read kaFMS.FKeTile
 * without a null check, so it must be set before either is called. Both insert only when
 * IsModulInKnittingArr reports no matching module, and then apply attributes through
 * KASetAttributs and SetModulAttributs.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using static Phx.Components.Technic.KeTileVRow;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Dient als Schnittstelle für die Moduln die zur Erstellung einer KA benötigt werden 
    /// </summary>
    public partial class KACreateUtil : IKACreateUtil
    {
        /// <summary>
        /// Bestimmt die richtige Formmodulbreite auf Grund der ausgewählten Ke oder der Ke der informativen MA-Gestaltungswerte
        /// </summary>
        /// <param name="kaFMS">Datenspeicher zur überstimmung der Formmodulbreite und der zu Ke gehörenden Formmodulbreite</param>
        /// <param name="kaFMA">Datenspeicher der von im KA-Editor ausgewähltem Formmodulen verwendet wird</param>
        /// <param name="listFKeTile">List mit allen Formmodulen die eine überstimmende FM-Breite haben und eine gleichwertige Kante besitzen</param>
        /// <param name="kaBelow">Flag gibt an ob im MA-Modul unten oder oben eine AM-Bogenerweiterung erstellt wird</param>
        /// <param name="hasStateFormmodulsInserted">Gibt an ob Formmodule im Bereich in dem die Länge verändert wird geändert wurden.</param>
        private static byte DetermineFormModul(KAFormModAttrib.KAFormModSubAttrib kaFMS, KAFormModAttrib kaFMA, List<FormKeTile> listFKeTile, bool kaBelow, bool hasStateFormmodulsInserted)
        {
            // Cover width of the main sub attribute, compared against each tile's cover width and
            // returned to the caller.
            byte coverWidth;
            // Passed to the width getters of each tile, so the inserted-state flag decides whether
            // shape excess width is included in the width comparison.
            var isWithShapeExcessWidth = hasStateFormmodulsInserted;
            // isFirst and isDockingFirst choose which of a tile's two entries is compared with the
            // main and the docking attribute. By default the main attribute is checked against the
            // first entry.
            bool isFirst = true;
            byte coverWidthDocking = 0;
            bool isDockingFirst = false;
            // Only read when a docking sub attribute exists, because every docking condition is
            // skipped while kaFMSD is null.
            bool kaDockingBelow = true;
            KAFormModAttrib.KAFormModSubAttrib? kaFMSD = null;

            // A CoverWidth of 0 triggers a lookup by main key and border rack step. The byte cast
            // keeps only the low 8 bits of the looked-up value.
            if (kaFMS.CoverWidth == 0)
            {
                coverWidth = (byte)kaFMS.GetCoverWidthByKey(kaFMS.MainKey, kaFMA.GetBorderRackStep());
            }
            else
            {
                coverWidth = kaFMS.CoverWidth;
            }
            if (kaFMA.KaFmDocking != null)
            {
                // Only the first docking sub attribute is used. A null or empty list leaves kaFMSD
                // null, which switches off the docking conditions below.
                kaFMSD = kaFMA.KaFmDocking.ListModSubAttribs?.FirstOrDefault();
                if (kaFMSD != null)
                {
                    if (kaFMSD.CoverWidth == 0)
                    {
                        coverWidthDocking = (byte)kaFMSD.GetCoverWidthByKey(kaFMSD.MainKey, kaFMA.KaFmDocking.GetBorderRackStep());
                    }
                    else
                    {
                        coverWidthDocking = kaFMSD.CoverWidth;
                    }
                    // The docking side counts as below unless its LyingType is Overlying.
                    kaDockingBelow = !(ShapeNarrowingLook.Overlying == kaFMSD.LyingType);
                }
                // For a master piece base docked to the left or right, the two entries swap roles:
                // the docking attribute is compared with the tile's first entry and the main
                // attribute with the second.
                if (kaFMA.IsKwMasterPieceBase())
                {
                    if (kaFMA.KaFmDocking.IsKwDockingToLeftBase() ||
                        kaFMA.KaFmDocking.IsKwDockingToRightBase())
                    {
                        isFirst = false;
                        isDockingFirst = true;
                    }
                }
            }
            // An Undefined comparison means none has been fixed yet. This branch filters on the
            // neck attribute directly (0 accepts any neck) and may adopt a tile's comparison. The
            // else branch selects by distance values instead.
            if (kaFMA.Comparison == CompareAttribut.Undefined)
            {
                List<FormKeTile> list;
                if (false /* other version: JacquardPictureSide.SelectedMiddle == kaFMS.JacquardPictureSide */)
                {
                    list = listFKeTile.FindAll(i => i.GetCoverWidth(kaFMS.Layer, isFirst) == coverWidth &&
                                                    i.HasSameSide(kaFMS.GetAttributeSide()) &&
                                                    i.GetIsBelow(kaFMS.Layer, isFirst) == kaBelow &&
                                                    (kaFMSD == null ||
                                                     (i.GetCoverWidth(kaFMSD.Layer, isDockingFirst) == coverWidthDocking &&
                                                       i.GetIsBelow(kaFMSD.Layer, isDockingFirst) == kaDockingBelow)) &&
                                                    (kaFMA.AttributeInsideSpanWithinOutside == 0 ||
                                                     i.AttributeNeck == kaFMA.AttributeInsideSpanWithinOutside) &&
                                                    ((0 < i.KeTile.AttribValues.ProcessingWidth &&
                                                      i.GetKeTileProcessingWidth(isWithShapeExcessWidth) ==
                                                      kaFMS.NarrowWideningWidth) ||
                                                     (0 >= i.KeTile.AttribValues.ProcessingWidth &&
                                                      (!i.HasTileNoRepeatColumns ||
                                                       i.GetFirstVisualRowStartWidht(isWithShapeExcessWidth) == kaFMS.NarrowWideningWidth ||
                                                       (false /* other version: kaFMS.FormModKeyKind == ModuleTypes.Copied */ &&
                                                        (kaFMS.Layer == NoLayer || i.GetLayer() == kaFMS.Layer))))) &&
                                                    (0 == kaFMA.KwMasterDocking ||
                                                    i.KwMasterDocking == kaFMA.KwMasterDocking)
                   );
                }
                else
                {
                    // A tile with a positive ProcessingWidth must match NarrowWideningWidth
                    // through its processing width. Otherwise it passes if it has no NoRepeat
                    // columns or its first visual row start width matches. This pass also requires
                    // a set jacquard picture side equal to kaFMS.JacquardPictureSide.
                    list = listFKeTile.FindAll(i =>
                                                i.GetCoverWidth(kaFMS.Layer, isFirst) == coverWidth &&
                                                i.HasSameSide(kaFMS.GetAttributeSide()) &&
                                                i.GetIsBelow(kaFMS.Layer, isFirst) == kaBelow &&
                                                (kaFMSD == null ||
                                                 (i.GetCoverWidth(kaFMSD.Layer, isDockingFirst) == coverWidthDocking && i.GetIsBelow(kaFMSD.Layer, isDockingFirst) == kaDockingBelow)) &&
                                                (kaFMA.AttributeInsideSpanWithinOutside == 0 || i.AttributeNeck == kaFMA.AttributeInsideSpanWithinOutside) &&
                                                ((0 < i.KeTile.AttribValues.ProcessingWidth &&
                                                i.GetKeTileProcessingWidth(isWithShapeExcessWidth) == kaFMS.NarrowWideningWidth) ||
                                                (0 >= i.KeTile.AttribValues.ProcessingWidth && (!i.HasTileNoRepeatColumns ||
                                                i.GetFirstVisualRowStartWidht(isWithShapeExcessWidth) == kaFMS.NarrowWideningWidth || (false /* other version: kaFMS.FormModKeyKind == ModuleTypes.Copied */ &&
                                                (kaFMS.Layer == NoLayer || i.GetLayer() == kaFMS.Layer))))) &&
                                                (0 == kaFMA.KwMasterDocking || i.KwMasterDocking == kaFMA.KwMasterDocking) &&
                                                (i.KeTile.AttribValues.JacquardPictureSide.HasValue &&
                                                 kaFMS.JacquardPictureSide == i.KeTile.AttribValues.JacquardPictureSide.Value)

                   );
                    // When no tile has the same jacquard picture side, the identical filter runs
                    // again without that condition, so tiles with no or another picture side can
                    // still be chosen.
                    if (list.Count == 0)
                    {
                        list = listFKeTile.FindAll(i =>
                                                     i.GetCoverWidth(kaFMS.Layer, isFirst) == coverWidth &&
                                                     i.HasSameSide(kaFMS.GetAttributeSide()) &&
                                                     i.GetIsBelow(kaFMS.Layer, isFirst) == kaBelow &&
                                                     (kaFMSD == null ||
                                                      (i.GetCoverWidth(kaFMSD.Layer, isDockingFirst) == coverWidthDocking &&
                                                       i.GetIsBelow(kaFMSD.Layer, isDockingFirst) == kaDockingBelow)) &&
                                                     (kaFMA.AttributeInsideSpanWithinOutside == 0 || i.AttributeNeck == kaFMA.AttributeInsideSpanWithinOutside) &&
                                                     ((0 < i.KeTile.AttribValues.ProcessingWidth &&
                                                      i.GetKeTileProcessingWidth(isWithShapeExcessWidth) == kaFMS.NarrowWideningWidth) ||
                                                      (0 >= i.KeTile.AttribValues.ProcessingWidth && (!i.HasTileNoRepeatColumns ||
                                                       i.GetFirstVisualRowStartWidht(isWithShapeExcessWidth) ==
                                                       kaFMS.NarrowWideningWidth || (false /* other version: kaFMS.FormModKeyKind == ModuleTypes.Copied */ &&
                                                                                     (kaFMS.Layer == NoLayer ||
                                                                                      i.GetLayer() == kaFMS.Layer))))) &&
                                                     (0 == kaFMA.KwMasterDocking ||
                                                     i.KwMasterDocking == kaFMA.KwMasterDocking)
                        );
                    }
                }
                // With an empty candidate list kaFMS.FKeTile is not assigned and keeps its
                // previous value.
                if (0 < list.Count)
                {
                    #region Suche mit Vorgabe der CompareAttributen
                    // First choice is a usable tile (positive processing width or NoRepeat
                    // columns) with an Undefined comparison. Here kaFMA is left unchanged.
                    kaFMS.FKeTile = list.FirstOrDefault(i => (0 < i.KeTile.AttribValues.ProcessingWidth || i.HasTileNoRepeatColumns) &&
                        i.Comparison == CompareAttribut.Undefined);
                    if (null == kaFMS.FKeTile)
                    {
                        // Second choice is a usable tile whose comparison shares a flag with Equal
                        // or Greater.
                        kaFMS.FKeTile = list.FirstOrDefault(i => (0 < i.KeTile.AttribValues.ProcessingWidth || i.HasTileNoRepeatColumns) &&
                            ((CompareAttribut.Equal | CompareAttribut.Greater) & i.Comparison) != CompareAttribut.Undefined);
                        if (null == kaFMS.FKeTile)
                        {
                            // Last resort is any tile without NoRepeat columns, whatever its
                            // comparison.
                            kaFMS.FKeTile = list.FirstOrDefault(i => !i.HasTileNoRepeatColumns);
                        }
                        // The chosen tile's comparison and neck are written into kaFMA. A later
                        // call with the same kaFMA then takes the comparison branch, unless the
                        // adopted comparison is Undefined.
                        if (null != kaFMS.FKeTile)
                        {
                            kaFMA.Comparison = kaFMS.FKeTile.Comparison;
                            kaFMA.AttributeInsideSpanWithinOutside = kaFMS.FKeTile.AttributeNeck;
                        }
                    }
                    #endregion
                }
            }
            else
            {
                #region Suche mit Vorgabe der CompareAttributen
                // Same filter as the undefined branch but without the neck and jacquard
                // conditions. The neck is checked during selection below instead.
                List<FormKeTile> formKeTileList = listFKeTile.FindAll(i => i.GetCoverWidth(kaFMS.Layer, isFirst) == coverWidth &&
                    i.HasSameSide(kaFMS.GetAttributeSide()) &&
                    i.GetIsBelow(kaFMS.Layer, isFirst) == kaBelow &&
                    (kaFMSD == null ||
                     (i.GetCoverWidth(kaFMSD.Layer, isDockingFirst) == coverWidthDocking &&
                      i.GetIsBelow(kaFMSD.Layer, isDockingFirst) == kaDockingBelow)) &&
                    ((0 < i.KeTile.AttribValues.ProcessingWidth &&
                    i.GetKeTileProcessingWidth(isWithShapeExcessWidth) == kaFMS.NarrowWideningWidth) ||
                    (0 >= i.KeTile.AttribValues.ProcessingWidth && (!i.HasTileNoRepeatColumns ||
                    i.GetFirstVisualRowStartWidht(isWithShapeExcessWidth) == kaFMS.NarrowWideningWidth || (false /* other version: kaFMS.FormModKeyKind == ModuleTypes.Copied */ &&
                    (kaFMS.Layer == NoLayer || i.GetLayer() == kaFMS.Layer))))) &&
                    (0 == kaFMA.KwMasterDocking || i.KwMasterDocking == kaFMA.KwMasterDocking));

                if (0 < formKeTileList.Count)
                {
                    // Largest MinDistanceAttributeValue among the candidates. Max is only reached
                    // with a non-empty list, so it cannot throw here.
                    int maxFormKeDistanceValue = formKeTileList.Max(m => m.MinDistanceAttributeValue);

                    // Looks for a tile that has this largest distance and the neck already stored
                    // in kaFMA.
                    FormKeTile? formKeTile = formKeTileList.FirstOrDefault(i => i.MinDistanceAttributeValue == maxFormKeDistanceValue &&
                                                                         i.AttributeNeck == kaFMA.AttributeInsideSpanWithinOutside);
                    if (formKeTile is not null)
                    {
                        #region vorhandene Comparison auswerten
                        // Narrows the requested comparison flags. Example: largest distance 5 and
                        // requested distance 8 keeps only Greater; requested 5 or 3 keeps Equal
                        // and Lower.
                        if (maxFormKeDistanceValue < kaFMA.DistanceAttributeValue)
                        {
                            kaFMA.Comparison &= CompareAttribut.Greater;
                        }
                        else
                        {
                            kaFMA.Comparison &= CompareAttribut.Equal | CompareAttribut.Lower; // (Neck "l" soll Formmodul "l" mit gleichem Abstand auswählen.)
                        }
                        #endregion

                        // Candidates with the largest distance whose comparison still shares a
                        // flag with the narrowed kaFMA.Comparison.
                        List<FormKeTile> tempFormKeTileList = formKeTileList.FindAll(i => i.MinDistanceAttributeValue == maxFormKeDistanceValue && (i.Comparison & kaFMA.Comparison) != CompareAttribut.Undefined);
                        // If no candidate remains, for example because the narrowing cleared every
                        // flag, tiles with an Undefined comparison are used and kaFMA.Comparison
                        // is reset to Undefined.
                        if (0 == tempFormKeTileList.Count)
                        {
                            tempFormKeTileList = formKeTileList.FindAll(i => i.Comparison == CompareAttribut.Undefined);
                            kaFMA.Comparison = CompareAttribut.Undefined;
                        }

                        // The closest distance is taken over the whole candidate list, not only
                        // the temporary list. Example: requested 6 with distances 5 and 9 gives
                        // minDistance 1, so the tile with 5 wins if it is in the temporary list.
                        int minDistance = formKeTileList.Min(m => Math.Abs(m.MinDistanceAttributeValue - kaFMA.DistanceAttributeValue));

                        // If no temporary tile has that closest distance, the first temporary tile
                        // is taken. An empty temporary list sets FKeTile to null.
                        kaFMS.FKeTile = tempFormKeTileList.FirstOrDefault(s => (Math.Abs(s.MinDistanceAttributeValue - kaFMA.DistanceAttributeValue) == minDistance)) ?? tempFormKeTileList.FirstOrDefault();
                    }
                    else
                    {
                        #region vorhandene Comparison auswerten
                        // No tile matches both the largest distance and the stored neck. The first
                        // usable tile is taken, then any tile without NoRepeat columns.
                        formKeTile = formKeTileList.FirstOrDefault(i => (0 < i.KeTile.AttribValues.ProcessingWidth || i.HasTileNoRepeatColumns));
                        if (null == formKeTile)
                        {
                            formKeTile = formKeTileList.FirstOrDefault(i => !i.HasTileNoRepeatColumns);
                        }

                        // Copies the found tile's comparison and neck into kaFMA, as in the
                        // undefined branch.
                        if (null != formKeTile)
                        {
                            kaFMS.FKeTile = formKeTile;
                            kaFMA.Comparison = kaFMS.FKeTile.Comparison;
                            kaFMA.AttributeInsideSpanWithinOutside = kaFMS.FKeTile.AttributeNeck;
                        }
                        #endregion
                    }
                }
                #endregion
            }
            // The cover width is returned whether or not a tile was found. The selected tile is
            // reported only through kaFMS.FKeTile.
            return coverWidth;
        }

        /// <summary>
        /// Setzt Formmodulsegmente in MA Editor auf Grund der int. Daten FormModulKeys und einer MA die durch den Parameter übertgeben wird.
        /// </summary>
        /// <param name="iKA">Interface zum MA Editor um auf MA zu zugreifen, Holen von matchenden Moduln.</param>
        /// <param name="kaFMS">Datenspeicher in dem die FormModulKe gespeichert ist um das Segment oder die KE im MA Editor zu setzen.</param>
        /// <param name="vr">Datenspeicher in dem die Werte der Formmodulsegmente oder KE stehen.</param>
        /// <param name="kaFMA">Datenspeicher in dem die Attribute zum Segment und zur KE für Polyintervall oder Fixintervall stehen.</param>
        /// <param name="col">Optional, standardmaessig -1, Für RR Formmodul und Darstellung ob segment oder KE bei einer bestimmtes Nadel im MA Editor zu setzen.</param>
        /// <param name="lowerBorderRowUid">unterste Zeile UID des Bereichs in dem das Formmodul eingefügt wird, wenn ein Formmodul mit NoRepeat (richtung RL oder LR) davor eingefügt wurde.</param>
        /// <param name="upperBorderRowUid">oberste Zeile UID des Bereichs in dem das Formmodul eingefügt wird, wenn ein Formmodul mit NoRepeat (richtung RL oder LR) danach eingefügt wird.</param>
        private void InsertFormmodulsToMa(IModuleArrangementData iKA, KAFormModAttrib.KAFormModSubAttrib kaFMS, KeTileVRow vr, KAFormModAttrib kaFMA, int col = -1, int lowerBorderRowUid = -1, int upperBorderRowUid = -1)
        {
            #region Daten zum Setzen im MA holen
            // Step width passed by ref to the existence check and then into the attribute set.
            int kaStep;

            SymbolId[]? symbolIdsSelectedForm = null;
            // The state data rows are addressed by fixed indices: 2 for colour, 1 for
            // interlacement and 0 for short rows. InsertRRFormmodulsToMa uses the same indices.
            int rowColorIndex = 2;
            int rowInterlacementIndex = 1;
            int rowShortRowIndex = 0;

            IRowData stateDataRowValueColorIndex = iKA.StateData.GetRowByIndex(rowColorIndex);
            IRowData stateDataRowInterlacementIndex = iKA.StateData.GetRowByIndex(rowInterlacementIndex);
            IRowData stateDataRowShortRowIndex = iKA.StateData.GetRowByIndex(rowShortRowIndex);

            // Width and 0-based start needle of the visual row define the needle window. For
            // example, start 4 with width 3 covers needles 4, 5 and 6.
            int nLength = vr.VisualRowTileWidth;
            int colKe = vr.VisualRowFromNeedle; // start index is 0
            #endregion

            #region Berücksichtigung des MatchingModuls in Kenodeliste
            // A valid match row sets the global matching flag. Its symbol ids are taken from the
            // chosen tile's KE state data and later passed to both the existence check and the
            // attributes.
            if (vr.ValidRow(vr.VisualRowMatchRow))
            {
                bGlobalMatchingModuls = true;
                IRowData? rowDataMatchRow = kaFMS.FKeTile.KeData.KeElemData.StateData.GetRowByIndex(vr.VisualRowMatchRow);
                if (rowDataMatchRow is not null)
                {
                    // Keeps only the symbol ids whose index n lies in the window colKe <= n <
                    // colKe + nLength.
                    symbolIdsSelectedForm = rowDataMatchRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                        .Where((i, n) => colKe <= n && colKe + nLength > n).ToArray();
                }
            }
            #endregion

            // An original KE uses step 0. Any other KE uses the shape excess narrowing or widening
            // width.
            kaStep = 0;
            if (!kaFMS.FKeTile.KeData.IsOriginalKE)
            {
                kaStep = kaFMS.GetShapeExcessNarrowingWideningWidth();
            }

            // Cropped extent, shape cut extent and both lying types are computed once and fed to
            // both the existence check and KASetAttributs.
            GetCoverWidthAndLyingType(kaFMA, kaFMS, out byte croppedModulesExtent, out byte shapeCutExtent, out ShapeNarrowingLook coverLayingType, out ShapeNarrowingLook narrowingWideningLyingType);

            // Searches rows 0 to vr.VisualRow - 1 for a module with the same KE, key and
            // attributes. Only when none is found is the module inserted, at that same row.
            if (!IsModulInKnittingArr(iKA, kaFMS.FKeTile.KeData.KeElemData.Id, kaFMS.FKeTile.FormModulKey, 0, vr.VisualRow - 1,
                                     out int checkKaStep, out _, ref kaStep,
                                     out _, out _, out _, out _,
                                     (int)kaFMS.GetAttributeSide(),
                                     croppedModulesExtent, shapeCutExtent,
                                     coverLayingType, narrowingWideningLyingType,
                                     kaFMS.FKeTile.MinDistanceAttributeValue, kaFMA.Comparison, kaFMA.AttributeInsideSpanWithinOutside, symbolIdsSelectedForm, (int)kaFMS.FormModKeyKind, kaFMS.FKeTile.GetLayer(), kaFMA.KwMasterDocking))
            {
                #region Formmodule in die KA einfügen

                // The target column is needle 1 for side 0 and the last needle otherwise. An
                // explicit col replaces it, and col 0 is raised to 1, so col2 is 1-based while
                // colKe is 0-based.
                int col2 = (int)kaFMS.GetAttributeSide() == 0 ? 1 : iKA.StateData.NrOfNeedles;
                if (0 <= col)
                {
                    col2 = col;
                    if(col2==0)
                        col2 += 1;
                }


                // Key of the KE element, used as the segment key for original KEs.
                uint keUint = kaFMS.FKeTile.KeData.KeElemData.Key.Key;


                // For a non-original KE (read from vr.formKeTile) the key is derived from the tile
                // number and shape excess width. kaStep is reset to that width, overriding any
                // value the existence check returned through ref.
                if (!vr.formKeTile.KeData.IsOriginalKE)
                {
                    keUint = GetKeUint(kaFMS.FKeTile.KeData.KeElemData.Key, (ushort)kaFMS.FKeTile.KeTile.TileNumber, (ushort)kaFMS.GetShapeExcessNarrowingWideningWidth());
                    kaStep = kaFMS.GetShapeExcessNarrowingWideningWidth();
                }
                // The row counts as a transfer only if the tile has a group and the visual row
                // transfers without knitting or cast-off loop sinking. In every other case it is
                // inserted as knitting.
                bool isTransfer = kaFMS.FKeTile.GetGroup() != AttribGroup.Undefined && vr.IsTransferInVRow && !vr.IsCastOffLoopSinkingInVRow && !vr.IsKnittingInVRow;
                bool isKnit = !isTransfer;
                // Inserts segment and KE at row vr.VisualRow - 1 and column col2, with the border
                // row uids bounding the range when NoRepeat modules lie before or after it.
                InsertSegAndKEToKA(keUint, kaFMS.FKeTile.KeData.KeElemData, vr.VisualRow - 1, col2, true,
                                    kaFMS.FKeTile.KeTile, colKe, nLength, isKnit, false, lowerBorderRowUid, upperBorderRowUid, isTransfer);

                // The attributes are bundled after insertion, using the same step, extents and
                // symbol ids as the existence check.
                KASetAttributs kasa = new KASetAttributs(stateDataRowValueColorIndex,
                    stateDataRowInterlacementIndex,
                    stateDataRowShortRowIndex,
                    col2,
                    colKe,
                    nLength,
                    kaStep,
                    croppedModulesExtent,
                    shapeCutExtent,
                    coverLayingType,
                    narrowingWideningLyingType,
                    kaFMS,
                    kaFMA,
                    symbolIdsSelectedForm);
                SetModulAttributs(kasa);
                #endregion
            }
        }

        /// <summary>
        /// Setzt Formmodulsegmente in MA Editor auf Grund der int. Daten FormModulKeys und einer MA die durch den Parameter übertgeben wird.
        /// </summary>
        /// <param name="iKA">Interface zum MA Editor um auf MA zu zugreifen.</param>
        /// <param name="kaFMS">Datenspeicher in dem die FormModulKe gespeichert ist.</param>
        /// <param name="vr">Datenspeicher in dem die Werte der Formmodulsegmente stehen.</param>
        /// <param name="kaFMA">Datenspeicher in dem die Attribute zum Segment und zur KE für Polyintervall oder Fixintervall stehen.</param>
        /// <param name="col">Optional, standardmaessig -1, Für RR Formmodul und Darstellung ob segment oder KE bei einer bestimmtes Nadel im MA Editor zu setzen.</param>
        private void InsertRRFormmodulsToMa(IModuleArrangementData iKA, KAFormModAttrib.KAFormModSubAttrib kaFMS, KeTileVRow vr, KAFormModAttrib kaFMA, int col = -1)
        {
            #region KaSchrittweite ermitteln
            // Placeholder value; the step is set to the shape excess width further down before it
            // is used.
            int kaStep = 0;
            #endregion

            #region Daten zum Setzen im MA holen
            SymbolId[]? symbolIdsSelectedForm = null;
            int rowValueColorIndex = 2;
            IRowData stateDataRowValueColorIndex = iKA.StateData.GetRowByIndex(rowValueColorIndex);
            int rowInterlacementIndex = 1;
            IRowData stateDataRowInterlacementIndex = iKA.StateData.GetRowByIndex(rowInterlacementIndex);
            int rowShortRowIndex = 0;
            IRowData stateDataRowShortRowIndex = iKA.StateData.GetRowByIndex(rowShortRowIndex);
            FormKeTile? activForKeTile = null;
            #endregion

            // If no active tile is available, repeat range modules are created with column -1 and
            // the lookup is retried. If either step fails, the method returns without inserting
            // anything.
            if (!GetFormKeTile(kaFMS, out activForKeTile))
            {
                bool isRepeat = false;
                if (!CreateAndInsertRepeatRangeModuls(kaFMS.FKeTile, vr, -1, kaFMS.GetShapeExcessNarrowingWideningWidth(),
                    kaFMS.Side, out int kGap, out List<RepeatRowRange> listRepRowR, out List<SearchRowRange> _,
                    out int checkKaColIndex, true, !isRepeat)) { return; }

                if (!GetFormKeTile(kaFMS, out activForKeTile)) { return; }
            }

            // Guards against GetFormKeTile succeeding without returning a tile.
            if (activForKeTile == null) { return; }

            #region Berücksichtigung des MatchingModuls in Kenodeliste
            // With a valid match row the symbol ids come from the first visual row of the active
            // tile, not from a cut needle window. A tile without visual rows ends the method.
            if (vr.ValidRow(vr.VisualRowMatchRow))
            {
                bGlobalMatchingModuls = true;
                KeTileVRow? ktvr = activForKeTile.KeTileVRowList.FirstOrDefault();
                if (ktvr == null) { return; }
                symbolIdsSelectedForm = ktvr.NaSymbolId;
            }
            #endregion

            // The neck is copied once so the check and the attributes receive the same value.
            byte attributeInsideSpanWithinOutside = kaFMA.AttributeInsideSpanWithinOutside;
            // Unlike InsertFormmodulsToMa, the step is always the shape excess width here, whether
            // or not the KE is original.
            kaStep = kaFMS.GetShapeExcessNarrowingWideningWidth();

            GetCoverWidthAndLyingType(kaFMA, kaFMS, out byte croppedModulesExtent, out byte shapeCutExtent, out ShapeNarrowingLook coverLayingType, out ShapeNarrowingLook narrowingWideningLyingType);

            // Same existence check as in InsertFormmodulsToMa. It uses kaFMS.FKeTile rather than
            // the active tile found above.
            if (!IsModulInKnittingArr(iKA, kaFMS.FKeTile.KeData.KeElemData.Id, kaFMS.FKeTile.FormModulKey, 0,
                vr.VisualRow - 1, out int checkKaStep, out _, ref kaStep, out _, out _, out _, out _,
                (int)kaFMS.GetAttributeSide(),
                croppedModulesExtent, shapeCutExtent, coverLayingType,
                narrowingWideningLyingType,
                kaFMS.FKeTile.MinDistanceAttributeValue, kaFMA.Comparison, attributeInsideSpanWithinOutside, symbolIdsSelectedForm, (int)kaFMS.FormModKeyKind, kaFMS.FKeTile.GetLayer(), kaFMA.KwMasterDocking))
            {
                // Same column rule as in InsertFormmodulsToMa: side decides first or last needle,
                // an explicit col wins, and 0 becomes 1.
                int col2 = (int)kaFMS.GetAttributeSide() == 0 ? 1 : iKA.StateData.NrOfNeedles;
                if (0 <= col)
                {
                    col2 = col;
                    if (col2 == 0)
                        col2 += 1;
                }

                // Repeat range modules are created at col2. Their gap, row ranges, search ranges
                // and column index feed the attributes, which are set only when creation succeeds.
                if (CreateAndInsertRepeatRangeModuls(kaFMS.FKeTile, vr, col2, kaFMS.GetShapeExcessNarrowingWideningWidth(),
                    kaFMS.Side, out int gap, out List<RepeatRowRange>? listRepRowR, out List<SearchRowRange>? listSearchR,
                    out int checkKaColIndex, true, false))
                {
                    // The narrowing lying type is fixed to Underlying and the cover width is
                    // kaFMS.CoverWidth as stored, rather than values from
                    // GetCoverWidthAndLyingType.
                    KASetAttributs kasa = new KASetAttributs(stateDataRowValueColorIndex,
                                                              stateDataRowInterlacementIndex,
                                                              stateDataRowShortRowIndex,
                                                              col2,
                                                              checkKaColIndex,
                                                              gap,
                                                              kaFMS.GetShapeExcessNarrowingWideningWidth(),
                                                              kaFMS.LyingType, ShapeNarrowingLook.Underlying,
                                                              kaFMS.GetAttributeSide(), kaFMS.CoverWidth,
                                                              0, listRepRowR, listSearchR,
                                                              kaFMA.Comparison,
                                                              kaFMS.FKeTile.MinDistanceAttributeValue,
                                                              attributeInsideSpanWithinOutside,
                                                              kaFMS.FKeTile.GetLayer(), kaFMA.KwMasterDocking, kaFMS.FKeTile.GetGroup(), symbolIdsSelectedForm, (int)kaFMS.FormModKeyKind);

                    SetModulAttributs(kasa);
                }
            }
            else
            {
                // The module already exists: the derived key is built from tile number and shape
                // excess width. When no KE data exists for that key, repeat range modules are
                // created with column -1; the result is not checked and no attributes are set.
                uint keUint = GetKeUint(kaFMS.FKeTile.KeData.KeElemData.Key, (ushort)kaFMS.FKeTile.KeTile.TileNumber, (ushort)kaFMS.GetShapeExcessNarrowingWideningWidth());
                if (GetKeDataByKey(keUint) == null)
                {

                    CreateAndInsertRepeatRangeModuls(kaFMS.FKeTile, vr, -1, kaFMS.GetShapeExcessNarrowingWideningWidth(),
                            kaFMS.Side, out int gap, out List<RepeatRowRange> listRepRowR, out List<SearchRowRange> listSearchR,
                            out int checkKaColIndex, true, false);

                }
            }
        }

    }
}
