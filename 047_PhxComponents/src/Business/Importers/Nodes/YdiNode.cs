/*
 * Buffers Ydi table items read during an import and later writes them into a pattern collection's
 * project table or into a new project's table. Add fills the buffer, and either WriteData overload
 * then consumes the whole buffer and returns true. When writing into a collection, each source
 * item is matched to one existing target item by item type, Ydi index and whether its key is used
 * or in setup. Source main values then go into a node for each single pattern, or into the target
 * main node when there is no node to update. When writing into a project, each item is copied as a
 * new setup item with the next free key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes
{
    internal sealed class YdiNode : NodeBase
    {
        /// <summary>
        /// Items are held in Add order with no null or duplicate check, and each one is written
        /// once per WriteData call.
        /// </summary>
        private readonly List<ITableItemRefYdi> items = new List<ITableItemRefYdi>();

        public void Add(ITableItemRefYdi item)
        {
            items.Add(item);
        }

        public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
        {
            ITableRefYdi targetTable = patternCollection.PatternProject.TableYdi;
            // More than one counted single pattern selects the branch that handles nodes per
            // pattern. Otherwise only the first entry of singlePatterns is used.
            int singlePatternCount = CountExistingSinglePatterns(patternCollection);

            foreach (ITableItemRefYdi sourceItem in items)
            {
                if (singlePatternCount > 1)
                {
                    foreach (ISinglePatternData singlePattern in singlePatterns)
                    {
                        // The target is the first table item with the same type and Ydi index
                        // whose key this single pattern uses or that is flagged as in setup. Items
                        // with no such target are left untouched for this pattern.
                        ITableItemRefYdi targetItem = targetTable.FirstOrDefault(item => { return item.ItemType == sourceItem.ItemType && item.YdiIndex == sourceItem.YdiIndex && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup); });
                        if (targetItem != null)
                        {
                            ITableItemRefNodeYdi targetItemNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodeYdi => { return tableItemRefNodeYdi.SinglePatternKey.Key == singlePattern.Key.Key; });
                            if (targetItemNode != null)
                            {
                                sourceItem.MainNode.CopyTo(targetItemNode);
                                
                                // An overwritten node that ends up equal to the main node is
                                // removed, so only deviations stay stored as nodes.
                                if (!targetItemNode.IsDifferentToMainNode(targetItem.MainNode))
                                    targetItem.RemoveNode(targetItemNode);
                            }
                            else
                            {
                                // The node is created and filled first and is added only if it
                                // differs from the main node. A pattern with identical values
                                // therefore leaves the item unchanged.
                                targetItemNode = targetItem.CreateNode(singlePattern.Key);
                                sourceItem.MainNode.CopyTo(targetItemNode);
                                if (targetItemNode.IsDifferentToMainNode(targetItem.MainNode))
                                    targetItem.AddNode(targetItemNode);
                            }
                        }
                    }
                }
                else
                {
                    // With an empty singlePatterns array this is null and the source item is
                    // skipped entirely.
                    ISinglePatternData singlePattern = singlePatterns.FirstOrDefault();
                    if (singlePattern != null)
                    {
                        ITableItemRefYdi targetItem = targetTable.FirstOrDefault(item => { return item.ItemType == sourceItem.ItemType && item.YdiIndex == sourceItem.YdiIndex && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup); });
                        if (targetItem == null)
                        {
                            // This second lookup widens the key test to the whole project's usage
                            // information. If it also fails, the item is skipped.
                            targetItem = targetTable.FirstOrDefault(item =>
                                                                      {
                                                                          return item.ItemType == sourceItem.ItemType &&
                                                                                 item.YdiIndex == sourceItem.YdiIndex &&
                                                                                 (patternCollection.PatternProject.UsedInformation
                                                                                      .IsTableKeyUsed(targetTable.Kind,
                                                                                          item.Key) ||
                                                                                  item.IsInSetup);
                                                                      });
                            if (targetItem == null)
                                continue;
                        }

                            ITableItemRefNodeYdi targetItemNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodeYdi => { return tableItemRefNodeYdi.SinglePatternKey.Key == singlePattern.Key.Key; });
                        if (targetItemNode != null)
                        {
                            sourceItem.MainNode.CopyTo(targetItemNode);

                            if (!targetItemNode.IsDifferentToMainNode(targetItem.MainNode))
                                targetItem.RemoveNode(targetItemNode);
                        }
                        else
                        {
                            // Without a node for this pattern, the source main values overwrite
                            // the target main node directly.
                            sourceItem.MainNode.CopyTo(targetItem.MainNode);
                        }
                    }
                }
            }

            // The result is true even when items were skipped.
            return true;
        }

        public override bool WriteData(IPatternProjectData patternProjectData)
        {
            ITableRefYdi targetTable = patternProjectData.TableYdi;

            foreach (ITableItemRefYdi sourceItem in items)
            {
                ITableItemRefYdi targetItem = targetTable.CreateItem();
                // A fresh key is requested for every item before it is added, so keys are not
                // reused from the source item.
                targetItem.Key = targetTable.GetNextFreeKey();
                sourceItem.CopyTo(targetItem, false);
                // The flag is assigned after CopyTo, so the copy cannot reset it. In-setup items
                // pass the key test of the collection overload's lookups.
                targetItem.IsInSetup = true;

                targetTable.Add(targetItem);
            }

            return true;
        }
    }
}
