/*
 * Resolves a reference key from a source table into a target table for three table kinds:
 * take-down main, racking correction and reclaiming. The three methods follow the same steps. A
 * target item with the same MatchingName is tried first. Otherwise a detached copy of the source
 * item is placed at the same key, or at a free key when that key already holds a different item.
 * Each decision is recorded as source key to target key in a per-table mapping dictionary that
 * lives on the Localizer and persists between calls, so later calls with the same key return the
 * earlier result. When a nonzero source single pattern key is given, the matching node is also
 * carried over under the target single pattern key.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business.Localizing
{
    internal partial class Localizer : ILocalizer
    {
        /// <summary>
        /// Localize take down main table item
        /// </summary>
        private Key16 LocalizeTakeDownMainTableItem([JetBrains.Annotations.NotNull] ITableRefTakeDownMain sourceTableTakeDownMain,
            [JetBrains.Annotations.NotNull] ITableRefTakeDownMain targetTableTakeDownMain, Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
        {
            // A zero key is handed back unchanged, and neither table nor the mapping is touched.
            if (key.Key == 0)
            {
                return key;
            }

            // Falls back to CreateItem(key) when the source table lacks the key, so the steps
            // below always have an item to read.
            var sourceTableItemTakeDownMain = sourceTableTakeDownMain.ContainsKey(key)
                ? sourceTableTakeDownMain[key]
                : sourceTableTakeDownMain.CreateItem(key);

            // A name match takes precedence over the key; a null or empty MatchingName skips
            // straight to key-based handling.
            if (!string.IsNullOrEmpty(sourceTableItemTakeDownMain.MatchingName))
            {
                // Uses an ordinal, case-sensitive comparison, and if several target items share
                // the name, the first one enumerated wins.
                var newTableItemTakeDownMain = targetTableTakeDownMain.FirstOrDefault(item =>
                    String.CompareOrdinal(item.MatchingName, sourceTableItemTakeDownMain.MatchingName) == 0);

                if (newTableItemTakeDownMain != null)
                {
                    // The mapping is recorded before the overwritable check, so a non-overwritable
                    // match is still reused as is, just without any values copied into it.
                    _mappingTakeDownMainKey[key] = newTableItemTakeDownMain.Key;

                    if (newTableItemTakeDownMain.IsOverwritable)
                    {
                        // take over new values for sub-references to parameters
                        sourceTableItemTakeDownMain.CopyToWithoutSinglePatternNodes(newTableItemTakeDownMain, false);

                        // The node copy runs only for a nonzero source single pattern key. The
                        // source node for that pattern is copied into a fresh node created under
                        // the target pattern key, which re-keys it for the target.
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            var sourceNode =
                                sourceTableItemTakeDownMain.Nodes.FirstOrDefault(
                                    item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                            if (sourceNode != null)
                            {
                                var targetNode = newTableItemTakeDownMain.CreateNode(targetSinglePatternKey);
                                sourceNode.CopyTo(targetNode, true);

                                newTableItemTakeDownMain.AddNode(targetNode);
                            }
                        }
                    }

                    // The key returned can differ from the input, e.g. source key 5 matched by
                    // name to target item 9 returns 9.
                    return newTableItemTakeDownMain.Key;
                }
            }

            // copyItem is built in the source table but reaches the target only at the final Add,
            // on the paths that fall through to it.
            var copyItem = sourceTableTakeDownMain.CreateItem();
            sourceTableItemTakeDownMain.CopyToWithoutSinglePatternNodes(copyItem, true);

            // Key collision handling; when the key is free in the target, the else branch keeps it
            // as is.
            if (targetTableTakeDownMain.ContainsKey(key))
            {
                // After a first call the target always contains this key, either as the added copy
                // or as the different item that forced a new slot. This lookup therefore stops a
                // repeated call from adding a second copy.
                if (_mappingTakeDownMainKey.TryGetValue(key, out var mappedKey))
                {
                    // refKey already localized - LocalizeTakeDownMainTableItem was called more than once with same data
                    //    use already localized data am mapping dictionary:
                    return mappedKey;
                }

                // Template items in the target are never overwritten and get no node; the source
                // key simply maps to itself.
                if (targetTableTakeDownMain[key].IsFromTemplate)
                {
                    _mappingTakeDownMainKey[key] = key;

                    return key;
                }

                // only overwrite WMF-Number if it already existed in the target
                var wmfIndexDiffers = targetTableTakeDownMain[key].WMFIndex != null &&
                    sourceTableItemTakeDownMain.WMFIndex != null &&
                    targetTableTakeDownMain[key].WMFIndex != sourceTableItemTakeDownMain.WMFIndex;

                // Three outcomes follow. Differing indices force a new slot. Differing contents
                // overwrite in place when allowed, and otherwise take a new slot. Equal items are
                // reused, with only the node attached.
                if (wmfIndexDiffers || targetTableTakeDownMain[key].IsEqual(sourceTableItemTakeDownMain) == false)
                {
                    // search for already existing Parameter in target
                    if (!wmfIndexDiffers)
                    {
                        // Reached only when the WMF indices agree or one of them is null.
                        var existsItem = targetTableTakeDownMain[key];

                        // Overwriting in place needs both IsOverwritable and an equal ItemType;
                        // otherwise control falls through to allocating a new slot.
                        if (existsItem.IsOverwritable && existsItem.ItemType == sourceTableItemTakeDownMain.ItemType)
                        {
                            // take over new values for sub-references to parameters
                            sourceTableItemTakeDownMain.CopyToWithoutSinglePatternNodes(existsItem, false);

                            if (sourceSinglePatternKey.Key != 0)
                            {
                                var sourceNode =
                                    sourceTableItemTakeDownMain.Nodes.FirstOrDefault(
                                        item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                                if (sourceNode != null)
                                {
                                    var targetNode = existsItem.CreateNode(targetSinglePatternKey);
                                    sourceNode.CopyTo(targetNode, true);

                                    existsItem.AddNode(targetNode);
                                }
                            }

                            // Overwritten in place, so the key maps to itself and existsItem.Key
                            // is the same key.
                            _mappingTakeDownMainKey[key] = key;
                            return existsItem.Key;
                        }
                    }

                    // we have to search if there is an empty slot for it, when the key is used by a other value
                    copyItem.Key = targetTableTakeDownMain.GetNextFreeKey();
                    // Example: source key 5 collides with a different target item at 5. If
                    // GetNextFreeKey yields 12, then 5 maps to 12, and the copy is added at 12 and
                    // returned.
                    _mappingTakeDownMainKey[key] = copyItem.Key;
                }
                else
                {
                    // Equal items add no copy. Only the node for the target single pattern is
                    // attached to the existing target item.
                    if (sourceSinglePatternKey.Key != 0)
                    {
                        var sourceNode =
                            sourceTableItemTakeDownMain.Nodes.FirstOrDefault(
                                item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                        if (sourceNode != null)
                        {
                            var targetNode = targetTableTakeDownMain[key].CreateNode(targetSinglePatternKey);
                            sourceNode.CopyTo(targetNode, true);

                            targetTableTakeDownMain[key].AddNode(targetNode);
                        }
                    }

                    _mappingTakeDownMainKey[key] = key;
                    // Returns the source item's key, which the mapping has just recorded as
                    // mapping to itself.
                    return sourceTableItemTakeDownMain.Key;
                }
            }
            else
            {
                // The key is free in the target, so the copy keeps the original key and the
                // mapping is an identity.
                copyItem.Key = key;
                _mappingTakeDownMainKey[key] = copyItem.Key;
            }

            // Only the new-slot and free-key paths reach here; they are the only ones that add an
            // item to the target table.
            targetTableTakeDownMain.Add(copyItem);

            return copyItem.Key;
        }


        /// <summary>
        /// Localize racking correction table item
        /// </summary>
        private Key16 LocalizeRackingCorrectionTableItem([JetBrains.Annotations.NotNull] ITableRefRackingCorrection sourceTableRackingCorrection,
            [JetBrains.Annotations.NotNull] ITableRefRackingCorrection targetTableRackingCorrection, Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
        {
            // Follows the same steps as the take-down method, using the racking correction tables
            // and _mappingRackingCorrectionKey; a zero key is returned unchanged.
            if (key.Key == 0)
            {
                return key;
            }

            // Like the take-down method, this falls back to CreateItem(key) so a missing source
            // entry still yields an item to compare and copy.
            var sourceTableItemRackingCorrection = sourceTableRackingCorrection.ContainsKey(key)
                ? sourceTableRackingCorrection[key]
                : sourceTableRackingCorrection.CreateItem(key);

            if (!string.IsNullOrEmpty(sourceTableItemRackingCorrection.MatchingName))
            {
                // The first target item whose MatchingName is ordinally equal is reused in place
                // of a copy.
                var newTableItemRackingCorrection = targetTableRackingCorrection.FirstOrDefault(item => String.CompareOrdinal(item.MatchingName, sourceTableItemRackingCorrection.MatchingName) == 0);

                if (newTableItemRackingCorrection != null)
                {
                    // Recorded even when the matched item is not overwritable.
                    _mappingRackingCorrectionKey[key] = newTableItemRackingCorrection.Key;

                    if (newTableItemRackingCorrection.IsOverwritable)
                    {
                        // take over new values for sub-references to parameters
                        sourceTableItemRackingCorrection.CopyToWithoutSinglePatternNodes(newTableItemRackingCorrection, false);

                        if (sourceSinglePatternKey.Key != 0)
                        {
                            var sourceNode =
                                sourceTableItemRackingCorrection.Nodes.FirstOrDefault(
                                    item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                            if (sourceNode != null)
                            {
                                var targetNode = newTableItemRackingCorrection.CreateNode(targetSinglePatternKey);
                                sourceNode.CopyTo(targetNode, true);

                                newTableItemRackingCorrection.AddNode(targetNode);
                            }
                        }
                    }

                    // Returns the matched target key, which may differ from the input key.
                    return newTableItemRackingCorrection.Key;
                }
            }

            // A detached copy, added to the target only on the new-slot or free-key paths.
            var copyItem = sourceTableRackingCorrection.CreateItem();
            sourceTableItemRackingCorrection.CopyToWithoutSinglePatternNodes(copyItem, true);

            if (targetTableRackingCorrection.ContainsKey(key))
            {
                // Returns the earlier result, so repeated calls with the same key add no second
                // copy.
                if (_mappingRackingCorrectionKey.TryGetValue(key, out var mappedKey))
                {
                    // refKey already localized - LocalizeRackingCorrectionTableItem was called more than once with same data
                    //    use already localized data am mapping dictionary:
                    return mappedKey;
                }

                // Template items are left untouched and keep their key.
                if (targetTableRackingCorrection[key].IsFromTemplate)
                {
                    _mappingRackingCorrectionKey[key] = key;

                    return key;
                }

                // only overwrite VCI-Number if it already existed in the target
                var vciIndexDiffers = targetTableRackingCorrection[key].VciIndex != null &&
                    sourceTableItemRackingCorrection.VciIndex != null &&
                    targetTableRackingCorrection[key].VciIndex != sourceTableItemRackingCorrection.VciIndex;

                // The VCI indices count as differing only when both are non-null and unequal. For
                // example, 3 against 4 forces a new slot even for an overwritable item, while 3
                // against null leaves the decision to IsEqual.
                if (vciIndexDiffers || targetTableRackingCorrection[key].IsEqual(sourceTableItemRackingCorrection) == false)
                {
                    // search for already existing Parameter in target
                    if (!vciIndexDiffers)
                    {
                        var existsItem = targetTableRackingCorrection[key];

                        // In-place overwrite needs both an overwritable item and a matching
                        // ItemType; anything else gets a new slot.
                        if (existsItem.IsOverwritable && existsItem.ItemType == sourceTableItemRackingCorrection.ItemType)
                        {
                            // take over new values for sub-references to parameters
                            sourceTableItemRackingCorrection.CopyToWithoutSinglePatternNodes(existsItem, false);

                            if (sourceSinglePatternKey.Key != 0)
                            {
                                var sourceNode =
                                    sourceTableItemRackingCorrection.Nodes.FirstOrDefault(
                                        item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                                if (sourceNode != null)
                                {
                                    var targetNode = existsItem.CreateNode(targetSinglePatternKey);
                                    sourceNode.CopyTo(targetNode, true);

                                    existsItem.AddNode(targetNode);
                                }
                            }

                            // The identity mapping here reflects the in-place overwrite.
                            _mappingRackingCorrectionKey[key] = key;
                            return existsItem.Key;
                        }
                    }

                    // we have to search if there is an empty slot for it, when the key is used by a other value
                    copyItem.Key = targetTableRackingCorrection.GetNextFreeKey();
                    // The colliding key is redirected to the free slot, and later calls with it
                    // get the same slot through the mapping.
                    _mappingRackingCorrectionKey[key] = copyItem.Key;
                }
                else
                {
                    // The items are equal, so only the single pattern node is added to the
                    // existing target item.
                    if (sourceSinglePatternKey.Key != 0)
                    {
                        var sourceNode =
                            sourceTableItemRackingCorrection.Nodes.FirstOrDefault(
                                item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                        if (sourceNode != null)
                        {
                            var targetNode = targetTableRackingCorrection[key].CreateNode(targetSinglePatternKey);
                            sourceNode.CopyTo(targetNode, true);

                            targetTableRackingCorrection[key].AddNode(targetNode);
                        }
                    }

                    _mappingRackingCorrectionKey[key] = key;
                    return sourceTableItemRackingCorrection.Key;
                }
            }
            else
            {
                // The key is unused in the target, so the copy keeps it.
                copyItem.Key = key;
                _mappingRackingCorrectionKey[key] = copyItem.Key;
            }

            // Reached only on the new-slot and free-key paths.
            targetTableRackingCorrection.Add(copyItem);

            return copyItem.Key;
        }

        /// <summary>
        /// Localize reclaiming table item
        /// </summary>
        private Key16 LocalizeReclaimingTableItem([JetBrains.Annotations.NotNull] ITableRefReclaiming sourceTableReclaiming,
            [JetBrains.Annotations.NotNull] ITableRefReclaiming targetTableReclaiming, Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
        {
            // Follows the same steps again, using the reclaiming tables, PnpIndex and
            // _mappingReclaimingKey; a zero key is returned unchanged.
            if (key.Key == 0)
            {
                return key;
            }

            var sourceTableItemReclaiming = sourceTableReclaiming.ContainsKey(key)
                ? sourceTableReclaiming[key]
                : sourceTableReclaiming.CreateItem(key);

            if (!string.IsNullOrEmpty(sourceTableItemReclaiming.MatchingName))
            {
                // Matching by name comes first; if several target items share the name, the first
                // one enumerated is reused.
                var newTableItemReclaiming = targetTableReclaiming.FirstOrDefault(item => String.CompareOrdinal(item.MatchingName, sourceTableItemReclaiming.MatchingName) == 0);

                if (newTableItemReclaiming != null)
                {
                    // Recorded before checking IsOverwritable, so a locked match is reused
                    // unchanged.
                    _mappingReclaimingKey[key] = newTableItemReclaiming.Key;

                    if (newTableItemReclaiming.IsOverwritable)
                    {
                        // take over new values for sub-references to parameters
                        sourceTableItemReclaiming.CopyToWithoutSinglePatternNodes(newTableItemReclaiming, false);

                        if (sourceSinglePatternKey.Key != 0)
                        {
                            var sourceNode =
                                sourceTableItemReclaiming.Nodes.FirstOrDefault(
                                    item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                            if (sourceNode != null)
                            {
                                var targetNode = newTableItemReclaiming.CreateNode(targetSinglePatternKey);
                                sourceNode.CopyTo(targetNode, true);

                                newTableItemReclaiming.AddNode(targetNode);
                            }
                        }
                    }

                    return newTableItemReclaiming.Key;
                }
            }

            var copyItem = sourceTableReclaiming.CreateItem();
            // The copy stays out of the target table until the final Add.
            sourceTableItemReclaiming.CopyToWithoutSinglePatternNodes(copyItem, true);

            if (targetTableReclaiming.ContainsKey(key))
            {
                // This guard keeps a second call with the same key from allocating yet another
                // slot.
                if (_mappingReclaimingKey.TryGetValue(key, out var mappedKey))
                {
                    // refKey already localized - LocalizeReclaimingTableItem was called more than once with same data
                    //    use already localized data am mapping dictionary:
                    return mappedKey;
                }

                // Template items in the target are never overwritten.
                if (targetTableReclaiming[key].IsFromTemplate)
                {
                    _mappingReclaimingKey[key] = key;

                    return key;
                }

                // only overwrite PNP-Number if it already existed in the target
                var pnpIndexDiffers = targetTableReclaiming[key].PnpIndex != null &&
                    sourceTableItemReclaiming.PnpIndex != null &&
                    targetTableReclaiming[key].PnpIndex != sourceTableItemReclaiming.PnpIndex;

                // As with the other tables, a PNP index that is null on either side is ignored,
                // leaving the decision to IsEqual.
                if (pnpIndexDiffers || targetTableReclaiming[key].IsEqual(sourceTableItemReclaiming) == false)
                {
                    // search for already existing Parameter in target
                    if (!pnpIndexDiffers)
                    {
                        var existsItem = targetTableReclaiming[key];

                        // In-place overwrite requires both IsOverwritable and an equal ItemType.
                        if (existsItem.IsOverwritable && existsItem.ItemType == sourceTableItemReclaiming.ItemType)
                        {
                            // take over new values for sub-references to parameters
                            sourceTableItemReclaiming.CopyToWithoutSinglePatternNodes(existsItem, false);

                            if (sourceSinglePatternKey.Key != 0)
                            {
                                var sourceNode =
                                    sourceTableItemReclaiming.Nodes.FirstOrDefault(
                                        item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                                if (sourceNode != null)
                                {
                                    var targetNode = existsItem.CreateNode(targetSinglePatternKey);
                                    sourceNode.CopyTo(targetNode, true);

                                    existsItem.AddNode(targetNode);
                                }
                            }

                            _mappingReclaimingKey[key] = key;
                            return existsItem.Key;
                        }
                    }

                    // we have to search if there is an empty slot for it, when the key is used by a other value
                    copyItem.Key = targetTableReclaiming.GetNextFreeKey();
                    // Example: if key 7 is taken by a different item and the next free key is 20,
                    // then 7 maps to 20 and the copy is added at 20.
                    _mappingReclaimingKey[key] = copyItem.Key;
                }
                else
                {
                    // The items are equal, so only the node for the target single pattern is
                    // attached.
                    if (sourceSinglePatternKey.Key != 0)
                    {
                        var sourceNode =
                            sourceTableItemReclaiming.Nodes.FirstOrDefault(
                                item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                        if (sourceNode != null)
                        {
                            var targetNode = targetTableReclaiming[key].CreateNode(targetSinglePatternKey);
                            sourceNode.CopyTo(targetNode, true);

                            targetTableReclaiming[key].AddNode(targetNode);
                        }
                    }

                    _mappingReclaimingKey[key] = key;
                    return sourceTableItemReclaiming.Key;
                }
            }
            else
            {
                // The key is free in the target, so the copy keeps the original key.
                copyItem.Key = key;
                _mappingReclaimingKey[key] = copyItem.Key;
            }

            // Only the new-slot and free-key paths add an item to the target table.
            targetTableReclaiming.Add(copyItem);

            // Returns either the original key or the newly allocated one, matching what the
            // mapping records.
            return copyItem.Key;
        }
    }
}
