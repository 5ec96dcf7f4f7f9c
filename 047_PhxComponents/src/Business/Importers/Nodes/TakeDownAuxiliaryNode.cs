/*
 * Collects imported take-down auxiliary table entries and writes them into a target table, either
 * into a pattern collection or into a project. Entries are only queued by Add until a WriteData
 * overload is called. For a collection, each queued item is paired by WPFIndex with an Index-type
 * entry that the pattern uses or that is in the setup. Its main values then become a per-pattern
 * node, and that node survives only when it differs from the entry's main node. For a project,
 * every queued item becomes a new entry under the next free key.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes;
internal sealed class TakeDownAuxiliaryNode : NodeBase
    {
        /// <summary>
        /// Pending source entries, processed in insertion order by both WriteData overloads.
        /// </summary>
        private readonly List<ITableItemRefTakeDownAuxiliary> items = new();

        public void Add(ITableItemRefTakeDownAuxiliary item)
        {
            this.items.Add(item);
        }

        /// <summary>
        /// Always returns true; a source item whose WPFIndex finds no target entry simply has no
        /// effect.
        /// </summary>
        public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
        {
            ITableRefTakeDownAuxiliary targetTable = patternCollection.PatternProject.TableTakeDownAuxiliary;
            // More than one existing pattern selects the per-pattern loop; otherwise only the
            // first passed pattern is handled.
            int iExistingPatterns = this.CountExistingSinglePatterns(patternCollection);

            foreach (ITableItemRefTakeDownAuxiliary sourceItem in this.items)
            {
                if (iExistingPatterns > 1)
                {
                    foreach (ISinglePatternData singlePattern in singlePatterns)
                    {
                        // Matches by ItemType Index, equal WPFIndex, and either key use by this
                        // pattern or the setup flag. Only the first hit is updated, and a pattern
                        // without a hit is left untouched.
                        ITableItemRefTakeDownAuxiliary takeDownAuxiliary = targetTable.FirstOrDefault(item => item.ItemType == TableItemTakeDownAuxiliaryType.Index && item.WPFIndex == sourceItem.WPFIndex && (((IUsedInformationPresenter)singlePattern).UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                        if (takeDownAuxiliary != null)
                        {
                            ITableItemRefNodeTakeDownAuxiliary newNode = takeDownAuxiliary.Nodes.FirstOrDefault(tableItemRefNodeTakeDownAuxiliary => tableItemRefNodeTakeDownAuxiliary.SinglePatternKey.Key == singlePattern.Key.Key);
                            if (newNode != null)
                            {
                                // After the copy the node may equal the main values, in which case
                                // it no longer carries an override and is removed below.
                                sourceItem.MainNode.CopyTo(newNode);

                                //ist der neue Wert plötzlich gleich dem Hauptwert, muss der Node entfernt werden
                                if (!newNode.IsDifferentToMainNode(takeDownAuxiliary.MainNode))
                                {
                                    takeDownAuxiliary.RemoveNode(newNode);
                                }
                            }
                            else
                            {
                                // Built and filled first, then attached only when it differs, so
                                // an override identical to the main node is never stored.
                                newNode = takeDownAuxiliary.CreateNode(singlePattern.Key);
                                sourceItem.MainNode.CopyTo(newNode);
                                if (newNode.IsDifferentToMainNode(takeDownAuxiliary.MainNode))
                                {
                                    takeDownAuxiliary.AddNode(newNode);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An empty pattern array makes every item a no-op on this path.
                    ISinglePatternData singlePattern = singlePatterns.FirstOrDefault();
                    if (singlePattern != null)
                    {
                        ITableItemRefTakeDownAuxiliary idleLength = targetTable.FirstOrDefault(item => item.ItemType == TableItemTakeDownAuxiliaryType.Index && item.WPFIndex == sourceItem.WPFIndex && (((IUsedInformationPresenter)singlePattern).UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        if (idleLength == null)
                        {
                            // Second lookup against the project-wide used keys, so an entry not
                            // referenced by this pattern can still receive the values; the item is
                            // skipped if neither lookup finds one.
                            idleLength = targetTable.FirstOrDefault(item => item.ItemType == TableItemTakeDownAuxiliaryType.Index && item.WPFIndex == sourceItem.WPFIndex && (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                            if (idleLength == null)
                            {
                                continue;
                            }
                        }

                        // Looks for the node that belongs to this pattern's key; example: with key
                        // 7, only a node whose SinglePatternKey.Key is 7 qualifies.
                        ITableItemRefNodeTakeDownAuxiliary nodeTakeDownAuxiliary = idleLength.Nodes.FirstOrDefault(tableItemRefNodeTakeDownAuxiliary => tableItemRefNodeTakeDownAuxiliary.SinglePatternKey.Key == singlePattern.Key.Key);

                        if (nodeTakeDownAuxiliary != null)
                        {
                            sourceItem.MainNode.CopyTo(nodeTakeDownAuxiliary);

                            //ist der neue Wert plötzlich gleich dem Hauptwert, muss der Node entfernt werden
                            if (!nodeTakeDownAuxiliary.IsDifferentToMainNode(idleLength.MainNode))
                            {
                                idleLength.RemoveNode(nodeTakeDownAuxiliary);
                            }
                        }
                        else
                        {
                            // With no pattern node present, the main node itself is overwritten
                            // rather than a new node being created.
                            sourceItem.MainNode.CopyTo(idleLength.MainNode);
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Adds a new entry for every queued item and always returns true; nothing is compared with
        /// entries already in the table.
        /// </summary>
        public override bool WriteData(IPatternProjectData patternProjectData)
        {
            ITableRefTakeDownAuxiliary targetTable = patternProjectData.TableTakeDownAuxiliary;

            foreach (ITableItemRefTakeDownAuxiliary sourceItem in this.items)
            {
                ITableItemRefTakeDownAuxiliary takeDownAuxiliary = targetTable.CreateItem();
                takeDownAuxiliary.Key = targetTable.GetNextFreeKey();
                sourceItem.CopyTo(takeDownAuxiliary, false);
                takeDownAuxiliary.ItemType = TableItemTakeDownAuxiliaryType.Index;
                // Forced after CopyTo so the source cannot override them; IsInSetup true also
                // makes these entries eligible in the collection overload's lookups.
                takeDownAuxiliary.IsInSetup = true;

                targetTable.Add(takeDownAuxiliary);
            }

            return true;
        }
    }
