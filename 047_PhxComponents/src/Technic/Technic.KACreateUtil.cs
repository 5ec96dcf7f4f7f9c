/*
 * Prepares working state for arranging modules and maps working rows back to the pattern rows they
 * came from. Init resets the counters and collections, then scans the KeKey occurrences of every
 * row of SrcState. It registers each referenced regionized module in dictKe and records rows that
 * hold a JC symbol, together with that symbol's column. It then registers each module arrangement
 * with a non-zero key in dictKa, sizes aModulNrColSize by the highest module key, and calls
 * AdjustArraySizes and then GetStartKEKeys. AdjustArraySizes applies pending widening and
 * allocates the per-needle buffers, so counts raised by InsertStructureModulToArr only take effect
 * on a later call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Index = System.Index;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Hilfsklasse für Prüfung eines ParAuschnitts auf Fehler,
    /// AssignRow entstehen aus Ass Zeilen
    /// Aufteilung in 2 zweiger einer für die Rechnung einer für die KA's
    /// </summary>
    public partial class KACreateUtil : IKACreateUtil
    {
        /// <summary>
        /// Init -Funktion um die Variablen zu initialisieren
        /// </summary>
        public void Init()
        {
            // A placeholder module is created before the scan; AdjustArraySizes later replaces it
            // with one sized to the final needle count.
            iNotKnitElement = SrcState.FindModulesDataPresenter().CreateModule(ModuleTypes.Undefined /* other version: ModuleTypes.Irw */);
            hSetValidKeyNr = null;
            hSetInValidKeyNr = null;
            hSetBundKeyNr = null;
            aModulNrColSize = null;
            MaxModSizey = 0;
            MaxModNrSize = 0;
            MaxKaNrSize = 0;
            appendCountLeft = 0;
            appendCountRight = 0;
            // These new sets replace the nulls assigned just above, so each Init starts with empty
            // sets.
            hSetValidKeyNr = new HashSet<KeKey16>();
            hSetInValidKeyNr = new HashSet<KeKey16>();
            hSetBundKeyNr = new HashSet<KeKey16>();
            defaultData = SrcState.DefaultNeedleData;
            ubStateModul = 0;
            isKwMode = SrcState.IsStateKw;
            // The collections are cleared rather than reallocated, so calling Init again on the
            // same instance drops every entry from the previous pass.
            aKAArrangementList.Clear();
            dictKe.Clear();
            dictKa.Clear();
            dictNaKe.Clear();
            rowsContainJcSymbols.Clear();

            keCollection = SrcState.PatternProject.ModuleCollection;
            kaCollection = SrcState.PatternProject.ModuleArrangementCollection;
            List<IModuleArrangementData> arraysWithPfBalance = new List<IModuleArrangementData>();

            foreach (IRowData? row in SrcState.Rows)
            {
                // These are the keys reported as occurring in this row; they drive the module
                // registration below.
                IList<KeKey16> keOccuranceList = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.ToList();
                Key16 keyCA = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA)?.Key ?? Key16.Empty;
                int ke1Col = 0;
                bool bJCRow = false;
                foreach (KeKey16 keKey16 in keOccuranceList)
                {
                    // A zero key means no module and is skipped, and so is a lookup that yields
                    // null or a module whose own key is zero, so key 0 is never registered.
                    if (keKey16.Key != 0)
                    {
                        IRegionizedModuleData? keAkt = keCollection?.GetRegionizedModule(keKey16);
                        if (keAkt == null || keAkt.Key.Key == 0) continue;

                        // Only the first JC symbol found in a row sets the flag. Its column is the
                        // first buffer index holding that key: for a buffer [0,0,7,7] and key 7,
                        // ke1Col becomes 2. If the key is not found, ke1Col stays 0.
                        if (!bJCRow && hashSetJcSymbolIds.Contains(keAkt.Id))
                        {
                            bJCRow = true;
                            row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] aKeKeys);
                            for (int i = 0; i < aKeKeys.Length; i++)
                            {
                                if (aKeKeys[i].Key == keAkt.Key.Key)
                                {
                                    ke1Col = i;
                                    break;
                                }
                            }
                        }

                        // Each key is registered at most once. A module rejected by
                        // CalculateRegionizedKeToDict is not added, so it is examined again each
                        // time its key occurs.
                        if (dictKe == null || !dictKe.ContainsKey(keAkt.Key.Key))
                        {
                            CalculateRegionizedKeToDict(keAkt);
                        }
                    }
                }

                if (bJCRow)
                {
                    // The row is stored with the column found above for later JC handling.
                    rowsContainJcSymbols.Add((row, ke1Col));
                }
            }

            foreach (IModuleArrangementData ka in kaCollection.ModuleArrangements)
            {
                // wenn Ka-Divisor nicht in Ke_Shadow-Liste dann neuen Ka Ke anlegen
                if (ka.Key.Key != 0 && !dictKa.ContainsKey(ka.Key.Key))
                {
                    // MaxModSizey is shared with the KE pass, so it ends as the largest row count
                    // over both modules and arrangements.
                    int nMaKaNrVisualRows = ka.StateData.NrOfVisualRows;
                    if (MaxModSizey < nMaKaNrVisualRows)
                    {
                        MaxModSizey = nMaKaNrVisualRows;
                    }

                    // MaxKaNrSize tracks the highest arrangement key; it does not affect the size
                    // of aModulNrColSize.
                    if (MaxKaNrSize < ka.Key.Key)
                    {
                        MaxKaNrSize = ka.Key.Key;
                    }

                    // Arrangements are wrapped without tiles, unlike modules, whose tiles may be
                    // gathered in CalculateRegionizedKeToDict.
                    KeData ke = new KeData(
                       ka, ik, (KeTile[])null);
                    dictKa.Add(ka.Key.Key,
                       ke);
                }
            }

            arraysWithPfBalance.ForEach(
               i =>
               {
                   kaCollection.RemoveModuleArrangement(i);
               });

            // MaxModNrSize holds the highest module key, and the array is indexed by key, so it
            // needs one more slot. For a highest key of 12, the array length is 13, covering
            // indices 0 to 12.
            MaxModNrSize++;
            aModulNrColSize = new int[MaxModNrSize];
            aModulNrColSize.Initialize();

            dictKe?.ForEach(
               ke =>
               {
                   // Each slot receives the needle width of the module with that key; keys with no
                   // module stay 0.
                   aModulNrColSize[ke.Key] = ke.Value.KeElemData.StateData.NrOfNeedles;
               });

            // AdjustArraySizes must run before GetStartKEKeys so the buffers match the current
            // needle count.
            AdjustArraySizes();
            GetStartKEKeys(out pusModulNrAnfang);
        }

        /// <summary>
        /// Applies pending left and right widening to SrcState, then allocates every per-needle
        /// working buffer at the resulting width and rebuilds the row cache.
        /// </summary>
        private void AdjustArraySizes()
        {
            // Left widening inserts needles at column 0, so every existing column moves right by
            // appendCountLeft; the new columns get NeedleActionId.Undefined on front and rear.
            if (0 < appendCountLeft)
            {
                SrcState.InsertNeedles(0, appendCountLeft, false, false, false);
                SrcState.Rows.ForEach(
                   r =>
                   {
                       INeedleDataNeedleActionFrontRw? naFront = r?.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                       INeedleDataNeedleActionRearRw? naRear = r?.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                       naFront?.Fill(0, appendCountLeft, NeedleActionId.Undefined);
                       naRear?.Fill(0, appendCountLeft, NeedleActionId.Undefined);

                       r?.Set(NeedleDataKind.NeedleActionFront, naFront);
                       r?.Set(NeedleDataKind.NeedleActionRear, naRear);
                   });
                // The count is reset so a later call does not insert the same columns again.
                appendCountLeft = 0;
            }

            if (0 < appendCountRight)
            {
                // The width is captured before inserting, so the new columns start there. With 100
                // needles and appendCountRight 4, columns 100 to 103 get NeedleActionId.Undefined.
                int iSizeX = SrcState.NrOfNeedles;
                SrcState.InsertNeedles(SrcState.NrOfNeedles - 1, appendCountRight, true, false, false);
                SrcState.Rows.ForEach(
                   r =>
                   {
                       INeedleDataNeedleActionFrontRw? naFront = r.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                       INeedleDataNeedleActionRearRw? naRear = r.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                       naFront?.Fill(iSizeX, appendCountRight, NeedleActionId.Undefined);
                       naRear?.Fill(iSizeX, appendCountRight, NeedleActionId.Undefined);

                       r.Set(NeedleDataKind.NeedleActionFront, naFront);
                       r.Set(NeedleDataKind.NeedleActionRear, naRear);
                   });
                appendCountRight = 0;
            }
            // The buffers are sized after widening, so their length matches the widened pattern.
            int nSizex = SrcState.NrOfNeedles;
            nLastVisualRow = -1;
            int iNr = 0;
            int iBk = 1;
            // Each buffer holds two per-needle slots, indexed 0 and 1.
            aColor[iNr] = new Key16[nSizex];
            aColor[iBk] = new Key16[nSizex];
            aColorSave[iNr] = new Key16[nSizex];
            aColorSave[iBk] = new Key16[nSizex];
            aColorModulVisualRow[iNr] = new Key16[nSizex];
            aColorModulVisualRow[iBk] = new Key16[nSizex];
            aMLSave[iNr] = new Key16[nSizex];
            aMLSave[iBk] = new Key16[nSizex];
            aNotSunkenSave[iNr] = new SystemModificationKind[nSizex];
            aNotSunkenSave[iBk] = new SystemModificationKind[nSizex];
            aColorLutWork = GetColorLutI(nSizex);
            // If no lookup table is returned, the method stops here. The not-knit module, the
            // empty arrays and the row cache are then left as they were.
            if (aColorLutWork == null) { return; }
            aColorLutWork.Initialize();
            // The module is recreated with one row as wide as the widened pattern, its needle data
            // is reset, and undo is enabled on it.
            iNotKnitElement = SrcState.FindModulesDataPresenter().CreateModule(ModuleTypes.Undefined /* other version: ModuleTypes.Irw */);
            iNotKnitElement?.Create(SrcState.NrOfNeedles, 1, default(Phx.Components.Data.PatternData.KnittingTechnology) /* other version: KnittingTechnology.Unknown */);
            iNotKnitElement?.StateData?.Rows?.FirstOrDefault()?.ResetNeedleData(0, iNotKnitElement.StateData.NrOfNeedles, false);
            if (iNotKnitElement != null)
            {
                iNotKnitElement.StateData.IsUndoAbility = true;
            }
            aEmptyArray[iNr] = new Key16[nSizex];
            aEmptyArray[iBk] = new Key16[nSizex];
            Parallel.For(0, 1, r =>
            {
                for (int i = 0; i < nSizex; i++)
                {
                    aEmptyArray[r][i] = (Key16)0;
                }
            });
            // The cache spans all rows of SrcState, and aTransferkey is pre-sized to the cache's
            // visual row count.
            rowColDataCache = new RowColDataCache(SrcState, 0, SrcState.NrOfRows - 1);
            int visualRowSize = rowColDataCache.GetVisualRowSize();
            aTransferkey = new List<IRowData>(visualRowSize);
        }

        /// <summary>
        /// Methode füllt das Dictionary<uint, KeData> dictKe
        /// </summary>
        /// <param name="shadowKe"></param>
        private void CalculateRegionizedKeToDict(IRegionizedModuleData shadowKe)
        {
            IRegionizedModuleData keAkt = shadowKe;
            // Modules of an invalid type are left out of dictKe, and they are not counted in
            // MaxModSizey or MaxModNrSize either.
            if (IsNotValidKnittingElementType(keAkt))
            {
                return;
            }

            KeTile[]? aTiles = null;
            if (HasConsidereTilesOfTechnicElementType(keAkt))
            {
                // Tiles are read from every row of the module as found, before a relative-racking
                // copy may replace keAkt below.
                aTiles = keAkt?.GetTilesOfKe(0, keAkt.StateData.NrOfRows - 1)
                   .ToArray();
            }

            // When the module uses relative racking, its copy is what gets stored, and the copy's
            // key and row counts are the ones recorded.
            if (GetKeCopyIfKeHasRelativeRacking(keAkt) is { } copy)
            {
                keAkt = copy;
            }

            if (keAkt == null)
            {
                return;
            }

            KeData ke = new KeData(keAkt,
               ik, aTiles);
            // Dictionary.Add throws on a key that is already present; Init checks the key before
            // calling.
            dictKe?.Add(keAkt.Key.Key, ke);

            // The larger of design and visual rows counts: 6 design rows and 4 visual rows give 6.
            var nMaKenrVisualRows = Math.Max(keAkt.StateData.NrOfDesignRows, keAkt.StateData.NrOfVisualRows);
            if (MaxModSizey < nMaKenrVisualRows)
            {
                MaxModSizey = nMaKenrVisualRows;
            }

            // MaxModNrSize auf maximale Divisorsize für Moduleinfügarrays
            if (MaxModNrSize < keAkt.Key.Key)
            {
                MaxModNrSize = keAkt.Key.Key;
            }
        }

        public Dictionary<uint, ITAssignRow> GetDictionaryWorkUidRow()
        {
            // The field itself is returned, so callers see and can change the live map.
            return dictWorkUidRow;
        }

        /// <summary>
        /// es gibt nur eine Möglichkeit wenn der iRowDataMa.Row überschirieben wird
        /// dann können wir den iRowDataMa.ReferenzOriginalRow dann die GetAssignedPatternRowFromMaRowIndex ist NULL
        /// </summary>
        /// <param name="keyRowUid"></param>
        /// <param name="iRowDataMa"></param>
        /// <returns></returns>
        public IRowData? GetAssignedPatternRowFromMaRowIndex(uint keyRowUid, IRowData? iRowDataMa)
        {
            if (iRowDataMa == null)
            {
                return null;
            }

            // Without an entry for the uid, no row can be resolved.
            if (!this.dictWorkUidRow.TryGetValue(keyRowUid, out ITAssignRow? itar))
            {
                return null;
            }

            // The knit reference row maps straight to the reference pattern row.
            if (itar.MaKnitReferenceRow == iRowDataMa.RowIndex)
            {
                return SrcState.GetRowByUid(itar.UidReferenceRow);
            }

            UInt32 ass_uid = UInt32.MaxValue;

            // A row above the reference maps into AUp with an offset of one: reference 10 and row
            // 12 give AUp[1]. UInt32.MaxValue marks an entry without a uid.
            if (itar.MaKnitReferenceRow < iRowDataMa.RowIndex)
            {
                // im unteren Bereich
                int index = (int)(iRowDataMa.RowIndex - itar.MaKnitReferenceRow - 1);
                if (0 <= index && index < itar.AUp.Count && UInt32.MaxValue != itar.AUp[index].RowUid)
                {
                    ass_uid = itar.AUp[index].RowUid;
                }
            }

            // A row below the reference maps into ADown counted from row 3, so row 5 gives
            // ADown[2]. Rows 0 to 2 resolve to nothing.
            if (itar.MaKnitReferenceRow > iRowDataMa.RowIndex && 3 <= iRowDataMa.RowIndex)
            {
                // im oberen Bereich
                int index = iRowDataMa.RowIndex - 3;
                if (0 <= index && index < itar.ADown.Count && UInt32.MaxValue != itar.ADown[index].RowUid)
                {
                    ass_uid = itar.ADown[index].RowUid;
                }
            }

            if (UInt32.MaxValue != ass_uid)
            {
                return SrcState.GetRowByUid(ass_uid);
            }

            return null;
        }

        public IList<IRowData> GetListWorkUidRow()
        {
            // The field itself is returned, not a copy.
            return aListWorkUidRow;
        }

        public void InsertStructureModulToArr(uint keuint, IRegionizedModuleData keItem, int nVRow, int col, bool isColorAlignment,
            bool isInsertSegment, KeTile? keTile = null, int colKe = 0, int length = -1, bool hasVRowRangeMarkSequenz = false, bool bIgnoreNaNotRows = false, bool hasWriteXYSrcOffsetData = false, int lowerBorderRowUid = -1)
        {
            // The repeat-range path needs a tile, a range mark sequence and a positive length; any
            // other combination goes to the plain insertion paths below.
            if (keTile != null & hasVRowRangeMarkSequenz && 0 < length)
            {
                // Only the first form tile of the module is used. If the module has none, nothing
                // is inserted.
                FormKeTile? keTileBase = GetListFKeTile(keItem).FirstOrDefault();
                if (keTileBase == null)
                {
                    return;
                }

                // The visual row is mapped into the tile, ignoring function rows. A result outside
                // the tile's row list aborts the insertion.
                int nearestTileVRow = ik.GetLogicalVisualRowInTileWithoutFunctionRows(keTile, nVRow);
                if ((nearestTileVRow < 0) || (nearestTileVRow >= keTileBase.KeTileVRowList.Count))
                {
                    return;
                }

                // A negative col falls back to the width of KacArr: col -1 with 40 needles gives
                // left 40. A col of 0 is moved to 1.
                int left = 0 <= col ? col : KacArr.StateData.NrOfNeedles;
                if (left == 0)
                {
                    left++;
                }

                if (
                   CreateAndInsertRepeatRangeModuls(keTileBase,
                      keTileBase.KeTileVRowList[nearestTileVRow], left, length,
                      keTileBase.KeTileVRowList[nearestTileVRow].formKeTile.Side,
                      out int nByendId, out List<RepeatRowRange> repeatList, out List<SearchRowRange> searchRowRanges,
                      out int exactWidthCount2ReAlign, isInsertSegment
                   ))
                {
                    // When the range end lies past the pattern width, the excess widths are kept
                    // as maxima across calls. They are applied only when AdjustArraySizes runs in
                    // a later Init.
                    if (nByendId > SrcState.NrOfNeedles)
                    {
                        if (0 < keTileBase.KeTileVRowList[nearestTileVRow].ShapeExcessWidthLeft)
                        {
                            this.appendCountLeft = Math.Max(this.appendCountLeft, keTileBase.KeTileVRowList[nearestTileVRow].ShapeExcessWidthLeft);
                        }

                        if (0 < keTileBase.KeTileVRowList[nearestTileVRow].ShapeExcessWidthRight)
                        {
                            this.appendCountRight = Math.Max(this.appendCountRight, keTileBase.KeTileVRowList[nearestTileVRow].ShapeExcessWidthRight);
                        }
                    }

                    // The attributes are built from rows 2, 1 and 0 of KacArr, in that order.
                    int nUp2D = 2;
                    IRowData rowdata2D = KacArr.StateData.GetRowByIndex(nUp2D);
                    int nUp1D = 1;
                    IRowData rowdata1D = KacArr.StateData.GetRowByIndex(nUp1D);
                    int nUp0D = 0;
                    IRowData rowdata0D = KacArr.StateData.GetRowByIndex(nUp0D);
                    KASetAttributs kaSetAttributs = new KASetAttributs(rowdata2D, rowdata1D, rowdata0D, left, colKe,
                       nByendId, length, ShapeNarrowingLook.Underlying, ShapeNarrowingLook.Underlying,
                       keTileBase.KeTileVRowList[nearestTileVRow].formKeTile.Side, (byte)0, (byte)0, repeatList, searchRowRanges, 0,
                       keTileBase.MinDistanceAttributeValue, (byte)0, keTileBase.GetLayer(), (KwMasterAndDocking)0, AttribGroup.Undefined, null, -1);
                    SetModulAttributs(kaSetAttributs);
                }
            }
            else
            {
                // Outside the repeat-range path, the segment flag picks between inserting a
                // segment together with its module and inserting the module alone; both receive
                // the same arguments.
                if (isInsertSegment)
                {
                    InsertSegAndKEToKA(keuint, keItem, nVRow, col, isColorAlignment, keTile, colKe, length, bIgnoreNaNotRows, hasWriteXYSrcOffsetData, lowerBorderRowUid);
                }
                else
                {
                    InsertKEToKA(keuint, keItem, nVRow, col, isColorAlignment, keTile, colKe, length, bIgnoreNaNotRows, hasWriteXYSrcOffsetData, lowerBorderRowUid);
                }
            }
        }
    }
}
