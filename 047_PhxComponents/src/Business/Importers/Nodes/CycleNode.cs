/*
 * Buffers imported cycle table items and writes them into a pattern project's cycle tables in one
 * of two ways. Callers first feed items through Add. Then either the project-level WriteData
 * appends each item as a new setup item with a fresh key, or the collection-level WriteData merges
 * each item's values into existing row-cycle and column-cycle items that share its RSIndex. In the
 * merge, values land as per-single-pattern override nodes when the collection has several single
 * patterns, or mostly on the item's main node when it has at most one. Both writes read the same
 * items list and both return true.
 */
namespace Phx.Components.Business.Importers.Nodes
{
    using System.Collections.Generic;
    using System.Linq;

    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    /// The only state is the item list, and writing never clears it, so a second WriteData call
    /// writes the same items again.
    /// </summary>
    internal sealed class CycleNode : NodeBase
    {
        private readonly List<ITableItemRefCycle> items = new List<ITableItemRefCycle>();

        /// <summary>
        /// Stores the reference as given; an item added twice stays in the list twice and is
        /// written once per occurrence.
        /// </summary>
        public void Add(ITableItemRefCycle item)
        {
            this.items.Add(item);
        }

        /// <summary>
        /// Merges the buffered items into existing cycle items instead of creating new ones; a
        /// source item whose RSIndex matches no eligible target is dropped without notice. The
        /// branch is chosen by the number of single patterns counted in the collection, not by the
        /// length of singlePatterns, so several counted patterns with an empty array write nothing.
        /// </summary>
        public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
        {
            ITableRefCycle targetTable = patternCollection.PatternProject.TableCycle;
            ITableRefColumnCycle targetColumnTable = patternCollection.PatternProject.TableColumnCycle;

            // Example: a count of 3 takes the per-pattern override path below, while 0 or 1 takes
            // the main-node path in the else branch.
            int singlePatternCount = this.CountExistingSinglePatterns(patternCollection);

            foreach (var sourceItem in this.items)
            {
                if (singlePatternCount > 1)
                {
                    foreach (var singlePattern in singlePatterns)
                    {
                        // Row-cycle lookup matches any non-Direct item on the same RSIndex that
                        // this single pattern uses or that is marked as in setup.
                        // RowSwitchableCycle items are tried first, and a RowHeightCycle item is
                        // tried only when none matches, so a switchable item wins when both exist.
                        ITableItemRefCycle targetItem = targetTable.FirstOrDefault(item =>
                            item.ItemType != TableItemCycleType.Direct
                            && item.CycleBehavior == CycleBehaviorType.RowSwitchableCycle
                            && item.RSIndex == sourceItem.RSIndex
                            && (((IUsedInformationPresenter)singlePattern).UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        if (targetItem == null)
                        {
                            targetItem = targetTable.FirstOrDefault(item =>
                                item.ItemType != TableItemCycleType.Direct
                                && item.CycleBehavior == CycleBehaviorType.RowHeightCycle
                                && item.RSIndex == sourceItem.RSIndex
                                && (((IUsedInformationPresenter)singlePattern).UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                        }

                        // Column cycles have no behavior split, so one lookup with the same
                        // usage-or-setup rule suffices.
                        ITableItemRefColumnCycle targetColumnItem = targetColumnTable.FirstOrDefault(item =>
                            item.ItemType != TableItemColumnCycleType.Direct
                            && item.RSIndex == sourceItem.RSIndex
                            && (((IUsedInformationPresenter)singlePattern).UsedInformation.IsTableKeyUsed(targetColumnTable.Kind, item.Key) || item.IsInSetup));

                        // Skips this pattern only when neither table matched; after that each
                        // table is handled on its own, so one may be updated while the other is
                        // absent.
                        if (!(targetItem == null && targetColumnItem == null))
                        {
                            if (targetItem != null)
                            {
                                // MaxValue only grows: with MaxValue 10, a source value of 12
                                // raises it to 12, while 8 or a null value leaves it at 10.
                                if (sourceItem.MainNode.Value.HasValue && sourceItem.MainNode.Value > targetItem.MaxValue)
                                {
                                    targetItem.MaxValue = sourceItem.MainNode.Value.Value;
                                }

                                // Override nodes are matched to the pattern by the inner Key of
                                // their SinglePatternKey.
                                var targetItemNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodeCycle => tableItemRefNodeCycle.SinglePatternKey.Key == singlePattern.Key.Key);

                                if (targetItemNode != null)
                                {
                                    sourceItem.MainNode.CopyTo(targetItemNode, false);

                                    // An existing override that now equals the main node is
                                    // removed, so overrides remain only where a pattern differs
                                    // from the main values.
                                    if (!targetItemNode.IsDifferentToMainNode(targetItem.MainNode))
                                    {
                                        targetItem.RemoveNode(targetItemNode);
                                    }
                                }
                                else
                                {
                                    // The new node is created and filled first, then added only if
                                    // it differs from the main node; an equal one is discarded.
                                    targetItemNode = targetItem.CreateNode(singlePattern.Key);
                                    sourceItem.MainNode.CopyTo(targetItemNode, false);

                                    if (targetItemNode.IsDifferentToMainNode(targetItem.MainNode))
                                    {
                                        targetItem.AddNode(targetItemNode);
                                    }
                                }
                            }

                            if (targetColumnItem != null)
                            {
                                // Same only-grows rule as for the row item, applied to the column
                                // item's MaxValue.
                                if (sourceItem.MainNode.Value.HasValue && sourceItem.MainNode.Value > targetColumnItem.MaxValue)
                                {
                                    targetColumnItem.MaxValue = sourceItem.MainNode.Value.Value;
                                }

                                var targetColumnItemNode = targetColumnItem.Nodes.FirstOrDefault(columnCycle => columnCycle.SinglePatternKey.Key == singlePattern.Key.Key);

                                if (targetColumnItemNode != null)
                                {
                                    // Column nodes receive only Value and Description, not a full
                                    // CopyTo.
                                    targetColumnItemNode.Value = sourceItem.MainNode.Value;
                                    targetColumnItemNode.Description = sourceItem.MainNode.Description;

                                    if (!targetColumnItemNode.IsDifferentToMainNode(targetColumnItem.MainNode))
                                    {
                                        targetColumnItem.RemoveNode(targetColumnItemNode);
                                    }
                                }
                                else
                                {
                                    targetColumnItemNode = targetColumnItem.CreateNode(singlePattern.Key);
                                    targetColumnItemNode.Value = sourceItem.MainNode.Value;
                                    targetColumnItemNode.Description = sourceItem.MainNode.Description;

                                    if (targetColumnItemNode.IsDifferentToMainNode(targetColumnItem.MainNode))
                                    {
                                        targetColumnItem.AddNode(targetColumnItemNode);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // At most one single pattern: the first array entry is used, and an empty
                    // array yields null, so the source item is skipped.
                    ISinglePatternData singlePattern = singlePatterns.FirstOrDefault() as ISinglePatternData;

                    if (singlePattern != null)
                    {
                        ITableItemRefCycle targetItem = targetTable.FirstOrDefault(item =>
                            item.ItemType != TableItemCycleType.Direct
                            && item.CycleBehavior == CycleBehaviorType.RowSwitchableCycle
                            && item.RSIndex == sourceItem.RSIndex
                            && (((IUsedInformationPresenter)singlePattern).UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        if (targetItem == null)
                        {
                            targetItem = targetTable.FirstOrDefault(item =>
                                item.ItemType != TableItemCycleType.Direct
                                && item.CycleBehavior == CycleBehaviorType.RowHeightCycle
                                && item.RSIndex == sourceItem.RSIndex
                                && (((IUsedInformationPresenter)singlePattern).UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                        }

                        // Unlike the multi-pattern path, two further lookups fall back to the
                        // project-wide used information, again trying switchable before height.
                        if (targetItem == null)
                        {
                            targetItem = targetTable.FirstOrDefault(item =>
                                item.ItemType != TableItemCycleType.Direct
                                && item.CycleBehavior == CycleBehaviorType.RowSwitchableCycle
                                && item.RSIndex == sourceItem.RSIndex
                                && (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                        }

                        if (targetItem == null)
                        {
                            targetItem = targetTable.FirstOrDefault(item =>
                                item.ItemType != TableItemCycleType.Direct
                                && item.CycleBehavior == CycleBehaviorType.RowHeightCycle
                                && item.RSIndex == sourceItem.RSIndex
                                && (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                        }


                        // The column lookup has no project-wide fallback and checks only this
                        // single pattern's usage or the setup flag.
                        ITableItemRefColumnCycle targetColumnItem = targetColumnTable.FirstOrDefault(item =>
                            item.ItemType != TableItemColumnCycleType.Direct
                            && item.RSIndex == sourceItem.RSIndex
                            && ((((IUsedInformationPresenter)singlePattern).UsedInformation.IsTableKeyUsed(targetColumnTable.Kind, item.Key) || item.IsInSetup)));

                        if (targetItem != null)
                        {
                            if (sourceItem.MainNode.Value.HasValue && sourceItem.MainNode.Value > targetItem.MaxValue)
                            {
                                targetItem.MaxValue = sourceItem.MainNode.Value.Value;
                            }

                            var targetItemNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodeCycle => tableItemRefNodeCycle.SinglePatternKey.Key == singlePattern.Key.Key);

                            // An override already present for this pattern is updated and pruned
                            // as above.
                            if (targetItemNode != null)
                            {
                                sourceItem.MainNode.CopyTo(targetItemNode, false);

                                if (!targetItemNode.IsDifferentToMainNode(targetItem.MainNode))
                                {
                                    targetItem.RemoveNode(targetItemNode);
                                }
                            }
                            else
                            {
                                // Without an override no new node is created; the source values go
                                // straight onto the main node and so change the values the item
                                // shares.
                                sourceItem.MainNode.CopyTo(targetItem.MainNode, false);
                            }
                        }

                        if (targetColumnItem != null)
                        {
                            if (sourceItem.MainNode.Value.HasValue && sourceItem.MainNode.Value > targetColumnItem.MaxValue)
                            {
                                targetColumnItem.MaxValue = sourceItem.MainNode.Value.Value;
                            }

                            var targetColumnItemNode = targetColumnItem.Nodes.FirstOrDefault(cycle => cycle.SinglePatternKey.Key == singlePattern.Key.Key);

                            if (targetColumnItemNode != null)
                            {
                                targetColumnItemNode.Value = sourceItem.MainNode.Value;
                                targetColumnItemNode.Description = sourceItem.MainNode.Description;

                                if (!targetColumnItemNode.IsDifferentToMainNode(targetColumnItem.MainNode))
                                {
                                    targetColumnItem.RemoveNode(targetColumnItemNode);
                                }
                            }
                            else
                            {
                                // Same rule for columns: without an override, Value and
                                // Description overwrite the main node.
                                targetColumnItem.MainNode.Value = sourceItem.MainNode.Value;
                                targetColumnItem.MainNode.Description = sourceItem.MainNode.Description;
                            }
                        }
                    }
                }
            }

            // Reports success whether or not any target was found.
            return true;
        }

        /// <summary>
        /// Appends every buffered item to the project's cycle table as a new item rather than
        /// merging, so running it twice adds each item twice under different keys.
        /// </summary>
        public override bool WriteData(IPatternProjectData patternProjectData)
        {
            ITableRefCycle targetTable = patternProjectData.TableCycle;

            foreach (var item in this.items)
            {
                ITableItemRefCycle targetItem = targetTable.CreateItem();
                // The key comes from the table, not the source, and Add follows in the same
                // iteration, so each later GetNextFreeKey call runs with the earlier items already
                // in the table.
                targetItem.Key = targetTable.GetNextFreeKey();
                item.CopyTo(targetItem, false);
                // ItemType is assigned from the source after CopyTo, so the source's type holds
                // whatever CopyTo wrote to it.
                targetItem.ItemType = item.ItemType;
                // Setting IsInSetup lets the new item satisfy the setup clause of the lookups in
                // the other WriteData, so it is found there even when no used-key information
                // names its key.
                targetItem.IsInSetup = true;
                targetTable.Add(targetItem);
            }

            return true;
        }
    }
}
