/*
 * Collects imported stitch length second table entries and merges them into a target table, either
 * per single pattern of a collection or as new entries of a project. Add only queues entries, and
 * no table is touched until one of the WriteData overloads runs. The collection overload matches
 * each queued entry to an existing Index-type entry by NpsIndex and by pattern usage. It then
 * stores the imported main values as a pattern-specific node, which is kept only while it differs
 * from that entry's main node. The project overload instead appends a fresh entry for every queued
 * item.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes;
internal sealed class StitchLengthSecondNode : NodeBase
    {
        /// <summary>
        /// Queued source entries, kept in the order they were added; both WriteData overloads walk
        /// them in that order.
        /// </summary>
        private readonly List<ITableItemRefStitchLengthSecond> items = new();

        public void Add(ITableItemRefStitchLengthSecond item)
        {
            this.items.Add(item);
        }

        /// <summary>
        /// Always returns true; items with no matching target entry are skipped silently rather
        /// than reported.
        /// </summary>
        public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
        {
            ITableRefStitchLengthSecond targetTable = patternCollection.PatternProject.TableStitchLengthSecond;
            // Compared with 1 below to choose between writing per-pattern nodes and the
            // single-pattern path.
            int iExistingPatterns = this.CountExistingSinglePatterns(patternCollection);

            foreach (ITableItemRefStitchLengthSecond sourceItem in this.items)
            {
                if (iExistingPatterns > 1)
                {
                    foreach (ISinglePatternData singlePattern in singlePatterns)
                    {
                        // Takes the first Index-type entry with the same NpsIndex whose key the
                        // current pattern uses or that is in the setup. If none matches, this
                        // pattern gets nothing for the item. Example: for NpsIndex 4, patterns A
                        // and B each resolve their own matching entry, which may be the same one.
                        ITableItemRefStitchLengthSecond stitchLengthSecond = targetTable.FirstOrDefault(item => item.ItemType == TableItemStitchLengthSecondType.Index && item.NpsIndex == sourceItem.NpsIndex && (((IUsedInformationPresenter)singlePattern).UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                        if (stitchLengthSecond != null)
                        {
                            ITableItemRefNodeStitchLengthSecond newNode = stitchLengthSecond.Nodes.FirstOrDefault(tableItemRefNodeStitchLengthSecond => tableItemRefNodeStitchLengthSecond.SinglePatternKey.Key == singlePattern.Key.Key);
                            if (newNode != null)
                            {
                                // Overwriting an existing node can make it equal to the main
                                // values, so the check below decides whether it stays.
                                sourceItem.MainNode.CopyTo(newNode);

                                //ist der neue Wert plötzlich gleich dem Hauptwert, muss der Node entfernt werden
                                if (!newNode.IsDifferentToMainNode(stitchLengthSecond.MainNode))
                                {
                                    stitchLengthSecond.RemoveNode(newNode);
                                }
                            }
                            else // Node nur zum Teil mit Werten gefüllt noch nicht vorhanden
                            {
                                // The node is created and filled before it is attached, so it is
                                // added only if it really overrides the main node; otherwise it is
                                // dropped.
                                newNode = stitchLengthSecond.CreateNode(singlePattern.Key);
                                sourceItem.MainNode.CopyTo(newNode);
                                if (newNode.IsDifferentToMainNode(stitchLengthSecond.MainNode))
                                {
                                    stitchLengthSecond.AddNode(newNode);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With one or no existing pattern, only the first passed pattern is
                    // considered; an empty array leaves the table unchanged for this item.
                    ISinglePatternData singlePattern = singlePatterns.FirstOrDefault();
                    if (singlePattern != null)
                    {
                        ITableItemRefStitchLengthSecond stitchLengthSecond = targetTable.FirstOrDefault(item => item.ItemType == TableItemStitchLengthSecondType.Index && item.NpsIndex == sourceItem.NpsIndex && (((IUsedInformationPresenter)singlePattern).UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        if (stitchLengthSecond == null)
                        {
                            // Falls back to keys used anywhere in the project, so an entry this
                            // pattern does not reference can still be updated; with no match at
                            // all the item is skipped.
                            stitchLengthSecond = targetTable.FirstOrDefault(item => item.ItemType == TableItemStitchLengthSecondType.Index && item.NpsIndex == sourceItem.NpsIndex && (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                            if (stitchLengthSecond == null)
                            {
                                continue;
                            }
                        }

                        ITableItemRefNodeStitchLengthSecond nodeStitchLengthSecond = stitchLengthSecond.Nodes.FirstOrDefault(tableItemRefNodeStitchLengthSecond => tableItemRefNodeStitchLengthSecond.SinglePatternKey.Key == singlePattern.Key.Key);

                        if (nodeStitchLengthSecond != null)
                        {
                            sourceItem.MainNode.CopyTo(nodeStitchLengthSecond);

                            //ist der neue Wert plötzlich gleich dem Hauptwert, muss der Node entfernt werden
                            if (!nodeStitchLengthSecond.IsDifferentToMainNode(stitchLengthSecond.MainNode))
                            {
                                stitchLengthSecond.RemoveNode(nodeStitchLengthSecond);
                            }
                        }
                        else
                        {
                            // Without a node for this pattern, the imported values replace the
                            // entry's main node directly instead of creating an override.
                            sourceItem.MainNode.CopyTo(stitchLengthSecond.MainNode);
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Appends one new entry per queued item and always returns true; existing entries are not
        /// matched, so repeated calls add further entries.
        /// </summary>
        public override bool WriteData(IPatternProjectData patternProjectData)
        {
            ITableRefStitchLengthSecond targetTable = patternProjectData.TableStitchLengthSecond;

            foreach (ITableItemRefStitchLengthSecond sourceItem in this.items)
            {
                ITableItemRefStitchLengthSecond stitchLengthSecond = targetTable.CreateItem();
                stitchLengthSecond.Key = targetTable.GetNextFreeKey();
                sourceItem.CopyTo(stitchLengthSecond, false);
                stitchLengthSecond.ItemType = TableItemStitchLengthSecondType.Index;
                // Type and setup flag are set after the copy so they hold regardless of the
                // source; the setup flag also lets the collection overload match this entry
                // through IsInSetup.
                stitchLengthSecond.IsInSetup = true;

                targetTable.Add(stitchLengthSecond);
            }

            return true;
        }
    }
