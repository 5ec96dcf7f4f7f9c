/*
 * Buffers yarn carrier infeed items during an import and writes them into the project's infeed
 * table. Items are added first. The collection overload of WriteData then matches each item to an
 * existing table item by type and index and stores its values either as a node for one single
 * pattern or in the item's main node. The pattern-project overload instead adds every buffered
 * item as a new setup item with a fresh key.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes
{
    /// <summary>
    /// A node for the yarn carrier infeed provider.
    /// </summary>
    internal sealed class YciNode : NodeBase
    {
        /// <summary>
        /// Buffered items in the order they were added; Add does no duplicate check, so an item
        /// added twice is written twice.
        /// </summary>
        private readonly List<ITableItemRefYci> items = new List<ITableItemRefYci>();

        /// <summary>
        /// Adds the yci-item to the yci table.
        /// </summary>
        /// <param name="item">The yci-item to add.</param>
        public void Add(ITableItemRefYci item)
            => this.items.Add(item);

        /// <summary>
        /// Writes the data to the specific table.
        /// </summary>
        /// <param name="patternCollection">The pattern collection.</param>
        /// <param name="singlePatterns">The single patterns.</param>
        public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
        {
            // This overload never creates table items, so source items with no matching target
            // item are skipped.
            ITableRefYci targetTable = patternCollection.PatternProject.TableYci;

            int existingPatternsCount = CountExistingSinglePatterns(patternCollection);

            foreach (ITableItemRefYci sourceItem in items)
            {
                // With more than one existing single pattern, each given pattern gets its own
                // node, so the shared main node stays as it is for the other patterns.
                if (existingPatternsCount > 1)
                {
                    // Finding the matching global item in the target global table.
                    foreach (ISinglePatternData singlePattern in singlePatterns)
                    {
                        // A target item must have the same type and index and be either used by
                        // this single pattern or in the setup; the first such item is taken, and
                        // without one, this pattern is skipped for the source item.
                        ITableItemRefYci targetItem = targetTable.FirstOrDefault(item => item.ItemType == sourceItem.ItemType
                            && item.YciIndex == sourceItem.YciIndex && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key)
                            || item.IsInSetup));

                        if (targetItem != null)
                        {
                            // Finding the matching node in the target global item.
                            ITableItemRefNodeYci targetNode = targetItem.Nodes.FirstOrDefault(
                                tableItemRefNodeYci => tableItemRefNodeYci.SinglePatternKey.Key == singlePattern.Key.Key);

                            if (targetNode != null)
                            {
                                // Copies the values of the source main node onto the existing
                                // node.
                                sourceItem.MainNode.CopyTo(targetNode, false);

                                // A node that now equals the main node holds no override and is
                                // removed.
                                if (!targetNode.IsDifferentToMainNode(targetItem.MainNode))
                                {
                                    targetItem.RemoveNode(targetNode);
                                }
                            }
                            else
                            {
                                // A new node is kept only if it differs from the main node.
                                targetNode = targetItem.CreateNode(singlePattern.Key);
                                sourceItem.MainNode.CopyTo(targetNode, false);

                                if (targetNode.IsDifferentToMainNode(targetItem.MainNode))
                                {
                                    targetItem.AddNode(targetNode);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Normal single pattern based copying.
                    ISinglePatternData singlePattern = singlePatterns.FirstOrDefault();

                    // Only the first given pattern is used; an empty array skips the source item.
                    if (singlePattern != null)
                    {
                        // The lookup first requires use by the single pattern or membership in the
                        // setup, then falls back to use anywhere in the project, so an item used
                        // only by other patterns can still receive the values.
                        ITableItemRefYci targetItem = targetTable.FirstOrDefault(item => item.ItemType == sourceItem.ItemType
                            && item.YciIndex == sourceItem.YciIndex && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key)
                            || item.IsInSetup)) ?? targetTable.FirstOrDefault(item => item.ItemType == sourceItem.ItemType
                            && item.YciIndex == sourceItem.YciIndex && (patternCollection.PatternProject.UsedInformation
                            .IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        if (targetItem == null)
                        {
                            continue;
                        }

                        ITableItemRefNodeYci targetNode = targetItem.Nodes.FirstOrDefault(
                            tableItemRefNodeYci => tableItemRefNodeYci.SinglePatternKey.Key == singlePattern.Key.Key);

                        if (targetNode != null)
                        {
                            sourceItem.MainNode.CopyTo(targetNode, false);

                            if (!targetNode.IsDifferentToMainNode(targetItem.MainNode))
                            {
                                targetItem.RemoveNode(targetNode);
                            }
                        }
                        else
                        {
                            // Without a pattern node the values go into the main node and so apply
                            // to every pattern that has no node of its own.
                            sourceItem.MainNode.CopyTo(targetItem.MainNode, false);
                        }
                    }
                }
            }

            // Always true, even when items were skipped.
            return true;
        }

        /// <summary>
        /// Writes the specified tables data of a pattern project.
        /// </summary>
        /// <param name="patternProjectData">The pattern project.</param>
        public override bool WriteData(IPatternProjectData patternProjectData)
        {
            ITableRefYci targetTable = patternProjectData.TableYci;

            foreach (ITableItemRefYci item in items)
            {
                ITableItemRefYci newItem = targetTable.CreateItem();
                // Each added item gets the table's next free key, not the source key.
                newItem.Key = targetTable.GetNextFreeKey();
                item.CopyTo(newItem, false);
                // Set after CopyTo, so the item ends up flagged as in setup whatever the copy
                // wrote.
                newItem.IsInSetup = true;
                targetTable.Add(newItem);
            }
            return true;
        }
    }
}
