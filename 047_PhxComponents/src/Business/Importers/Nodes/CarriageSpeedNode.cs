using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes;

internal sealed class CarriageSpeedNode : NodeBase
{
    private readonly List<ITableItemRefCarriageSpeed> items = new List<ITableItemRefCarriageSpeed>();

    public void Add(ITableItemRefCarriageSpeed item)
    {
        items.Add(item);
    }

    /// <summary>
    /// Imported items only update entries already in the table; an item with no match is skipped,
    /// never added.
    /// </summary>
    public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
    {
        var targetTable = patternCollection.PatternProject.TableCarriageSpeed;
        var matchedSinglePatternsOnCollectionLevelCnt = CountExistingSinglePatterns(patternCollection);

        foreach (var sourceItem in items)
        {
            // With one or no matched pattern, the other branch uses only the first pattern.
            if (matchedSinglePatternsOnCollectionLevelCnt > 1)
            {
                //if the both patterns are directly below the collection
                //add, but check for used information and equals before
                foreach (var singlePattern in singlePatterns)
                {
                    ///search if the item is already contained
                    var targetItem = targetTable.FirstOrDefault(item =>
                        item.ItemType == sourceItem.ItemType && item.MsecIndex == sourceItem.MsecIndex &&
                        (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) ||
                         item.IsInSetup));
                    if (targetItem != null)
                    {
                        //the item is found, now check if the node already exists
                        var targetNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodeCarriageSpeed =>
                            tableItemRefNodeCarriageSpeed.SinglePatternKey.Key == singlePattern.Key.Key);
                        if (targetNode != null)
                        {
                            // Per-pattern node is overwritten, then removed if it now equals the
                            // main node, so no redundant overrides remain.
                            sourceItem.MainNode.CopyTo(targetNode);

                            //now clear the node when the target MainNode values are now equals to the node
                            if (targetNode.IsDifferentToMainNode(targetItem.MainNode) == false)
                            {
                                targetItem.RemoveNode(targetNode);
                            }
                        }
                        else
                        {
                            //the node does not exist, create it now and use the same values as the MainNode has
                            targetNode = targetItem.CreateNode(singlePattern.Key);

                            //now the result node will be create and clear if the values are the same with the values of the main node
                            sourceItem.MainNode.CopyTo(targetNode);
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
                var singlePattern = singlePatterns.FirstOrDefault();
                // No single pattern at all means the item is skipped.
                if (singlePattern == null)
                    continue;

                ///search if the item is already contained
                var targetIt = targetTable.FirstOrDefault(item =>
                    item.ItemType == sourceItem.ItemType && item.MsecIndex == sourceItem.MsecIndex &&
                    (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) ||
                     item.IsInSetup));
                if (targetIt == null)
                {
                    //the item is not found, search for it on the project level
                    targetIt = targetTable.FirstOrDefault(item =>
                        item.ItemType == sourceItem.ItemType && item.MsecIndex == sourceItem.MsecIndex &&
                        (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) ||
                         item.IsInSetup));
                    if (targetIt == null)
                        continue;
                }

                var targetNd = targetIt.Nodes.FirstOrDefault(tableItemRefNodeCarriageSpeed =>
                    tableItemRefNodeCarriageSpeed.SinglePatternKey.Key == singlePattern.Key.Key);
                if (targetNd != null)
                {
                    sourceItem.MainNode.CopyTo(targetNd);

                    //now clear the node when the target MainNode values are now equals to the node
                    if (targetNd.IsDifferentToMainNode(targetIt.MainNode) == false)
                    {
                        targetIt.RemoveNode(targetNd);
                    }
                }
                else
                {
                    //the node does not exist, write the values into the MainNode
                    sourceItem.MainNode.CopyTo(targetIt.MainNode);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Write the data into the setup
    /// </summary>
    public override bool WriteData(IPatternProjectData patternProjectData)
    {
        var targetTable = patternProjectData.TableCarriageSpeed;

        //the items must be ordered because the MsecIndex must be used
        foreach (var item in items.OrderBy(itm => itm.MsecIndex))
        {
            var tableItemOfSetup = targetTable.CreateItem();
            // Every item gets a fresh key, so setup entries are appended and existing ones are
            // never replaced.
            tableItemOfSetup.Key = targetTable.GetNextFreeKey();
            item.CopyTo(tableItemOfSetup, false);
            // Checked after CopyTo, because the copy brings over the source type; Undefined
            // becomes Index.
            if (tableItemOfSetup.ItemType == TableItemCarriageSpeedType.Undefined)
            {
                tableItemOfSetup.ItemType = TableItemCarriageSpeedType.Index;
            }

            // Marks the entry so the collection-level lookups match it even when no pattern uses
            // its key.
            tableItemOfSetup.IsInSetup = true;

            targetTable.Add(tableItemOfSetup);
        }

        return true;
    }
}
