/*
 * Builds a module arrangement from the selected rows of a pattern state and can later add missing
 * colour modules to an existing arrangement. Create first turns the source into a single
 * pattern-element state, either by merging the single pattern's layers or by casting the state
 * directly. It then creates an empty four-row arrangement and scans the selected rows needle by
 * needle: module keys become structure-module entries, and needle-action/colour combinations
 * become keys. The structure and needle-action modules are appended as new columns, form modules
 * are inserted, and needle actions in the colour columns are reset. The fields aMVRowList,
 * hSetNaColor, coloumnUidList, SrcState and KArr and the shared utility iKaCU carry state between
 * these steps, so the steps must run in the order Create calls them.
 */
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using System.Diagnostics;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Works together with the utility in iKaCU: this class decides which modules and columns are
    /// needed, and the utility looks up module data and writes modules into the arrangement.
    /// </summary>
    internal class KACreate : IKACreate
    {
        /// <summary>
        /// Obtained once per instance and reused on every call; Create and CompleteNaColors set its
        /// SrcState, SinglePattern and PatternData before they use it.
        /// </summary>
        private IKACreateUtil iKaCU = DependencyInjectionFactory.GetInstance<IKACreateUtil>();

        /// <summary>
        /// Holds column ids rather than indices for the colour columns that InsertNaModule adds.
        /// Create turns them into indices only after every insertion is done.
        /// </summary>
        private readonly List<uint> coloumnUidList = new List<uint>();
        /// <summary>
        /// Combined needle-action/colour keys that ComputeKaArrData finds, each stored once across
        /// all scanned rows. InsertNaModule then turns each one into a module column.
        /// </summary>
        private readonly HashSet<uint> hSetNaColor = new HashSet<uint>();
        /// <summary>
        /// Structure-module entries per scanned row; outer index i matches the i-th row passed to
        /// ComputeKaArrData.
        /// </summary>
        private List<List<MVR>>? aMVRowList;
       

        /// <summary>
        /// The empty arrangement starts with four rows and one column; InsertNaModule addresses the
        /// last of these rows as InitialMaRowCount - 1.
        /// </summary>
        private static readonly int InitialMaRowCount = 4;
        private static readonly int InitialMaColumnCount = 1;
        #region
        /// <summary>
        /// Create an empty Knitting Arrangement
        /// </summary>
        /// <param name="kaCollection">The collection attaches the designed KnittingArrangement</param>
        /// <returns></returns>
        public IModuleArrangementData CreateEmptyKnittingArrangement(IModuleArrangementCollection kaCollection)
        {
            // The new arrangement is attached to the collection first, and then Create sizes it to
            // 1 column by 4 rows under a fresh Guid.
            var result = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
            kaCollection.AttachModuleArrangement(result);
            result.Create(Guid.NewGuid(), InitialMaColumnCount, InitialMaRowCount);
            // Undo stays off while the arrangement is filled; Create turns it back on at the end,
            // but a direct call to this method leaves it off.
            result.StateData.IsUndoAbility = false;
            result.StateData.IsIgnoreRenumberCdRowNumberVisuals = true;
            var defaultNeedleData = result.StateData.DefaultNeedleData;
            // Default and empty needle actions on both beds start as Undefined.
            defaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.Undefined;
            defaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Undefined;
            defaultNeedleData.EmptyNeedleActionFrontValue = NeedleActionId.Undefined;
            defaultNeedleData.EmptyNeedleActionRearValue = NeedleActionId.Undefined;
            // Copied to an array for indexed access; the loop relies on the arrangement having at
            // least InitialMaRowCount rows.
            var tempAllRows = result.StateData.Rows.ToArray();

            for (int i = 0; i < InitialMaRowCount; i++)
            {
                // Rows 0 to 2 get the FxMarker visual row number and the last row gets VmRow; for
                // i = 3 the test 3 < 3 fails, so row 3 takes VmRow.
                tempAllRows[i].VisualRowNumber = i < InitialMaRowCount - 1 ? (ushort)MaRowVisRow.FxMarker : (ushort)MaRowVisRow.VmRow;
                // Only row 0 is marked as a design row.
                tempAllRows[i].IsDesignRow = i == 0;
                // Takes a writeable copy of the symbol ids; changes take effect only when Set
                // writes the copy back.
                var ndakw = tempAllRows[i].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                if (ndakw != null)
                {
                    // Rows 0, 1 and 2 receive the entry, middle and exit marker symbols in column
                    // 0. Row 3 has no case, so it keeps its default symbols.
                    switch (i)
                    {
                        case 0:
                            ndakw[0] = SymbolId.MA0WaitingForWaitingHookEntry;
                            tempAllRows[i].Set(NeedleDataKind.SymbolId, ndakw);
                            break;
                        case 1:
                            ndakw[0] = SymbolId.MA1WaitingForWaitingHookMiddle;
                            tempAllRows[i].Set(NeedleDataKind.SymbolId, ndakw);
                            break;
                        case 2:
                            ndakw[0] = SymbolId.MA2WaitingForWaitingHookExit;
                            tempAllRows[i].Set(NeedleDataKind.SymbolId, ndakw);
                            break;
                    }
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Computes a Knitting Arrangement from the currently selected rows of the state:
        /// inserts the structure modules, the NA modules and the form modules
        /// and finishes the NA color columns.
        /// </summary>
        /// <param name="sourceState">state </param>
        /// <param name="iRowlist">Current selected Rows inside of state</param>
        /// <param name="isWithNaColor">Print NA-Module whit Color=true,otherwise false</param>
        /// <returns>The computed Knitting Arrangement</returns>
        public IModuleArrangementData? Create(IStateDataBase? sourceState, IList<IRowData> iRowlist, bool isWithNaColor)
        {

            // Here iRowlist is used only for this emptiness check; the rows actually processed are
            // the selected rows of the resolved state.
            if (iRowlist.Count <= 0 || sourceState == null)
                return null;

            // SrcState is temporarily set to the source so it can be cast here; it is restored to
            // the source at the end of a successful run.
            SrcState = sourceState;
            var tempStateInfo = SrcState as IDesignStateData;

            // A single pattern exists only when the source is a design state.
            var sp = tempStateInfo?.SinglePattern;

            if(sp != null)
            {
                _ = sp.DesignState?.FinishingState;
            }

            var slm = DependencyInjectionFactory.GetInstance<IStateLayerMerger>();
            ISetShapePartData itPData = DependencyInjectionFactory.GetInstance<ISetShapePartData>();
            IStateDataBase? ddd = null;

            if (sp != null)
            {
                // With a single pattern, its layers are merged into one state and the shape-part
                // data is set from that merged state.
                slm.IsRealCutOut = true;
                var mergeState = slm.CreateMergedState(sp, true, true, true, true);

                // other version: mergeState.PatternElement.MetaData.Source = PatternElementSource.FromState;

                ddd = mergeState;

                // For knitwear states the shape-part data is taken from both the pattern and the
                // merged state; otherwise it is taken from the merged state alone.
                if (SrcState.IsStateKw)
                {
                    itPData.SetDataForPatternElementKw(sp, mergeState);
                    ddd = mergeState;
                }
                else
                {
                    itPData.SetData(ddd);
                }
            }
            else
            {
                // Without a single pattern the source must itself be a pattern-element state;
                // otherwise ddd is null and the method returns null.
                ddd = SrcState as IPatternElementStateData;
            }

            if (ddd == null)
                return null;

            // Keeps the original state for restoring at the end. From here on, SrcState and the
            // utility both work on the resolved state.
            var srcsrc = SrcState;
            SrcState = ddd;
            iKaCU.SrcState = ddd;
            iKaCU.SinglePattern = sp;

            iKaCU.PatternData = SrcState.PatternProject;
            // Selection is read from the resolved state, so the selected rows come from the merged
            // state when one was built.
            var selectedRows = SrcState.Rows.Where(row => row.IsRowSelected).ToList();
            if (!selectedRows.Any())
                return null;

            // KArr must be set before FinishingNaColorSegment runs, because that method reads it
            // rather than taking a parameter.
            KArr = CreateEmptyKnittingArrangement(SrcState.FindModuleArrangementDataPresenter());
            // Both fields outlive a single call and must start empty for each new arrangement.
            hSetNaColor.Clear();
            coloumnUidList.Clear();
            // Structure and needle-action columns are added first. Form modules are then inserted
            // over the row-index range of the selected rows.
            InsertStructureKEsToKA(KArr, selectedRows, isWithNaColor);
            InsertFormKEsToKA(KArr, selectedRows);

            // The stored column ids are turned into current column indices only here, after every
            // insertion has finished.
            if (coloumnUidList.Any())
            {
                List<int> coloumnInts = new List<int>();
                coloumnUidList.ForEach(i =>
                {
                    coloumnInts.Add(KArr.StateData.GetColumnByUid(i).ColumnIndex);
                });

                FinishingNaColorSegment(coloumnInts);
            }

            // The fabric type comes from the caller's original state, not from the merged state.
            KArr.MetaData.FabricType = sourceState.IsStateKw ? FabricType.Kw : FabricType.FullyFashion;

            KArr.StateData.UpdateUsedInformation();
            KArr.UpdateThumbnail();
            // Undo was turned off in CreateEmptyKnittingArrangement and is turned back on only
            // when the build succeeds.
            KArr.StateData.IsUndoAbility = true;
            SrcState = srcsrc;

            return KArr;
        }

        public bool CompleteMissingNaColors(IModuleArrangementData moduleArrangementElementData,
            IList<ISinglePatternData> patternList)
        {
            // Returns false on null input without touching the utility; CompleteNaColors repeats
            // the same check.
            if (moduleArrangementElementData == null || patternList == null)
                return false;

            return CompleteNaColors(moduleArrangementElementData, patternList);
        }

        /// <summary>
        /// Insert the structure modules and the NA modules into the Module arrangement
        /// </summary>
        /// <param name="kArr">is Knitting arrangement</param>
        /// <param name="rowsList">used Rows inside of processed state</param>
        /// <param name="isWithNaColor">Print NA-Module whit Color=true,otherwise false</param>
        public void InsertStructureKEsToKA(IModuleArrangementData kArr, IList<IRowData> rowsList, bool isWithNaColor)
        {
            // An empty row list adds nothing, and the utility is not bound to kArr.
            if (rowsList.Count <= 0)
                return;

            // The utility is bound to kArr before any insertion. InsertStructModule must run first
            // because its scan fills hSetNaColor, which InsertNaModule uses.
            iKaCU.SetKnitRowArr(kArr);
            InsertStructModule(kArr, rowsList);
            InsertNaModule(kArr, isWithNaColor);
        }

        /// <summary>
        /// Insert the form modules of the given rows into the Module arrangement
        /// </summary>
        /// <param name="kArr">is Knitting arrangement</param>
        /// <param name="rowsList">used Rows inside of processed state</param>
        public void InsertFormKEsToKA(IModuleArrangementData kArr, IList<IRowData> rowsList)
        {
            if (rowsList.Count <= 0)
                return;

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Only the RowIndex values of the first and last entries are passed on, so rowsList is
            // expected to be in row order.
            iKaCU.InsertFormModulsToArr(rowsList.First().RowIndex, rowsList.Last().RowIndex, kArr);
            stopWatch.Stop();

            // Lets the utility write out the messages it gathered during form-module insertion.
            iKaCU.WriteMessages();
        }

        /// <summary>
        /// check the ModuleType of the module
        /// </summary>
        /// <param name="keData">is Key Module Data</param>
        /// <returns>return true if the ModuleType is not invalid</returns>
        public bool IsKEValidForKnittingArrangement(IModuleData keData)
        {
            // The condition is a constant false, so this method returns true for every module.
            if (false /* other version: ((IRegionizedModuleData)keData).ModuleType == ModuleTypes.Invalid */)
                return false;

            return true;
        }

        /// <summary>
        /// Scans each row from needle 0 to NrOfNeedles - 1. A needle with a non-zero module key
        /// adds at most one structure-module entry for each run of equal key and virtual row. A
        /// needle with key 0 can add a needle-action/colour key to hSetNaColor.
        /// </summary>
        private void ComputeKaArrData(IList<IRowData> rowsList)
        {
            // Rebuilt on every call. hSetNaColor and coloumnUidList are fields and are not cleared
            // here; Create clears them before each build.
            aMVRowList = new List<List<MVR>>(rowsList.Count);
            // Advances once per row even when nothing is added, so aMVRowList may end with fewer
            // lists than there are rows.
            var currRowIndex = 0;
            // The needle count comes from the resolved state, and each per-needle array is read up
            // to that count.
            var colCount = SrcState.NrOfNeedles;
            foreach (var vRow in rowsList)
            {
                var keKeys = vRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                var offsetYs = vRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                var colFrontIndex
                    = vRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                var colRearIndex
                    = vRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                var naFront
                    = vRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                          .GetWriteable();
                var naRear
                    = vRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                var symbols = vRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                var transUV = vRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

                // These values are reset for every row. lastNAKColorKey skips only back-to-back
                // repeats, while hSetNaColor removes repeats across all rows.
                UInt32 lastNAKColorKey = 0;
                int lastKey = -1;
                int lastVRow = -1;
                for (int i = 0; i < colCount; i++)
                {
                    var key = keKeys[i];
                    // The virtual-row offset is wrapped so it can be compared and passed on as a
                    // Key16.
                    var vrow = new Key16(offsetYs[i]);

                    if (key.Key != 0) // Kalibrierkamm
                    {
                        // A new module key resets lastVRow, so an equal virtual row under a
                        // different key still counts. Example: keys A, A, B, all with vRow 5,
                        // process needle 0, skip needle 1 and process needle 2.
                        if (lastKey != key.Key)
                        {
                            lastKey = key.Key;
                            lastVRow = -1;
                        }
                        // Only the first needle of a run with equal key and virtual row is
                        // examined. The trackers are updated before the checks below, so a
                        // rejected first needle also skips the rest of its run.
                        if (lastVRow != vrow.Key)
                        {
                            lastVRow = vrow.Key;

                            if (!iKaCU.IsModulValidForKArr(key, 0))
                                continue;

                            var keData = iKaCU.GetKeDataByKey(key.Key);
                            if (keData == null)
                                continue;

                            // Skips virtual rows that are not arrangement visual rows. The tile
                            // number is taken from GetTileNumberAndVRowIndex when it succeeds, and
                            // tile 0 is used otherwise.
                            if (!keData.IsModuleArrVisRow(vrow.Key, keData.GetTileNumberAndVRowIndex(vrow.Key, out var vRowTile, out _) ? vRowTile : 0))
                                continue;


                            // een Key einmal
                            MVR mvr = new();
                            mvr.keKey = key;
                            mvr.vRow = vrow.Key;
                            mvr.hasVRowRangeMarkSequenz = false;
                            // When the virtual row maps to a tile, the width covers that tile
                            // inclusively: FromNeedle 10 and ToNeedle 19 give width 10.
                            if (keData.GetTileNumberAndVRowIndex(vrow.Key,// ist virtuell (Width = NrOfTiles * Needles)
                                out var tileNr, out var vrowIdx))
                            {
                                // A tile number outside 0..NumberTiles-1 drops this needle without
                                // adding an entry.
                                if ((tileNr < 0) || (tileNr >= keData.NumberTiles))
                                {
                                    continue;
                                }
                                mvr.keTile = keData.KeTiles[tileNr];
                                mvr.fromNeedle = mvr.keTile.FromNeedle;
                                mvr.width = mvr.keTile.ToNeedle - mvr.keTile.FromNeedle + 1;
                                mvr.hasVRowRangeMarkSequenz = keData.VisualRowsIsRangeMark[tileNr][vrowIdx];
                                // For a range-mark row, the width is the length of the current run
                                // of equal key and offset plus both excess widths. i jumps to the
                                // run's last needle. Example: a run over needles 4 to 8 gives j =
                                // 5 and i = 8, so width = 5 + ExcessWidth + ShapeExcessWidth.
                                if (mvr.hasVRowRangeMarkSequenz)
                                {
                                    var jj = i; var j = 0;
                                    while ((jj < colCount) && (key.Key == keKeys[jj].Key) && (vrow.Key == offsetYs[jj]))
                                    {
                                        ++jj; ++j;
                                    }
                                    i = jj - 1;
                                    mvr.width = j;
                                    mvr.width += keData.KeTiles[tileNr].ExcessWidth + keData.KeTiles[tileNr].ShapeExcessWidth;
                                }
                            }
                            else
                            {
                                // Without a tile mapping, the entry covers the module's full
                                // needle count starting at needle 0.
                                mvr.fromNeedle = 0;
                                mvr.width = iKaCU.GetNrOfNeedles(key);
                                mvr.keTile = null;
                            }

                            var isValidMVR = true;
                            // Adds empty lists up to currRowIndex so the current row can be
                            // indexed even if earlier rows added nothing.
                            while (aMVRowList.Count <= currRowIndex)
                            {
                                aMVRowList.Add(new List<MVR>());
                            }
                            // Rejects the entry if the same key and virtual row were already
                            // recorded in this or any earlier row. For range-mark entries the
                            // width must also match, so widths 5 and 7 of the same key and row
                            // both stay.
                            for (int kk = 0; kk <= currRowIndex; kk++)
                            {
                                for (int j = 0; j < aMVRowList.ElementAt(kk).Count; j++)
                                {
                                    if ((key.Key == aMVRowList.ElementAt(kk).ElementAt(j).keKey.Key) &&
                                        (aMVRowList.ElementAt(kk).ElementAt(j).vRow == vrow.Key) &&
                                        (!mvr.hasVRowRangeMarkSequenz ||
                                        (aMVRowList.ElementAt(kk).ElementAt(j).width == mvr.width)))
                                    {
                                        isValidMVR = false;
                                        break;
                                    }
                                }
                                if (!isValidMVR)
                                    break;
                            }
                            if (isValidMVR)
                                aMVRowList.ElementAt(currRowIndex).Add(mvr);
                        }
                    }
                    else // KalibrierungNeedlamodule
                    {
                        // Needles with module key 0 can contribute a needle-action module.
                        uint kAkEy;
                        // Needles that carry a symbol, a module key or a jacquard key, or whose
                        // needle action is zero (Undefined) on either bed,
                        // produce no needle-action module.
                        if (((UInt16)symbols[i] != 0)   // Wird benutzt von HAL
                            || (KeKey16.Empty.Key != keKeys[i].Key)   // Wird benutzt von HAL
                            || (JKey16.Empty.Key != transUV[i].Key) // Wird benutzt von HAL
                            || ((byte)naFront[i] == 0) || ((byte)naRear[i] == 0)
                            || (NeedleActionId.Undefined == naFront[i])
                            || (NeedleActionId.Undefined == naRear[i])
                            || false /* other version: (NeedleActionId.AnyNeedle == naFront[i]) */
                            || false /* other version: (NeedleActionId.AnyNeedle == naRear[i]) */
                            || false /* other version: (NeedleActionId.Assigned == naFront[i] && NeedleActionId.Assigned == naRear[i]) */)
                        {
                            continue;
                        }// Ende von Check1
                        // Combines both needle actions and both colour indices into one key; 0
                        // means no module exists for that combination.
                        if (0 == (kAkEy = iKaCU.GetKeyByNasAndColors(naFront[i], naRear[i], colFrontIndex[i], colRearIndex[i])))//NA=empty
                        {
                            continue;
                        }// Ende von Check2

                        if (lastNAKColorKey == kAkEy)
                            continue;

                        lastNAKColorKey = kAkEy;

                        if (hSetNaColor.Contains(lastNAKColorKey))
                            continue;

                        hSetNaColor.Add(lastNAKColorKey);
                    }
                }

                currRowIndex++;
            }
        }

        /// <summary>
        /// Runs the scan, then adds enough needles for every structure-module entry and writes each
        /// entry into its own slice of the new needles.
        /// </summary>
        private void InsertStructModule(IModuleArrangementData kArr, IList<IRowData> rowsList)
        {
            ComputeKaArrData(rowsList);
            if (aMVRowList == null)
                return; //no MAMs

            // This is the needle count before insertion, which is the column where the first
            // module is written.
            var col = kArr.StateData.NrOfNeedles;
            // Sums the widths of all entries over all rows. Example: rows holding widths [10, 5]
            // and [3] give 18 needles, added in one InsertNeedles call.
            var numberFadingModulsWidth = aMVRowList?.Select(li => li.Sum(i => i.width)).Sum() ?? 0;
            if (numberFadingModulsWidth > 0)
            {
                kArr.StateData.InsertNeedles(kArr.StateData.NrOfNeedles - 1, numberFadingModulsWidth, true, false);

                // Grouping by key places modules of the same key next to each other. Groups follow
                // the order in which each key first appears, and entries inside a group keep row
                // order.
                var allmMVRows = aMVRowList.SelectMany(s => s).GroupBy(g => g.keKey);
                foreach (var mvGroup in allmMVRows)
                {
                    foreach (var mvr in mvGroup)
                    {
                        var keData = iKaCU.GetKeDataByKey(mvr.keKey.Key);
                        if (keData == null)
                            continue;

                        iKaCU.InsertStructureModulToArr(keData.KeElemData.Key.Key,
                  keData.KeElemData, mvr.vRow, col, true, false, mvr.keTile, mvr.fromNeedle
                , mvr.width, mvr.hasVRowRangeMarkSequenz, false, false,-1);
                        // col advances by each width, so the slices never overlap and together
                        // fill exactly the inserted needles.
                        col += mvr.width;
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the keys in hSetNaColor into transfer/cast-off keys, which get one column each,
        /// and colour keys. When isWithNaColor is set, colour keys get one column per assigned row,
        /// or one column if no rows are assigned.
        /// </summary>
        private void InsertNaModule(IModuleArrangementData kArr, bool isWithNaColor)
        {
            if (!hSetNaColor.Any())
                return;

            int col = kArr.StateData.NrOfNeedles;
            int numberFadingModuls = 0;
            var naKey = new HashSet<uint>();
            var naWithColorKey = new HashSet<uint>();
            foreach (var naKColorKey in hSetNaColor)
            {
                // Keys that cannot be split back into needle actions and colours are ignored.
                if (iKaCU.GetNasAndColorsByKey(naKColorKey, out var naF, out var naR, out var mFront,
                    out var mRear))
                {
                    // Transfer or cast-off on either bed is checked first, so such a key lands in
                    // naKey even if it also has a colour.
                    if (NeedleActionIdExtensionInData.IsTransfer(naF)
                        || NeedleActionIdExtensionInData.IsCastOffLoopSinking(naF)
                        || NeedleActionIdExtensionInData.IsTransfer(naR)
                        || NeedleActionIdExtensionInData.IsCastOffLoopSinking(naR))
                    {
                        naKey.Add(naKColorKey);
                    }
                    else if (((Key16.Empty.Key != mFront.Key) || (Key16.Empty.Key != mRear.Key)))
                    {
                        naWithColorKey.Add(naKColorKey);
                    }
                }
            }
            // Counts only keys with module data; the insertion loop repeats the same lookup, so
            // the count and the inserted columns match.
            foreach (var naKey1 in naKey)
            {
                IKeData iKeNaData = iKaCU.GetNaKeDataByKey(naKey1);
                if (iKeNaData != null)
                    numberFadingModuls++;
            }

            IReadOnlyDictionary<Phx.Components.Data.Key16, List<Tuple<IRowData, uint>>>? colorAssignment = null;
            IKAArrangement? iKarr = null;
            // Colour keys are counted and inserted only in this mode; otherwise naWithColorKey is
            // ignored.
            if (isWithNaColor)
            {
                iKarr = iKaCU.GetKARRObject();
                iKarr.KA = kArr;
                // Maps each colour to the rows it is assigned to, as read from the arrangement's
                // module segments.
                colorAssignment = iKarr.GetColorAssignmentsFromModuleSegments();

                foreach (var naColorKey1 in naWithColorKey)
                {
                    IKeData iKeNaData = iKaCU.GetNaKeDataByKey(naColorKey1);

                    if (iKeNaData != null)
                    {
                        Phx.Components.Data.Key16 c = iKaCU.GetColorByKey(naColorKey1);
                        numberFadingModuls++;

                        // A colour with n assigned rows needs n columns: 1 counted above plus n -
                        // 1 here. A colour with no entry in the map gets 1 column, and one with an
                        // empty list ends at 0, matching the ForEach below, which inserts nothing.
                        if (colorAssignment != null && colorAssignment.TryGetValue(c, out var dr))
                        {
                            numberFadingModuls += dr.Count - 1;
                        }
                    }
                }
            }

            if (0 < numberFadingModuls)
            {
                // When the arrangement still has its single initial needle, the rear racking of
                // its last initial row is set to 0 before needles are added.
                if (1 == kArr.StateData.NrOfNeedles)
                {
                    var xxx = kArr.StateData.Rows[InitialMaRowCount - 1]?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                    xxx?.SetValue(0);
                    if (xxx != null)
                        kArr.StateData.Rows[InitialMaRowCount - 1]?.Set(ControlDataKind.RackingRearValue, xxx);
                }
                // The original needle count is kept for InitializeReferenceRow and is the first
                // column to fill.
                int orgColCount = kArr.StateData.NrOfNeedles;
                col = orgColCount;

                kArr.StateData.InsertNeedles(kArr.StateData.NrOfNeedles - 1, numberFadingModuls, true, false);

                #region NA(NAS147=auf,NAS148=zu)
                // Each transfer/cast-off key fills one column at virtual row 0, with width -1 and
                // no row reference.
                foreach (var naKey1 in naKey)
                {
                    IKeData iKeNaData = iKaCU.GetNaKeDataByKey(naKey1);
                    if (iKeNaData != null)
                    {
                        iKaCU.InsertStructureModulToArr(naKey1,
                      iKeNaData.KeElemData, 0, col, true, false, null, 0, -1, false, false, false);
                        col++;
                    }
                }
                #endregion
                #region NA+Color

                if (isWithNaColor)
                {
                    // Only the colour columns added here are recorded, by ColumnId, so that
                    // FinishingNaColorSegment can find them after indices shift.
                    coloumnUidList.Clear();

                    foreach (var keyNaColor in naWithColorKey)
                    {
                        IKeData iKeNaData = iKaCU.GetNaKeDataByKey(keyNaColor);
                        if (iKeNaData != null)
                        {
                            Phx.Components.Data.Key16 c = iKaCU.GetColorByKey(keyNaColor);
                            if (colorAssignment != null && colorAssignment.TryGetValue(c, out var dr))
                            {
                                // Each assigned row gets its own column, with the row's RowId
                                // passed as the last argument.
                                dr?.ForEach(i =>
                                {
                                    iKaCU.InsertStructureModulToArr(keyNaColor,
                                  iKeNaData.KeElemData, 0, col, true, false, null, 0, -1, false, false, false, (int)i.Item1.RowId);
                                    IColumnData columnData = kArr.StateData.GetColumnByIndex(col);
                                    coloumnUidList.Add(columnData.ColumnId);
                                    col++;
                                });
                            }
                            else
                            {
                                // A colour without assigned rows gets a single column with row
                                // reference -1.
                                iKaCU.InsertStructureModulToArr(keyNaColor,
                                  iKeNaData.KeElemData, 0, col, true, false, null, 0, -1, false, false, false, -1);
                                IColumnData columnData = kArr.StateData.GetColumnByIndex(col);
                                coloumnUidList.Add(columnData.ColumnId);
                                col++;
                            }
                        }
                    }
                }
                #endregion
                // iKarr is set only when isWithNaColor is true, so the reference row is
                // initialised only in that mode.
                iKarr?.InitializeReferenceRow(orgColCount, numberFadingModuls);
            }
        }

        /// <summary>
        /// Walks from row index 2 to the last row and, in the given columns, resets needle actions
        /// wherever a needle has both a front colour and an action.
        /// </summary>
        private void FinishingNaColorSegment(List<int> coloumnInts)
        {
            if (coloumnInts == null)
                return;

            if (coloumnInts.Any())
            {
                // The walk starts at row index 2, and only the row whose index equals this value
                // also gets its symbols rewritten.
                var rowMa = 2;

                for (IRowData? irowdata = KArr.StateData.GetRowByIndex(rowMa); irowdata != null; irowdata = KArr.StateData.GetNextRow(irowdata))
                {
                    bool rowChanged = false;
                    INeedleDataSymbolIdRw? symbols = null;
                    // The symbol array is loaded only for the starting row; on later rows symbols
                    // stays null and no symbol is written.
                    if (rowMa == irowdata.RowIndex)
                    {
                        symbols = irowdata.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    }

                    INeedleDataColorIndexFrontRw? colFrontIndex = irowdata.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    INeedleDataNeedleActionFrontRw? naFront = irowdata.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    INeedleDataNeedleActionRearRw? naRear = irowdata.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                    foreach (var inte in coloumnInts)
                    {
                        // In a colour column, a needle that has a colour and an action on either
                        // bed is reset to Undefined on both beds. Rows are written back only when
                        // something changed.
                        if (Key16.Empty.Key != colFrontIndex[inte].Key
                        && ((NeedleActionId.Undefined != naFront[inte]) || (NeedleActionId.Undefined != naRear[inte])))
                        {
                            // Example: front colour 3 with front action Stitch and rear action
                            // Undefined becomes Undefined on both beds, and on the starting row
                            // the symbol becomes NaColorSegment.
                            naRear[inte] = naFront[inte] = NeedleActionId.Undefined;
                            if (symbols != null)
                                symbols[inte] = SymbolId.NaColorSegment;
                            rowChanged = true;
                        }
                    }

                    // Rows are written back only when at least one column changed.
                    if (rowChanged)
                    {
                        irowdata.Set(NeedleDataKind.NeedleActionFront, naFront);
                        irowdata.Set(NeedleDataKind.NeedleActionRear, naRear);
                        if (symbols != null)
                            irowdata.Set(NeedleDataKind.SymbolId, symbols);
                    }
                }
            }
        }

        /// <summary>
        /// Achieve the continuation of status information and
        /// Compare the free processing after a long middle to achieve the insertion of Na-Module and notice 
        /// </summary>
        /// <param name="moduleArrangementElementData">Module Arrangement Element Data</param>
        /// <param name="patternList">Pattern Element Data List</param>
        /// <returns>RETURN TRUE：complete missing Nacolor in Module </returns>
        private bool CompleteNaColors(IModuleArrangementData moduleArrangementElementData,
            IList<ISinglePatternData> patternList)
        {
            // Gathers the front colours of all rows in the given patterns whose MA entry refers to
            // this arrangement. It works out which rows still need a colour module and inserts
            // stitch/stitch modules for those colours, then resets the needle actions of the new
            // columns.
            if (moduleArrangementElementData == null || patternList == null)
                return false;

            HashSet<Phx.Components.Data.Key16> colorSet = new HashSet<Phx.Components.Data.Key16>();
            List<Phx.Components.Data.Key16> ls = new List<Phx.Components.Data.Key16>();

            // The utility is bound to the first pattern's design state and project; if any of them
            // is null, the method returns false without making changes.
            iKaCU.SinglePattern = patternList.FirstOrDefault();
            iKaCU.SrcState = iKaCU.SinglePattern?.DesignState;
            iKaCU.PatternData = iKaCU.SinglePattern?.PatternProject;
            if (iKaCU.SinglePattern == null || iKaCU.SrcState == null || iKaCU.PatternData == null)
                return false;

            foreach (var gr in patternList)
            {
                // Keeps rows whose MA entry is set and, read as a KeKey16 with default technology
                // and no mirror, equals this arrangement's key. Their front colour occurrences are
                // then collected.
                var groupColor = gr.DesignState.Rows.Where(i =>
                {
                    var ke = i?.GetOrDefault<IControlDataMa>(ControlDataKind.MA).Key;
                    if (ke != null)
                    {
                        KeKey16 searchMa = new KeKey16(ke.Value, default(KnittingTechnology) /* other version: KnittingTechnology.Undefined */, MirrorKind.None);
                        if (!i.IsDefault(ControlDataKind.MA)
                             && (moduleArrangementElementData.Key.Key == searchMa.Key))
                        {
                            return true;
                        }
                    }
                    return false;
                })
                .SelectMany(s => s.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences).ToList();

                ls.AddRange(groupColor);
            }

            // Empty colour keys are left out, and the set removes duplicates.
            ls.ForEach(i =>
           {
               if (Key16.Empty.Key != i.Key)
               {
                   colorSet.Add(i);
               }
           });

            // No colour to add counts as success, and the arrangement is left unchanged.
            if (!colorSet.Any())
                return true;

            iKaCU.SetKnitRowArr(moduleArrangementElementData);
            // KArr is set because FinishingNaColorSegment at the end reads it.
            KArr = moduleArrangementElementData;
            IKAArrangement iKarr = iKaCU.GetKARRObject();
            iKarr.KA = moduleArrangementElementData;
            var colorAssignment = iKarr.GetColorAssignmentsFromModuleSegments();
            var na1 = iKarr.GetSegments();

            // Existing segments that already carry a needle action with a colour.
            var naSegemnet = na1?.Where(i => i.IsSegmentWithNaAndColor).ToList();
            Dictionary<Phx.Components.Data.Key16, List<IRowData>> charRowDatas = new();
            foreach (var colorl in colorAssignment)
            {
                // For each assigned colour, drops rows that already have a module. A row is
                // dropped when its index equals the first-colour row index of an existing colour
                // segment for that colour. Example: if that index is 7, row 7 is dropped and row
                // 12 is kept.
                var naColorSeg = naSegemnet?.Where(i => i.IsSegmentWithNaAndColor && colorl.Key.Key == i.SearchColor.Key).ToList();
                List<IRowData> realRowDatas = new();
                foreach (var rowdata in colorl.Value)
                {
                    if (naColorSeg == null)
                    {
                        realRowDatas.Add(rowdata.Item1);
                    }
                    else
                    {
                        bool isAddRowData = true;
                        foreach (var gr in naColorSeg)
                        {
                            int? rowIndex = gr.GetFirstColorRows().FirstOrDefault(c => c.Item1.Key == colorl.Key.Key)?.Item2;
                            if (rowIndex == rowdata.Item1.RowIndex)
                            {
                                isAddRowData = false;
                                break;
                            }
                        }
                        if (isAddRowData)
                        {
                            realRowDatas.Add(rowdata.Item1);
                        }
                    }
                }
                // A colour whose assigned rows are all covered is not added here.
                if (realRowDatas.Any())
                {
                    charRowDatas.Add(colorl.Key, realRowDatas); 
                }
            }
            // Colours found in the patterns but absent from the map get a null row list, unless an
            // existing colour segment already searches that colour; null means one column with no
            // row reference.
            foreach (var rowColor in colorSet)
            {
                if (!charRowDatas.ContainsKey(rowColor))
                {
                    if (naSegemnet == null || naSegemnet.All(i => rowColor.Key != i.SearchColor.Key))
                    {
                        charRowDatas.Add(rowColor,null);
                    }
                }
            }
            List<uint> coloumnUids = new List<uint>();
            foreach (var datas in charRowDatas)
            {
                // Segments are read again for every colour because the previous colour's
                // insertions change the layout.
                var isSegemnet = iKarr.GetSegments();
                var lastMa = isSegemnet?.LastOrDefault(i => i.IsSegmentWithNaAndColor);
                var firstMA = isSegemnet?.FirstOrDefault(i => iKarr.GetAttributeSideSeg(i.XStart) is AttribSide.RightSide);
                // The module for a colour uses Stitch on both beds with that colour as both the
                // front and rear colour; a result of 0 skips the colour.
                uint maKey = iKaCU.GetKeyByNasAndColors(
                    NeedleActionId.Stitch /* other version: KnitFrontRear */,
                    NeedleActionId.Stitch /* other version: KnitFrontRear */,
                    datas.Key, datas.Key);

                if (maKey != 0)
                {
                    var iKeMaData = iKaCU.GetNaKeDataByKey(maKey);
                    if (iKeMaData != null)
                    {
                        if(datas.Value != null)
                        {
                            var naColorSeg = isSegemnet?.Where(i => i.IsSegmentWithNaAndColor && datas.Key.Key == i.SearchColor.Key).ToList();
                            // The column goes after the last colour segment. Without one, it goes
                            // at the first right-side segment's XStart, and otherwise at
                            // NrOfNeedles. A result equal to NrOfNeedles becomes -1, for example
                            // 40 needles with no segments gives 39 + 1 = 40, which becomes -1.
                            int coloumn = lastMa?.XStart ?? firstMA?.XStart - 1 ?? iKarr.KA.StateData.NrOfNeedles - 1;
                            coloumn += 1;
                            if (coloumn == iKarr.KA.StateData.NrOfNeedles)
                            {
                                coloumn = -1;
                            }
                            foreach (var ddd in datas.Value)
                            {
                                if (naColorSeg != null && naColorSeg.Any())
                                {
                                    IKeKaSegment? realSeg = null;
                                    foreach (var naColorSeg1 in naColorSeg)
                                    {
                                        int? rowIndex = naColorSeg1.GetFirstColorRows().FirstOrDefault(c => c.Item1.Key == datas.Key.Key)?.Item2;
                                        // Uses the first colour segment whose first row for this
                                        // colour comes after the current row. A missing row index
                                        // compares as false, so that segment is passed over.
                                        if (rowIndex > ddd.RowIndex)
                                        {
                                            realSeg = naColorSeg1;
                                            break;
                                        }
                                    }
                                    if (realSeg != null)
                                    {
                                        iKaCU.InsertStructureModulToArr(maKey,
                                       iKeMaData.KeElemData, 0, realSeg.XStart, true, true, null, 0, -1, false, false, false, (int)ddd.RowId);
                                        coloumnUids.Add(GetColumnUid(iKarr.KA, realSeg.XStart));
                                    }
                                    else
                                    {
                                        // When no segment lies after the row, the module goes just
                                        // after the last segment of this colour, or at -1 when
                                        // that would equal the needle count.
                                        var lastnaColorSeg = naColorSeg.LastOrDefault()?.XStart + 1;
                                        coloumn = lastnaColorSeg ?? -1;
                                        if (coloumn == iKarr.KA.StateData.NrOfNeedles)
                                        {
                                            coloumn = -1;
                                        }
                                        iKaCU.InsertStructureModulToArr(maKey,
                                      iKeMaData.KeElemData, 0, coloumn, true, true, null, 0, -1, false, false, false, (int)ddd.RowId);
                                        coloumnUids.Add(GetColumnUid(iKarr.KA, coloumn));
                                    }

                                }
                                else
                                {
                                    iKaCU.InsertStructureModulToArr(maKey,
                                      iKeMaData.KeElemData, 0, coloumn, true, true, null, 0, -1, false, false, false, (int)ddd.RowId);

                                    // The column advances only when it is not -1, so successive
                                    // rows fill consecutive columns; with -1 each row's column id
                                    // is read from the last needle.
                                    if (-1 == coloumn)
                                    {
                                        coloumnUids.Add(GetColumnUid(iKarr.KA, iKarr.KA.StateData.NrOfNeedles - 1));
                                    }
                                    else
                                    {
                                        coloumnUids.Add(GetColumnUid(iKarr.KA, coloumn));
                                        coloumn += 1;
                                    }
                                }
                        }
                        }
                        else
                        {
                            // A colour without row references gets a single module, placed the
                            // same way and with row reference -1.
                            int coloumn = lastMa?.XStart ?? firstMA?.XStart - 1 ?? iKarr.KA.StateData.NrOfNeedles - 1;
                            coloumn += 1;
                            if (coloumn == iKarr.KA.StateData.NrOfNeedles)
                            {
                                coloumn = -1;
                            }
                            iKaCU.InsertStructureModulToArr(maKey,
                          iKeMaData.KeElemData, 0, coloumn, true, true, null, 0, -1, false, false, false, -1);
                            if (-1 == coloumn)
                            {
                                coloumnUids.Add(GetColumnUid(iKarr.KA, iKarr.KA.StateData.NrOfNeedles - 1));
                            }
                            else
                            {
                                coloumnUids.Add(GetColumnUid(iKarr.KA, coloumn));
                            }
                        }
                    }
                }
            }

            // The collected ids are turned into indices only after all insertions, because each
            // insertion can shift column indices.
            FinishingNaColorSegment(coloumnUids.Select(u => iKarr.KA.StateData.GetColumnByUid(u).ColumnIndex).ToList());

            return true;
        }





        /// <summary>
        /// -1 stands for the last column, matching how CompleteNaColors passes positions past the
        /// end.
        /// </summary>
        private static uint GetColumnUid(IModuleArrangementData ka, int index)
        {
            return ka.StateData.GetColumnByIndex(index == -1 ? ka.StateData.NrOfNeedles - 1 : index).ColumnId;
        }

        #region Properties

        /// <summary>
        /// Create swaps this to the resolved state while it builds and puts the caller's state back
        /// afterwards; ComputeKaArrData reads its needle count.
        /// </summary>
        public IStateDataBase SrcState { get; set; }


        /// <summary>
        /// Set by Create and CompleteNaColors; FinishingNaColorSegment works on this arrangement.
        /// </summary>
        public IModuleArrangementData? KArr
        {
            get;
            set;
        }


        public int ModSizey { get; set; }
        public int ModNrSize { get; set; }
        #endregion
    


        /// <summary>
        /// One structure-module entry: its key, its virtual row, the starting needle and width in
        /// needles, whether the row is a range mark, and the tile, which is null when the row has
        /// no tile mapping.
        /// </summary>
        public struct MVR
        {
            public KeKey16 keKey;
            public ushort vRow;
            public int fromNeedle;
            public int width;
            public bool hasVRowRangeMarkSequenz;
            public KeTile keTile;
        }

    }
}
