/*
 * Copies referenced table items from a source pattern into a target pattern, one key at a time,
 * and returns the key each item has in the target. The three methods follow one scheme for their
 * own table kind. A zero key passes through unchanged, and a target item with the same matching
 * name is reused. Otherwise the source key is kept, taken from an earlier mapping, shared with an
 * equal or template item, overwritten in place, or replaced by the next free key. Most of these
 * choices are stored in per-kind mapping dictionaries on the Localizer, so later calls for the
 * same source key can reuse them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Localizing;

internal partial class Localizer : ILocalizer
{
    /// <summary>
    /// Returns the target key for a row function call item. The source item is read from the source
    /// table, or created for the key when absent, and a clone of it is what may be added to the
    /// target.
    /// </summary>
    private Key16 LocalizeRowSintralFunctionTableItem([NotNull] ITableRefRowSintralFunctionCall sourceTableRowSintralFunction, [NotNull] ITableRefRowSintralFunctionCall targetTableRowSintralFunction, Key16 key)
    {
        // Key 0 is returned as is, with no lookup and no mapping entry.
        if (key.Key == 0) {
            return key;
        }

        var sourceTableItemRowSintralFunction = sourceTableRowSintralFunction.ContainsKey(key) ? sourceTableRowSintralFunction[key] : sourceTableRowSintralFunction.CreateItem(key);
        // Key changes below are made on this clone, so the source item keeps its own key.
        var localizedTableItemRowSintralFunction = sourceTableItemRowSintralFunction.PhxClone();

        if (!string.IsNullOrEmpty(sourceTableItemRowSintralFunction.MatchingName)) {
            // The first target item whose matching name equals the source's under ordinal,
            // case-sensitive comparison wins. A null or empty name skips this search.
            var sameMatchingNameTableItemRowSintralFunction =
                targetTableRowSintralFunction.FirstOrDefault(item => string.CompareOrdinal(item.MatchingName, sourceTableItemRowSintralFunction.MatchingName) == 0);
            if (sameMatchingNameTableItemRowSintralFunction != null) {
                // The mapping is recorded before the overwrite check. A non-overwritable match is
                // still used, just left unchanged.
                _mappingRowSintralFunctionKey[key] = sameMatchingNameTableItemRowSintralFunction.Key;
                // Bearbeitung bestehender Funktion
                if (sameMatchingNameTableItemRowSintralFunction.IsOverwritable) {
                    sourceTableItemRowSintralFunction.CopyTo(sameMatchingNameTableItemRowSintralFunction, false);
                }
                return sameMatchingNameTableItemRowSintralFunction.Key;
            }
        }

        // The key is free in the target, so the item keeps it. For example, source key 5 with no
        // target item 5 becomes target key 5.
        if (!targetTableRowSintralFunction.ContainsKey(key)) { // Key noch nicht vergeben!
            localizedTableItemRowSintralFunction.Key = key;
            _mappingRowSintralFunctionKey[key]       = localizedTableItemRowSintralFunction.Key;
        } else if (_mappingRowSintralFunctionKey.TryGetValue(key, out var localizedTemp)) { // Key bereits vergeben für SAME referenziertes Muster
            // An earlier mapping takes precedence over the checks below, so the same source key
            // resolves to the same target key while the mapping is kept.
            localizedTableItemRowSintralFunction.Key = localizedTemp;
            return localizedTableItemRowSintralFunction.Key;
        } else if (targetTableRowSintralFunction[key].IsFromTemplate) { 
            _mappingRowSintralFunctionKey[key]       = localizedTableItemRowSintralFunction.Key;
            return localizedTableItemRowSintralFunction.Key;
        } else if (targetTableRowSintralFunction[key].IsEqual(sourceTableItemRowSintralFunction)) {
            _mappingRowSintralFunctionKey[key]       = localizedTableItemRowSintralFunction.Key;
            return sourceTableItemRowSintralFunction.Key;
        }
        else if(targetTableRowSintralFunction[key] is var targetItemRowSintralFunction)
        {
            // A differing but overwritable item is updated in place from the source and keeps its
            // key. No mapping entry is written in this case.
            if (targetItemRowSintralFunction.IsOverwritable) {
                // Bearbeitung bestehender Funktion
                sourceTableItemRowSintralFunction.CopyTo(targetItemRowSintralFunction, false);

                return targetItemRowSintralFunction.Key;
            }

            // Otherwise the clone moves to the next free key. For example, with target key 5
            // taken, source key 5 may become 9, and the mapping records 5 to 9.
            localizedTableItemRowSintralFunction.Key  = targetTableRowSintralFunction.GetNextFreeKey();
            _mappingRowSintralFunctionKey[key]        = localizedTableItemRowSintralFunction.Key;
        }
        // Only the free-key and new-key branches reach this point; every other branch has already
        // returned.
        targetTableRowSintralFunction.Add(localizedTableItemRowSintralFunction);

        return localizedTableItemRowSintralFunction.Key;
    }


    /// <summary>
    /// Resolves a Yci item like the row function method does, and also handles single-pattern
    /// nodes. sourceSinglePatternKey picks a node in the source item, and targetSinglePatternKey is
    /// the key that node gets in the target.
    /// </summary>
    private Key16 LocalizeYciTableItem([NotNull] ITableRefYci sourceTableYci, [NotNull] ITableRefYci targetTableYci, Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
    {
        if (key.Key == 0) {
            return key;
        }

        var sourceTableItemYci = sourceTableYci.ContainsKey(key) ? sourceTableYci[key] : sourceTableYci.CreateItem(key);
        // A Direct item maps straight to the target table's Yc item when one exists, without a
        // mapping entry. Without a Yc, it is handled like any other item.
        if (sourceTableItemYci.ItemType == TableItemYciType.Direct &&  targetTableYci.Yc != null) // Direct
        {
            return targetTableYci.Yc.Key;
        }

        if (!string.IsNullOrEmpty(sourceTableItemYci.MatchingName)) {
            var sameMatchingNameTableItemYci = targetTableYci.FirstOrDefault(item => string.CompareOrdinal(item.MatchingName, sourceTableItemYci.MatchingName) == 0);
            if (sameMatchingNameTableItemYci != null) {
                _mappingYciKey[key] = sameMatchingNameTableItemYci.Key;
                if (sameMatchingNameTableItemYci.IsOverwritable) {
                    // Nodes are left out of the bulk copy. Only the node of the given single
                    // pattern is then copied, re-keyed to targetSinglePatternKey. A zero source
                    // pattern key copies no node.
                    sourceTableItemYci.CopyToWithoutSinglePatternNodes(sameMatchingNameTableItemYci, false);
                    if (sourceSinglePatternKey.Key != 0) {
                        var sourceSinglePatternNode =
                            sourceTableItemYci.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                        if (sourceSinglePatternNode != null) {
                            var targetYciNode = sameMatchingNameTableItemYci.CreateNode(targetSinglePatternKey);
                            sourceSinglePatternNode.CopyTo(targetYciNode, true);
                            sameMatchingNameTableItemYci.AddNode(targetYciNode);
                        }
                    }
                }

                return sameMatchingNameTableItemYci.Key;
            }
        }

        var localizedTableItemYci = sourceTableItemYci.PhxClone();
        if (targetTableYci.ContainsKey(key)) // Key bereits vergeben!
        {
            // A mapping from an earlier call is reused before any comparison is made.
            if (_mappingYciKey.TryGetValue(key, out var localizedTemp)) // Key bereits vergeben für SAME referenziertes Muster
            {
                localizedTableItemYci.Key = localizedTemp;
                return localizedTableItemYci.Key;
            }
            if (targetTableYci[key].IsFromTemplate) {
                    _mappingYciKey[key]       = localizedTableItemYci.Key;
                    return localizedTableItemYci.Key;
                }

            // Indices count as differing only when both are set and unequal. Target 2 with source
            // 3 differ, while an unset target index with source 3 does not. A differing index
            // rules out both sharing and overwriting and forces a new key.
            var yciIndexDiffers = targetTableYci[key].YciIndex.HasValue && sourceTableItemYci.YciIndex.HasValue &&
                                  targetTableYci[key].YciIndex.Value != sourceTableItemYci.YciIndex.Value;
            if (!yciIndexDiffers &&
                targetTableYci[key].IsEqual(sourceTableItemYci)) {
                // The equal target item is shared but still receives the source's node for this
                // single pattern, keyed to targetSinglePatternKey.
                if (sourceSinglePatternKey.Key != 0) {
                    var sourceSinglePatternNode =
                        sourceTableItemYci.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                    if (sourceSinglePatternNode != null) {
                        var targetYciNode = targetTableYci[key].CreateNode(targetSinglePatternKey);
                        sourceSinglePatternNode.CopyTo(targetYciNode, true);
                        targetTableYci[key].AddNode(targetYciNode);
                    }
                }

                _mappingYciKey[key]       = localizedTableItemYci.Key;
                return sourceTableItemYci.Key;
            }

            {
                var targetTableItemYci = targetTableYci[key];
                // Overwriting also requires the same item type, and a type mismatch falls through
                // to a new key. Like the row function case, this branch writes no mapping entry.
                if (!yciIndexDiffers && targetTableItemYci.IsOverwritable && targetTableItemYci.ItemType == sourceTableItemYci.ItemType) {
                    // Bearbeitung bestehender Funktion
                    sourceTableItemYci.CopyTo(targetTableItemYci, false);

                    return targetTableItemYci.Key;
                }

                // A new key is assigned when the index differs, the item is not overwritable, or
                // the types differ.
                localizedTableItemYci.Key = targetTableYci.GetNextFreeKey();
                _mappingYciKey[key]       = localizedTableItemYci.Key;
            }
        }
        else // Key noch nicht vergeben!
        {
            localizedTableItemYci.Key = key;
            _mappingYciKey[key]       = localizedTableItemYci.Key;
        }

        targetTableYci.Add(localizedTableItemYci);
        return localizedTableItemYci.Key;
    }

    /// <summary>
    /// Mirrors LocalizeYciTableItem for Ycli items. It uses Ycl for Direct items, YcliIndex for the
    /// index check and _mappingYcliKey for the recorded key choices.
    /// </summary>
    private Key16 LocalizeYcliTableItem([NotNull] ITableRefYcli sourceTableYcli, [NotNull] ITableRefYcli targetTableYcli, Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
    {
        if (key.Key == 0) {
            return key;
        }

        var sourceTableItemYcli = sourceTableYcli.ContainsKey(key) ? sourceTableYcli[key] : sourceTableYcli.CreateItem(key);
        // If the target table has no Ycl, a Direct item goes through the normal matching below.
        if (sourceTableItemYcli.ItemType == TableItemYcliType.Direct &&  targetTableYcli.Ycl != null) // Direct
        {
            return targetTableYcli.Ycl.Key;
        }

        if (!string.IsNullOrEmpty(sourceTableItemYcli.MatchingName)) {
            var sameMatchingNameTableItemYcli = targetTableYcli.FirstOrDefault(item => string.CompareOrdinal(item.MatchingName, sourceTableItemYcli.MatchingName) == 0);
            if (sameMatchingNameTableItemYcli != null) {
                _mappingYcliKey[key] = sameMatchingNameTableItemYcli.Key;
                if (sameMatchingNameTableItemYcli.IsOverwritable) {
                    // Only the node bound to sourceSinglePatternKey is moved, under
                    // targetSinglePatternKey.
                    sourceTableItemYcli.CopyToWithoutSinglePatternNodes(sameMatchingNameTableItemYcli, false);
                    if (sourceSinglePatternKey.Key != 0) {
                        var sourceSinglePatternNode =
                            sourceTableItemYcli.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                        if (sourceSinglePatternNode != null) {
                            var targetYcliNode = sameMatchingNameTableItemYcli.CreateNode(targetSinglePatternKey);
                            sourceSinglePatternNode.CopyTo(targetYcliNode, true);
                            sameMatchingNameTableItemYcli.AddNode(targetYcliNode);
                        }
                    }
                }

                return sameMatchingNameTableItemYcli.Key;
            }
        }

        var localizedTableItemYcli = sourceTableItemYcli.PhxClone();
        if (targetTableYcli.ContainsKey(key)) // Key bereits vergeben!
        {
            if (_mappingYcliKey.TryGetValue(key, out var localizedTemp)) // Key bereits vergeben für SAME referenziertes Muster
            {
                localizedTableItemYcli.Key = localizedTemp;
                return localizedTableItemYcli.Key;
            }
            if (targetTableYcli[key].IsFromTemplate) {
                    _mappingYcliKey[key]       = localizedTableItemYcli.Key;
                    return localizedTableItemYcli.Key;
                }

            // If either index is unset, the indices are treated as matching.
            var ycliIndexDiffers = targetTableYcli[key].YcliIndex.HasValue && sourceTableItemYcli.YcliIndex.HasValue &&
                                   targetTableYcli[key].YcliIndex.Value != sourceTableItemYcli.YcliIndex.Value;
            if (!ycliIndexDiffers &&
                targetTableYcli[key].IsEqual(sourceTableItemYcli)) { // YCLI muss auch bei SAME referenziertes Muster kopiert werden
                if (sourceSinglePatternKey.Key != 0) {
                    var sourceSinglePatternNode =
                        sourceTableItemYcli.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                    if (sourceSinglePatternNode != null) {
                        var targetYcliNode = targetTableYcli[key].CreateNode(targetSinglePatternKey);
                        sourceSinglePatternNode.CopyTo(targetYcliNode, true);
                        targetTableYcli[key].AddNode(targetYcliNode);
                    }
                }

                _mappingYcliKey[key]       = localizedTableItemYcli.Key;
                return sourceTableItemYcli.Key;
            }

            {
                var targetTableItemYcli = targetTableYcli[key];
                // Item type and index must both agree before the existing target item is
                // overwritten in place.
                if (!ycliIndexDiffers && targetTableItemYcli.IsOverwritable && targetTableItemYcli.ItemType == sourceTableItemYcli.ItemType) {
                    // Bearbeitung bestehender Funktion
                    sourceTableItemYcli.CopyTo(targetTableItemYcli, false);

                    return targetTableItemYcli.Key;
                }

                // The clone gets an unused target key, and that key is recorded for later calls
                // with the same source key.
                localizedTableItemYcli.Key    = targetTableYcli.GetNextFreeKey();
                _mappingYcliKey[key]          = localizedTableItemYcli.Key;
            }
        }
        else // Key noch nicht vergeben!
        {
            localizedTableItemYcli.Key   = key;
            _mappingYcliKey[key]         = localizedTableItemYcli.Key;
        }

        // Reached only with a free source key or a newly assigned key.
        targetTableYcli.Add(localizedTableItemYcli);
        return localizedTableItemYcli.Key;
    }
}
