/*
 * Collects presser foot correction table items from an import and merges them into either a
 * pattern collection or a pattern project. Add buffers the items in order, and either WriteData
 * overload then walks that buffer. Against a collection, each source item is matched to an
 * existing Index-type target item by EsciIndex. It is then written as a per-pattern node, or, when
 * there is one pattern and that pattern has no node, straight into the item's main node. Against a
 * project data object, every buffered item becomes a new Index-type setup item with a fresh key.
 */
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes
{
    internal sealed class PresserFootCorrectionNode : NodeBase
    {
        /// <summary>
        /// Source items in the order Add received them; duplicates are kept and each one is written
        /// separately.
        /// </summary>
        private readonly List<ITableItemRefPresserFootCorrection> items = new List<ITableItemRefPresserFootCorrection>();
        
        public void Add(ITableItemRefPresserFootCorrection item)
        {
            this.items.Add(item);
        }

        public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
        {
            ITableRefPresserFootCorrection targetTable = patternCollection.PatternProject.TablePresserFootCorrection;
            
            // The count comes from the base class and picks the branch below: more than one
            // pattern writes per-pattern nodes, otherwise values may go straight into the main
            // node.
            int countExistingSinglePatterns = this.CountExistingSinglePatterns(patternCollection);

            foreach (var sourceItem in this.items)
            {
                if (countExistingSinglePatterns > 1)
                {
                    foreach (var singlePattern in singlePatterns)
                    {
                        // Takes the first Index-type target with the same EsciIndex whose key this
                        // pattern uses, or that is marked as setup; if none matches, this pattern
                        // is skipped without error.
                        ITableItemRefPresserFootCorrection targetItem = targetTable.FirstOrDefault(item =>
                            item.ItemType == TableItemPresserFootCorrectionType.Index && item.EsciIndex == sourceItem.EsciIndex && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        if (targetItem != null)
                        {
                            ITableItemRefNodePresserFootCorrection existNode =
                                    targetItem.Nodes.FirstOrDefault(tableItemRefNodePresserFootCorrection => tableItemRefNodePresserFootCorrection.SinglePatternKey.Key == singlePattern.Key.Key);

                            if (existNode != null)
                            {
                                // The existing node is overwritten with the source main node's
                                // values, then removed if it no longer differs from the item's
                                // main node, so only differing nodes stay attached.
                                sourceItem.MainNode.CopyTo(existNode, false);

                                if (!existNode.IsDifferentToMainNode(targetItem.MainNode))
                                {
                                    targetItem.RemoveNode(existNode);
                                }
                            }
                            else
                            {
                                // The created node is attached through AddNode only when it
                                // differs from the main node; otherwise it is left unattached.
                                var newNode = targetItem.CreateNode(singlePattern.Key);

                                sourceItem.MainNode.CopyTo(newNode, false);

                                if(newNode.IsDifferentToMainNode(targetItem.MainNode))
                                {
                                    targetItem.AddNode(newNode);
                                }
                            }
                        }                        
                    }
                }
                else
                {
                    // Only the first single pattern is considered; with an empty array this source
                    // item writes nothing.
                    ISinglePatternData singlePattern = singlePatterns.FirstOrDefault();

                    if (singlePattern != null)
                    {
                        ITableItemRefPresserFootCorrection targetItem = targetTable.FirstOrDefault(item =>
                            item.ItemType == TableItemPresserFootCorrectionType.Index && item.EsciIndex == sourceItem.EsciIndex && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        if(targetItem == null)
                        {
                            // As a fallback, matches against the keys the whole pattern project
                            // uses instead of this pattern's; if this also finds nothing, the
                            // source item is skipped.
                            targetItem = targetTable.FirstOrDefault(item =>
                                item.ItemType == TableItemPresserFootCorrectionType.Index && item.EsciIndex == sourceItem.EsciIndex && (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                            if (targetItem == null)
                            {
                                continue;
                            }
                        }                            
                        
                        ITableItemRefNodePresserFootCorrection existNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodePresserFootCorrection => tableItemRefNodePresserFootCorrection.SinglePatternKey.Key == singlePattern.Key.Key);

                        if (existNode != null)
                        {
                            sourceItem.MainNode.CopyTo(existNode, false);

                            if (!existNode.IsDifferentToMainNode(targetItem.MainNode))
                            {
                                targetItem.RemoveNode(existNode);
                            }

                        }
                        else
                        {
                            // With no node for this pattern, the values are copied into the item's
                            // main node itself, so no per-pattern node is created.
                            sourceItem.MainNode.CopyTo(targetItem.MainNode, false);
                        }
                    }
                }
            }
            // Returns true on every path; skipped items are not reported.
            return true;
        }

        /// <summary>
        /// Appends each buffered item as a new table entry without matching it against existing
        /// entries, so each call adds one entry per buffered item.
        /// </summary>
        public override bool WriteData(IPatternProjectData patternProjectData)
        {
            ITableRefPresserFootCorrection targetTable = patternProjectData.TablePresserFootCorrection;
            
            foreach (var o in items)
            {
                var newItem = targetTable.CreateItem();
                
                // A fresh key is taken per item, and Add runs before the next iteration's
                // GetNextFreeKey, so the previous item is already in the table when the next key
                // is sought.
                newItem.Key = targetTable.GetNextFreeKey();
                // CopyTo runs before ItemType and IsInSetup are assigned, so those two values
                // override whatever the copy carried.
                o.CopyTo(newItem, false);
                //copy only index types
                newItem.ItemType = TableItemPresserFootCorrectionType.Index;
                // With IsInSetup true, the collection overload's filter accepts this item even
                // when no pattern uses its key.
                newItem.IsInSetup = true;

                targetTable.Add(newItem);
            }
            return true;
        }
    }
}
