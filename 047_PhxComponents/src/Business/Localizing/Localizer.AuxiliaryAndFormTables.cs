/*
 * Copies items of auxiliary and form tables from a source set of pattern tables into a target set,
 * and records for each table kind which target key each source key now stands for. Every method
 * treats key 0 as "no item" and either returns it or stops. The three keyed tables (take-down
 * auxiliary, needle bed distance, single pattern group) reuse a target item at the same key when
 * that item comes from a template or is equal to the source; otherwise they add a copy under the
 * same key or under the next free key. The form tables match items by Id or by name instead, and
 * border colors first localize their form piece key through the form piece method. The _mapping
 * dictionaries persist between calls, so in the branches that consult them, a repeated source key
 * resolves to the key found the first time.
 */
using JetBrains.Annotations;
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
        // TakeDownAuxiliary Localization

        private Key16 LocalizeTakeDownAuxiliaryTableItem(
            [NotNull] ITableRefTakeDownAuxiliary sourceTableTakeDownAuxiliary,
            [NotNull] ITableRefTakeDownAuxiliary targetTableTakeDownAuxiliary,
            Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
        {
            // Returns the target key for the source key and copies the source item into the target
            // table when no fitting item exists. When a single pattern key is given, the source
            // node for that pattern is also copied into a reused target item, re-keyed to
            // targetSinglePatternKey.
            if (key.Key is 0)
            {
                return key;
            }

            // A key that is absent in the source still yields an item, created by the source table
            // for that key, so the steps below always have an item to compare and copy.
            var sourceTableItemTakeDownAuxiliary = sourceTableTakeDownAuxiliary.ContainsKey(key)
                ? sourceTableTakeDownAuxiliary[key]
                : sourceTableTakeDownAuxiliary.CreateItem(key);

            ITableItemRefTakeDownAuxiliary tableItemTakeDownAuxiliary;

            // A non-empty MatchingName takes precedence over keys: the first target item with the
            // same name (compared ordinally) is reused, whatever its key is.
            if (!string.IsNullOrEmpty(sourceTableItemTakeDownAuxiliary.MatchingName))
            {
                var targetTableItemTakeDownAuxiliary =
                    targetTableTakeDownAuxiliary.FirstOrDefault(
                        item => string.CompareOrdinal(item.MatchingName, sourceTableItemTakeDownAuxiliary.MatchingName) == 0);


                if (targetTableItemTakeDownAuxiliary != null)
                {
                    // The mapping is recorded even when the target item is not overwritable; in
                    // that case the target content stays untouched and only its key is returned.
                    _mappingTakeDownAuxiliaryKey[key] = targetTableItemTakeDownAuxiliary.Key;
                    if (targetTableItemTakeDownAuxiliary.IsOverwritable)
                    {
                        // Passes flag false and leaves nodes out, so that below only the node of
                        // the current single pattern is transferred, not all nodes of the source
                        // item.
                        sourceTableItemTakeDownAuxiliary.CopyToWithoutSinglePatternNodes(targetTableItemTakeDownAuxiliary, false);

                        // SinglePatternKey Localization
                        if (sourceSinglePatternKey.Key != 0)
                        {
                            var matchingTableItemTakeDownAuxiliaryNode =
                                sourceTableItemTakeDownAuxiliary.Nodes.FirstOrDefault(
                                    item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                            if (matchingTableItemTakeDownAuxiliaryNode != null)
                            {
                                var node = targetTableItemTakeDownAuxiliary.CreateNode(targetSinglePatternKey);
                                matchingTableItemTakeDownAuxiliaryNode.CopyTo(node, true);
                                targetTableItemTakeDownAuxiliary.AddNode(node);
                            }
                        }
                    }
                    return targetTableItemTakeDownAuxiliary.Key;
                }
            }


            // Nach einem mit dem gleichen Schlüssel
            tableItemTakeDownAuxiliary = sourceTableTakeDownAuxiliary.CreateItem();
            // This copy is used only if no existing target item is reused; it is added at the end
            // under either the original key or a fresh one.
            sourceTableItemTakeDownAuxiliary.CopyToWithoutSinglePatternNodes(tableItemTakeDownAuxiliary, true);

            // Falls der aktuelle Schlüssel bereits existiert
            if (targetTableTakeDownAuxiliary.ContainsKey(key))
            {
                // A key mapped on an earlier call returns that target key, and the prepared copy
                // is dropped.
                if (_mappingTakeDownAuxiliaryKey.TryGetValue(key, out var targetKey))
                {
                    return targetKey;
                }

                // A template item in the target wins over the source content: the key maps to
                // itself and nothing is copied.
                if (targetTableTakeDownAuxiliary[key].IsFromTemplate)
                {
                    _mappingTakeDownAuxiliaryKey[key] = key;
                    return key;
                }

                // Wenn beide WPFIndex vorhanden und unterschiedlich sind -> neuen Schlüssel vergeben
                var differentWpfIndex =
                    targetTableTakeDownAuxiliary[key].WPFIndex != null &&
                    sourceTableItemTakeDownAuxiliary.WPFIndex != null &&
                    targetTableTakeDownAuxiliary[key].WPFIndex != sourceTableItemTakeDownAuxiliary.WPFIndex;

                // Items whose WPFIndex values are both set and differ are never merged, even if
                // they are otherwise equal or overwritable. For example, target index 3 and source
                // index 5 fall through to a new key, while null on either side does not block
                // reuse.
                if (!differentWpfIndex && targetTableTakeDownAuxiliary[key].IsEqual(sourceTableItemTakeDownAuxiliary))
                {
                    // SinglePatternKey Localization
                    if (sourceSinglePatternKey.Key != 0)
                    {
                        // An equal target item is reused, but it still receives the node for the
                        // current single pattern.
                        var matchingTableItemTakeDownAuxiliaryNode =
                            sourceTableItemTakeDownAuxiliary.Nodes.FirstOrDefault(item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                        if (matchingTableItemTakeDownAuxiliaryNode != null)
                        {
                            var node = targetTableTakeDownAuxiliary[key].CreateNode(targetSinglePatternKey);
                            matchingTableItemTakeDownAuxiliaryNode.CopyTo(node, true);
                            targetTableTakeDownAuxiliary[key].AddNode(node);
                        }
                    }

                    _mappingTakeDownAuxiliaryKey[key] = key;
                    return sourceTableItemTakeDownAuxiliary.Key;
                }

                var matchingValid = targetTableTakeDownAuxiliary[key];
                // An unequal but overwritable target item of the same ItemType is overwritten in
                // place and keeps its key, instead of a second item being added.
                if (!differentWpfIndex && matchingValid.IsOverwritable && matchingValid.ItemType == sourceTableItemTakeDownAuxiliary.ItemType)
                {
                    sourceTableItemTakeDownAuxiliary.CopyToWithoutSinglePatternNodes(matchingValid, false);

                    // SinglePatternKey Localization
                    if (sourceSinglePatternKey.Key != 0)
                    {
                        var matchingTableItemTakeDownAuxiliaryNode =
                            sourceTableItemTakeDownAuxiliary.Nodes.FirstOrDefault(
                                item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);

                        if (matchingTableItemTakeDownAuxiliaryNode != null)
                        {
                            var node = matchingValid.CreateNode(targetSinglePatternKey);
                            matchingTableItemTakeDownAuxiliaryNode.CopyTo(node, true);
                            matchingValid.AddNode(node);
                        }
                    }

                    _mappingTakeDownAuxiliaryKey[key] = key;
                    return matchingValid.Key;
                }

                // Otherwise the key belongs to an unrelated item, so the copy gets the next free
                // target key. If that key is 12, source key 7 maps to 12 and later lookups of 7
                // are redirected to it.
                tableItemTakeDownAuxiliary.Key = targetTableTakeDownAuxiliary.GetNextFreeKey();
                _mappingTakeDownAuxiliaryKey[key] = tableItemTakeDownAuxiliary.Key;
            }
            else
            {
                // The key is free in the target, so the copy keeps it, and the identity mapping is
                // still recorded so that later calls see the key as handled.
                tableItemTakeDownAuxiliary.Key = key;
                _mappingTakeDownAuxiliaryKey[key] = tableItemTakeDownAuxiliary.Key;
            }

            // Only the fall-through paths reach here; every reuse branch above has already
            // returned.
            targetTableTakeDownAuxiliary.Add(tableItemTakeDownAuxiliary);
            return tableItemTakeDownAuxiliary.Key;
        }

        /// <summary>
        /// Uses the same key resolution as for take-down auxiliaries, but without name matching,
        /// WPFIndex checks or overwriting. An earlier mapping, a template item or an equal item at
        /// the same key is reused; otherwise a clone is added under the same key or the next free
        /// key.
        /// </summary>
        private Key16 LocalizeNeedleBedDistanceTableItem(
            [NotNull] ITableRefNeedleBedDistance sourceNeedleBedDistance, [NotNull] ITableRefNeedleBedDistance targetTableNeedleBedDistance, Key16 key)
        {
            if (key.Key is 0) return key;

            var sourceTableItemNeedleBedDistance = sourceNeedleBedDistance.ContainsKey(key)
                ? sourceNeedleBedDistance[key]
                : sourceNeedleBedDistance.CreateItem(key);

            // The clone, not the source item, receives the target key and is added to the target
            // table.
            var tableItemNeedleBedDistance = sourceTableItemNeedleBedDistance.PhxClone();

            // Falls der aktuelle Schlüssel bereits existiert
            if (targetTableNeedleBedDistance.ContainsKey(key))
            {
                // An earlier mapping is returned directly, and the clone is discarded without
                // being added.
                if (_mappingNeedleBedDistanceKey.TryGetValue(key, out var offset))
                {
                    tableItemNeedleBedDistance.Key = offset;
                    return tableItemNeedleBedDistance.Key;
                }

                if (targetTableNeedleBedDistance[key].IsFromTemplate)
                {
                    // For template and equal items the clone keeps the key it took from the source
                    // item; that key is recorded and returned, and nothing is added.
                    _mappingNeedleBedDistanceKey[key] = tableItemNeedleBedDistance.Key;
                    return tableItemNeedleBedDistance.Key;
                }

                if (targetTableNeedleBedDistance[key].IsEqual(sourceTableItemNeedleBedDistance))
                {
                    _mappingNeedleBedDistanceKey[key] = tableItemNeedleBedDistance.Key;
                    return sourceTableItemNeedleBedDistance.Key;
                }

                // The key is taken by a different item, so the clone moves to the next free key
                // and the mapping redirects the source key there.
                tableItemNeedleBedDistance.Key = targetTableNeedleBedDistance.GetNextFreeKey();
                _mappingNeedleBedDistanceKey[key] = tableItemNeedleBedDistance.Key;
            }
            else
            {
                tableItemNeedleBedDistance.Key = key;
                _mappingNeedleBedDistanceKey[key] = tableItemNeedleBedDistance.Key;
            }
            targetTableNeedleBedDistance.Add(tableItemNeedleBedDistance);
            return tableItemNeedleBedDistance.Key;
        }
        /// <summary>
        /// Follows the same flow as the needle bed distance method, applied to single pattern
        /// groups.
        /// </summary>
        private Key16 LocalizeSinglePatternGroupTableItem(
            [NotNull] ITableRefSinglePatternGroup sourceTableSinglePatternGroup, [NotNull] ITableRefSinglePatternGroup targetTableSinglePatternGroup, Key16 key)
        {
            if (key.Key is 0) return key;

            var sourceTableItemSinglePatternGroup = sourceTableSinglePatternGroup.ContainsKey(key)
                ? sourceTableSinglePatternGroup[key]
                : sourceTableSinglePatternGroup.CreateItem(key);

            // The clone is what gets re-keyed and added; the source item itself is only compared.
            var tableItemSinglePatternGroup = sourceTableItemSinglePatternGroup.PhxClone();

            // Falls der aktuelle Schlüssel bereits existiert
            if (targetTableSinglePatternGroup.ContainsKey(key))
            {
                if (_mappingSinglePatternGroupKey.TryGetValue(key, out var offset))
                {
                    tableItemSinglePatternGroup.Key = offset;
                    return tableItemSinglePatternGroup.Key;
                }

                if (targetTableSinglePatternGroup[key].IsFromTemplate)
                {
                    _mappingSinglePatternGroupKey[key] = tableItemSinglePatternGroup.Key;
                    return tableItemSinglePatternGroup.Key;
                }

                if (targetTableSinglePatternGroup[key].IsEqual(sourceTableItemSinglePatternGroup))
                {
                    _mappingSinglePatternGroupKey[key] = tableItemSinglePatternGroup.Key;
                    return sourceTableItemSinglePatternGroup.Key;
                }

                tableItemSinglePatternGroup.Key = targetTableSinglePatternGroup.GetNextFreeKey();
                _mappingSinglePatternGroupKey[key] = tableItemSinglePatternGroup.Key;
            }
            else
            {
                tableItemSinglePatternGroup.Key = key;
                _mappingSinglePatternGroupKey[key] = tableItemSinglePatternGroup.Key;
            }
            targetTableSinglePatternGroup.Add(tableItemSinglePatternGroup);
            return tableItemSinglePatternGroup.Key;
        }


        // Undefined Keys ist nicht klar, daher nach Name

        private void LocalizeFormBorderColorTableItem(ITableRefFormBorderColor sourceTableFormBorderColor,
            ITableRefFormBorderColor targetTableFormBorderColor, Key16 sourceKey)
        {
            // Finds or adds the target form border color matching the source item at sourceKey;
            // the only result is the entry in _mappingFormBorderColorKey. Key 0 and keys missing
            // from the source are skipped, and no mapping entry is made for them.
            if (sourceKey.Key == 0)
            {
                return; // Kann nicht gemappt werden
            }

            if (!sourceTableFormBorderColor.ContainsKey(sourceKey))
            {
                return; // Keine Liste in der Quelle vorhanden
            }

            // Items are matched across the two tables by Id rather than by key, and the clone is
            // taken from the first source item carrying that Id.
            var sourceTableItemFormBorderColorId = sourceTableFormBorderColor[sourceKey].Id;

            var sourceTableItemFormBorderColor =
                sourceTableFormBorderColor.FirstOrDefault(item => item.Id == sourceTableItemFormBorderColorId)?.
                    PhxClone();

            var tableItemFormBorderColor =
                targetTableFormBorderColor.FirstOrDefault(item => item.Id == sourceTableItemFormBorderColorId);

            if (sourceTableItemFormBorderColor == null)
            {
                return;
            }

            // The casts reach the form piece tables that sit beside the border color tables; a
            // presenter of another type throws InvalidCastException.
            var sourceTableFormBorderColorPresenter = (IFormDataTablePresenter)sourceTableFormBorderColor.Presenter;
            var targetTableFormBorderColorPresenter = (IFormDataTablePresenter)targetTableFormBorderColor.Presenter;

            var sourceTableFormPiece = sourceTableFormBorderColorPresenter.TableFormPiece;
            var targetTableFormPiece = targetTableFormBorderColorPresenter.TableFormPiece;

            // The referenced form piece is localized first and its target key written into the
            // clone, so the IsEqual checks below compare target keys. For example, source piece 4
            // that lands as target piece 9 makes the clone refer to 9. This runs even when the
            // border color was handled before.
            sourceTableItemFormBorderColor.FormPieceKey = LocalizeFormPieceTableItem(sourceTableFormPiece,
                targetTableFormPiece, sourceTableItemFormBorderColor.FormPieceKey);


            if (tableItemFormBorderColor != null)
            {
                // This check is reached only when a target item with the same Id exists; an
                // earlier mapping ends the call.
                if (_mappingFormBorderColorKey.ContainsKey(sourceKey))
                {
                    // Bereits bearbeitet
                    return;
                }

                // Falls Kopie existiert
                if (tableItemFormBorderColor.IsEqual(sourceTableItemFormBorderColor))
                {
                    _mappingFormBorderColorKey[sourceKey] = tableItemFormBorderColor.Key;
                    return;
                }

                // Same Id but different content: a new target item is added under the next free
                // key instead of the existing one being overwritten.
                tableItemFormBorderColor = targetTableFormBorderColor.CreateItem();
                sourceTableItemFormBorderColor.CopyTo(tableItemFormBorderColor, false);
                tableItemFormBorderColor.Key = targetTableFormBorderColor.GetNextFreeKey();
                _mappingFormBorderColorKey[sourceKey] = tableItemFormBorderColor.Key;
                targetTableFormBorderColor.Add(tableItemFormBorderColor);
                return;
            }
            // No target item shares the Id, so any target item equal in content is reused,
            // whatever its Id.
            tableItemFormBorderColor =
                targetTableFormBorderColor.FirstOrDefault(item => item.IsEqual(sourceTableItemFormBorderColor));

            if (tableItemFormBorderColor != null)
            {
                _mappingFormBorderColorKey[sourceKey] = tableItemFormBorderColor.Key;
                return;
            }

            // With no Id match and no equal item, the clone's content is copied into a new target
            // item under the next free key.
            tableItemFormBorderColor = targetTableFormBorderColor.CreateItem();
            sourceTableItemFormBorderColor.CopyTo(tableItemFormBorderColor, false);
            tableItemFormBorderColor.Key = targetTableFormBorderColor.GetNextFreeKey();
            _mappingFormBorderColorKey[sourceKey] = tableItemFormBorderColor.Key;
            targetTableFormBorderColor.Add(tableItemFormBorderColor);
        }


        /// <summary>
        /// Returns the target form piece key for sourceKey, matching by Name first and copying the
        /// piece over only when no name matches. Key 0 and keys absent from the source are returned
        /// unchanged, with nothing added.
        /// </summary>
        private Key16 LocalizeFormPieceTableItem([NotNull] ITableRefFormPiece sourceTableFormPiece, [NotNull] ITableRefFormPiece targetTableFormPiece, Key16 sourceKey)
        {
            if (sourceKey.Key == 0)
            {
                return sourceKey; // Kann nicht gemappt werden
            }

            if (!sourceTableFormPiece.ContainsKey(sourceKey))
            {
                return sourceKey; // Keine Liste in der Quelle vorhanden
            }

            // A source piece already copied under a different key returns that key at once.
            if (_mappingFormPieceKey.TryGetValue(sourceKey, out var key))
            {
                return key;
            }

            var sourceTableItemFormPiece = sourceTableFormPiece[sourceKey];

            var tableItemFormPiece =
                targetTableFormPiece.FirstOrDefault(item => item.Name == sourceTableItemFormPiece.Name);

            if (tableItemFormPiece != null)
            {
                // Only keys that change are stored; a same-key name match is simply found again by
                // name on later calls.
                if (tableItemFormPiece.Key.Key != sourceKey.Key)
                {
                    _mappingFormPieceKey[sourceKey] = tableItemFormPiece.Key;
                }
                return tableItemFormPiece.Key;
            }

            var destinationKey = sourceKey;

            // A source key that is free in the target is kept, and no mapping is stored. A key
            // that is taken is replaced by the next free one; for example, occupied key 4 becomes
            // 10 if 10 is free, and 4 is mapped to 10.
            if (targetTableFormPiece.ContainsKey(sourceKey))
            {
                destinationKey = targetTableFormPiece.GetNextFreeKey();
                // When Key16.Empty comes back instead of a free key, that empty key is returned,
                // and nothing is added or mapped.
                if (destinationKey.Key == Key16.Empty.Key)
                {
                    return destinationKey;
                }

                _mappingFormPieceKey[sourceKey] = destinationKey;
            }

            tableItemFormPiece = targetTableFormPiece.CreateItem();
            sourceTableItemFormPiece.CopyTo(tableItemFormPiece, false);
            tableItemFormPiece.Key = destinationKey;
            targetTableFormPiece.Add(tableItemFormPiece);

            return destinationKey;
        }


        /// <summary>
        /// Uses the same Id-based matching as for form border colors, but without localizing a form
        /// piece key and without cloning. The source item is only copied into a new target item
        /// when no reusable one exists; key 0 and keys missing from the source are skipped.
        /// </summary>
        private void LocalizeFormMarksTableItem([NotNull] ITableRefFormMarks sourceTableFormMarks, [NotNull] ITableRefFormMarks targetTableFormMarks, Key16 sourceKey)
        {
            if (sourceKey.Key == 0)
            {
                return; // Kann nicht gemappt werden
            }

            if (!sourceTableFormMarks.ContainsKey(sourceKey))
            {
                return; // Keine Liste in der Quelle vorhanden
            }

            var sourceTableItemFormMarksId = sourceTableFormMarks[sourceKey].Id;

            // Takes the first source item with that Id, which may be a different item than the one
            // stored at sourceKey.
            var sourceTableItemFormMarks =
                sourceTableFormMarks.FirstOrDefault(item => item.Id == sourceTableItemFormMarksId);

            var tableItemFormMarks =
                targetTableFormMarks.FirstOrDefault(item => item.Id == sourceTableItemFormMarksId);

            if (sourceTableItemFormMarks == null)
            {
                return;
            }

            if (tableItemFormMarks != null)
            {
                // The mapping is checked only after a target item with the same Id was found; an
                // earlier mapping ends the call.
                if (_mappingFormMarksKey.ContainsKey(sourceKey))
                {
                    // Bereits bearbeitet
                    return;
                }

                // Falls Kopie existiert
                if (tableItemFormMarks.IsEqual(sourceTableItemFormMarks))
                {
                    _mappingFormMarksKey[sourceKey] = tableItemFormMarks.Key;
                    return;
                }

                // Same Id but different content yields a new target item under the next free key,
                // leaving the existing one as it is.
                tableItemFormMarks = targetTableFormMarks.CreateItem();
                sourceTableItemFormMarks.CopyTo(tableItemFormMarks, false);
                tableItemFormMarks.Key = targetTableFormMarks.GetNextFreeKey();
                _mappingFormMarksKey[sourceKey] = tableItemFormMarks.Key;
                targetTableFormMarks.Add(tableItemFormMarks);
                return;
            }

            // Without an Id match, any target item equal in content is reused, even when its Id
            // differs.
            tableItemFormMarks = targetTableFormMarks.FirstOrDefault(item => item.IsEqual(sourceTableItemFormMarks));
            if (tableItemFormMarks != null)
            {
                _mappingFormMarksKey[sourceKey] = tableItemFormMarks.Key;
                return;
            }

            // Nothing fits, so a copy is added under the next free key and the source key is
            // mapped to it.
            tableItemFormMarks = targetTableFormMarks.CreateItem();
            sourceTableItemFormMarks.CopyTo(tableItemFormMarks, false);
            tableItemFormMarks.Key = targetTableFormMarks.GetNextFreeKey();
            _mappingFormMarksKey[sourceKey] = tableItemFormMarks.Key;
            targetTableFormMarks.Add(tableItemFormMarks);
        }
    }
}
