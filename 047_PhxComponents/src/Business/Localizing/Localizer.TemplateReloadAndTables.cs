/*
 * Brings table entries that pattern data refers to into a target table or project. Entries are
 * either reloaded from templates or copied from a source table. Per-kind dictionaries of the
 * partial class record which target key each source key ended up under.
 * ReloadMissingItemsFromTemplates walks every row of a state and asks the template manager to load
 * each referenced entry the target project lacks. The three Localize methods share one approach: a
 * zero key passes through untouched, and a recorded mapping or an equal or compatible target item
 * is reused where possible. Otherwise the item is added under its own key, or under a fresh one if
 * that key is already taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Phx.Components.Business.Localizing
{
    internal partial class Localizer : ILocalizer
    {
        /// <summary>
        /// Checks each row's control-data and needle-data references against the matching table of
        /// targetProject and loads every missing, nonzero key through the template manager; isKw is
        /// passed through unchanged to every load call.
        /// </summary>
        private void ReloadMissingItemsFromTemplates(Phx.Components.Data.PatternData.State.IStateDataBase state, Phx.Components.Data.PatternData.PatternProject.IPatternProjectData targetProject, bool isKw)
        {
            // The manager is resolved once, and collection starts as null and is passed by ref to
            // every load call, so whatever the manager stores in it is carried over to later calls
            // in this run.
            Phx.Components.Data.ITemplateManager instance = DependencyInjectionFactory.GetInstance<Phx.Components.Data.ITemplateManager>();
            Phx.Components.Data.PatternData.Pattern.IPatternCollection collection = null;
            foreach (Phx.Components.Data.PatternData.State.IRowData rowData in state.Rows)
            {
                Phx.Components.Data.Key16 key;
                // Each block below repeats one pattern: read the row's key for one kind, fall back
                // to Key16.Empty when it is null, skip keys whose Key is 0, skip keys the target
                // table already holds, and load the rest.
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataCarriageSpeed>(Phx.Components.Data.PatternData.State.ControlDataKind.CarriageSpeed).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableCarriageSpeed.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.CarriageSpeed, key, isKw);
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataRackingCorrection>(Phx.Components.Data.PatternData.State.ControlDataKind.RackingCorrection).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableRackingCorrection.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.RackingCorrection, key, isKw);
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataPresserFootCorrection>(Phx.Components.Data.PatternData.State.ControlDataKind.PresserFootCorrection).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TablePresserFootCorrection.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.PresserFootCorrection, key, isKw);
                    }
                }
                // Front and rear reclaiming share TableReclaiming and TableKind.Reclaiming, so a
                // key used on both sides is checked twice against the same table.
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataReclaimingFront>(Phx.Components.Data.PatternData.State.ControlDataKind.ReclaimingFront).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableReclaiming.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.Reclaiming, key, isKw);
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataReclaimingRear>(Phx.Components.Data.PatternData.State.ControlDataKind.ReclaimingRear).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableReclaiming.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.Reclaiming, key, isKw);
                    }
                }
                // Both stitch length sides here, and the needle stitch length indices further
                // down, all resolve against TableStitchLength with TableKind.StitchLength.
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataStitchLengthFront>(Phx.Components.Data.PatternData.State.ControlDataKind.StitchLengthFront).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableStitchLength.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.StitchLength, key, isKw);
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataStitchLengthRear>(Phx.Components.Data.PatternData.State.ControlDataKind.StitchLengthRear).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableStitchLength.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.StitchLength, key, isKw);
                    }
                }
                // The second stitch length values use their own table, TableStitchLengthSecond,
                // separate from TableStitchLength.
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataStitchLengthSecondFront>(Phx.Components.Data.PatternData.State.ControlDataKind.StitchLengthSecondFront).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableStitchLengthSecond.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.StitchLengthSecond, key, isKw);
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataStitchLengthSecondRear>(Phx.Components.Data.PatternData.State.ControlDataKind.StitchLengthSecondRear).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableStitchLengthSecond.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.StitchLengthSecond, key, isKw);
                    }
                }
                // Cycles carries several keys per row rather than one, so each is checked on its
                // own; there is no null fallback here as for the single-key kinds.
                var keys = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataCycles>(Phx.Components.Data.PatternData.State.ControlDataKind.Cycles).Keys;
                foreach (Phx.Components.Data.Key16 key2 in keys)
                {
                    if (key2.Key != 0)
                    {
                        if (!targetProject.TableCycle.ContainsKey(key2))
                        {
                            instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.Cycle, key2, isKw);
                        }
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataTakeDownAuxiliary>(Phx.Components.Data.PatternData.State.ControlDataKind.TakeDownAuxiliary).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableTakeDownAuxiliary.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.TakeDownAuxiliary, key, isKw);
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataTakeDownMain>(Phx.Components.Data.PatternData.State.ControlDataKind.TakeDownMain).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableTakeDownMain.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.TakeDownMain, key, isKw);
                    }
                }
                // The same keys variable is reused for the SintralPrint keys, which are handled
                // like the Cycles keys.
                keys = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataSintralPrint>(Phx.Components.Data.PatternData.State.ControlDataKind.SintralPrint).Keys;
                foreach (Phx.Components.Data.Key16 key3 in keys)
                {
                    if (key3.Key != 0)
                    {
                        if (!targetProject.TableSintralPrint.ContainsKey(key3))
                        {
                            instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.SintralPrint, key3, isKw);
                        }
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataSintralFunction>(Phx.Components.Data.PatternData.State.ControlDataKind.SintralFunction).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableRowSintralFunctionCall.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.RowSintralFunctionCall, key, isKw);
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataYci>(Phx.Components.Data.PatternData.State.ControlDataKind.Yci).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableYci.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.Yci, key, isKw);
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataYdi>(Phx.Components.Data.PatternData.State.ControlDataKind.Ydi).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableYdi.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.Ydi, key, isKw);
                    }
                }
                key = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataYpi>(Phx.Components.Data.PatternData.State.ControlDataKind.Ypi).Key ?? Phx.Components.Data.Key16.Empty;
                if (key.Key != 0)
                {
                    if (!targetProject.TableYpi.ContainsKey(key))
                    {
                        instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.Ypi, key, isKw);
                    }
                }
                // Needle data is only read when the row holds a non-default value for that kind;
                // its Occurrences are copied to an array before the loop runs over them.
                if (!rowData.IsDefault(Phx.Components.Data.PatternData.State.NeedleDataKind.StitchLengthIndexFront))
                {
                    keys = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataStitchLengthIndexFront>(Phx.Components.Data.PatternData.State.NeedleDataKind.StitchLengthIndexFront).Occurrences.ToArray();
                    foreach (Phx.Components.Data.Key16 key4 in keys)
                    {
                        if (key4.Key != 0)
                        {
                            if (!targetProject.TableStitchLength.ContainsKey(key4))
                            {
                                instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.StitchLength, key4, isKw);
                            }
                        }
                    }
                }
                if (!rowData.IsDefault(Phx.Components.Data.PatternData.State.NeedleDataKind.StitchLengthIndexRear))
                {
                    keys = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataStitchLengthIndexRear>(Phx.Components.Data.PatternData.State.NeedleDataKind.StitchLengthIndexRear).Occurrences.ToArray();
                    foreach (Phx.Components.Data.Key16 key5 in keys)
                    {
                        if (key5.Key != 0)
                        {
                            if (!targetProject.TableStitchLength.ContainsKey(key5))
                            {
                                instance.SearchAndLoadMissingTableItem(targetProject, ref collection, Phx.Components.Data.PatternData.Tables.TableKind.StitchLength, key5, isKw);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies one row range mark entry from the source table into the target table and returns
        /// the key it has there, recording source-to-target keys in _mappingRowRangeMarkKey. When
        /// source and target are the same table nothing is copied, and the result is the key itself
        /// if present or Key16.Empty if not.
        /// </summary>
        public Phx.Components.Data.Key16 LocalizeRowRangeMarkTableItem(Phx.Components.Data.PatternData.Tables.ITableRefRowRangeMark sourceTableRowRangeMark, Phx.Components.Data.PatternData.Tables.ITableRefRowRangeMark targetTableRowRangeMark, Phx.Components.Data.Key16 key)
        {
            if (key.Key == 0)
            {
                return key;
            }
            if (sourceTableRowRangeMark == targetTableRowRangeMark)
            {
                if (!targetTableRowRangeMark.ContainsKey(key))
                {
                    return Phx.Components.Data.Key16.Empty;
                }
                return key;
            }
            // A key missing from the source still yields an item through CreateItem(key); the
            // clone becomes the candidate for the target, so the source item is never added or
            // changed.
            Phx.Components.Data.PatternData.Tables.ITableItemRefRowRangeMark sourceTableItemRowRangeMark = sourceTableRowRangeMark.ContainsKey(key) ? sourceTableRowRangeMark[key] : sourceTableRowRangeMark.CreateItem(key);
            Phx.Components.Data.PatternData.Tables.ITableItemRefRowRangeMark targetTableItemRowRangeMark = sourceTableItemRowRangeMark.PhxClone();
            // key2 is the key built from the item's MainIndex with sub index 0; it is the parent
            // for a new sub key below and the group entry localized first.
            Phx.Components.Data.Key16 key2 = Phx.Components.Data.PatternData.Tables.RowRangeMarkTableKeyExtension.CreateRowRangeMarkKey(default(Phx.Components.Data.Key16), sourceTableItemRowRangeMark.MainIndex, 0);
            // For a group item value the group entry at key2 is copied first through a recursive
            // call, so it is in the target before this entry is added.
            if (sourceTableItemRowRangeMark.IsGroupItemValue && !targetTableRowRangeMark.ContainsKey(key2))
            {
                LocalizeRowRangeMarkTableItem(sourceTableRowRangeMark, targetTableRowRangeMark, key2);
            }
            // The recorded mapping is only consulted when the target already holds the key.
            // Example: a first call with key K on a target lacking K adds the clone under K and
            // maps K to K; a second call finds K present and returns K from the mapping without
            // adding again.
            if (targetTableRowRangeMark.ContainsKey(key))
            {
                if (_mappingRowRangeMarkKey.TryGetValue(key, out var value))
                {
                    targetTableItemRowRangeMark.Key = value;
                    return targetTableItemRowRangeMark.Key;
                }
                // An equal item already under the key is reused: the mapping records the clone's
                // key, the source key is returned, and nothing is added.
                if (targetTableRowRangeMark[key].IsEqual(sourceTableItemRowRangeMark))
                {
                    _mappingRowRangeMarkKey[key] = targetTableItemRowRangeMark.Key;
                    return sourceTableItemRowRangeMark.Key;
                }
                // A different item occupies the key, so the clone gets the next free sub key under
                // key2 and the source key is mapped to it.
                targetTableItemRowRangeMark.Key = targetTableRowRangeMark.GetNextFreeSubKey(key2);
                _mappingRowRangeMarkKey[key] = targetTableItemRowRangeMark.Key;
            }
            else
            {
                // The key is free in the target, so the item keeps its own key and maps to itself.
                targetTableItemRowRangeMark.Key = key;
                _mappingRowRangeMarkKey[key] = targetTableItemRowRangeMark.Key;
            }
            targetTableRowRangeMark.Add(targetTableItemRowRangeMark);
            return targetTableItemRowRangeMark.Key;
        }
        /// <summary>
        /// Copies one stitch length entry into the target table and returns its target key. An item
        /// with the same MatchingName wins over any key match; otherwise an entry under the same
        /// key is reused, overwritten or bypassed with a new key. Only the node of
        /// sourceSinglePatternKey is carried over, re-created under targetSinglePatternKey.
        /// </summary>
        private Phx.Components.Data.Key16 LocalizeStitchLengthTableItem([NotNull] Phx.Components.Data.PatternData.Tables.ITableRefStitchLength sourceTableStitchLength, [NotNull] Phx.Components.Data.PatternData.Tables.ITableRefStitchLength targetTableStitchLength, Phx.Components.Data.Key16 sourceSinglePatternKey, Phx.Components.Data.Key16 targetSinglePatternKey, Phx.Components.Data.Key16 key)
        {
            if (key.Key == 0)
            {
                return key;
            }
            Phx.Components.Data.PatternData.Tables.ITableItemRefStitchLength sourceTableItemStitchLength = sourceTableStitchLength.ContainsKey(key) ? sourceTableStitchLength[key] : sourceTableStitchLength.CreateItem(key);
            // Items with a non-empty MatchingName are first matched by name, and the first target
            // item with that name is used whatever its key.
            if (!string.IsNullOrEmpty(sourceTableItemStitchLength.MatchingName))
            {
                Phx.Components.Data.PatternData.Tables.ITableItemRefStitchLength tableItemStitchLengthWithMatching = targetTableStitchLength.FirstOrDefault((Phx.Components.Data.PatternData.Tables.ITableItemRefStitchLength _value) => _value.MatchingName == sourceTableItemStitchLength.MatchingName);
                if (tableItemStitchLengthWithMatching != null)
                {
                    _mappingStitchLengthKey[key] = tableItemStitchLengthWithMatching.Key;
                    // Only an overwritable named match takes the source values; the data is copied
                    // without single pattern nodes and without the key, so the match keeps its own
                    // key.
                    if (tableItemStitchLengthWithMatching.IsOverwritable)
                    {
                        // The target's stitches are sorted before the source data is copied over
                        // them.
                        // tableItemStitchLengthWithMatching.SortStitchesForLocalization(); (declared nowhere; no code shows what it does)
                        sourceTableItemStitchLength.CopyToWithoutSinglePatternNodes(tableItemStitchLengthWithMatching, false);
                        // A source single pattern key of 0 means no node is carried; otherwise the
                        // source node for that pattern is copied into a new node created for
                        // targetSinglePatternKey.
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            Phx.Components.Data.PatternData.Tables.ITableItemRefNodeStitchLength node = sourceTableItemStitchLength.Nodes.FirstOrDefault((Phx.Components.Data.PatternData.Tables.ITableItemRefNodeStitchLength _node) => _node.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                            if (node != null)
                            {
                                Phx.Components.Data.PatternData.Tables.ITableItemRefNodeStitchLength node2 = tableItemStitchLengthWithMatching.CreateNode(targetSinglePatternKey);
                                node.CopyTo(node2 /* copyIdsAndKeys: true - other version: the node keeps the single pattern key CreateNode gave it */);
                                tableItemStitchLengthWithMatching.AddNode(node2);
                            }
                        }
                    }
                    // The named match's key is returned even when it was not overwritable and so
                    // received no data.
                    return tableItemStitchLengthWithMatching.Key;
                }
            }
            // The new item is created from the source table without a key and takes the source
            // data including its key; it is only added if no existing target item is reused below.
            Phx.Components.Data.PatternData.Tables.ITableItemRefStitchLength targetTableItemStitchLength = sourceTableStitchLength.CreateItem();
            sourceTableItemStitchLength.CopyToWithoutSinglePatternNodes(targetTableItemStitchLength, withKey: true);
            if (targetTableStitchLength.ContainsKey(key))
            {
                // A recorded mapping returns the earlier result; the new item is discarded.
                if (_mappingStitchLengthKey.TryGetValue(key, out var value))
                {
                    return value;
                }
                // A target item loaded from a template is kept as it is and the key maps to itself
                // without copying the source data.
                if (targetTableStitchLength[key].IsFromTemplate)
                {
                    _mappingStitchLengthKey[key] = key;
                    return key;
                }
                // The NpIndex values only count as different when both are set and unequal.
                // Example: target 2, source 5 skips all reuse and goes straight to a new key;
                // target null, source 5 counts as no difference.
                ushort? nPIndex = targetTableStitchLength[key].NpIndex;
                ushort? sourceNpIndex = sourceTableItemStitchLength.NpIndex;
                bool hasDifferentNpIndex = nPIndex.HasValue && sourceNpIndex.HasValue && nPIndex.Value != sourceNpIndex.Value;
                if (!hasDifferentNpIndex)
                {
                    // An equal item is reused, and only the single pattern node of this source
                    // pattern is added to it.
                    if (targetTableStitchLength[key].IsEqualForLocalize(sourceTableItemStitchLength))
                    {
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            Phx.Components.Data.PatternData.Tables.ITableItemRefNodeStitchLength node3 = sourceTableItemStitchLength.Nodes.FirstOrDefault((Phx.Components.Data.PatternData.Tables.ITableItemRefNodeStitchLength _node) => _node.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                            if (node3 != null)
                            {
                                Phx.Components.Data.PatternData.Tables.ITableItemRefNodeStitchLength node4 = targetTableStitchLength[key].CreateNode(targetSinglePatternKey);
                                node3.CopyTo(node4 /* copyIdsAndKeys: true - other version: the node keeps the single pattern key CreateNode gave it */);
                                targetTableStitchLength[key].AddNode(node4);
                            }
                        }
                        _mappingStitchLengthKey[key] = key;
                        return sourceTableItemStitchLength.Key;
                    }
                    Phx.Components.Data.PatternData.Tables.ITableItemRefStitchLength targetTableItemStitchLength2 = targetTableStitchLength[key];
                    // A non-equal target item is overwritten only if it is overwritable and of the
                    // same ItemType; otherwise the code falls through to a new key.
                    if (targetTableItemStitchLength2.IsOverwritable && targetTableItemStitchLength2.ItemType == sourceTableItemStitchLength.ItemType)
                    {
                        // sourceTableItemStitchLength.SortStitchesForLocalization(); (declared nowhere; no code shows what it does)
                        sourceTableItemStitchLength.CopyToWithoutSinglePatternNodes(targetTableItemStitchLength2, false);
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            Phx.Components.Data.PatternData.Tables.ITableItemRefNodeStitchLength node5 = sourceTableItemStitchLength.Nodes.FirstOrDefault((Phx.Components.Data.PatternData.Tables.ITableItemRefNodeStitchLength _node) => _node.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                            if (node5 != null)
                            {
                                Phx.Components.Data.PatternData.Tables.ITableItemRefNodeStitchLength node6 = targetTableItemStitchLength2.CreateNode(targetSinglePatternKey);
                                node5.CopyTo(node6 /* copyIdsAndKeys: true - other version: the node keeps the single pattern key CreateNode gave it */);
                                targetTableItemStitchLength2.AddNode(node6);
                            }
                        }
                        _mappingStitchLengthKey[key] = key;
                        return targetTableItemStitchLength2.Key;
                    }
                }
                // The key is taken by an item that could not be reused, so the new item gets the
                // next free key and the source key maps to it.
                targetTableItemStitchLength.Key = targetTableStitchLength.GetNextFreeKey();
                _mappingStitchLengthKey[key] = targetTableItemStitchLength.Key;
            }
            else
            {
                targetTableItemStitchLength.Key = key;
                _mappingStitchLengthKey[key] = targetTableItemStitchLength.Key;
            }
            // Stitches are sorted before the item enters the target table.
            // targetTableItemStitchLength.SortStitchesForLocalization(); (declared nowhere; no code shows what it does)
            targetTableStitchLength.Add(targetTableItemStitchLength);
            // This key is the one stored in _mappingStitchLengthKey by whichever branch added the
            // item.
            return targetTableItemStitchLength.Key;
        }
        /// <summary>
        /// Copies one jacquard entry into the target table and returns nothing; the result reaches
        /// callers only through _mappingJacquardKey and the items added to targetTableJacquard.
        /// </summary>
        private void LocalizeJacquardTableItem([NotNull] Phx.Components.Data.PatternData.Tables.ITableRefJacquard sourceTableJacquard, [NotNull] Phx.Components.Data.PatternData.Tables.ITableRefJacquard targetTableJacquard, Phx.Components.Data.Key16 key)
        {
            if (key.Key == 0)
            {
                return;
            }
            // The source item, or one created for a key the source lacks, is cloned so that
            // changing its key and sort index leaves the source table untouched.
            var sourceTableItemJacquard = (sourceTableJacquard.ContainsKey(key) ? sourceTableJacquard[key] : sourceTableJacquard.CreateItem(key)).PhxClone();
            if (targetTableJacquard.ContainsKey(key))
            {
                // On a mapping hit the clone's key is set and the method returns without adding
                // it.
                if (_mappingJacquardKey.TryGetValue(key, out var value))
                {
                    sourceTableItemJacquard.Key = value;
                    return;
                }
                // Items already in the target with the same attributes are looked up through
                // ICreateDesignJacquard before a new entry is made.
                var array = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>().FindTableItemsWithSameAttributes(sourceTableItemJacquard, targetTableJacquard).ToArray();
                if (array.Any())
                {
                    // If one of the matches already sits under this key, nothing is added and no
                    // mapping is recorded; the key is used as it is.
                    if (array.Select((Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard _value) => _value.Key.Key).Contains(key.Key))
                    {
                        return;
                    }
                    // Otherwise the key maps to the first match, and nothing is added.
                    _mappingJacquardKey[key] = array[0].Key;
                    return;
                }
                // With no match, the clone gets the next free main key and the source key is
                // mapped to it.
                sourceTableItemJacquard.Key = targetTableJacquard.GetNextFreeMainKey();
                _mappingJacquardKey[key] = sourceTableItemJacquard.Key;
            }
            else
            {
                // The key is free in the target, so the clone keeps it and maps to itself.
                sourceTableItemJacquard.Key = key;
                _mappingJacquardKey[key] = sourceTableItemJacquard.Key;
            }
            // The sort index is taken from the target before the clone is added to it.
            sourceTableItemJacquard.SortIndex = targetTableJacquard.GetNextSortIndex();
            targetTableJacquard.Add(sourceTableItemJacquard);
            // Colors are set only after the clone is in the target table with its final key.
            sourceTableItemJacquard.SetJacquardColorPerKey();
        }
    }
}
