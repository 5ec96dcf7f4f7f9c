/*
 * Collects racking correction table items from an import and merges them into either a pattern
 * collection or a pattern project. Items are matched by VciIndex and written as per-pattern nodes
 * or into an item's main node. A front/back flag pair derived from the machine's needle bed limits
 * which parts are copied and compared. Add buffers the items, and either WriteData overload then
 * walks that buffer. The project overload instead appends every item as a new Index-type setup
 * entry with a fresh key.
 */
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes
{
    internal sealed class RackingCorrectionNode : NodeBase
    {
        /// <summary>
        /// Source items in the order Add received them; duplicates are not filtered and each one is
        /// written.
        /// </summary>
        private readonly List<ITableItemRefRackingCorrection> items = new List<ITableItemRefRackingCorrection>();
        
        public void Add(ITableItemRefRackingCorrection item)
        {
            this.items.Add(item);
        }

        public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
        {
            ITableRefRackingCorrection targetTable = patternCollection.PatternProject.TableRackingCorrection;

            // The base class count selects per-pattern nodes (more than one pattern) or the
            // single-pattern path below.
            int countExistingSinglePatterns = this.CountExistingSinglePatterns(patternCollection);

            var bedCount = patternCollection.MachineData.Attrib.NeedleBed.Count;
            var extNeedleCount = patternCollection.MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible;
            // Both flags are false on a two-bed machine; otherwise front is true and back follows
            // IsAdditionalBedDivisible. For example, a bed count of 2 gives false/false, a count
            // of 3 with a divisible bed gives true/true, and 3 without gives true/false. The same
            // pair is passed to every CopyTo and IsDifferentToMainNode call, so copying and
            // comparison cover the same parts.
            bool front = bedCount != 2;
            bool back = bedCount != 2 && extNeedleCount;

            foreach (var sourceItem in this.items)
            {
                if (countExistingSinglePatterns > 1)
                {
                    foreach (var singlePattern in singlePatterns)
                    {
                        // Takes the first Index-type item with the same VciIndex that this pattern
                        // uses by key or that is marked as setup; if none matches, the pattern is
                        // skipped.
                        ITableItemRefRackingCorrection targetItem = targetTable.FirstOrDefault(item =>
                            item.ItemType == TableItemRackingCorrectionType.Index && item.VciIndex == sourceItem.VciIndex && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        if (targetItem != null)
                        {
                            ITableItemRefNodeRackingCorrection existNode =
                                    targetItem.Nodes.FirstOrDefault(tableItemRefNodeRackingCorrection => tableItemRefNodeRackingCorrection.SinglePatternKey.Key == singlePattern.Key.Key);

                            if (existNode != null)
                            {
                                // The node is overwritten, then removed when, under the same
                                // flags, it equals the main node, so only nodes that still differ
                                // remain.
                                sourceItem.MainNode.CopyTo(existNode, false, front, back);

                                if (!existNode.IsDifferentToMainNode(targetItem.MainNode, front, back))
                                {
                                    targetItem.RemoveNode(existNode);
                                }
                            }
                            else
                            {
                                // The new node is kept via AddNode only if it differs from the
                                // main node; otherwise it is never attached.
                                var newNode = targetItem.CreateNode(singlePattern.Key);

                                sourceItem.MainNode.CopyTo(newNode, false, front, back);

                                if(newNode.IsDifferentToMainNode(targetItem.MainNode, front, back))
                                {
                                    targetItem.AddNode(newNode);
                                }
                            }
                        }                        
                    }
                }
                else
                {
                    // Only the first pattern is handled, and an empty array writes nothing for
                    // this source item.
                    ISinglePatternData singlePattern = singlePatterns.FirstOrDefault();

                    if (singlePattern != null)
                    {
                        ITableItemRefRackingCorrection targetItem = targetTable.FirstOrDefault(item =>
                            item.ItemType == TableItemRackingCorrectionType.Index && item.VciIndex == sourceItem.VciIndex && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        if(targetItem == null)
                        {
                            // As a fallback, uses the project-wide key usage; if this also finds
                            // no match, the source item is skipped via continue.
                            targetItem = targetTable.FirstOrDefault(item =>
                                item.ItemType == TableItemRackingCorrectionType.Index && item.VciIndex == sourceItem.VciIndex && (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                            if (targetItem == null)
                            {
                                continue;
                            }                            
                        }

                        ITableItemRefNodeRackingCorrection existNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodeRackingCorrection => tableItemRefNodeRackingCorrection.SinglePatternKey.Key == singlePattern.Key.Key);

                        if (existNode != null)
                        {
                            sourceItem.MainNode.CopyTo(existNode, false, front, back);

                            if (!existNode.IsDifferentToMainNode(targetItem.MainNode, front, back))
                            {
                                targetItem.RemoveNode(existNode);
                            }
                        }
                        else
                        {
                            // With no node for this pattern, the flagged parts of the source are
                            // written into the item's main node directly.
                            sourceItem.MainNode.CopyTo(targetItem.MainNode, false, front, back);
                        }
                    }
                }
            }
            // Returns true on every path, including when items were skipped.
            return true;
        }

        /// <summary>
        /// Appends a new entry per buffered item without looking for existing matches and without
        /// using the bed flags, so CopyTo here takes no front/back arguments.
        /// </summary>
        public override bool WriteData(IPatternProjectData patternProjectData)
        {
            ITableRefRackingCorrection targetTable = patternProjectData.TableRackingCorrection;
            
            foreach (var o in items)
            {
                var newItem = targetTable.CreateItem();
                
                // Each item gets its own free key; it is added before the next key is requested,
                // so the previous item is already in the table.
                newItem.Key = targetTable.GetNextFreeKey();
                o.CopyTo(newItem, false);
                //copy only index types
                newItem.ItemType = TableItemRackingCorrectionType.Index;
                // Set after CopyTo so the item is always Index type and in setup, which lets the
                // collection overload match it regardless of key usage.
                newItem.IsInSetup = true;

                targetTable.Add(newItem);
            }
            return true;
        }
    }
}
