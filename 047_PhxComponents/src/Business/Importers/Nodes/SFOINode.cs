/*
 * Merges imported SFO rows into the project's SFO table. Items are queued with Add. An existing
 * entry is found only when both its fournisseur index key and its fournisseur group key equal the
 * queued item's. The collection overload then updates per-pattern nodes, or the main node, of that
 * entry and skips items without one. The project overload appends each item as a new setup entry.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes;

[SuppressMessage("Minor Code Smell", "S1144:Unused private types or members should be removed", Justification = "Reserved for later usage")]
internal sealed class SFOINode : NodeBase
{
    private readonly List<ITableItemRefSfo> items = [];

    public void Add(ITableItemRefSfo item)
    {
        this.items.Add(item);
    }

    public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
    {
        var sfoTable = patternCollection.PatternProject.TableSfo;

        var countSinglePatterns = this.CountExistingSinglePatterns(patternCollection);

        for (var i = 0; i < this.items.Count; ++i)
        {
            var sourceItem = this.items[i];

            if (countSinglePatterns > 1)
            {
                foreach (var singlePattern in singlePatterns)
                {
                    // Both keys must match. If several entries share them, the first one wins.
                    var sfo = sfoTable.FirstOrDefault(item => item.TableFournisseurIndexKey.Key == sourceItem.TableFournisseurIndexKey.Key && item.FournisseurGroup.Key == sourceItem.FournisseurGroup.Key);

                    if (sfo != null)
                    {
                        var nodeSfo = sfo.Nodes.FirstOrDefault(tableItemRefNodeCarriageSpeed => tableItemRefNodeCarriageSpeed.SinglePatternKey.Key == singlePattern.Key.Key);

                        // Copy first, then compare: an existing node that ends up equal to the
                        // entry's main node is removed because it no longer overrides anything.
                        if (nodeSfo != null)
                        {
                            sourceItem.MainNode.CopyTo(nodeSfo, false);

                            if (!nodeSfo.IsDifferentToMainNode(sfo.MainNode))
                            {
                                sfo.RemoveNode(nodeSfo);
                            }
                        }
                        else
                        {
                            // A node is created per pattern but added only when it differs from
                            // the main node. With two patterns and an entry already equal to the
                            // imported values, neither node is added.
                            nodeSfo = sfo.CreateNode(singlePattern.Key);

                            sourceItem.MainNode.CopyTo(nodeSfo, false);

                            if (nodeSfo.IsDifferentToMainNode(sfo.MainNode))
                            {
                                sfo.AddNode(nodeSfo);
                            }
                        }
                    }
                }
            }
            else
            {
                // When the collection holds at most one pattern, only the first array element is
                // used; an empty array writes nothing.
                var singlePattern = singlePatterns.FirstOrDefault();

                if (singlePattern != null)
                {
                    var sfo = sfoTable.FirstOrDefault(item => item.TableFournisseurIndexKey.Key == sourceItem.TableFournisseurIndexKey.Key && item.FournisseurGroup.Key == sourceItem.FournisseurGroup.Key);

                    if (sfo != null)
                    {
                        var nodeSfo = sfo.Nodes.FirstOrDefault(tableItemRefNodeCarriageSpeed => tableItemRefNodeCarriageSpeed.SinglePatternKey.Key == singlePattern.Key.Key);

                        if (nodeSfo != null)
                        {
                            sourceItem.MainNode.CopyTo(nodeSfo, false);

                            if (!nodeSfo.IsDifferentToMainNode(sfo.MainNode))
                            {
                                sfo.RemoveNode(nodeSfo);
                            }
                        }
                        else
                        {
                            // The sole pattern has no override node, so the imported values become
                            // the entry's main values.
                            sourceItem.MainNode.CopyTo(sfo.MainNode, false);
                        }
                    }
                }
            }
        }

        return true;
    }

    public override bool WriteData(IPatternProjectData patternProjectData)
    {
        var sfoTable = patternProjectData.TableSfo;

        foreach (var item in this.items)
        {
            // A new entry gets the next free key and IsInSetup before being added; existing
            // entries are not consulted.
            var sfo = sfoTable.CreateItem();

            sfo.Key = sfoTable.GetNextFreeKey();

            item.CopyTo(sfo, false);

            sfo.IsInSetup = true;

            sfoTable.Add(sfo);
        }

        return true;
    }
}
