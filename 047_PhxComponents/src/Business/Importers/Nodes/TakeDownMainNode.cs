using System.Collections.Generic;
namespace Phx.Components.Business.Importers.Nodes
{
    /// <summary>
    /// Holds imported take-down items. They are written either into the project setup table or as
    /// per-pattern nodes that are kept only where they differ from the item's main values.
    /// </summary>
    internal sealed class TakeDownMainNode : NodeBase
    {
        /// <summary>
        /// TakeDownMainItem is a struct, so when nothing matches this returns a default value whose
        /// Item is null, never null itself; callers must check Item.
        /// </summary>
        internal TakeDownMainItem Get(int wmfIndex)
        {
            // get the first item that matches the WMF index
            return items.FirstOrDefault(takeDownMainItem => (int?)takeDownMainItem.Item.WMFIndex == wmfIndex);
        }

        public void Add(Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain item, bool isWMF)
        {
            items.Add(new TakeDownMainItem { Item = item, IsWMF = isWMF });
        }

        public override bool WriteData(Phx.Components.Data.PatternData.Pattern.IPatternCollection patternCollection, Phx.Components.Data.PatternData.Pattern.ISinglePatternData[] singlePatterns)
        {
            Phx.Components.Data.PatternData.Tables.ITableRefTakeDownMain targetTable = patternCollection.PatternProject.TableTakeDownMain;

            // The count chooses between the per-pattern path (more than one pattern) and the
            // single-pattern path below.
            int singlePatternCount = CountExistingSinglePatterns(patternCollection);

            // V 2.10.xxx all numbers are put in the TakeDownMain-Table seperately
            //            however, TakeDown numbers can only be assigned pattern-related - see setup definition
            foreach (TakeDownMainItem sourceItem in items)
            {
                if (singlePatternCount > 1)
                {
                    // insert the takedown numbers to all singlepatterns that use them, that are not set in setup already,
                    // and whose TakeDownMain-node (regarding the WMF-value) is not yet defined
                    foreach (Phx.Components.Data.PatternData.Pattern.ISinglePatternData singlePattern in singlePatterns)
                    {
                        // Only Index-type items with the same WMF index that this pattern uses, or
                        // that are in setup, qualify. If none qualifies, this pattern gets nothing
                        // for this source item.
                        Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain targetTableItemRefTakeDownMain = targetTable.FirstOrDefault(item => item.ItemType == Phx.Components.Data.PatternData.Tables.TableItemTakeDownMainType.Index
                            && (int?)item.WMFIndex == sourceItem.Item.WMFIndex && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        if (targetTableItemRefTakeDownMain != null)
                        {
                            Phx.Components.Data.PatternData.Tables.ITableItemRefNodeTakeDownMain itemRefNode = targetTableItemRefTakeDownMain.Nodes.FirstOrDefault(tableItemRefNodeTakeDownMain => tableItemRefNodeTakeDownMain.SinglePatternKey.Key == singlePattern.Key.Key);
                            if (itemRefNode != null)
                            {
                                // node is already there, fill it
                                CheckAndSetModifyFlag(sourceItem.Item.MainNode, itemRefNode);

                                // The flag check above must run before this copy, because the copy
                                // overwrites the node values that the check compares against.
                                sourceItem.Item.MainNode.CopyTo(itemRefNode);
                                // A node equal to the item's main values is dropped, so pattern
                                // values stay stored only where they differ from setup.
                                if (!itemRefNode.IsDifferentToMainNode(targetTableItemRefTakeDownMain.MainNode, sourceItem.IsWMF))
                                {
                                    targetTableItemRefTakeDownMain.RemoveNode(itemRefNode);
                                }
                            }
                            else
                            {
                                // node does not exist, create it
                                itemRefNode = targetTableItemRefTakeDownMain.CreateNode(singlePattern.Key);
                                sourceItem.Item.MainNode.CopyTo(itemRefNode);
                                // A new node is attached only if it differs; otherwise the created
                                // node is discarded.
                                if (itemRefNode.IsDifferentToMainNode(targetTableItemRefTakeDownMain.MainNode, sourceItem.IsWMF))
                                {
                                    targetTableItemRefTakeDownMain.AddNode(itemRefNode);
                                }
                            }
                        }
                    }
                }
                else if (singlePatterns.FirstOrDefault() is { } singlePattern)
                {
                    // Single-pattern case (also reached when fewer than two patterns are counted).
                    // First try the items used by this pattern or in setup.
                    Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain targetTableItemRefTakeDownMain = targetTable.FirstOrDefault(item => item.ItemType == Phx.Components.Data.PatternData.Tables.TableItemTakeDownMainType.Index
                        && (int?)item.WMFIndex == sourceItem.Item.WMFIndex && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                    // in the case above, if there was an item with matching index, but unused, one with the same WMF-Index is later not found

                    // alternative check to find item
                    if (targetTableItemRefTakeDownMain == null)
                    {
                        // Fallback that widens the usage test from this pattern to the whole
                        // project.
                        targetTableItemRefTakeDownMain = targetTable.FirstOrDefault(item => item.ItemType == Phx.Components.Data.PatternData.Tables.TableItemTakeDownMainType.Index
                        && (int?)item.WMFIndex == sourceItem.Item.WMFIndex && (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                    }
                    if (targetTableItemRefTakeDownMain != null)
                    {
                        Phx.Components.Data.PatternData.Tables.ITableItemRefNodeTakeDownMain itemRefNode = targetTableItemRefTakeDownMain.Nodes.FirstOrDefault(tableItemRefNodeTakeDownMain => tableItemRefNodeTakeDownMain.SinglePatternKey.Key == singlePattern.Key.Key);
                        // If a node already exists it is updated like above. If not, the else
                        // branch writes into the item's main values rather than creating a pattern
                        // node.
                        if (itemRefNode != null)
                        {
                            // node is already there, fill it
                            CheckAndSetModifyFlag(sourceItem.Item.MainNode, itemRefNode);

                            sourceItem.Item.MainNode.CopyTo(itemRefNode);

                            if (!itemRefNode.IsDifferentToMainNode(targetTableItemRefTakeDownMain.MainNode, sourceItem.IsWMF))
                            {
                                targetTableItemRefTakeDownMain.RemoveNode(itemRefNode);
                            }
                        }
                        else
                        {
                            // node does not exist, create it
                            sourceItem.Item.MainNode.CopyTo(targetTableItemRefTakeDownMain.MainNode);
                        }
                    }
                }
            }

            return true;
        }

        public override bool WriteData(Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData)
        {
            Phx.Components.Data.PatternData.Tables.ITableRefTakeDownMain targetTable = patternProjectData.TableTakeDownMain;

            foreach (TakeDownMainItem item in items)
            {
                // Each imported item becomes a new setup entry with its own free key, so importing
                // twice adds duplicates instead of replacing.
                Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain newItem = targetTable.CreateItem();
                newItem.Key = targetTable.GetNextFreeKey();
                item.Item.CopyTo(newItem, false);
                // Set after CopyTo so that the copied values cannot override the Index type or the
                // setup flag.
                newItem.ItemType = Phx.Components.Data.PatternData.Tables.TableItemTakeDownMainType.Index;
                newItem.IsInSetup = true;
                targetTable.Add(newItem);
            }

            return true;
        }

        // Methods for WMF import: Check and set node modify flags based on differences between setup and region data
        // This method always marks modifications if setup has values, even when region has no value
        /// <param name="setupData">Existing TakeDown setup data (may have null values)</param>
        /// <param name="regionData">New TakeDown region data from import (may have null values)</param>
        private void CheckAndSetModifyFlag(Phx.Components.Data.PatternData.Tables.ITableItemRefNodeTakeDownMain setupData, Phx.Components.Data.PatternData.Tables.ITableItemRefNodeTakeDownMain regionData)
        {
            // True only if setup has a value and the region differs or has none. Examples: setup 5
            // and region null gives true; setup 5 and region 5 gives false; setup null and region
            // 5 gives false.
            bool IsValueChanged(ushort? setup, ushort? region) => setup is not null && (region is null || setup.Value != region.Value);

            // Mark fields as modified by user if they differ from setup (including when setup has value but region has none)
            setupData.IsMinValueModifiedByUser = IsValueChanged(setupData.MinValue, regionData.MinValue);
            setupData.IsMaxValueModifiedByUser = IsValueChanged(setupData.MaxValue, regionData.MaxValue);
            setupData.IsMinNeedlesModifiedByUser = IsValueChanged(setupData.MinNeedles, regionData.MinNeedles);
            setupData.IsMaxNeedlesModifiedByUser = IsValueChanged(setupData.MaxNeedles, regionData.MaxNeedles);
        }

        private readonly List<TakeDownMainItem> items = [];
        internal struct TakeDownMainItem
        {
            public Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain Item;
            public bool IsWMF;
        }
    }
}
