/*
 * Copies entries of four pattern tables (carriage speed, cycle, column cycle, sintral print) from
 * a source table into a target table and returns the key each entry has in the target. Each method
 * also records the source key and its target key in its own mapping dictionary held by the partial
 * class, so later calls with the same key can reuse the earlier result. The carriage speed, cycle
 * and sintral print methods first look for a target item with the same non-empty MatchingName.
 * Failing that, a key collision is settled in order: an earlier mapping, a template item, an equal
 * item, an overwritable item, and last a new item under the next free key. If the key is free in
 * the target, the item keeps its key. Except for sintral print, only the node belonging to the
 * given single pattern is carried over, re-keyed to the target single pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;


namespace Phx.Components.Business.Localizing
{
    internal partial class Localizer : ILocalizer
    {
        #region Private Methods

        /// <summary>
        /// Returns the target-table key for source key key and records it in
        /// _mappingCarriageSpeedKey. It may add a new item to targetTableCarriageSpeed, overwrite
        /// an overwritable one, or add a single-pattern node to an existing one.
        /// </summary>
        private Key16 LocalizeCarriageSpeedTableItem([NotNull] ITableRefCarriageSpeed sourceTableCarriageSpeed
                                                    , [NotNull] ITableRefCarriageSpeed targetTableCarriageSpeed
                                                    , Key16                            sourceSinglePatternKey
                                                    , Key16                            targetSinglePatternKey
                                                    , Key16                            key
        )
        {
            // Key 0 is returned unchanged and nothing is written to the mapping.
            if (key.Key == 0)
            {
                // kein Mapping erforderlich
                return key;
            }

            // If the source table lacks the key, an item is created with that key, so the rest of
            // the method always has a source item to copy from.
            var sourceTableItemCarriageSpeed = sourceTableCarriageSpeed.ContainsKey(key)
                                                   ? sourceTableCarriageSpeed[key]
                                                   : sourceTableCarriageSpeed.CreateItem(key);

            if (!string.IsNullOrEmpty(sourceTableItemCarriageSpeed.MatchingName))
            {
                // The name comparison is ordinal and case-sensitive, and if several target items
                // share the name, the first one is used.
                var alreadyAvailableItem = targetTableCarriageSpeed.FirstOrDefault(
                    item => String.CompareOrdinal(item.MatchingName, sourceTableItemCarriageSpeed.MatchingName) == 0);

                if (alreadyAvailableItem != null)
                {
                    // The mapping is recorded before the overwrite check, so a match that is not
                    // overwritable still redirects the source key to the matched item.
                    _mappingCarriageSpeedKey[key] = alreadyAvailableItem.Key;
                    if (alreadyAvailableItem.IsOverwritable)
                    {
                        // Only the item's own data is copied here; single-pattern nodes are
                        // handled separately just below.
                        sourceTableItemCarriageSpeed.CopyToWithoutSinglePatternNodes(alreadyAvailableItem, false);

                        // A source single-pattern key of 0 means no node is carried over.
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            // Only the node for the source single pattern is copied; nodes of
                            // other patterns in the source item are left behind.
                            var nodeToCopy =
                                sourceTableItemCarriageSpeed.Nodes.FirstOrDefault(item =>
                                                                                      item.SinglePatternKey.Key ==
                                                                                      sourceSinglePatternKey.Key);
                            if (nodeToCopy != null)
                            {
                                // The copied node is created under targetSinglePatternKey, so it
                                // belongs to the target pattern rather than the source one.
                                var newNode = alreadyAvailableItem.CreateNode(targetSinglePatternKey);
                                nodeToCopy.CopyTo(newNode, true);
                                alreadyAvailableItem.AddNode(newNode);
                            }
                        }
                    }

                    return alreadyAvailableItem.Key;
                }
            }

            // The new item is built before the collision checks but added to the target only at
            // the end; every early return below discards it.
            var newCarriageSpeedItem = sourceTableCarriageSpeed.CreateItem();

            sourceTableItemCarriageSpeed.CopyToWithoutSinglePatternNodes(newCarriageSpeedItem, true);

            // The key is already used in the target, so it must be reused, overwritten or replaced
            // by a fresh key.
            if (targetTableCarriageSpeed.ContainsKey(key))
            {
                // An earlier call already localized this key, so its result is returned and no
                // duplicate item is created.
                if (_mappingCarriageSpeedKey.TryGetValue(key, out var realKey))
                    return realKey;

                // A template item is kept as it is: the source content is not copied into it, and
                // the key maps to itself.
                if (targetTableCarriageSpeed[key].IsFromTemplate)
                {
                    _mappingCarriageSpeedKey[key] = key;
                    return key;
                }

                // A mismatch counts only when both sides have a value. For example, target 3 and
                // source 5 differ, so the method goes straight to a new key; target null and
                // source 5 do not count as different.
                var hasDifferentMsecIndex = targetTableCarriageSpeed[key].MsecIndex.HasValue
                                            && sourceTableItemCarriageSpeed.MsecIndex.HasValue
                                            && targetTableCarriageSpeed[key].MsecIndex.Value != sourceTableItemCarriageSpeed.MsecIndex.Value;

                if (!hasDifferentMsecIndex)
                {
                    // An equal item is shared, and only the current single pattern's node is added
                    // to it.
                    if (targetTableCarriageSpeed[key].IsEqual(sourceTableItemCarriageSpeed))
                    {
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            var nodeToCopy =
                                sourceTableItemCarriageSpeed.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                            if (nodeToCopy != null)
                            {
                                var newNode = targetTableCarriageSpeed[key].CreateNode(targetSinglePatternKey);
                                nodeToCopy.CopyTo(newNode, true);
                                targetTableCarriageSpeed[key].AddNode(newNode);
                            }
                        }

                        _mappingCarriageSpeedKey[key] = key;
                        return sourceTableItemCarriageSpeed.Key;
                    }

                    var targetTableItemCarriageSpeed = targetTableCarriageSpeed[key];

                    // Overwriting also requires matching ItemType; otherwise control falls through
                    // to a fresh key.
                    if (targetTableItemCarriageSpeed.IsOverwritable && targetTableItemCarriageSpeed.ItemType == sourceTableItemCarriageSpeed.ItemType)
                    {
                        sourceTableItemCarriageSpeed.CopyToWithoutSinglePatternNodes(targetTableItemCarriageSpeed, false);

                        if (sourceSinglePatternKey.Key != 0)
                        {
                            var nodeToCopy =
                                sourceTableItemCarriageSpeed.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                            if (nodeToCopy != null)
                            {
                                var newNode = targetTableItemCarriageSpeed.CreateNode(targetSinglePatternKey);
                                nodeToCopy.CopyTo(newNode, true);
                                targetTableItemCarriageSpeed.AddNode(newNode);
                            }
                        }

                        _mappingCarriageSpeedKey[key] = key;
                        return targetTableItemCarriageSpeed.Key;
                    }
                }

                // This is the fallback for a real conflict. For example, if source key 7 is taken
                // in the target by a different item that cannot be reused, the new item gets
                // GetNextFreeKey(), say 12, and 7 is mapped to 12.
                newCarriageSpeedItem.Key = targetTableCarriageSpeed.GetNextFreeKey();

                _mappingCarriageSpeedKey[key] = newCarriageSpeedItem.Key;
            }
            else
            {
                // The key is free in the target, so the item keeps its source key and maps to
                // itself.
                newCarriageSpeedItem.Key = key;
                _mappingCarriageSpeedKey[key] = newCarriageSpeedItem.Key;
            }

            // The new item is added only on the two paths that reach here: a fresh key or a free
            // original key.
            targetTableCarriageSpeed.Add(newCarriageSpeedItem);

            return newCarriageSpeedItem.Key;
        }

        /// <summary>
        /// Works like the carriage speed method, for cycle tables and _mappingCycleKey, with
        /// RSIndex taking the place of MsecIndex in the conflict test.
        /// </summary>
        private Key16 LocalizeCycleTableItem([NotNull] ITableRefCycle sourceTableCycle
                                         , [NotNull] ITableRefCycle targetTableCycle
                                         , Key16                    sourceSinglePatternKey
                                         , Key16                    targetSinglePatternKey
                                         , Key16                    key
        )
        {
            if (key.Key == 0)
            {
                // kein Mapping erforderlich
                return key;
            }

            var sourceTableItemCycle = sourceTableCycle.ContainsKey(key)
                                           ? sourceTableCycle[key]
                                           : sourceTableCycle.CreateItem(key);

            // Matching by name takes precedence over matching by key, and an item found this way
            // is returned whatever its key.
            if (!string.IsNullOrEmpty(sourceTableItemCycle.MatchingName))
            {
                var alreadyAvailableItem = targetTableCycle.FirstOrDefault(
                    item => String.CompareOrdinal(item.MatchingName, sourceTableItemCycle.MatchingName) == 0);

                if (alreadyAvailableItem != null)
                {
                    // The mapping is recorded before the overwrite check, so a match that is not
                    // overwritable still redirects the source key.
                    _mappingCycleKey[key] = alreadyAvailableItem.Key;
                    if (alreadyAvailableItem.IsOverwritable)
                    {
                        sourceTableItemCycle.CopyToWithoutSinglePatternNodes(alreadyAvailableItem, false);

                        if (sourceSinglePatternKey.Key != 0)
                        {
                            var nodeToCopy =
                                sourceTableItemCycle.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                            if (nodeToCopy != null)
                            {
                                var newNode = alreadyAvailableItem.CreateNode(targetSinglePatternKey);
                                nodeToCopy.CopyTo(newNode, true);
                                alreadyAvailableItem.AddNode(newNode);
                            }
                        }
                    }
                    return alreadyAvailableItem.Key;
                }
            }

            var newCycleItem = sourceTableCycle.CreateItem();

            sourceTableItemCycle.CopyToWithoutSinglePatternNodes(newCycleItem, true);

            // This branch runs only when the key collides; a key that is free in the target goes
            // straight to the else branch.
            if (targetTableCycle.ContainsKey(key))
            {
                if (_mappingCycleKey.TryGetValue(key, out var realKey))
                    return realKey;

                if (targetTableCycle[key].IsFromTemplate)
                {
                    _mappingCycleKey[key] = key;
                    return key;
                }

                // As with MsecIndex, a missing RSIndex on either side never counts as a mismatch.
                // Source 2 against target 4 forces a new key; source 2 against target null does
                // not.
                var hasDifferentRSIndex = targetTableCycle[key].RSIndex.HasValue
                                          && sourceTableItemCycle.RSIndex.HasValue
                                          && targetTableCycle[key].RSIndex.Value != sourceTableItemCycle.RSIndex.Value;

                if (!hasDifferentRSIndex)
                {
                    if (targetTableCycle[key].IsEqual(sourceTableItemCycle))
                    {
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            var nodeToCopy =
                                sourceTableItemCycle.Nodes.FirstOrDefault(item =>item.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                            if (nodeToCopy != null)
                            {
                                var newNode = targetTableCycle[key].CreateNode(targetSinglePatternKey);
                                nodeToCopy.CopyTo(newNode, true);
                                targetTableCycle[key].AddNode(newNode);
                            }
                        }

                        _mappingCycleKey[key] = key;
                        return sourceTableItemCycle.Key;
                    }

                    var targetTableItemCycle = targetTableCycle[key];

                    // The overwrite replaces the item's data but keeps its key, so the key still
                    // maps to itself.
                    if (targetTableItemCycle.IsOverwritable && targetTableItemCycle.ItemType == sourceTableItemCycle.ItemType)
                    {
                        sourceTableItemCycle.CopyToWithoutSinglePatternNodes(targetTableItemCycle, false);
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            var nodeToCopy =
                                sourceTableItemCycle.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                            if (nodeToCopy != null)
                            {
                                var newNode = targetTableItemCycle.CreateNode(targetSinglePatternKey);
                                nodeToCopy.CopyTo(newNode, true);
                                targetTableItemCycle.AddNode(newNode);
                            }
                        }

                        _mappingCycleKey[key] = key;
                        return targetTableItemCycle.Key;
                    }
                }

                // Neither an equal item nor an overwritable item of the same ItemType was found,
                // so a free key is allocated.
                newCycleItem.Key = targetTableCycle.GetNextFreeKey();
                _mappingCycleKey[key] = newCycleItem.Key;
            }
            else
            {
                newCycleItem.Key = key;
                _mappingCycleKey[key] = newCycleItem.Key;
            }

            targetTableCycle.Add(newCycleItem);

            return newCycleItem.Key;
        }

        /// <summary>
        /// Column cycle variant with _mappingColumnCycleKey. It has no MatchingName lookup and no
        /// overwrite branch, so a colliding item that is not equal always gets a fresh key.
        /// </summary>
        private Key16 LocalizeColumnCycleTableItem([NotNull] ITableRefColumnCycle sourceTableColumnCycle
                                               , [NotNull] ITableRefColumnCycle targetTableColumnCycle
                                               , Key16                          sourceSinglePatternKey
                                               , Key16                          targetSinglePatternKey
                                               , Key16                          key
        )
        {
            if (key.Key == 0)
            {
                // kein Mapping erforderlich
                return key;
            }

            var sourceTableItemColumnCycle = sourceTableColumnCycle.ContainsKey(key)
                                                 ? sourceTableColumnCycle[key]
                                                 : sourceTableColumnCycle.CreateItem(key);

            // The new item is built up front and is discarded on every early return below.
            var newColumnCycleItem = sourceTableColumnCycle.CreateItem();

            sourceTableItemColumnCycle.CopyToWithoutSinglePatternNodes(newColumnCycleItem, true);

            if (targetTableColumnCycle.ContainsKey(key))
            {
                if (_mappingColumnCycleKey.TryGetValue(key, out var realKey))
                    return realKey;

                // A template item is kept unchanged, and the key maps to itself.
                if (targetTableColumnCycle[key].IsFromTemplate
                )
                {
                    _mappingColumnCycleKey[key] = key;
                    return key;
                }

                // The equality check is reached when either RSIndex is missing or both are equal.
                // Both present and different skips straight to a fresh key.
                if( !( targetTableColumnCycle[key].RSIndex.HasValue
                && sourceTableItemColumnCycle.RSIndex.HasValue)
                || targetTableColumnCycle[key].RSIndex.Value == sourceTableItemColumnCycle.RSIndex.Value)
                {
                    if (targetTableColumnCycle[key].IsEqual(sourceTableItemColumnCycle))
                    {
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            var nodeToCopy =
                                sourceTableItemColumnCycle.Nodes.FirstOrDefault(item =>
                                                                                    item.SinglePatternKey.Key ==
                                                                                    sourceSinglePatternKey.Key);

                            if (nodeToCopy != null)
                            {
                                var newNode = targetTableColumnCycle[key].CreateNode(targetSinglePatternKey);
                                nodeToCopy.CopyTo(newNode, true);
                                targetTableColumnCycle[key].AddNode(newNode);
                            }
                        }

                        _mappingColumnCycleKey[key] = key;
                        return sourceTableItemColumnCycle.Key;
                    }
                }

                // This is reached when RSIndex differs or the items are unequal, even if the
                // target item could be overwritten.
                newColumnCycleItem.Key = targetTableColumnCycle.GetNextFreeKey();
                _mappingColumnCycleKey[key] = newColumnCycleItem.Key;
            }
            else
            {
                newColumnCycleItem.Key = key;
                _mappingColumnCycleKey[key] = newColumnCycleItem.Key;
            }

            targetTableColumnCycle.Add(newColumnCycleItem);

            return newColumnCycleItem.Key;
        }

        /// <summary>
        /// Sintral print variant with _mappingSintralPrintKey. It has no single-pattern nodes, and
        /// it copies whole items through PhxClone and CopyTo instead of
        /// CopyToWithoutSinglePatternNodes.
        /// </summary>
        private Key16 LocalizeSintralPrintTableItem([NotNull] ITableRefSintralPrint sourceTableSintralPrint
                                                , [NotNull] ITableRefSintralPrint targetTableSintralPrint
                                                , Key16                           key
        )
        {
            if (key.Key == 0)
            {
                // kein Mapping erforderlich
                return key;
            }

            var sourceTableItemSintralPrint = sourceTableSintralPrint.ContainsKey(key)
                                                  ? sourceTableSintralPrint[key]
                                                  : sourceTableSintralPrint.CreateItem(key);

            // The clone is made before the name lookup, and it is the item added to the target on
            // the fall-through paths.
            var newSintralPrintItem = sourceTableItemSintralPrint.PhxClone();

            if (!string.IsNullOrEmpty(sourceTableItemSintralPrint.MatchingName))
            {
                var alreadyAvailableItem = targetTableSintralPrint.FirstOrDefault(
                    item => String.CompareOrdinal(item.MatchingName, sourceTableItemSintralPrint.MatchingName) == 0);

                if (alreadyAvailableItem != null)
                {
                    _mappingSintralPrintKey[key] = alreadyAvailableItem.Key;

                    if (alreadyAvailableItem.IsOverwritable)
                    {
                        // CopyTo transfers the whole item here, as there are no per-pattern nodes
                        // to treat separately.
                        sourceTableItemSintralPrint.CopyTo(alreadyAvailableItem, false);
                    }
                    return alreadyAvailableItem.Key;
                }
            }

            if (targetTableSintralPrint.ContainsKey(key))
            {
                // An earlier result for this key is returned by way of the clone's Key.
                if (_mappingSintralPrintKey.TryGetValue(key, out var realKey))
                {
                    newSintralPrintItem.Key = realKey;
                    return newSintralPrintItem.Key;
                }

                if (targetTableSintralPrint[key].IsFromTemplate)
                {
                    // The mapping takes the clone's key, and the template item itself is left
                    // untouched.
                    _mappingSintralPrintKey[key] = newSintralPrintItem.Key;
                    return newSintralPrintItem.Key;
                }

                if (targetTableSintralPrint[key].IsEqual(sourceTableItemSintralPrint))
                {
                    _mappingSintralPrintKey[key] = newSintralPrintItem.Key;
                    return sourceTableItemSintralPrint.Key;
                }

                var targetTableItemSintralPrint = targetTableSintralPrint[key];
                // There is no ItemType check here, and this branch does not write to
                // _mappingSintralPrintKey, so a later call with the same key runs these checks
                // again.
                if (targetTableItemSintralPrint.IsOverwritable)
                {
                    sourceTableItemSintralPrint.CopyTo(targetTableItemSintralPrint, false);
                    return targetTableItemSintralPrint.Key;
                }

                // The remaining case is a colliding item that is neither a template, equal nor
                // overwritable, so the clone gets a fresh key.
                newSintralPrintItem.Key = targetTableSintralPrint.GetNextFreeKey();
                _mappingSintralPrintKey[key] = newSintralPrintItem.Key;
            }
            else
            {
                newSintralPrintItem.Key = key;
                _mappingSintralPrintKey[key] = newSintralPrintItem.Key;
            }

            // The clone is added only when a fresh key was allocated or the original key was free.
            targetTableSintralPrint.Add(newSintralPrintItem);

            return newSintralPrintItem.Key;
        }

        #endregion
    }
}
