/*
 * Accumulates pattern statistics row by row into dictionaries that the caller owns. Each Collect
 * method is given one row and updates the entry for every key found in that row. Some methods also
 * create missing entries, while others only touch keys that are already registered. All entries
 * follow one scheme: RowRangeInfo holds the first row, the last row and the number of rows that
 * used the key, ColumnRangeInfo holds 1-based needle positions, and SumCount adds up occurrences.
 * A RowRangeInfo.From of -1 marks an entry that no row has touched yet. Needle-level methods can
 * take per-row selection bits; a cleared bit swaps that needle's value for an empty placeholder,
 * so positions stay aligned with needle indices. CountCompleteKnittingElements instead scans a
 * span of rows for whole modules laid out in the KE key and offset buffers.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// Holds no state of its own; every result lands in the dictionaries passed in, so a caller
    /// builds totals by passing the same dictionary for each row. Several methods overwrite
    /// RowRangeInfo.To with the current row instead of taking the maximum, so those ranges are
    /// correct only when rows are fed in ascending order.
    /// </summary>
    public static class DataCollector
    {
        #region Collect

        /// <summary>
        /// Gathers statistics for the KE keys and the form module keys of one row into a single
        /// dictionary. It first builds two per-needle lists, blanking deselected needles, and then
        /// runs the local CollectKe over each list with that list's distinct keys. A key that
        /// appears in both lists is therefore updated twice for the same row.
        /// </summary>
        public static void CollectKnittingElements(IRowData rowData, Dictionary<KeKey16, IStatisticKnittingElementItem> knittingElementItems, System.Collections.BitArray[]? selectionInformation)
        {

            // Updates one entry per distinct key. Each key's column span and per-row count are
            // measured on innerKeKeysSelection, the full per-needle list the distinct keys came
            // from. Example: for the list [K1, K2, K1, Empty], K1 gets from 1, to 3 and count 2,
            // K2 gets 2, 2, 1, and Empty gets 4, 4, 1. Because Empty is just another value in the
            // list, deselected needles produce their own Empty entry.
            void CollectKe(IEnumerable<KeKey16> innerKeKeys, List<KeKey16> innerKeKeysSelection)
            {
                foreach (var innerKeKey in innerKeKeys)
                {
                    var keKey = innerKeKey;

                    // FindIndex and FindLastIndex are 0-based, so the +1 turns them into needle
                    // positions counted from 1. Matching compares only the Key field. The key
                    // always comes from this same list, so -1 is never returned and from is at
                    // least 1.
                    var from = innerKeKeysSelection.FindIndex(n => n.Key == keKey.Key) + 1;
                    var to = innerKeKeysSelection.FindLastIndex(n => n.Key == innerKeKey.Key) + 1;
                    var count = innerKeKeysSelection.Count(n => n.Key == innerKeKey.Key);

                    // Create stitchlengthitem if not exists
                    if (!knittingElementItems.ContainsKey(innerKeKey))
                    {
                        // A new entry takes its column range directly from this row, so on the
                        // first row the widening checks below leave it unchanged.
                        knittingElementItems.Add(innerKeKey, new StatisticKnittingElementItem(innerKeKey));
                        knittingElementItems[innerKeKey].ColumnRangeInfo = new RangeInfo(from, to, count);
                    }

                    // From Row
                    if (rowData.RowNumber < knittingElementItems[innerKeKey].RowRangeInfo.From || knittingElementItems[innerKeKey].RowRangeInfo.From == -1)
                    {
                        // A From of -1 means no row has set the start yet. Otherwise the smaller
                        // row number wins, so this start row is correct even when rows arrive out
                        // of order.
                        knittingElementItems[innerKeKey].RowRangeInfo.From = rowData.RowNumber;
                    }

                    // To Row
                    if (rowData.RowNumber > knittingElementItems[innerKeKey].RowRangeInfo.To)
                    {
                        knittingElementItems[innerKeKey].RowRangeInfo.To = rowData.RowNumber;
                    }

                    // RowRangeInfo.Count goes up once per call for each distinct key, so it counts
                    // rows in which the key appears, not needles.
                    knittingElementItems[innerKeKey].RowRangeInfo.Count++;

                    // From Column
                    if (from < knittingElementItems[innerKeKey].ColumnRangeInfo.From)
                    {
                        // Later rows can only widen the column span. Example: stored 3 to 8 with
                        // this row at 1 to 5 gives 1 to 8.
                        knittingElementItems[innerKeKey].ColumnRangeInfo.From = from;
                    }

                    // To Column
                    if (to > knittingElementItems[innerKeKey].ColumnRangeInfo.To)
                    {
                        knittingElementItems[innerKeKey].ColumnRangeInfo.To = to;
                    }

                    // Count
                    if (count > knittingElementItems[innerKeKey].ColumnRangeInfo.Count)
                    {
                        // ColumnRangeInfo.Count keeps the largest count seen in any single row,
                        // while SumCount below keeps the total. Example: row counts of 3, 5 and 2
                        // leave Count at 5 and SumCount at 10.
                        knittingElementItems[innerKeKey].ColumnRangeInfo.Count = count;
                    }

                    knittingElementItems[innerKeKey].SumCount += count;
                }
            }

            // The two lists run in parallel: index i in each holds needle i's KE key and form
            // module key, or Empty for both when the needle is deselected.
            var keKeys = new List<KeKey16>();
            var keKeysSelection = new List<KeKey16>();

            var needleDataKeKeys = rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            // The out arrays are the raw per-needle buffers. The loop below takes its length from
            // kkes and indexes fmkes with the same i, so the form module buffer must be at least
            // as long as the KE key buffer.
            needleDataKeKeys.TryGetInternalBuffer(out KeKey16[] kkes);
            var needleDataFormModuleKeys = rowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey);
            needleDataFormModuleKeys.TryGetInternalBuffer(out KeKey16[] fmkes);

            // With no selection, every needle's keys are taken as they are. With a selection, the
            // bit for needle i in this row's bit array decides between the real keys and Empty.
            for (int i = 0; i < kkes.Length; i++)
            {
                if (selectionInformation != null)
                {
                    // The selection array is indexed by RowIndex, while the ranges record
                    // RowNumber, so the two numbering schemes must refer to the same row. Reading
                    // a bit past the BitArray length throws ArgumentOutOfRangeException.
                    if (selectionInformation[rowData.RowIndex][i])
                    {
                        keKeys.Add(kkes[i]);
                        keKeysSelection.Add(fmkes[i]);
                    }
                    else
                    {
                        // Adding Empty instead of skipping the needle keeps list positions equal
                        // to needle positions, so the column values computed later still match
                        // needle numbers.
                        keKeys.Add(KeKey16.Empty);
                        keKeysSelection.Add(KeKey16.Empty);
                    }
                }
                else
                {
                    keKeys.Add(kkes[i]);
                    keKeysSelection.Add(fmkes[i]);
                }
            }


            // Distinct uses the default equality of KeKey16 and runs lazily when CollectKe
            // enumerates it.
            var keKeysDistinct = keKeys.Distinct();
            var keKeysSelectionDistinct = keKeysSelection.Distinct();

            // KE keys and form module keys go into the same dictionary, so their statistics mix
            // whenever the two key spaces overlap.
            CollectKe(keKeysDistinct, keKeys);
            CollectKe(keKeysSelectionDistinct, keKeysSelection);
        }

        /// <summary>
        /// Counts needle actions per SymbolId for one row. The front and rear actions of each
        /// needle are paired into a NeedleActionIds, whose SymbolId is the key. Each distinct id
        /// then gets the same row-range, column-range and sum updates as the knitting elements.
        /// </summary>
        public static void CollectNeedleActions(IRowData rowData, Dictionary<SymbolId, IStatisticNeedleActionItem> needleActionItems, System.Collections.BitArray[]? selectionInformation)
        {
            var needleActionFronts = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var needleActionRears = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

            #region Collect Needle-Action-Ids

            // Zip stops at the shorter of the two sequences, so needles past the end of either
            // buffer are left out. The loop below then runs over the paired count only.
            var needleActions = needleActionFronts.Zip(needleActionRears, (front, rear) => new { front, rear }).ToList();
            var needleActionsIds = new List<NeedleActionIds>();

            for (int i = 0; i < needleActions.Count; i++)
            {
                if (selectionInformation != null)
                {
                    if (selectionInformation[rowData.RowIndex][i])
                    {
                        var needleAction = needleActions[i];
                        // A selected needle keeps its real front and rear action pair.
                        needleActionsIds.Add(new NeedleActionIds(needleAction.front, needleAction.rear));
                    }
                    else
                    {
                        // A deselected needle becomes the pair (0, 0). Its SymbolId is collected
                        // like any other id, so the deselected area shows up as one extra entry.
                        needleActionsIds.Add(new NeedleActionIds(0, 0));
                    }
                }
                else
                {
                    var needleAction = needleActions[i];
                    needleActionsIds.Add(new NeedleActionIds(needleAction.front, needleAction.rear));
                }
            }

            #endregion
            // symbolIds is the lazy distinct set of ids in this row and drives the loop.
            // symbolIdsList is the full per-needle list.
            var symbolIds = needleActionsIds.Select(a => a.SymbolId).Distinct();
            var symbolIdsList = needleActionsIds.Select(a => a.SymbolId).ToList();

            foreach (var needleActionSymbolId in symbolIds)
            {
                // Positions are 1-based needle numbers within this row's pair list. Example: ids
                // [A, B, A] give A from 1, to 3, count 2.
                var from = needleActionsIds.FindIndex(a => a.SymbolId == needleActionSymbolId) + 1;
                var to = needleActionsIds.FindLastIndex(a => a.SymbolId == needleActionSymbolId) + 1;
                var count = needleActionsIds.Count(a => a.SymbolId == needleActionSymbolId);

                // Create needleactionteitem if not exists
                if (!needleActionItems.ContainsKey(needleActionSymbolId))
                {
                    needleActionItems.Add(needleActionSymbolId, new StatisticNeedleActionItem(needleActionSymbolId));
                    // A new entry's column range is seeded from this row, so the first row's
                    // comparisons below change nothing.
                    needleActionItems[needleActionSymbolId].ColumnRangeInfo = new RangeInfo(from, to, count);
                }
                if (symbolIdsList.Contains(needleActionSymbolId))
                {
                    // From Row
                    if (rowData.RowNumber < needleActionItems[needleActionSymbolId].RowRangeInfo.From || needleActionItems[needleActionSymbolId].RowRangeInfo.From == -1)
                    {
                        needleActionItems[needleActionSymbolId].RowRangeInfo.From = rowData.RowNumber;
                    }

                    // To Row
                    if (rowData.RowNumber > needleActionItems[needleActionSymbolId].RowRangeInfo.To)
                    {
                        needleActionItems[needleActionSymbolId].RowRangeInfo.To = rowData.RowNumber;
                    }

                    // Counted once per distinct id per row, so RowRangeInfo.Count is the number of
                    // rows that contain the id.
                    needleActionItems[needleActionSymbolId].RowRangeInfo.Count++;
                }

                // From Column
                if (from < needleActionItems[needleActionSymbolId].ColumnRangeInfo.From)
                {
                    needleActionItems[needleActionSymbolId].ColumnRangeInfo.From = from;
                }

                // To Column
                if (to > needleActionItems[needleActionSymbolId].ColumnRangeInfo.To)
                {
                    needleActionItems[needleActionSymbolId].ColumnRangeInfo.To = to;
                }

                // Count
                if (count > needleActionItems[needleActionSymbolId].ColumnRangeInfo.Count)
                {
                    // As with knitting elements, ColumnRangeInfo.Count is the highest per-row
                    // count and SumCount below is the running total.
                    needleActionItems[needleActionSymbolId].ColumnRangeInfo.Count = count;
                }

                needleActionItems[needleActionSymbolId].SumCount += count;
            }
        }

        /// <summary>
        /// Counts rows per take-down main key. Only keys already in the dictionary are updated; a
        /// row whose key is absent changes nothing. A row with no key is not counted.
        /// </summary>
        public static void CollectTakeDownMains(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> takeDownMainItems)
        {
            var takeDownMain = rowData.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);

            if (takeDownMain.Key.HasValue)
            {
                var key = takeDownMain.Key.Value;

                if (!takeDownMainItems.ContainsKey(key))
                {
                    // Returning here leaves the dictionary untouched for this row.
                    return;
                }

                // From Row
                if (takeDownMainItems[takeDownMain.Key.Value].RowRangeInfo.From == -1)
                {
                    // From is written only while it is still -1, so it holds the first row passed
                    // in.
                    takeDownMainItems[takeDownMain.Key.Value].RowRangeInfo.From = rowData.RowNumber;
                }

                takeDownMainItems[takeDownMain.Key.Value].RowRangeInfo.Count++;
                // Each row adds exactly one to both RowRangeInfo.Count and SumCount, so for this
                // table the two values move together.
                takeDownMainItems[takeDownMain.Key.Value].SumCount++;

                // To Row
                takeDownMainItems[takeDownMain.Key.Value].RowRangeInfo.To = rowData.RowNumber;
                
            }
            if (false /* takeDownMain.TakeDownMainInstruction == IControlDataEnums.TakeDownMain._No_take_down (other version) */)
            {
                var key = new Key16 { Key = 0xFFFF};
                if (!takeDownMainItems.ContainsKey(key))
                {
                    takeDownMainItems.Add(key, new StatisticTableBaseItem(key, TableKind.TakeDownMain));
                }

                // From Row
                if (takeDownMainItems[key].RowRangeInfo.From == -1)
                {
                    takeDownMainItems[key].RowRangeInfo.From = rowData.RowNumber;
                }

                takeDownMainItems[key].RowRangeInfo.Count++;

                // To Row
                takeDownMainItems[key].RowRangeInfo.To = rowData.RowNumber;
                takeDownMainItems[key].SumCount++;
            }
        }

        /// <summary>
        /// Counts yarn color keys per needle for one row. The caller chooses which color buffer to
        /// read through needleDataKind, so one method serves several buffers. Deselected needles
        /// contribute Key16.Empty, which then gets its own entry like any other key.
        /// </summary>
        public static void CollectYarnColors(IRowData rowData, Dictionary<Key16, IStatisticYarnColorItem> yarnColorItems, NeedleDataKind needleDataKind, System.Collections.BitArray[]? selectionInformation)
        {
            var yarnColorIndexes = rowData.GetOrDefault<INeedleDataColorIndex>(needleDataKind).ToList();
            var yarnColorIndexesSelection = new List<Key16>();

            // The loop length comes from the color list, and each index i reads bit i of this
            // row's selection.
            for (int i = 0; i < yarnColorIndexes.Count; i++)
            {
                if (selectionInformation != null)
                {
                    if (selectionInformation[rowData.RowIndex][i])
                    {
                        yarnColorIndexesSelection.Add(yarnColorIndexes[i]);
                    }
                    else
                    {
                        // The placeholder keeps list positions equal to needle positions for the
                        // from and to values below.
                        yarnColorIndexesSelection.Add(Key16.Empty);
                    }
                }
                else
                {
                    yarnColorIndexesSelection.Add(yarnColorIndexes[i]);
                }
            }

            // Each distinct key gets its first and last 1-based position and its count in this
            // row. Example: [C1, C1, C2] gives C1 from 1, to 2, count 2.
            foreach (var yarnColorKey in yarnColorIndexesSelection.Distinct())
            {
                var from = yarnColorIndexesSelection.FindIndex(a => a.Key == yarnColorKey.Key) + 1;
                var to = yarnColorIndexesSelection.FindLastIndex(a => a.Key == yarnColorKey.Key) + 1;
                var count = yarnColorIndexesSelection.Count(a => a.Key == yarnColorKey.Key);

                // Create YarnColorItem if not exists
                if (!yarnColorItems.ContainsKey(yarnColorKey))
                {
                    yarnColorItems.Add(yarnColorKey, new StatisticYarnColorItem(yarnColorKey));
                    // The column range of a new entry starts from this row's measurement.
                    yarnColorItems[yarnColorKey].ColumnRangeInfo = new RangeInfo(from, to, count);
                }

                // From Row
                if (rowData.RowNumber < yarnColorItems[yarnColorKey].RowRangeInfo.From || yarnColorItems[yarnColorKey].RowRangeInfo.From == -1)
                {
                    yarnColorItems[yarnColorKey].RowRangeInfo.From = rowData.RowNumber;
                }

                // To Row
                if (rowData.RowNumber > yarnColorItems[yarnColorKey].RowRangeInfo.To)
                {
                    yarnColorItems[yarnColorKey].RowRangeInfo.To = rowData.RowNumber;
                }
                
                // Counted once per distinct key per row.
                yarnColorItems[yarnColorKey].RowRangeInfo.Count++;

                // From Column
                if (from < yarnColorItems[yarnColorKey].ColumnRangeInfo.From)
                {
                    yarnColorItems[yarnColorKey].ColumnRangeInfo.From = from;
                }

                // To Column
                if (to > yarnColorItems[yarnColorKey].ColumnRangeInfo.To)
                {
                    yarnColorItems[yarnColorKey].ColumnRangeInfo.To = to;
                }

                // Count
                if (count > yarnColorItems[yarnColorKey].ColumnRangeInfo.Count)
                {
                    // Keeps the highest single-row count; the total goes into SumCount.
                    yarnColorItems[yarnColorKey].ColumnRangeInfo.Count = count;
                }

                yarnColorItems[yarnColorKey].SumCount += count;

            }
        }

        /// <summary>
        /// Counts rows per carriage speed key. Only keys already registered are updated, and rows
        /// without a key are skipped.
        /// </summary>
        public static void CollectCarriageSpeeds(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> carriageSpeedItems)
        {
            var carriageSpeed = rowData.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);

            if (carriageSpeed.Key.HasValue)
            {
                var key = carriageSpeed.Key.Value;

                if (!carriageSpeedItems.ContainsKey(key))
                {
                    return;
                }

                // From Row
                if (carriageSpeedItems[key].RowRangeInfo.From == -1)
                {
                    carriageSpeedItems[key].RowRangeInfo.From = rowData.RowNumber;
                }

                carriageSpeedItems[key].RowRangeInfo.Count++;
                carriageSpeedItems[key].SumCount++;

                // To Row
                carriageSpeedItems[key].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        /// <summary>
        /// Shared row-counting step for table keys. It does nothing for an unregistered key.
        /// Otherwise it sets From on first use, adds one to RowRangeInfo.Count and SumCount, and
        /// moves To to this row.
        /// </summary>
        public static void SetRowRangeInfo(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> takeDownAuxiliaryItems, Key16 key16)
        {
            if (!takeDownAuxiliaryItems.ContainsKey(key16))
            {
                return;
            }

            // From Row
            if (takeDownAuxiliaryItems[key16].RowRangeInfo.From == -1)
            {
                takeDownAuxiliaryItems[key16].RowRangeInfo.From = rowData.RowNumber;
            }

            takeDownAuxiliaryItems[key16].RowRangeInfo.Count++;
            takeDownAuxiliaryItems[key16].SumCount++;

            // To Row
            takeDownAuxiliaryItems[key16].RowRangeInfo.To = rowData.RowNumber;
        }

        /// <summary>
        /// Counts rows per take-down auxiliary key through SetRowRangeInfo, so unregistered keys
        /// are ignored and rows without a key add nothing.
        /// </summary>
        public static void CollectTakeDownAuxiliaries(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> takeDownAuxiliaryItems)
        {
            var takeDownAuxiliary = rowData.GetOrDefault<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary);

            if (takeDownAuxiliary.Key.HasValue)
            {
                SetRowRangeInfo(rowData, takeDownAuxiliaryItems, takeDownAuxiliary.Key.Value);
            }

        }

        /// <summary>
        /// Counts rows per racking correction key, following the same register-first rule as
        /// take-down and carriage speed.
        /// </summary>
        public static void CollectRackingCorrections(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> rackingCorrectionItems)
        {
            var rackingCorrection = rowData.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);

            if (rackingCorrection.Key.HasValue)
            {
                // Only keys that are already registered are counted. Unknown keys are ignored for
                // this row.
                if (!rackingCorrectionItems.ContainsKey(rackingCorrection.Key.Value))
                {
                    return;
                }
                // From is written once, while To follows the latest row.
                if (rackingCorrectionItems[rackingCorrection.Key.Value].RowRangeInfo.From == -1)
                {
                    rackingCorrectionItems[rackingCorrection.Key.Value].RowRangeInfo.From = rowData.RowNumber;
                }
                rackingCorrectionItems[rackingCorrection.Key.Value].RowRangeInfo.Count++;
                rackingCorrectionItems[rackingCorrection.Key.Value].SumCount++;
                rackingCorrectionItems[rackingCorrection.Key.Value].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        /// <summary>
        /// Counts front stitch-length keys per needle in one row, along with their positions.
        /// Needles whose front action is in prevPreventSymbolIds become placeholders and are not
        /// counted. A needle with no stitch-length index inherits the row's front stitch-length
        /// control key.
        /// </summary>
        public static void CollectStitchLengthFront(IRowData rowData, Dictionary<Key16, IStatisticStitchLengthItem> stitchLengthItems, System.Collections.BitArray[]? selectionInformation)
        {
            //Verhindern doppelter Einträge Needle-Action-Liste: T, E, TD, TE, D, EQ, DE, Q = ( 0x21, 0x40, 0x43, 0x89, 0x22, 0x41, 0x44, 0x42, 0x83, 0x86, 0x87, 0x46, 0x45, 0x01 )
            var prevPreventSymbolIds = new List<NeedleActionId>() { (NeedleActionId)0x21, (NeedleActionId)0x40, (NeedleActionId)0x43, (NeedleActionId)0x89, (NeedleActionId)0x22, (NeedleActionId)0x41, (NeedleActionId)0x44, (NeedleActionId)0x42, (NeedleActionId)0x83, (NeedleActionId)0x86, (NeedleActionId)0x87, (NeedleActionId)0x46, (NeedleActionId)0x45, (NeedleActionId)0x01 };


            // The control entry supplies the row's default front stitch-length key, which may be
            // absent.
            var stitchLengthsFront = rowData.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
            // The writable needle buffer is the one Replace changes on the next line. The
            // per-needle list taken from it afterwards therefore already has Empty entries
            // replaced by the control key.
            var keKeyStitchLengthsFront = rowData.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();

            //Wert im Needle-Buffer, Zeile aus aktuellem Slot (<ControlDataKind.SlotNumber>) nullen für fehlenden Wert im <ControlDataKind.StitchLengthFront>
            if (stitchLengthsFront.Key != null) keKeyStitchLengthsFront.Replace(Key16.Empty, stitchLengthsFront.Key.Value);

            // One NeedleActionIds per needle, built from the front and rear actions. It is indexed
            // by the same i as the stitch-length list, so it must be at least as long.
            var needleActionFronts = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).ToList();
            var needleActionRears = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            var needleActions = needleActionFronts.Zip(needleActionRears, (front, rear) => new { front, rear }).Select(needleAction => new NeedleActionIds(needleAction.front, needleAction.rear)).ToList();

            var stitchLengthsFronts = keKeyStitchLengthsFront.ToList();
            var stitchLengthsFrontsSelection = new List<KeyValuePair<Key16, NeedleActionIds>>();
            // Each needle ends up as either its own (stitch key, actions) pair or the placeholder
            // (Empty, (0x01, 0x01)). A needle becomes a placeholder when it is deselected or when
            // its front action is in the list. With no selection, only the action list decides.
            for (int i = 0; i < stitchLengthsFronts.Count; i++)
            {
                if (selectionInformation != null)
                {
                    // The bit array is looked up by RowIndex for each needle.
                    var selectionBitMask = selectionInformation[rowData.RowIndex];
                    var addItem = selectionBitMask[i] && needleActions[i].Front == (NeedleActionId)0x01;
                    if (addItem)
                    {
                        var needleRear = needleActions[i].Rear;
                        addItem = false; // other version: needleRear == NeedleActionId.S || needleRear == NeedleActionId.Q
                    }
                    if (addItem)
                    {
                        stitchLengthsFrontsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsFronts[i], needleActions[i]));
                    }
                    else if (!selectionBitMask[i] || prevPreventSymbolIds.Contains(needleActions[i].Front))
                    {
                        // The placeholder's front action is 0x01, so the Where filter below drops
                        // it from the keys to count. It still stays in the list, so later
                        // positions keep their needle numbers.
                        stitchLengthsFrontsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(Key16.Empty, new NeedleActionIds((NeedleActionId)0x01, (NeedleActionId)0x01)));
                    }
                    else
                    {
                        stitchLengthsFrontsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsFronts[i], needleActions[i]));
                    }
                }
                else if (prevPreventSymbolIds.Contains(needleActions[i].Front))
                {
                    // The same placeholder is used without a selection, based only on the front
                    // action list.
                    stitchLengthsFrontsSelection.Add(new KeyValuePair<Key16, NeedleActionIds> (Key16.Empty, new NeedleActionIds((NeedleActionId)0x01, (NeedleActionId)0x01)));
                }
                else
                {
                    // A needle outside the list keeps its stitch key, already defaulted from the
                    // control entry if it was Empty, together with its action pair.
                    stitchLengthsFrontsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsFronts[i], needleActions[i]));
                }
            }
            // Only entries whose front action is not 0x01 supply keys. Because 0x01 is in the
            // list, this drops every placeholder and keeps every real entry.
            var stitchLengthsFrontsWhere = stitchLengthsFrontsSelection.Where(x => x.Value.Front != (NeedleActionId)0x01).Select(x => x.Key);

            foreach (var needleDataFront in stitchLengthsFrontsWhere.Distinct())
            {
                // Position and count are measured over the whole list, placeholders included, so
                // from and to are needle numbers counted from 1.
                var from = stitchLengthsFrontsSelection.FindIndex(a => a.Key.Key == needleDataFront.Key) + 1;
                var to = stitchLengthsFrontsSelection.FindLastIndex(a => a.Key.Key == needleDataFront.Key) + 1;
                var count = stitchLengthsFrontsSelection.Count(a => a.Key.Key == needleDataFront.Key);

                // Create stitchlengthitem if not exists
                if (!stitchLengthItems.ContainsKey(needleDataFront))
                {
                    stitchLengthItems.Add(needleDataFront, new StatisticStitchLengthItem(needleDataFront));
                    // A new entry's column range is seeded from this row's first measurement.
                    stitchLengthItems[needleDataFront].ColumnRangeInfo = new RangeInfo(from, to, count);
                }

                // Occurrences
                for (int i = 0; i < stitchLengthsFrontsSelection.Count; i++)
                {
                    if (stitchLengthsFrontsSelection[i].Key.Key == needleDataFront.Key)
                    {
                        // Every matching position is appended on every call, so ColumnOccurrences
                        // lists positions from all rows processed so far, with repeats when a
                        // position recurs.
                        stitchLengthItems[needleDataFront].ColumnOccurrences.Add(i + 1);
                    }
                }

                // From Row
                if (rowData.RowNumber < stitchLengthItems[needleDataFront].RowRangeInfo.From || stitchLengthItems[needleDataFront].RowRangeInfo.From == -1)
                {
                    stitchLengthItems[needleDataFront].RowRangeInfo.From = rowData.RowNumber;
                }

                // To Row
                if (rowData.RowNumber > stitchLengthItems[needleDataFront].RowRangeInfo.To)
                {
                    stitchLengthItems[needleDataFront].RowRangeInfo.To = rowData.RowNumber;
                }

                // Counted once per distinct key per row.
                stitchLengthItems[needleDataFront].RowRangeInfo.Count++;

                // From Column
                if (from < stitchLengthItems[needleDataFront].ColumnRangeInfo.From)
                {
                    stitchLengthItems[needleDataFront].ColumnRangeInfo.From = from;
                }

                // To Column
                if (to > stitchLengthItems[needleDataFront].ColumnRangeInfo.To)
                {
                    stitchLengthItems[needleDataFront].ColumnRangeInfo.To = to;
                }

                // Count
                if (stitchLengthItems[needleDataFront].ColumnOccurrences.Count > stitchLengthItems[needleDataFront].ColumnRangeInfo.Count)
                {
                    // ColumnOccurrences grows across rows, so this Count tracks the total number
                    // of occurrences recorded, not a single-row maximum. Example: positions 2 and
                    // 4 in one row give 2, and position 7 in the next row raises it to 3.
                    stitchLengthItems[needleDataFront].ColumnRangeInfo.Count = stitchLengthItems[needleDataFront].ColumnOccurrences.Count;
                }

                stitchLengthItems[needleDataFront].SumCount += count;
                // CountFront keeps the front share separately from SumCount, which may also
                // receive rear counts if the same dictionary is passed to the rear method.
                stitchLengthItems[needleDataFront].CountFront += count;
            }

        }

        /// <summary>
        /// Mirror of the front method for the rear bed. It reads the rear stitch-length control and
        /// index buffers, and it tests the rear action of each needle against the list and the 0x01
        /// filter.
        /// </summary>
        public static void CollectStitchLengthRear(IRowData rowData, Dictionary<Key16, IStatisticStitchLengthItem> stitchLengthItems, System.Collections.BitArray[]? selectionInformation)
        {
            // Same action list as the front method, applied here to each needle's rear action.
            var prevPreventSymbolIds = new List<NeedleActionId>() { (NeedleActionId)0x21, (NeedleActionId)0x40, (NeedleActionId)0x43, (NeedleActionId)0x89, (NeedleActionId)0x22, (NeedleActionId)0x41, (NeedleActionId)0x44, (NeedleActionId)0x42, (NeedleActionId)0x83, (NeedleActionId)0x86, (NeedleActionId)0x87, (NeedleActionId)0x46, (NeedleActionId)0x45, (NeedleActionId)0x01 };

            var stitchLengthsRear = rowData.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
            // The Replace below writes into this writable rear buffer, and the per-needle list is
            // taken from it afterwards.
            var keKeyStitchLengthsRear = rowData.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

            // A needle with no rear index inherits the row's rear control key when one exists.
            if (stitchLengthsRear.Key != null) keKeyStitchLengthsRear.Replace(Key16.Empty, stitchLengthsRear.Key.Value);

            var needleActionFronts = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).ToList();
            var needleActionRears = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            // Built the same way as for the front: one front and rear action pair per needle,
            // indexed in step with the stitch-length list.
            var needleActions = needleActionFronts.Zip(needleActionRears, (front, rear) => new { front, rear }).Select(needleAction => new NeedleActionIds(needleAction.front, needleAction.rear)).ToList();

            var stitchLengthsRears = keKeyStitchLengthsRear.ToList();
            var stitchLengthsRearsSelection = new List<KeyValuePair<Key16, NeedleActionIds>>();
            for (int i = 0; i < stitchLengthsRears.Count; i++)
            {
                if (selectionInformation != null)
                {
                    // The bit array is looked up by RowIndex for each needle.
                    var selectionBitMask = selectionInformation[rowData.RowIndex];
                    var addItem = selectionBitMask[i] && needleActions[i].Rear == (NeedleActionId)0x01;
                    if (addItem)
                    {
                        var needleFront = needleActions[i].Front;
                        addItem = false; // other version: needleFront == NeedleActionId.S || needleFront == NeedleActionId.Q
                    }
                    if (addItem)
                    {
                        stitchLengthsRearsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsRears[i], needleActions[i]));
                    }
                    else if (!selectionBitMask[i] || prevPreventSymbolIds.Contains(needleActions[i].Rear))
                    {
                        // The placeholder keeps position alignment and is removed from counting by
                        // the rear filter below.
                        stitchLengthsRearsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(Key16.Empty, new NeedleActionIds((NeedleActionId)0x01, (NeedleActionId)0x01)));
                    }
                    else
                    {
                        stitchLengthsRearsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsRears[i], needleActions[i]));
                    }
                }
                else if (prevPreventSymbolIds.Contains(needleActions[i].Rear))
                {
                    // The same placeholder is used without a selection, based only on the rear
                    // action.
                    stitchLengthsRearsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(Key16.Empty, new NeedleActionIds((NeedleActionId)0x01, (NeedleActionId)0x01)));
                }
                else
                {
                    stitchLengthsRearsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsRears[i], needleActions[i]));
                }
            }

            // Keys come only from entries whose rear action is not 0x01, which excludes every
            // placeholder.
            var stitchLengthsRearsWhere = stitchLengthsRearsSelection.Where(x => x.Value.Rear != (NeedleActionId)0x01).Select(x => x.Key);

            foreach (var needleDataRear in stitchLengthsRearsWhere.Distinct())
            {
                // Positions and counts are measured over the whole list, so they are 1-based
                // needle numbers.
                var from = stitchLengthsRearsSelection.FindIndex(a => a.Key.Key == needleDataRear.Key) + 1;
                var to = stitchLengthsRearsSelection.FindLastIndex(a => a.Key.Key == needleDataRear.Key) + 1;
                var count = stitchLengthsRearsSelection.Count(a => a.Key.Key == needleDataRear.Key);

                // Create stitchlengthitem if not exists
                if (!stitchLengthItems.ContainsKey(needleDataRear))
                {
                    stitchLengthItems.Add(needleDataRear, new StatisticStitchLengthItem(needleDataRear));
                    stitchLengthItems[needleDataRear].ColumnRangeInfo = new RangeInfo(from, to, count);
                }

                // Occurrences
                for (int i = 0; i < stitchLengthsRearsSelection.Count; i++)
                {
                    if (stitchLengthsRearsSelection[i].Key.Key == needleDataRear.Key)
                    {
                        // Positions from every rear call accumulate in the same ColumnOccurrences
                        // list.
                        stitchLengthItems[needleDataRear].ColumnOccurrences.Add(i + 1);
                    }
                }
                // From Row
                if (rowData.RowNumber < stitchLengthItems[needleDataRear].RowRangeInfo.From || stitchLengthItems[needleDataRear].RowRangeInfo.From == -1)
                {
                    stitchLengthItems[needleDataRear].RowRangeInfo.From = rowData.RowNumber;
                }

                // To Row
                if (rowData.RowNumber > stitchLengthItems[needleDataRear].RowRangeInfo.To)
                {
                    stitchLengthItems[needleDataRear].RowRangeInfo.To = rowData.RowNumber;
                }

                stitchLengthItems[needleDataRear].RowRangeInfo.Count++;

                // From Column
                if (from < stitchLengthItems[needleDataRear].ColumnRangeInfo.From)
                {
                    stitchLengthItems[needleDataRear].ColumnRangeInfo.From = from;
                }

                // To Column
                if (to > stitchLengthItems[needleDataRear].ColumnRangeInfo.To)
                {
                    stitchLengthItems[needleDataRear].ColumnRangeInfo.To = to;
                }


                // Count
                if (stitchLengthItems[needleDataRear].ColumnOccurrences.Count > stitchLengthItems[needleDataRear].ColumnRangeInfo.Count)
                {
                    // As in the front method, this Count follows the cumulative occurrence total.
                    stitchLengthItems[needleDataRear].ColumnRangeInfo.Count = stitchLengthItems[needleDataRear].ColumnOccurrences.Count;
                }

                stitchLengthItems[needleDataRear].SumCount += count;
                // CountRear keeps the rear share apart from the combined SumCount.
                stitchLengthItems[needleDataRear].CountRear += count;
            }
        }

        /// <summary>
        /// Counts each distinct pairing of a front needle action SymbolId with a stitch-length key
        /// in one row. The entries are stored under a string key. Filtering and placeholders follow
        /// the front stitch-length method, so the position math works the same way.
        /// </summary>
        public static void CollectStitchLengthAndNeedleActionsFront(IRowData rowData, Dictionary<string, IStatisticStitchLengthWithNeedleActionItem> storageStitchLengthWithNeedleActionItems, System.Collections.BitArray[]? selectionInformation)
        {
            var stitchLengthsFront = rowData.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
            var keKeyStitchLengthsFront = rowData.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();

            // A needle with no front index inherits the row's front control key before the pairs
            // are formed.
            if (stitchLengthsFront.Key != null) keKeyStitchLengthsFront.Replace(Key16.Empty, stitchLengthsFront.Key.Value);

            var prevPreventSymbolIds = new List<NeedleActionId>() { (NeedleActionId)0x21, (NeedleActionId)0x40, (NeedleActionId)0x43, (NeedleActionId)0x89, (NeedleActionId)0x22, (NeedleActionId)0x41, (NeedleActionId)0x44, (NeedleActionId)0x42, (NeedleActionId)0x83, (NeedleActionId)0x86, (NeedleActionId)0x87, (NeedleActionId)0x46, (NeedleActionId)0x45, (NeedleActionId)0x01 };

            var needleActionFronts = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).ToList();
            var needleActionRears = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            // Needle action pairs are indexed in step with the stitch-length list below.
            var needleActions = needleActionFronts.Zip(needleActionRears, (front, rear) => new { front, rear }).Select(needleAction => new NeedleActionIds(needleAction.front, needleAction.rear)).ToList();

            var stitchLengthsFronts = keKeyStitchLengthsFront.ToList();
            var stitchLengthsFrontsSelection = new List<KeyValuePair<Key16, NeedleActionIds>>();
            for (int i = 0; i < stitchLengthsFronts.Count; i++)
            {
                if (selectionInformation != null)
                {
                    // The bit array is looked up by RowIndex for each needle.
                    var selectionBitMask = selectionInformation[rowData.RowIndex];
                    var addItem = selectionBitMask[i] && needleActions[i].Front == (NeedleActionId)0x01;
                    if (addItem)
                    {
                        var needleRear = needleActions[i].Rear;
                        addItem = false; // other version: needleRear == NeedleActionId.S || needleRear == NeedleActionId.Q
                    }
                    if (addItem)
                    {
                        stitchLengthsFrontsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsFronts[i], needleActions[i]));
                    }
                    else if (!selectionBitMask[i] || prevPreventSymbolIds.Contains(needleActions[i].Front))
                    {
                        // A deselected or listed needle becomes the (Empty, (0x01, 0x01))
                        // placeholder, which the filter below removes from the pairs but which
                        // still occupies its position.
                        stitchLengthsFrontsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(Key16.Empty, new NeedleActionIds((NeedleActionId)0x01, (NeedleActionId)0x01)));
                    }
                    else
                    {
                        stitchLengthsFrontsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsFronts[i], needleActions[i]));
                    }
                }
                else if (prevPreventSymbolIds.Contains(needleActions[i].Front))
                {
                    stitchLengthsFrontsSelection.Add(new KeyValuePair<Key16, NeedleActionIds> (Key16.Empty, new NeedleActionIds((NeedleActionId)0x01, (NeedleActionId)0x01)));
                }
                else
                {
                    stitchLengthsFrontsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsFronts[i], needleActions[i]));
                }
            }

            // Both projections apply the same filter to the same list in the same order, so the
            // Zip below lines up each needle's SymbolId with that needle's stitch key.
            var symbolIdsFront = stitchLengthsFrontsSelection.Where(x => x.Value.Front != (NeedleActionId)0x01).Select(x => x.Value.SymbolId);
            var stitchLengthsFrontsWhere = stitchLengthsFrontsSelection.Where(x => x.Value.Front != (NeedleActionId)0x01).Select(x => x.Key);

            // Distinct on the anonymous type compares both members, so the same stitch key with
            // two different symbols gives two entries.
            foreach (var needleDataFront in symbolIdsFront.Zip(stitchLengthsFrontsWhere, (symbolId, stitchLengths) => new { symbolId, stitchLengths }).Distinct().ToList())
            {
                // The dictionary key joins the two ToString results, so the entry is found again
                // in later rows only if both values print the same way.
                var key = needleDataFront.symbolId.ToString() + needleDataFront.stitchLengths.ToString();
                #region Selection Hilfsvariablen

                // A position matches only when both the symbol and the stitch key agree. Example:
                // pairs [(S1,K1), (S2,K1), (S1,K1)] give (S1,K1) from 1, to 3, count 2.
                var from = stitchLengthsFrontsSelection.FindIndex(a => a.Value.SymbolId == needleDataFront.symbolId && a.Key.Key == needleDataFront.stitchLengths.Key) + 1;
                var to = stitchLengthsFrontsSelection.FindLastIndex(a => a.Value.SymbolId == needleDataFront.symbolId && a.Key.Key == needleDataFront.stitchLengths.Key) + 1;
                var count = stitchLengthsFrontsSelection.Count(a => a.Value.SymbolId == needleDataFront.symbolId && a.Key.Key == needleDataFront.stitchLengths.Key);

                #endregion

                // Create stitchlengthitem if not exists
                if (!storageStitchLengthWithNeedleActionItems.ContainsKey(key))
                {
                    storageStitchLengthWithNeedleActionItems.Add(key, new StatisticStitchLengthWithNeedleActionItem(needleDataFront.symbolId, needleDataFront.stitchLengths));
                    // A new entry's column range is seeded from this row's measurement.
                    storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo = new RangeInfo(from, to, count);
                }

                // Occurrences
                for (int i = 0; i < stitchLengthsFrontsSelection.Count; i++)
                {
                    if (stitchLengthsFrontsSelection[i].Value.SymbolId == needleDataFront.symbolId)
                    {
                        if (stitchLengthsFrontsSelection[i].Key.Key == needleDataFront.stitchLengths.Key)
                        {
                            // Matching positions from every row are appended, so the list keeps
                            // growing across calls.
                            storageStitchLengthWithNeedleActionItems[key].ColumnOccurrences.Add(i + 1);
                        }
                    }
                }

                // From Row
                if (rowData.RowNumber < storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.From || storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.From == -1)
                {
                    storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.From = rowData.RowNumber;
                }

                // To Row
                if (rowData.RowNumber > storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.To)
                {
                    storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.To = rowData.RowNumber;
                }

                // Counted once per distinct pair per row.
                storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.Count++;

                // From Column
                if (from < storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.From)
                {
                    storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.From = from;
                }

                // To Column
                if (to > storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.To)
                {
                    storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.To = to;
                }

                // Count
                if (storageStitchLengthWithNeedleActionItems[key].ColumnOccurrences.Count > storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.Count)
                {
                    // This Count follows the cumulative occurrence total, not a single-row
                    // maximum.
                    storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.Count = storageStitchLengthWithNeedleActionItems[key].ColumnOccurrences.Count;
                }

                storageStitchLengthWithNeedleActionItems[key].SumCount += count;
                // CountFront holds the front contribution; CountRear is filled by the rear method.
                storageStitchLengthWithNeedleActionItems[key].CountFront += count;


            }
        }


        /// <summary>
        /// Rear counterpart of the pairing method. It reads the rear control and index buffers,
        /// filters on the rear action, and adds to CountRear in the same string-keyed dictionary.
        /// </summary>
        public static void CollectStitchLengthAndNeedleActionsRear(IRowData rowData, Dictionary<string, IStatisticStitchLengthWithNeedleActionItem> storageStitchLengthWithNeedleActionItems, System.Collections.BitArray[]? selectionInformation)
        {
            var stitchLengthsRear = rowData.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
            var keKeyStitchLengthsRear = rowData.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

            // A needle with no rear index inherits the row's rear control key when one exists.
            if (stitchLengthsRear.Key != null) keKeyStitchLengthsRear.Replace(Key16.Empty, stitchLengthsRear.Key.Value);

            var prevPreventSymbolIds = new List<NeedleActionId>() { (NeedleActionId)0x21, (NeedleActionId)0x40, (NeedleActionId)0x43, (NeedleActionId)0x89, (NeedleActionId)0x22, (NeedleActionId)0x41, (NeedleActionId)0x44, (NeedleActionId)0x42, (NeedleActionId)0x83, (NeedleActionId)0x86, (NeedleActionId)0x87, (NeedleActionId)0x46, (NeedleActionId)0x45, (NeedleActionId)0x01 };

            var needleActionFronts = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).ToList();
            var needleActionRears = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            // Needle action pairs are indexed in step with the rear stitch-length list.
            var needleActions = needleActionFronts.Zip(needleActionRears, (front, rear) => new { front, rear }).Select(needleAction => new NeedleActionIds(needleAction.front, needleAction.rear)).ToList();

            var stitchLengthsRears = keKeyStitchLengthsRear.ToList();
            var stitchLengthsRearsSelection = new List<KeyValuePair<Key16, NeedleActionIds>>();
            for (int i = 0; i < stitchLengthsRears.Count; i++)
            {
                if (selectionInformation != null)
                {
                    // The bit array is looked up by RowIndex for each needle.
                    var selectionBitMask = selectionInformation[rowData.RowIndex];
                    var addItem = selectionBitMask[i] && needleActions[i].Rear == (NeedleActionId)0x01;
                    if (addItem)
                    {
                        var needleFront = needleActions[i].Front;
                        addItem = false; // other version: needleFront == NeedleActionId.S || needleFront == NeedleActionId.Q
                    }
                    if (addItem)
                    {
                        stitchLengthsRearsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsRears[i], needleActions[i]));
                    }
                    else if (!selectionBitMask[i] || prevPreventSymbolIds.Contains(needleActions[i].Rear))
                    {
                        // The placeholder keeps positions aligned, and the rear filter below
                        // removes it from the pairs.
                        stitchLengthsRearsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(Key16.Empty, new NeedleActionIds((NeedleActionId)0x01, (NeedleActionId)0x01)));
                    }
                    else
                    {
                        stitchLengthsRearsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsRears[i], needleActions[i]));
                    }
                }
                else if (prevPreventSymbolIds.Contains(needleActions[i].Rear))
                {
                    stitchLengthsRearsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(Key16.Empty, new NeedleActionIds((NeedleActionId)0x01, (NeedleActionId)0x01)));
                }
                else
                {
                    stitchLengthsRearsSelection.Add(new KeyValuePair<Key16, NeedleActionIds>(stitchLengthsRears[i], needleActions[i]));
                }
            }

            
            // Both lazy projections share one filter and one order, so zipping them keeps each
            // needle's symbol and stitch key together.
            var symbolIdsRear = stitchLengthsRearsSelection.Where(x => x.Value.Rear != (NeedleActionId)0x01).Select(x => x.Value.SymbolId);
            var stitchLengthsRearsWhere = stitchLengthsRearsSelection.Where(x => x.Value.Rear != (NeedleActionId)0x01).Select(x => x.Key);

            foreach (var needleDataRear in symbolIdsRear.Zip(stitchLengthsRearsWhere, (symbolId, stitchLengths) => new { symbolId, stitchLengths }).Distinct().ToList())
            {
                // This uses the same string key form as the front method, so a front pair and a
                // rear pair that print the same way share one entry.
                var key = needleDataRear.symbolId.ToString() + needleDataRear.stitchLengths.ToString();
                #region Selection Hilfsvariablen

                // Both symbol and stitch key must match for a position to count; the +1 makes the
                // result a 1-based needle number.
                var from = stitchLengthsRearsSelection.FindIndex(a => a.Value.SymbolId == needleDataRear.symbolId && a.Key.Key == needleDataRear.stitchLengths.Key) + 1;
                var to = stitchLengthsRearsSelection.FindLastIndex(a => a.Value.SymbolId == needleDataRear.symbolId && a.Key.Key == needleDataRear.stitchLengths.Key) + 1;
                var count = stitchLengthsRearsSelection.Count(a => a.Value.SymbolId == needleDataRear.symbolId && a.Key.Key == needleDataRear.stitchLengths.Key);

                #endregion

                // Create stitchlengthitem if not exists
                if (!storageStitchLengthWithNeedleActionItems.ContainsKey(key))
                {
                    storageStitchLengthWithNeedleActionItems.Add(key, new StatisticStitchLengthWithNeedleActionItem(needleDataRear.symbolId, needleDataRear.stitchLengths));
                    storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo = new RangeInfo(from, to, count);
                }

                // Occurrences
                for (int i = 0; i < stitchLengthsRearsSelection.Count; i++)
                {
                    if (stitchLengthsRearsSelection[i].Value.SymbolId == needleDataRear.symbolId)
                    {
                        if (stitchLengthsRearsSelection[i].Key.Key == needleDataRear.stitchLengths.Key)
                        {
                            // Positions accumulate across rows in the shared ColumnOccurrences
                            // list.
                            storageStitchLengthWithNeedleActionItems[key].ColumnOccurrences.Add(i + 1);
                        }
                    }
                }

                // From Row
                if (rowData.RowNumber < storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.From || storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.From == -1)
                {
                    storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.From = rowData.RowNumber;
                }

                // To Row
                if (rowData.RowNumber > storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.To)
                {
                    storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.To = rowData.RowNumber;
                }

                storageStitchLengthWithNeedleActionItems[key].RowRangeInfo.Count++;

                // From Column
                if (from < storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.From)
                {
                    storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.From = from;
                }

                // To Column
                if (to > storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.To)
                {
                    storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.To = to;
                }

                // Count
                if (storageStitchLengthWithNeedleActionItems[key].ColumnOccurrences.Count > storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.Count)
                {
                    // This Count follows the total number of occurrences recorded so far.
                    storageStitchLengthWithNeedleActionItems[key].ColumnRangeInfo.Count = storageStitchLengthWithNeedleActionItems[key].ColumnOccurrences.Count;
                }

                storageStitchLengthWithNeedleActionItems[key].SumCount += count;
                storageStitchLengthWithNeedleActionItems[key].CountRear += count;
            }
        }

        /// <summary>
        /// Counts rows per presser foot W type. Missing entries are always created, so every row
        /// lands under some key. The system side is stored only when an entry is first created.
        /// </summary>
        public static void CollectPresserFootWData(IRowData rowData, Dictionary<int, IStatisticPresserFootData> wDataItems)
        {
            var presserFootWData = rowData.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).GetWriteable();

            var systemSide = presserFootWData.SystemSide;
            // When the row has no foot type, Undefined (0) is written into the writable copy,
            // so every row yields a key.
            if (!presserFootWData.PresserFootType.HasValue) //only for test database
            {
                presserFootWData.SetPresserFootType(PresserFootTypeKind.Undefined);
            }
            // The key is the integer value of the foot type, so each foot type gets its own entry
            // whatever the system side.
            int key = (int)presserFootWData.PresserFootType!.Value;

            if (!wDataItems.ContainsKey(key))
            {
                // Later rows with the same type but a different system side reuse this entry and
                // do not change its side.
                wDataItems.Add(key, new StatisticPresserFootWDataItem(presserFootWData.PresserFootType.Value, systemSide));
            }

            // From Row
            if (wDataItems[key].RowRangeInfo.From == -1)
            {
                wDataItems[key].RowRangeInfo.From = rowData.RowNumber;
            }

            // One row adds one to both RowRangeInfo.Count and SumCount.
            wDataItems[key].RowRangeInfo.Count++;
            wDataItems[key].SumCount++;

            // To Row
            wDataItems[key].RowRangeInfo.To = rowData.RowNumber;
        }

        /// <summary>
        /// Counts rows per presser foot E type from the row's E control entry into its own
        /// dictionary.
        /// </summary>
        public static void CollectPresserFootEData(IRowData rowData, Dictionary<int, IStatisticPresserFootData> eDataItems)
        {
            var presserFootEData = rowData.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).GetWriteable();

            var systemSide = presserFootEData.SystemSide;
            if (!presserFootEData.PresserFootType.HasValue) //only for test database
            {
                presserFootEData.SetPresserFootType(PresserFootTypeKind.Undefined);
            }
            // The E data follows the same rules as W: it defaults to Undefined, is keyed
            // by foot type, and keeps the system side from the first row.
            int key = (int)presserFootEData.PresserFootType!.Value;

            if (!eDataItems.ContainsKey(key))
            {
                eDataItems.Add(key, new StatisticPresserFootEDataItem(presserFootEData.PresserFootType.Value, systemSide));
            }

            // From Row
            if (eDataItems[key].RowRangeInfo.From == -1)
            {
                eDataItems[key].RowRangeInfo.From = rowData.RowNumber;
            }

            eDataItems[key].RowRangeInfo.Count++;
            eDataItems[key].SumCount++;

            // To Row
            eDataItems[key].RowRangeInfo.To = rowData.RowNumber;
        }

        /// <summary>
        /// Counts rows per presser foot correction key. Unlike the take-down and carriage speed
        /// methods, an unknown key gets a new entry here with TableKind.PresserFootCorrection. Rows
        /// without a key are skipped.
        /// </summary>
        public static void CollectPresserFootCorrections(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> presserFootCorrectionItems)
        {
            var presserFootCorrection = rowData.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);

            if (presserFootCorrection.Key.HasValue)
            {
                if (!presserFootCorrectionItems.ContainsKey(presserFootCorrection.Key.Value))
                {
                    // The new entry records its table kind so that mixed tables can be told apart
                    // later.
                    presserFootCorrectionItems.Add(presserFootCorrection.Key.Value, new StatisticTableBaseItem(presserFootCorrection.Key.Value, TableKind.PresserFootCorrection));
                }

                // From Row
                if (presserFootCorrectionItems[presserFootCorrection.Key.Value].RowRangeInfo.From == -1)
                {
                    presserFootCorrectionItems[presserFootCorrection.Key.Value].RowRangeInfo.From = rowData.RowNumber;
                }

                // One row adds one to both RowRangeInfo.Count and SumCount; To then moves to this
                // row.
                presserFootCorrectionItems[presserFootCorrection.Key.Value].RowRangeInfo.Count++;
                presserFootCorrectionItems[presserFootCorrection.Key.Value].SumCount++;

                // To Row
                presserFootCorrectionItems[presserFootCorrection.Key.Value].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        /// <summary>
        /// Counts rows per combination of rear racking type and rear racking value. Rows without a
        /// value are skipped, and a missing type is first set to Half on the writable entry.
        /// </summary>
        public static void CollectRackingValues(IRowData rowData, Dictionary<int, IStatisticRackingValueItem> rackingValueItems)
        {
            var rackingRearType = rowData.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
            // The value is read directly from the row; only the type entry is taken as writable,
            // because only the type may be set below.
            var rackingRearValue = rowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);

            if (!rackingRearType.RackingType.HasValue)//only for test database
            {
                rackingRearType.SetRackingType(RackingTypeKind.Half);
            }

            if (rackingRearValue.Value.HasValue)
            {
                // The key is built by writing the value in decimal and appending the type's
                // integer, then parsing the result. Both branches do this in the same way.
                // Example: value 4 with a type whose integer is 1 gives "41", so the key is 41;
                // value -4 gives "-41", so the key is -41.
                int key = 0;
                if (rackingRearValue.Value.Value >= 0)
                {
                    key = ((int)rackingRearType.RackingType!.Value) >> rackingRearValue.Value.Value;
                    var test = ((int)rackingRearType.RackingType.Value);
                    var test2 = test.ToString();
                    key = Convert.ToInt32(rackingRearValue.Value.Value.ToString() + test2);
                }
                else
                {
                    key = ((int)rackingRearType.RackingType!.Value) >> rackingRearValue.Value.Value;
                    var test = ((int)rackingRearType.RackingType.Value);
                    var test2 = test.ToString();
                    key = Convert.ToInt32(rackingRearValue.Value.Value.ToString() + test2);
                }

                // The integer key decides whether an entry exists; the item itself stores the type
                // and value separately.
                if (!rackingValueItems.ContainsKey(key))
                {
                    rackingValueItems.Add(key, new StatisticRackingValueItem(rackingRearType.RackingType.Value, rackingRearValue.Value.Value));
                }

                // From Row
                if (rackingValueItems[key].RowRangeInfo.From == -1)
                {
                    rackingValueItems[key].RowRangeInfo.From = rowData.RowNumber;
                }

                // Each row adds one to both counters; From is set once and To follows the latest
                // row.
                rackingValueItems[key].RowRangeInfo.Count++;
                rackingValueItems[key].SumCount++;

                // To Row
                rackingValueItems[key].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        /// <summary>
        /// Counts rows per Ydi key. Unknown keys are added with TableKind.Ydi, and rows without a
        /// key are skipped.
        /// </summary>
        public static void CollectYarnCarrierStaggering(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> yarnCarrierStaggeringItems)
        {
            var yarnCarrierStaggering = rowData.GetOrDefault<IControlDataYdi>(ControlDataKind.Ydi);

            if (yarnCarrierStaggering.Key.HasValue)
            {
                if (!yarnCarrierStaggeringItems.ContainsKey(yarnCarrierStaggering.Key.Value))
                {
                    yarnCarrierStaggeringItems.Add(yarnCarrierStaggering.Key.Value, new StatisticTableBaseItem(yarnCarrierStaggering.Key.Value, TableKind.Ydi));
                }

                // From Row
                if (yarnCarrierStaggeringItems[yarnCarrierStaggering.Key.Value].RowRangeInfo.From == -1)
                {
                    yarnCarrierStaggeringItems[yarnCarrierStaggering.Key.Value].RowRangeInfo.From = rowData.RowNumber;
                }

                // One row adds one to both counters; To is overwritten with this row.
                yarnCarrierStaggeringItems[yarnCarrierStaggering.Key.Value].RowRangeInfo.Count++;
                yarnCarrierStaggeringItems[yarnCarrierStaggering.Key.Value].SumCount++;

                // To Row
                yarnCarrierStaggeringItems[yarnCarrierStaggering.Key.Value].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        /// <summary>
        /// Counts rows per Yci key in the dictionary passed in, registering new keys with
        /// TableKind.Yci. Rows without a key are skipped.
        /// </summary>
        public static void CollectYarnCarrierCorrection(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> yarnCarrierStaggeringItems)
        {
            var yarnCarrierSlot = rowData.GetOrDefault<IControlDataYci>(ControlDataKind.Yci);

            if (yarnCarrierSlot.Key.HasValue)
            {
                if (!yarnCarrierStaggeringItems.ContainsKey(yarnCarrierSlot.Key.Value))
                {
                    yarnCarrierStaggeringItems.Add(yarnCarrierSlot.Key.Value, new StatisticTableBaseItem(yarnCarrierSlot.Key.Value, TableKind.Yci));
                }

                // From Row
                if (yarnCarrierStaggeringItems[yarnCarrierSlot.Key.Value].RowRangeInfo.From == -1)
                {
                    yarnCarrierStaggeringItems[yarnCarrierSlot.Key.Value].RowRangeInfo.From = rowData.RowNumber;
                }

                // One row adds one to both counters; To is overwritten with this row.
                yarnCarrierStaggeringItems[yarnCarrierSlot.Key.Value].RowRangeInfo.Count++;
                yarnCarrierStaggeringItems[yarnCarrierSlot.Key.Value].SumCount++;

                // To Row
                yarnCarrierStaggeringItems[yarnCarrierSlot.Key.Value].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        /// <summary>
        /// Counts Ypi keys and Ypi instructions into one dictionary. The two checks are
        /// independent, so a row carrying both updates two entries and adds to both.
        /// </summary>
        public static void CollectPlatingOffset(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> platingOffsetItems)
        {
            var yarnCarrierPlatingOffset = rowData.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);

            if (yarnCarrierPlatingOffset.Key.HasValue)
            {
                if (!platingOffsetItems.ContainsKey(yarnCarrierPlatingOffset.Key.Value))
                {
                    // An unknown key is registered with TableKind.Ypi.
                    platingOffsetItems.Add(yarnCarrierPlatingOffset.Key.Value, new StatisticTableBaseItem(yarnCarrierPlatingOffset.Key.Value, TableKind.Ypi));
                }

                // From Row
                if (platingOffsetItems[yarnCarrierPlatingOffset.Key.Value].RowRangeInfo.From == -1)
                {
                    platingOffsetItems[yarnCarrierPlatingOffset.Key.Value].RowRangeInfo.From = rowData.RowNumber;
                }

                platingOffsetItems[yarnCarrierPlatingOffset.Key.Value].RowRangeInfo.Count++;
                platingOffsetItems[yarnCarrierPlatingOffset.Key.Value].SumCount++;

                // To Row
                platingOffsetItems[yarnCarrierPlatingOffset.Key.Value].RowRangeInfo.To = rowData.RowNumber;
            }
            // The instruction is turned into a 16-bit value and stored as a Key16 in the same
            // dictionary as the regular keys. An instruction whose number equals a key's number
            // therefore shares that key's entry.
            if (yarnCarrierPlatingOffset.YpiInstruction.HasValue)
            {
                Key16 key;
                // Convert.ToUInt16 throws an OverflowException for a number outside 0 to 65535.
                key.Key = Convert.ToUInt16(yarnCarrierPlatingOffset.YpiInstruction.Value);
                if (!platingOffsetItems.ContainsKey(key))
                {
                    platingOffsetItems.Add(key, new StatisticTableBaseItem(key, TableKind.Ypi));
                }

                // From Row
                if (platingOffsetItems[key].RowRangeInfo.From == -1)
                {
                    platingOffsetItems[key].RowRangeInfo.From = rowData.RowNumber;
                }

                platingOffsetItems[key].RowRangeInfo.Count++;
                platingOffsetItems[key].SumCount++;

                // To Row
                platingOffsetItems[key].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        /// <summary>
        /// Counts one row update per yarn carrier entry of the row, keyed by the carrier's color
        /// key. If two carriers in the same row share a color key, that entry's row count and
        /// SumCount go up twice for that row.
        /// </summary>
        public static void CollectYarnCarriers(IRowData rowData, Dictionary<Key16, IStatisticYarnCarrierItem> yarnCarrierItems)
        {
            var yarnCarriers = rowData.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
            foreach (var yarnCarrier in yarnCarriers)
            {
                var yarnCarrierKey = yarnCarrier.YcColorKey;

                if (!yarnCarrierItems.ContainsKey(yarnCarrierKey))
                {
                    // Unknown color keys get a new entry.
                    yarnCarrierItems.Add(yarnCarrierKey, new StatisticYarnCarrierItem(yarnCarrierKey));
                }

                // From Row
                if (yarnCarrierItems[yarnCarrierKey].RowRangeInfo.From == -1)
                {
                    yarnCarrierItems[yarnCarrierKey].RowRangeInfo.From = rowData.RowNumber;
                }

                // One carrier entry adds one to both counters; To is overwritten with this row.
                yarnCarrierItems[yarnCarrierKey].RowRangeInfo.Count++;
                yarnCarrierItems[yarnCarrierKey].SumCount++;

                // To Row
                yarnCarrierItems[yarnCarrierKey].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        /// <summary>
        /// A row can carry several cycle keys. Each one goes through SetRowRangeInfo, so only keys
        /// already in the dictionary are counted.
        /// </summary>
        public static void CollectCycleCounters(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> cycleCounterItems)
        {
            var cycleCounter = rowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);


            foreach (var cycleCounterKey in cycleCounter.Keys)
            {
                SetRowRangeInfo(rowData, cycleCounterItems, cycleCounterKey);
            }
        }

        /// <summary>
        /// Counts rows per color arrangement key and, separately, how many of those rows start an
        /// arrangement. Unknown keys get a new entry, and rows without a key are skipped.
        /// </summary>
        public static void CollectColorArrangements(IRowData rowData, Dictionary<Key16, IStatisticColorArrangementItem> colorArrangementItems)
        {
            var colorArrangement = rowData.GetOrDefault<IControlDataCA>(ControlDataKind.CA);

            if (colorArrangement.Key.HasValue)
            {
                if (!colorArrangementItems.ContainsKey(colorArrangement.Key.Value))
                {
                    colorArrangementItems.Add(colorArrangement.Key.Value, new StatisticColorArrangementItem(colorArrangement.Key.Value));
                }

                // ColorArrangementCount goes up only on start rows, so it counts arrangement runs,
                // while RowRangeInfo.Count counts every row that belongs to one. Example: a run
                // spanning rows 10 to 14 adds 1 here and 5 there.
                if (colorArrangement.IsStart)
                {
                    colorArrangementItems[colorArrangement.Key.Value].ColorArrangementCount++;
                }

                // From Row
                if (colorArrangementItems[colorArrangement.Key.Value].RowRangeInfo.From == -1)
                {
                    colorArrangementItems[colorArrangement.Key.Value].RowRangeInfo.From = rowData.RowNumber;
                }

                // Every row of the arrangement adds one to both counters.
                colorArrangementItems[colorArrangement.Key.Value].RowRangeInfo.Count++;
                colorArrangementItems[colorArrangement.Key.Value].SumCount++;

                // To Row
                colorArrangementItems[colorArrangement.Key.Value].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        /// <summary>
        /// Counts rows per module arrangement key, adding unknown keys and skipping rows without
        /// one.
        /// </summary>
        public static void CollectModuleArrangements(IRowData rowData, Dictionary<Key16, IStatisticModuleArrangementItem> moduleArrangementItems)
        {
            var moduleArrangement = rowData.GetOrDefault<IControlDataMa>(ControlDataKind.MA);

            if (moduleArrangement.Key.HasValue)
            {
                if (!moduleArrangementItems.ContainsKey(moduleArrangement.Key.Value))
                {
                    moduleArrangementItems.Add(moduleArrangement.Key.Value, new StatisticModuleArrangementItem(moduleArrangement.Key.Value));
                }

                // From Row
                if (moduleArrangementItems[moduleArrangement.Key.Value].RowRangeInfo.From == -1)
                {
                    moduleArrangementItems[moduleArrangement.Key.Value].RowRangeInfo.From = rowData.RowNumber;
                }

                // Every row with this key adds one to both counters; To follows the latest row.
                moduleArrangementItems[moduleArrangement.Key.Value].RowRangeInfo.Count++;
                moduleArrangementItems[moduleArrangement.Key.Value].SumCount++;

                // To Row
                moduleArrangementItems[moduleArrangement.Key.Value].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        /// <summary>
        /// Counts how many complete modules of each stored KE key appear in rows minRow to maxRow.
        /// A module counts when a needle carries the key with offsets (0, 0) and every cell below
        /// it, up to the module's height and across its width, has the same key and offsets equal
        /// to its distance from that start. Each cell that a check visits is marked, so it cannot
        /// start another module.
        /// </summary>
        public static void CountCompleteKnittingElements(int minRow, int maxRow, Dictionary<KeKey16, IStatisticKnittingElementItem> storageKnittingElements, IStateDataBase stateDataBase, System.Collections.BitArray[]? selectionInformation = null)
        {
            // resolve KeyKeys into Regionized Module Data
            var storageModuleTemplates = new Dictionary<KeKey16, IRegionizedModuleData>();
            // Each KE key already in storageKnittingElements is resolved once to its module
            // template. A non-zero key read from the rows that is missing from storage makes the
            // dictionary lookup below throw KeyNotFoundException.
            foreach (var keKey in storageKnittingElements.Keys)
            {
                storageModuleTemplates[keKey] = stateDataBase.PatternProject.ModuleCollection.GetRegionizedModule(keKey);
            }

            // Make a check on every position if the module can be placed
            var visitedModulePositions = new System.Collections.BitArray[maxRow - minRow + 1];

            // There is one bit array per row in the span, each as long as the needle count; true
            // marks a cell already claimed by a module check.
            for (int i = 0; i < visitedModulePositions.Length; i++)
            {
                visitedModulePositions[i] = new System.Collections.BitArray(stateDataBase.NrOfNeedles, false);
            }

            // Start rows run up to maxRow - 1. The visited array still has a slot for maxRow, so
            // cells there can be marked when a module started above reaches down into that row.
            for (int row = minRow; row < maxRow; row++)
            {
                // Rows whose symbol buffer is the default carry no pattern and are skipped as
                // start rows.
                if (stateDataBase.Rows[row].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).IsDefault)
                {
                    continue; // skip empty lines
                }

                // With a selection, only selected needles of this row may start a module.
                System.Collections.BitArray? rowSelection = null;
                if (selectionInformation != null)
                {
                    rowSelection = selectionInformation[row];
                }

                // These three buffers run in parallel per needle: the KE key, and the needle's x
                // and y offsets within its module.
                stateDataBase.Rows[row].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] kkes);
                stateDataBase.Rows[row].GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out ushort[] keoxs);
                stateDataBase.Rows[row].GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out ushort[] keoys);

                for (int needle = 0; needle < stateDataBase.NrOfNeedles; needle++)
                {
                    // A cell already claimed by an earlier module check is never used as a new
                    // starting point.
                    if (!visitedModulePositions[row - minRow][needle]) // if not already occupied by any module
                    {
                        if (rowSelection == null || rowSelection[needle])
                        {
                            KeKey16 keKey = kkes[needle];
                            // Needles whose key is 0 carry no KE and are skipped.
                            if (keKey.Key != 0)
                            {
                                // The type pattern also skips keys whose template did not resolve
                                // to an IRegionizedModuleData.
                                if (storageModuleTemplates[keKey] is IRegionizedModuleData regionizedModule)
                                {
                                    // Width and height come from the template's own state data, in
                                    // needles and design rows.
                                    var moduleKeyWidth = regionizedModule.StateData.NrOfNeedles;
                                    var moduleKeyHeight = regionizedModule.StateData.NrOfDesignRows;

                                    if (visitedModulePositions.Length < moduleKeyHeight)
                                    {
                                        break; // module is too high
                                    }

                                    bool allFound = true;

                                    // kex and key are this needle's x and y offsets inside its
                                    // module. Only a needle at offset (0, 0) begins a completeness
                                    // check.
                                    ushort kex = keoxs[needle];
                                    ushort key = keoys[needle];

                                    // Mark first pixel
                                    visitedModulePositions[row - minRow][needle] = true;

                                    if (key == 0 && kex == 0) // the origin is always in the start pixel, check the rest
                                    {
                                        // The check walks the rows below the start cell, from yy =
                                        // 1 to height - 1, and in each row the needles from xx = 0
                                        // to width - 1. Example: a module 2 wide and 2 high
                                        // starting at row 10, needle 5 needs row 11 to hold the
                                        // same key at needle 5 with offsets (0, 1) and at needle 6
                                        // with offsets (1, 1).
                                        for (int yy = 1; yy < moduleKeyHeight; yy++)
                                        {
                                            var rrow = row + yy; // not aware about row wrap-around
                                            // The bound check uses both the full row count of the
                                            // state data and maxRow, so a module that extends
                                            // below maxRow is not counted as complete.
                                            if (rrow >= stateDataBase.NrOfRows || rrow > maxRow)
                                            {
                                                // A module that runs past the last row of the state
                                                // data or past maxRow is not counted.
                                                allFound = false;
                                                break; // not enough rows
                                            }

                                            System.Collections.BitArray? innerRowSelection = null;
                                            if (selectionInformation != null)
                                            {
                                                // The selection of each row below is checked per
                                                // needle, so a module that is only partly selected
                                                // is rejected.
                                                innerRowSelection = selectionInformation[rrow];
                                            }

                                            // Rows below the start are read with GetRowByIndex at
                                            // row + yy, the same index used for the bounds and
                                            // visited checks.
                                            var rowData = stateDataBase.GetRowByIndex(row + yy);
                                            rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] kkes2);
                                            rowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out ushort[] keoxs2);
                                            rowData.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out ushort[] keoys2);

                                            // Any failure in a row, whether too few needles, a
                                            // deselected cell or a key or offset that does not
                                            // match, stops the whole module check.
                                            for (int xx = 0; xx < moduleKeyWidth; xx++)
                                            {
                                                var nneedle = needle + xx;
                                                if (nneedle >= stateDataBase.NrOfNeedles)
                                                {
                                                    // A module cut off by the right edge of the needle
                                                    // bed is not counted.
                                                    allFound = false;
                                                    break; // not enough needles
                                                }

                                                if (innerRowSelection != null && !innerRowSelection[nneedle])
                                                {
                                                    // A module is counted only if all of its checked
                                                    // cells are selected.
                                                    allFound = false; // one needle is deselected within current module
                                                    break;
                                                }

                                                // mark position
                                                visitedModulePositions[rrow - minRow][nneedle] = true;

                                                // test if pattern matches
                                                if (kkes2[nneedle].Key != keKey.Key || keoys2[nneedle] != yy || keoxs2[nneedle] != xx)
                                                {
                                                    allFound = false; // wrong key found
                                                    break;
                                                }
                                            }
                                            if (!allFound)
                                            {
                                                break; // wrong key found or end of knitting
                                            }
                                        }

                                        // Only a module whose checked cells all matched adds one
                                        // to its key's CountModules. Cells marked during a failed
                                        // check stay marked.
                                        if (allFound)
                                        {
                                            // well found, add to dictionary
                                            storageKnittingElements[keKey].CountModules += 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts rows per Fournisseur key. Only keys already registered are updated, and a row
        /// without a key or with an unknown key changes nothing.
        /// </summary>
        public static void CollectFournisseurs(IRowData rowData, Dictionary<Key16, IStatisticTableBaseItem> fournisseursItems)
        {
            var fournisseur = rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);


            if (fournisseur.Key.HasValue)
            {
                var key = fournisseur.Key.Value;

                if (!fournisseursItems.ContainsKey(key))
                {
                    return;
                }

                // From Row
                if (fournisseursItems[fournisseur.Key.Value].RowRangeInfo.From == -1)
                {
                    fournisseursItems[fournisseur.Key.Value].RowRangeInfo.From = rowData.RowNumber;
                }

                // One row adds one to both counters; From is set once and To follows the latest
                // row.
                fournisseursItems[fournisseur.Key.Value].RowRangeInfo.Count++;
                fournisseursItems[fournisseur.Key.Value].SumCount++;

                // To Row
                fournisseursItems[fournisseur.Key.Value].RowRangeInfo.To = rowData.RowNumber;
            }
        }

        #endregion
    }   
}
