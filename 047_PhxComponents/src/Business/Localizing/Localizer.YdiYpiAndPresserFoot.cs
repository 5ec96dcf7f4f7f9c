/*
 * Maps one key from a source pattern's table into a target pattern's table and returns the key the
 * target should use. There is one method per table kind: the bar table, the yarn index table and
 * the presser foot correction table. Each records its decision in its own key dictionary of the
 * partial Localizer (_mappingYdiKey, _mappingYpiKey or _mappingPresserFootCorrectionKey), so later
 * lookups of the same source key can be redirected. The steps are tried in order: a zero key
 * passes through, then a match by MatchingName, then handling of a key that already exists in the
 * target. Only if none of these settles the key is the source item added as a new target item.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Localizing
{
    internal partial class Localizer : ILocalizer
    {
        #region Local bar table

        /// <summary>
        /// Returns the target key for source bar-table item `key`. Along the way it may overwrite a
        /// target item, attach the source single pattern's node to it, or add a copy of the source
        /// item to targetTableYdi.
        /// </summary>
        private Key16 LocalizeYdiTableItem([NotNull] ITableRefYdi sourceTableYdi, [NotNull] ITableRefYdi targetTableYdi, Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
        {
            // Key 0 comes back unchanged, and nothing is written to _mappingYdiKey.
            if (key.Key == 0)
                return key;

            // When the source table lacks the key, an item is built with CreateItem(key), so the
            // rest of the method still has an item to work from.
            var sourceTableItemYdi = (sourceTableYdi.ContainsKey(key) ? sourceTableYdi[key] : sourceTableYdi.CreateItem(key));

            // Items of type Yd resolve straight to the target's own Yd item when there is one. No
            // mapping entry is recorded for this case.
            if (sourceTableItemYdi.ItemType == TableItemYdiType.Yd && targetTableYdi.Yd != null)
                return targetTableYdi.Yd.Key;

            // A name match is checked before any key comparison and before the _mappingYdiKey
            // lookup below, so a match by name takes precedence over both.
            if (!string.IsNullOrEmpty(sourceTableItemYdi.MatchingName))
            {
                // The comparison is ordinal and case-sensitive, and the first matching target item
                // wins.
                var existItemTableYdi = targetTableYdi.FirstOrDefault(item => string.CompareOrdinal(item.MatchingName, sourceTableItemYdi.MatchingName) == 0);

                if (existItemTableYdi != null)
                {
                    // The redirect is recorded even when the matched item is not overwritable. In
                    // that case the target keeps its own content, but the source key still
                    // resolves to it.
                    _mappingYdiKey[key] = existItemTableYdi.Key;

                    if (existItemTableYdi.IsOverwritable)
                    {
                        sourceTableItemYdi.CopyToWithoutSinglePatternNodes(existItemTableYdi, false);

                        if (sourceSinglePatternKey.Key != 0)
                        {
                            // Only the node belonging to the source single pattern is carried
                            // over. It is recreated under targetSinglePatternKey, and with a zero
                            // sourceSinglePatternKey no node is copied at all.
                            var sourceItemNodeYdi = sourceTableItemYdi.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                            if (sourceItemNodeYdi != null)
                            {
                                var targetItemNodeYdi = existItemTableYdi.CreateNode(targetSinglePatternKey);
                                sourceItemNodeYdi.CopyTo(targetItemNodeYdi, true);
                                existItemTableYdi.AddNode(targetItemNodeYdi);
                            }
                        }
                    }
                    return existItemTableYdi.Key;
                }
            }

            // The copy is built from the source table before any branch is chosen. It only reaches
            // the target table on the two paths that end at the Add call below.
            var targetTableItemYdi = sourceTableYdi.CreateItem();
            sourceTableItemYdi.CopyToWithoutSinglePatternNodes(targetTableItemYdi, true);

            // The source key is already taken in the target, so the method must reuse that item,
            // overwrite it, or move the copy to another key.
            if (targetTableYdi.ContainsKey(key))
            {
                // A key resolved earlier returns that earlier result, so repeated references to
                // one source key stay consistent.
                if (_mappingYdiKey.TryGetValue(key, out var newKey))
                {
                    return newKey;
                }

                // Template items are kept untouched, and the source key maps onto them as they
                // are.
                if (targetTableYdi[key].IsFromTemplate)
                {
                    _mappingYdiKey[key] = key;
                    return key;
                }

                var targetYdiIndex = targetTableYdi[key].YdiIndex;
                var sourceYdiIndex = sourceTableItemYdi.YdiIndex;
                // The indexes count as different only when both are set and unequal. For example,
                // target 3 and source 5 are different. Target null and source 5 are not, so a
                // missing index never blocks reuse.
                var isYdiIndexDifferent = targetYdiIndex.HasValue && sourceYdiIndex.HasValue && targetYdiIndex.Value != sourceYdiIndex.Value;

                // Same index and equal content means both patterns share the existing item. Only
                // the node for this pattern is added to it.
                if (!isYdiIndexDifferent && targetTableYdi[key].IsEqual(sourceTableItemYdi))
                {
                    if (sourceSinglePatternKey.Key != 0)
                    {
                        var sourceItemNodeYdi = sourceTableItemYdi.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                        if (sourceItemNodeYdi != null)
                        {
                            var targetItemNodeYdi = targetTableYdi[key].CreateNode(targetSinglePatternKey);
                            sourceItemNodeYdi.CopyTo(targetItemNodeYdi, true);
                            targetTableYdi[key].AddNode(targetItemNodeYdi);
                        }
                    }
                    _mappingYdiKey[key] = key;

                    // This returns the source item's key rather than `key`, even though the
                    // mapping just recorded maps `key` to itself.
                    return sourceTableItemYdi.Key;
                }

                var existingItemTableYdi = targetTableYdi[key];

                // Overwriting in place also requires the same ItemType. An item of another type is
                // never replaced here.
                if (!isYdiIndexDifferent && existingItemTableYdi.IsOverwritable && existingItemTableYdi.ItemType == sourceTableItemYdi.ItemType)
                {
                    sourceTableItemYdi.CopyToWithoutSinglePatternNodes(existingItemTableYdi, false);

                    if (sourceSinglePatternKey.Key != 0)
                    {
                        var sourceItemNodeYdi = sourceTableItemYdi.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                        if (sourceItemNodeYdi != null)
                        {
                            var targetItemNodeYdi = existingItemTableYdi.CreateNode(targetSinglePatternKey);
                            sourceItemNodeYdi.CopyTo(targetItemNodeYdi, true);
                            existingItemTableYdi.AddNode(targetItemNodeYdi);
                        }
                    }

                    _mappingYdiKey[key] = key;

                    return existingItemTableYdi.Key;
                }

                // All reuse options have failed, so the copy moves to a fresh key. For example, if
                // source key 4 collides and GetNextFreeKey yields 9, the copy is stored as 9 and
                // the mapping records 4 to 9.
                targetTableItemYdi.Key = targetTableYdi.GetNextFreeKey();
                _mappingYdiKey[key] = targetTableItemYdi.Key;
            }
            else
            {
                // With no collision, the copy keeps the source key, which maps to itself.
                targetTableItemYdi.Key = key;
                _mappingYdiKey[key] = targetTableItemYdi.Key;
            }

            // This is reached only from the fresh-key and no-collision paths. Every other path has
            // already returned.
            targetTableYdi.Add(targetTableItemYdi);

            return targetTableItemYdi.Key;
        }

        #endregion

        #region Yarn index table

        /// <summary>
        /// Does the same as the bar-table method for yarn index items, with YpiIndex as the index
        /// compared. There is no Yd shortcut, and the in-place overwrite below does not compare
        /// item types.
        /// </summary>
        private Key16 LocalizeYpiTableItem([NotNull] ITableRefYpi sourceTableYpi, [NotNull] ITableRefYpi targetTableYpi, Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
        {
            // Key 0 is returned as is, and no mapping is stored.
            if (key.Key == 0)
                return key;

            // If the source table lacks `key`, an item built by CreateItem(key) stands in for it
            // for the rest of the method.
            var sourceTableItemYpi = sourceTableYpi.ContainsKey(key) ? sourceTableYpi[key] : sourceTableYpi.CreateItem(key);

            // Matching by name comes first, ahead of the key collision checks and the
            // _mappingYpiKey lookup.
            if (!string.IsNullOrEmpty(sourceTableItemYpi.MatchingName))
            {
                var existItemTableYpi = targetTableYpi.FirstOrDefault(item => string.CompareOrdinal(item.MatchingName, sourceTableItemYpi.MatchingName) == 0);

                if (existItemTableYpi != null)
                {
                    // The source key is redirected to the named target item whether or not that
                    // item may be overwritten.
                    _mappingYpiKey[key] = existItemTableYpi.Key;

                    if (existItemTableYpi.IsOverwritable)
                    {
                        sourceTableItemYpi.CopyToWithoutSinglePatternNodes(existItemTableYpi, false);
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            // Only the node of the source single pattern is copied, re-keyed to
                            // targetSinglePatternKey. A zero source key skips this step.
                            var sourceItemNodeYpi = sourceTableItemYpi.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                            if (sourceItemNodeYpi != null)
                            {
                                var targetItemNodeYpi = existItemTableYpi.CreateNode(targetSinglePatternKey);
                                sourceItemNodeYpi.CopyTo(targetItemNodeYpi, true);
                                existItemTableYpi.AddNode(targetItemNodeYpi);
                            }
                        }
                    }
                    return existItemTableYpi.Key;
                }
            }

            // This copy is only added to the target table if the method falls through to the final
            // Add.
            var targetTableItemYpi = sourceTableYpi.CreateItem();
            sourceTableItemYpi.CopyToWithoutSinglePatternNodes(targetTableItemYpi, true);

            if (targetTableYpi.ContainsKey(key))
            {
                // An earlier decision for this key wins over the reuse checks that follow.
                if (_mappingYpiKey.TryGetValue(key, out var newKey))
                {
                    return newKey;
                }

                // A template item keeps its content, and the source key maps onto it unchanged.
                if (targetTableYpi[key].IsFromTemplate)
                {
                    _mappingYpiKey[key] = key;
                    return key;
                }

                var targetYpiIndex = targetTableYpi[key].YpiIndex;
                var sourceYpiIndex = sourceTableItemYpi.YpiIndex;
                // This is true only when both indexes have values and they differ. Target 2 with
                // source null counts as not different.
                var isYpiIndexDifferent = targetYpiIndex.HasValue && sourceYpiIndex.HasValue && targetYpiIndex.Value != sourceYpiIndex.Value;

                // Equal content at the same index is shared, with only this pattern's node
                // appended.
                if (!isYpiIndexDifferent && targetTableYpi[key].IsEqual(sourceTableItemYpi))
                {
                    if (sourceSinglePatternKey.Key != 0)
                    {
                        var sourceItemNodeYpi = sourceTableItemYpi.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                        if (sourceItemNodeYpi != null)
                        {
                            var targetItemNodeYpi = targetTableYpi[key].CreateNode(targetSinglePatternKey);
                            sourceItemNodeYpi.CopyTo(targetItemNodeYpi, true);
                            targetTableYpi[key].AddNode(targetItemNodeYpi);
                        }
                    }
                    _mappingYpiKey[key] = key;

                    return sourceTableItemYpi.Key;
                }

                var existingItemTableYpi = targetTableYpi[key];

                // Unlike the bar and presser foot tables, an overwritable item is overwritten here
                // regardless of its ItemType.
                if (!isYpiIndexDifferent && existingItemTableYpi.IsOverwritable)
                {
                    sourceTableItemYpi.CopyToWithoutSinglePatternNodes(existingItemTableYpi, false);

                    if (sourceSinglePatternKey.Key != 0)
                    {
                        var sourceItemNodeYpi = sourceTableItemYpi.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                        if (sourceItemNodeYpi != null)
                        {
                            var targetItemNodeYpi = existingItemTableYpi.CreateNode(targetSinglePatternKey);
                            sourceItemNodeYpi.CopyTo(targetItemNodeYpi, true);
                            existingItemTableYpi.AddNode(targetItemNodeYpi);
                        }
                    }

                    _mappingYpiKey[key] = key;

                    return existingItemTableYpi.Key;
                }

                // The copy gets the next free target key, and the source key is mapped to it.
                targetTableItemYpi.Key = targetTableYpi.GetNextFreeKey();
                _mappingYpiKey[key] = targetTableItemYpi.Key;
            }
            else
            {
                targetTableItemYpi.Key = key;
                _mappingYpiKey[key] = targetTableItemYpi.Key;
            }

            // Only the fresh-key and the no-collision paths reach this Add.
            targetTableYpi.Add(targetTableItemYpi);

            return targetTableItemYpi.Key;
        }

        #endregion

        #region Pressor foot correction table

        /// <summary>
        /// Maps presser foot correction items by the same steps as the bar table, comparing
        /// EsciIndex instead. It keeps the same ItemType check on overwrite but has no Yd shortcut.
        /// </summary>
        private Key16 LocalizePresserFootCorrectionTableItem([NotNull] ITableRefPresserFootCorrection sourceTablePresserFootCorrection, [NotNull] ITableRefPresserFootCorrection targetTablePresserFootCorrection, Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
        {
            // Key 0 means no item is referenced and is returned unchanged without a mapping.
            if (key.Key == 0)
                return key;

            // If the source table lacks the key, an item created with CreateItem(key) fills in so
            // the name and content checks still work.
            var sourceTableItemPresserFootCorrection = sourceTablePresserFootCorrection.ContainsKey(key) ? sourceTablePresserFootCorrection[key] : sourceTablePresserFootCorrection.CreateItem(key);

            if (!string.IsNullOrEmpty(sourceTableItemPresserFootCorrection.MatchingName))
            {
                // The first target item with an ordinally equal MatchingName is taken as the
                // counterpart.
                var existItemTablePresserFootCorrection = targetTablePresserFootCorrection.FirstOrDefault(item => string.CompareOrdinal(item.MatchingName, sourceTableItemPresserFootCorrection.MatchingName) == 0);

                if (existItemTablePresserFootCorrection != null)
                {
                    // The redirect holds even if the matched item's content cannot be overwritten.
                    _mappingPresserFootCorrectionKey[key] = existItemTablePresserFootCorrection.Key;

                    if (existItemTablePresserFootCorrection.IsOverwritable)
                    {
                        sourceTableItemPresserFootCorrection.CopyToWithoutSinglePatternNodes(existItemTablePresserFootCorrection, false);

                        if (sourceSinglePatternKey.Key != 0)
                        {
                            // Only the node for the source single pattern moves across, under
                            // targetSinglePatternKey. A zero key skips it.
                            var sourceItemNodePresserFootCorrection = sourceTableItemPresserFootCorrection.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                            if (sourceItemNodePresserFootCorrection != null)
                            {
                                var targetItemNodePresserFootCorrection = existItemTablePresserFootCorrection.CreateNode(targetSinglePatternKey);
                                sourceItemNodePresserFootCorrection.CopyTo(targetItemNodePresserFootCorrection, true);
                                existItemTablePresserFootCorrection.AddNode(targetItemNodePresserFootCorrection);
                            }
                        }
                    }
                    return existItemTablePresserFootCorrection.Key;
                }
            }

            // This copy is added to the target only at the end, on the fresh-key or no-collision
            // path.
            var targetTableItemPresserFootCorrection = sourceTablePresserFootCorrection.CreateItem();
            sourceTableItemPresserFootCorrection.CopyToWithoutSinglePatternNodes(targetTableItemPresserFootCorrection, true);

            if (targetTablePresserFootCorrection.ContainsKey(key))
            {
                // A key already mapped earlier returns that result before any content comparison.
                if (_mappingPresserFootCorrectionKey.TryGetValue(key, out var newKey))
                {
                    return newKey;
                }

                // Template items are reused as they stand, and nothing from the source is copied
                // into them.
                if (targetTablePresserFootCorrection[key].IsFromTemplate)
                {
                    _mappingPresserFootCorrectionKey[key] = key;
                    return key;
                }

                var targetEsciIndex = targetTablePresserFootCorrection[key].EsciIndex;
                var sourceEsciIndex = sourceTableItemPresserFootCorrection.EsciIndex;
                // A null index on either side counts as matching. For example, target 1 and source
                // null are not different.
                var isEsciIndexDifferent = targetEsciIndex.HasValue && sourceEsciIndex.HasValue && targetEsciIndex.Value != sourceEsciIndex.Value;

                // Identical content at a matching index lets both patterns share the item, with
                // this pattern's node added.
                if (!isEsciIndexDifferent && targetTablePresserFootCorrection[key].IsEqual(sourceTableItemPresserFootCorrection))
                {
                    if (sourceSinglePatternKey.Key != 0)
                    {
                        var sourceItemNodePresserFootCorrection = sourceTableItemPresserFootCorrection.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                        if (sourceItemNodePresserFootCorrection != null)
                        {
                            var targetItemNodePresserFootCorrection = targetTablePresserFootCorrection[key].CreateNode(targetSinglePatternKey);
                            sourceItemNodePresserFootCorrection.CopyTo(targetItemNodePresserFootCorrection, true);
                            targetTablePresserFootCorrection[key].AddNode(targetItemNodePresserFootCorrection);
                        }
                    }
                    _mappingPresserFootCorrectionKey[key] = key;

                    return sourceTableItemPresserFootCorrection.Key;
                }

                var existingItemTablePresserFootCorrection = targetTablePresserFootCorrection[key];

                // In-place overwrite needs an unchanged index, an overwritable item and an equal
                // ItemType. Otherwise the copy takes a new key.
                if (!isEsciIndexDifferent && existingItemTablePresserFootCorrection.IsOverwritable && existingItemTablePresserFootCorrection.ItemType == sourceTableItemPresserFootCorrection.ItemType)
                {
                    sourceTableItemPresserFootCorrection.CopyToWithoutSinglePatternNodes(existingItemTablePresserFootCorrection, false);

                    if (sourceSinglePatternKey.Key != 0)
                    {
                        var sourceItemNodePresserFootCorrection = sourceTableItemPresserFootCorrection.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
                        if (sourceItemNodePresserFootCorrection != null)
                        {
                            var targetItemNodePresserFootCorrection = existingItemTablePresserFootCorrection.CreateNode(targetSinglePatternKey);
                            sourceItemNodePresserFootCorrection.CopyTo(targetItemNodePresserFootCorrection, true);
                            existingItemTablePresserFootCorrection.AddNode(targetItemNodePresserFootCorrection);
                        }
                    }

                    _mappingPresserFootCorrectionKey[key] = key;

                    return existingItemTablePresserFootCorrection.Key;
                }

                // GetNextFreeKey supplies the new target key, and the source key is mapped to it
                // for later lookups.
                targetTableItemPresserFootCorrection.Key = targetTablePresserFootCorrection.GetNextFreeKey();
                _mappingPresserFootCorrectionKey[key] = targetTableItemPresserFootCorrection.Key;
            }
            else
            {
                targetTableItemPresserFootCorrection.Key = key;
                _mappingPresserFootCorrectionKey[key] = targetTableItemPresserFootCorrection.Key;
            }

            // The copy is added only on the fresh-key or no-collision paths. Every earlier branch
            // has already returned.
            targetTablePresserFootCorrection.Add(targetTableItemPresserFootCorrection);

            return targetTableItemPresserFootCorrection.Key;
        }
        #endregion
    }
}
