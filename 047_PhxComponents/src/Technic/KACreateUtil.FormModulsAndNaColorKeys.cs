/*
 * Builds and reads the packed 32-bit keys that pair front and rear needle actions with a colour,
 * and drives the insertion of narrowing/widening form modules into a pattern state or a module
 * arrangement. A key keeps the colour key in its low 16 bits and the two needle actions in its
 * high 16 bits; CreateKnittingElementWithoutKeKey decodes such a key into a two-row module and
 * caches the resulting element in dictNaKe. InsertFormModuls and both InsertFormModulsToArr
 * overloads share instance state: Init fills the work rows, GetNarrowingWideningAttribs fills
 * kaFormModulRowList, and later steps read that list. The bInitDone flag lets a caller skip the
 * arrangement pass, and InsertFormModuls clears it again.
 * GetTilePositionOfFormModulAllRegionsBased reruns the same collection to find where the form
 * module tile for one row and column sits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public partial class KACreateUtil : IKACreateUtil
    {
        /// <summary>
        /// Turns a packed key into a stand-alone two-row module, marks it as a needle-action
        /// element and stores it in dictNaKe under the same key; returns null for key 0, when no
        /// module instance is available, or when a created row is missing.
        /// </summary>
        public IKeData CreateKnittingElementWithoutKeKey(uint keyNaColor)
        {
            // The key is unsigned, so this test only catches 0.
            if (keyNaColor <= 0)
                return null;

            Phx.Components.Data.PatternData.KnittingElements.IModuleData? patternModul = DependencyInjectionFactory.GetInstance<IModuleData>(ModuleTypes.Undefined /* other version: ModuleTypes.Repeat */);
            if (patternModul == null
                || !GetNasAndColorsByKey(keyNaColor, out NeedleActionId naFront, out NeedleActionId naRear, out Key16 colorFront, out Key16 colorRear))
                return null;

            // Rows 0 and 1 are read right after this call, so the rest of the method depends on
            // Create leaving at least two rows.
            patternModul.Create(1, 2, default(KnittingTechnology) /* other version: KnittingTechnology.Plain */);
            // Undo is turned off on the module built here.
            patternModul.StateData.IsUndoAbility = false;
            IRowData row0 = patternModul.StateData.Rows[0];
            IRowData row1 = patternModul.StateData.Rows[1];
            if (row0 == null || row1 == null)
                return null;

            INeedleDataColorIndexFrontRw ciF;
            INeedleDataColorIndexRearRw ciR;
            INeedleDataNeedleActionFrontRw naF;
            INeedleDataNeedleActionRearRw naR;
            // Each row gets the same decoded colours and needle actions at needle 0; only row 0 is
            // flagged as a design row, and every row shows visual row number 1.
            for (int i = 0; i < patternModul.StateData.Rows.Count; i++)
            {
                // The writeable copies are written back with Set below; changing the copy alone
                // does not update the row.
                ciF = patternModul.StateData.Rows[i].GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                ciR = patternModul.StateData.Rows[i].GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                naF = patternModul.StateData.Rows[i].GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                naR = patternModul.StateData.Rows[i].GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                if (i == 0)
                    patternModul.StateData.Rows[i].IsDesignRow = true;
                else
                    patternModul.StateData.Rows[i].IsDesignRow = false;
                patternModul.StateData.Rows[i].VisualRowNumber = 1;
                ciF[0] = colorFront;
                ciR[0] = colorRear;
                naF[0] = naFront;
                naR[0] = naRear;

                patternModul.StateData.Rows[i].Set(NeedleDataKind.ColorIndexFront, ciF);
                patternModul.StateData.Rows[i].Set(NeedleDataKind.ColorIndexRear, ciR);
                patternModul.StateData.Rows[i].Set(NeedleDataKind.NeedleActionFront, naF);
                patternModul.StateData.Rows[i].Set(NeedleDataKind.NeedleActionRear, naR);
            }
            designSymbols.Module = patternModul;
            // Determine runs on the finished module through the shared designSymbols instance.
            designSymbols.Determine(false, false);
            // After Determine, row 0's needle actions are written again from the decoded key, so
            // row 0 ends up holding the actions encoded in the key whatever Determine set there.
            naF = row0.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            naR = row0.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            naF[0] = naFront;
            naR[0] = naRear;
            row0.Set(NeedleDataKind.NeedleActionFront, naF);
            row0.Set(NeedleDataKind.NeedleActionRear, naR);

            // When the second row is a cast-off/loop-sinking row or a transfer row, its rear
            // racking type is set to match that kind and its rear racking value is set to 0.
            if (row1.IsCastOffLoopSinkRow || row1.IsTransferRow)
            {
                var backType = row1.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
                RackingTypeKind type = row1.IsCastOffLoopSinkRow ? default(RackingTypeKind) /* other version: RackingTypeKind.CASTOFF_SINKER */ : RackingTypeKind.Transfer;
                backType.SetRackingType(type);
                row1.Set(ControlDataKind.RackingRearType, backType);
                var value = row1.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                value.SetValue(0);
                row1.Set(ControlDataKind.RackingRearValue, value);
            }
            var copyKe = new KeData(patternModul, ik, null)
            {
                IsNaModul = true
            };
            dictNaKe.Add(keyNaColor, copyKe);
            return copyKe;
        }

        /// <summary>
        /// Splits a key into its parts: the low 16 bits give the colour key, used for both front
        /// and rear; bits 24–31 give the front action and bits 16–23 the rear action. Example:
        /// 0x03050012 gives colour key 0x0012, front action byte 3, rear action byte 5.
        /// </summary>
        public bool GetNasAndColorsByKey(uint keyNaColor, out NeedleActionId naFront, out NeedleActionId naRear, out Key16 colorFront, out Key16 colorRear)
        {
            // The out values are set before the zero check, so a false result still leaves
            // defined, empty outputs.
            naFront = default /* other version: NeedleActionId.NN */;
            naRear = default /* other version: NeedleActionId.NN */;
            colorFront = Key16.Empty;
            colorRear = Key16.Empty;
            if (keyNaColor <= 0)
                return false;

            ushort key0 = (ushort)keyNaColor;
            colorRear.Key = key0;
            colorFront.Key = key0;
            ushort key1 = (ushort)(keyNaColor >> 16);
            naRear = (NeedleActionId)(byte)(key1 & 255);
            naFront = (NeedleActionId)(byte)(key1 >> 8);
            return true;
        }

        /// <summary>
        /// Returns only the colour part (the low 16 bits) of a key, or Key16.Empty for key 0.
        /// </summary>
        public Key16 GetColorByKey(uint keyNaColor)
        {
            if (keyNaColor <= 0)
                return Key16.Empty;

            Key16 color = default;
            color.Key = (ushort)keyNaColor;
            return color;
        }
        /// <summary>
        /// Reverses GetNasAndColorsByKey: (front &lt;&lt; 8 | rear) &lt;&lt; 16 | colour key.
        /// Example: front 3, rear 5, colour 0x0012 gives 0x03050012.
        /// </summary>
        public uint GetKeyByNasAndColors(NeedleActionId naFront, NeedleActionId naRear, Key16 colorFront, Key16 colorRear, bool isHandleDefaultKnit = false)
        {
            // When either action is a transfer or cast-off/loop-sinking action, the key holds only
            // the two actions and its colour bits stay 0, and isHandleDefaultKnit is not applied.
            if (naFront.IsTransfer() || naFront.IsCastOffLoopSinking() ||
                naRear.IsTransfer() || naRear.IsCastOffLoopSinking())
                return (uint)((ushort)(((byte)naFront) << 8) | (byte)naRear) << 16;

            // With isHandleDefaultKnit, both actions are replaced by Stitch, so all knit
            // combinations of one colour share a single key.
            NeedleActionId naFr = isHandleDefaultKnit ? NeedleActionId.Stitch : naFront;
            NeedleActionId naRe = isHandleDefaultKnit ? NeedleActionId.Stitch : naRear;
            // The front colour is used unless it is empty, and then the rear colour is used
            // instead.
            ushort colorKey = (colorFront.Key == Key16.Empty.Key) ? colorRear.Key : colorFront.Key;
            return (uint)((ushort)((byte)naFr << 8) | (byte)naRe) << 16 | colorKey;
        }

        /// <summary>
        /// Removes from SrcState each collected start row that is empty or has no needle-action row
        /// content; null entries are skipped.
        /// </summary>
        public void RemoveEmptyStartRows()
        {
            foreach (var row in aNoTransferStartRows)
            {
                if (row != null && row.IsEmptyOrNANotRow)
                    SrcState.RemoveRow(row);
            }
        }

        /// <summary>
        /// Returns false for null; otherwise the result depends on whether any row of the module is
        /// an attribute, repeat or search row.
        /// </summary>
        private static bool HasConsidereTilesOfTechnicElementType(IRegionizedModuleData shadowKe)
        {
            if (shadowKe == null)
                return false;

            if (false /* other version: ModuleTypes.Rack == shadowKe.ModuleType */
               || false /* other version: ModuleTypes.Variation == shadowKe.ModuleType */
               || false /* other version: ModuleTypes.NarrowingWidening == shadowKe.ModuleType */
               || false /* other version: ModuleTypes.ReturnCarriage == shadowKe.ModuleType */)
                return true;

            return shadowKe.StateData.Rows.Any(i => i.IsAttributeRow() || i.IsRepeatRow() || i.IsSearchRow());
        }

        /// <summary>
        /// Returns false for null; for any other module, the type test shown gives true unless the
        /// module type is DrawingModule.
        /// </summary>
        private static bool IsNotValidKnittingElementType(IRegionizedModuleData shadowKe)
        {
            if (shadowKe == null)
                return false;

            return (true /* other version: ModuleTypes.Repeat != shadowKe.ModuleType */
                   && ModuleTypes.DrawingModule != shadowKe.ModuleType
                   && true /* other version: ModuleTypes.Automatic != shadowKe.ModuleType */
                   && true /* other version: ModuleTypes.Rack != shadowKe.ModuleType */
                   && true /* other version: ModuleTypes.Stitch != shadowKe.ModuleType */
                   && true /* other version: ModuleTypes.Variation != shadowKe.ModuleType */
                   && true /* other version: ModuleTypes.ColorOverlay != shadowKe.ModuleType */
                   && true /* other version: ModuleTypes.ReturnCarriage != shadowKe.ModuleType */
                   && true /* other version: ModuleTypes.NarrowingWidening != shadowKe.ModuleType */);
        }

        /// <summary>
        /// Returns null for null input; a copy is made only when at least one row has a relative
        /// rear racking instruction, and the original module is left unchanged.
        /// </summary>
        private static IRegionizedModuleData GetKeCopyIfKeHasRelativeRacking(IRegionizedModuleData shadowKe)
        {
            if (shadowKe == null)
                return null;

            if (true /* other version: ModuleTypes.Repeat != shadowKe.ModuleType */)
                return null;

            if (shadowKe.StateData.Rows.All(i =>
            {
                var ctlRacking = i.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                if (ctlRacking == null || RackingRelation.Relative != ctlRacking.RackingRelationInstruction)
                    return true;
                return false;
            })) return null;

            var copyKe = shadowKe.PhxClone();
            sbyte passiveSum = 0;
            // In the copy's technical rows, each relative racking value becomes absolute by adding
            // the running sum passiveSum. Example: relative values 2 then 1 turn into 2 then 3. A
            // row without a racking value, or with a null value, resets the sum to 0; an absolute
            // row sets the sum to its own value.
            foreach (var roww in copyKe.StateData.Rows.Where(i => i.IsTechnicalRow))
            {
                var ctlRac = roww.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                if (ctlRac != null)
                {
                    if (RackingRelation.Relative == ctlRac.RackingRelationInstruction)
                    {
                        ctlRac.SetRackingRelationInstruction(RackingRelation.Absolute);
                        if (ctlRac.Value != null)
                        {
                            ctlRac.SetValue((sbyte)(passiveSum + ctlRac.Value));
                            passiveSum = ctlRac.Value.Value;
                        }
                        else
                        {
                            passiveSum = 0;
                        }
                        roww.Set(ControlDataKind.RackingRearValue, ctlRac);
                        continue;
                    }
                    passiveSum = (sbyte)(ctlRac.Value ?? 0);
                }
                else
                {
                    passiveSum = 0;
                }
            }
            return copyKe;
        }

        /// <summary>
        /// Runs the full form-module pass over a row range; the order of steps matters, because
        /// later steps work on what the earlier ones inserted.
        /// </summary>
        public void InsertFormModuls(int fromRowIndex, int toRowIndex)
        {
            isAnyFormtransferInserted = false;
            // When bInitDone is set, the caller has already run the arrangement pass, and it is
            // not repeated here.
            if (!bInitDone)
                InsertFormModulsToArr(fromRowIndex, toRowIndex);

            // With global matching modules, the automatic transfer calculation runs on the source
            // state before the collective-layer, Fair Isle and narrowing/widening steps.
            if (bGlobalMatchingModuls)
            {
                var processUnit = DependencyInjectionFactory.GetInstance<IProcessUnitAutomaticTransferCalculation>() as IProcessUnitBase;
                processUnit.Init(SrcState as ISinglePatternStateDataBase);
                processUnit.Start();
            }
            CheckForCollectiveLayer();
            InsertFairIsle();
            InsertNarrowingAndWidening();
            WriteMessages();
            // isAnyFormtransferInserted is reset at the top of this method, so form-part flags are
            // adjusted only when this run inserted a form transfer.
            if (isAnyFormtransferInserted)
                AdjustFormPartFlags();
            OpenCloseTakeDown();
            // The flag is cleared so that the next call runs the arrangement pass again unless a
            // caller sets it first.
            bInitDone = false;
        }

        /// <summary>
        /// Collects narrowing/widening attributes for the range and inserts them into kArr, or into
        /// the default target when kArr is null.
        /// </summary>
        public void InsertFormModulsToArr(int fromRowIndex, int toRowIndex, IModuleArrangementData kArr = null)
        {
            Init(fromRowIndex, toRowIndex);
            // Without an arrangement, messages are cleared, automatic data is replaced and row
            // ranges are checked even when attribute collection failed; insertion is then skipped.
            // With an arrangement, a failure returns before any of these steps.
            if (kArr == null)
            {
                bool ok = true;
                if (!GetNarrowingWideningAttribs(false, true))
                {
                    ok = false;
                }
                shapeBorder?.MessageList?.Clear();
                shapeBorder?.ReplaceAutomaticDataToValues(ref kaFormModulRowList, true);
                CheckRowRangesAndAlignment(false);
                if (!ok) return;
            }
            else
            {
                if (!GetNarrowingWideningAttribs(false, true))
                    return;
                shapeBorder?.MessageList?.Clear();
                shapeBorder?.ReplaceAutomaticDataToValues(ref kaFormModulRowList, false);
                CheckRowRangesAndAlignment(true);
            }
            InsertNarrowingAndWideningToArr(kArr);
        }

        /// <summary>
        /// Inserts the form modules of one element into an arrangement at column col; it replaces
        /// kaFormModulRowList with a single group holding one attribute row list, so earlier
        /// collected data is discarded.
        /// </summary>
        public void InsertFormModulsToArr(IRegionizedModuleData keElementData, FormFlags formFlags, IModuleArrangementData kArr, int col = -1)
        {
            if (kArr == null || keElementData == null)
                return;

            KASearchData kaSearchData = new KASearchData();
            if (!kaSearchData.GetSearchDatas(keElementData, formFlags, kaSearchData))
                return;

            // GetKeTileNumber returns {0} when the element has no tiles, so this check passes and
            // the filter below looks for tile number 0.
            int[] fKeTileNumbers = GetKeTileNumber(keElementData, kaSearchData, null);
            if (!fKeTileNumbers.Any())
                return;

            var formList = GetListFKeTile(keElementData).Where(i => fKeTileNumbers.Contains(i.KeTile.TileNumber)).ToList();
            if (!formList.Any())
                return;

            List<KAFormModAttrib> listAttribRows = new();
            if (!ShapeBorder.GetNarrowingWideningAttribs(formList, kaSearchData, ref listAttribRows))
                return;

            // When PatternData is not set yet, it is taken from the element's project; if that is
            // also null, nothing is inserted.
            if (PatternData == null)
            {
                PatternData = keElementData.PatternProject;
                if (PatternData == null)
                    return;
            }
            kaFormModulRowList = new List<List<List<KAFormModAttrib>>>();
            List<List<KAFormModAttrib>> kaList = new List<List<KAFormModAttrib>>();
            kaList.Add(listAttribRows);
            kaFormModulRowList.Add(kaList);

            InsertKeElementsToArr(kArr, col);
        }

        /// <summary>
        /// Finds the needle and row of the form-module tile for one row and column. It returns (-1,
        /// -1) when nothing is found, and keFKey receives the main key of the last attribute it
        /// checked.
        /// </summary>
        public Position<int> GetTilePositionOfFormModulAllRegionsBased(IRowData iRow, int column, ref KeKey16 keFKey)
        {
            // In a Kw state, all rows are collected and prepared first; otherwise only the given
            // row is initialised.
            if (SrcState.IsStateKw)
            {
                Init(0, SrcState.NrOfRows - 1);
                if (aListWorkUidRow.Count <= 0)
                {
                    return new Position<int>(-1, -1);
                }
                if (!GetNarrowingWideningAttribs(false, false))
                {
                    return new Position<int>(-1, -1);
                }
                shapeBorder?.ReplaceAutomaticDataToValues(ref kaFormModulRowList, false);
                CheckRowRangesAndAlignment(true);
            }
            else
            {
                Init(iRow.RowIndex, iRow.RowIndex);
                if (aListWorkUidRow.Count <= 0)
                {
                    return new Position<int>(-1, -1);
                }
            }

            // The second collection pass uses the true flag. It runs for both state kinds.
            if (!GetNarrowingWideningAttribs(true, false))
            {
                return new Position<int>(-1, -1);
            }
            CustomMetaDataItem? metaDataItem = srcState.MetaData.GetCustomMetaData("IsExpandedKa");
            // The flag is false when the metadata entry is missing or does not hold a bool.
            hasStateFormmodulsInserted = (metaDataItem?.Value as bool?).GetValueOrDefault();
            foreach (var kaAttribList in kaFormModulRowList)
            {
                if (kaAttribList == null)
                    continue;

                foreach (var kAFormModAttribRows in kaAttribList)
                {
                    if (kAFormModAttribRows == null)
                        continue;

                    int col = column;
                    // A negative column counts, starting at 1, through the sub-attributes of the
                    // rows that match iRow. Example: -2 selects the ColumnMark of the second
                    // sub-attribute found. If the count is never reached, this attribute list is
                    // skipped.
                    if (col < 0)
                    {
                        var cf = 0;
                        var absCol = Math.Abs(col);
                        foreach (var row in kAFormModAttribRows)
                        {
                            if (row != null && row.IRow.RowId == iRow.RowId)
                            {
                                foreach (var subAttrib in row.ListModSubAttribs)
                                {
                                    cf++;
                                    if (cf == absCol)
                                    {
                                        col = subAttrib.ColumnMark;
                                        break;
                                    }
                                }
                                if (0 <= col)
                                    break;
                            }
                        }
                        if (col < 0)
                            continue;
                    }

                    foreach (var fe in kAFormModAttribRows)
                    {
                        if (fe != null && fe.IRow.RowId == iRow.RowId)
                        {
                            KAFormModAttrib.KAFormModSubAttrib? subAttrib0 = fe.ListModSubAttribs.FirstOrDefault();
                            if (subAttrib0 != null)
                            {
                                KeKey16 Key0 = fe.ListModSubAttribs.First().MainKey;
                                keFKey = Key0;
                                if (fe.IKeElemData != null)
                                {
                                    List<FormKeTile> fKetileList = GetListFKeTile(fe.IKeElemData);
                                    // keFKey is first set to the first sub-attribute's key, so it
                                    // has a value even when no column matches.
                                    CheckModultilesForDistanceAttributeValue(Key0, fe);
                                    foreach (var attrib in fe.ListModSubAttribs)
                                    {
                                        if (col == attrib.ColumnMark)
                                        {
                                            // overLapping is true for every lying type except
                                            // Overlying.
                                            bool overLapping = !attrib.LyingType.Equals(ShapeNarrowingLook.Overlying);
                                            FormKeTile? fKeTile0 = fKetileList.FirstOrDefault();
                                            if (1 == fKetileList.Count && fKeTile0 != null &&
                                                false /* other version: ModuleTypes.Repeat == fKeTile0.KeData.KeElemData.ModuleType */)
                                            {
                                                attrib.FKeTile = fKeTile0;
                                            }
                                            else
                                            {
                                                // The cover width is worked out here; this call can
                                                // also set attrib.FKeTile, which the position lookup
                                                // below needs.
                                                attrib.CoverWidth = DetermineFormModul(attrib, fe, fKetileList, overLapping, hasStateFormmodulsInserted);
                                            }
                                            keFKey = attrib.MainKey;
                                            if (attrib.FKeTile != null)
                                            {
                                                // The module owning the key's region is located, and
                                                // the index of its first row in that region gives
                                                // the offset added to the tile's local row.
                                                var regionKind = keFKey.ModuleRegionKind;
                                                var iModule = attrib.FKeTile.KeData.KeElemData.StateData.FindModulesDataPresenter()?.GetModuleRegionHost(keFKey.UnFlaggedKey)?.Module;
                                                var regionKey = iModule?.StateData.Regions.FirstOrDefault(region => region.RegionKind == regionKind)?.Key ?? Key16.Empty;
                                                var globalOffsetOfKeArr = iModule?.StateData.Rows
                                                    .FirstOrDefault(a => a.RegionOrSinglePatternKey.Key == regionKey.Key)?.RowIndex;
                                                // The tile's first row is used, then the attribute
                                                // row, and -1 when neither exists; -1 is returned
                                                // unchanged without the offset. Example: local row 4
                                                // with offset 10 gives row 14.
                                                var toRowIndex = attrib.FKeTile.KeTile.RowList.FirstOrDefault()?.RowIndex ?? attrib.FKeTile.AttributRow?.RowIndex ?? -1;
                                                if (0 <= toRowIndex)
                                                    toRowIndex = toRowIndex + globalOffsetOfKeArr.GetValueOrDefault();
                                                return new Position<int>(attrib.FKeTile.KeTile.FromNeedle, toRowIndex);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Outside a Kw state, only the first non-null attribute row list of each group
                    // is searched.
                    if (!SrcState.IsStateKw)
                        break;
                }
            }
            return new Position<int>(-1, -1);
        }

        /// <summary>
        /// Returns null for null input, {0} when the element has no tiles, and otherwise one tile
        /// number per tile, with 0 for a null tile.
        /// </summary>
        public int[] GetKeTileNumber(IRegionizedModuleData iKeElemData, IKASearchData kaSearchData, bool? hasAnyRepColorEdge)
        {
            int[] retVal = new int[1];
            if (iKeElemData == null)
                return null;

            List<KeTile> keTileList = GetKeTiles(iKeElemData, kaSearchData, hasAnyRepColorEdge);
            if (keTileList == null || !keTileList.Any())
                return retVal;

            return keTileList.Select(s => (s != null) ? s.TileNumber : 0).ToArray();
        }
    }
}
