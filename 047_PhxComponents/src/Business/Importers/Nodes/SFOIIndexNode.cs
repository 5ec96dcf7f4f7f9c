/*
 * Merges imported SFO init rows into the project's SFO init table. Items are queued with Add and
 * then written by one of the two WriteData overloads. The collection overload finds an existing
 * entry by fournisseur group key and keeps a per-pattern node only while it differs from that
 * entry's main node. Entries with no matching group are left alone. The project overload appends
 * every queued item as a new entry.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes;

[SuppressMessage("Minor Code Smell", "S1144:Unused private types or members should be removed", Justification = "Reserved for later usage")]
internal sealed class SFOIIndexNode : NodeBase
{
    private readonly List<ITableItemRefSfoInit> items = [];

    public void Add(ITableItemRefSfoInit item)
    {
        this.items.Add(item);
    }

    public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
    {
        var sfoInitTable = patternCollection.PatternProject.TableSfoInit;

        // The branch below depends on how many single patterns the collection holds, not on the
        // length of the singlePatterns argument.
        var countSinglePatterns = this.CountExistingSinglePatterns(patternCollection);

        for(var i = 0; i < this.items.Count; ++i)
        {
            var sourceItem = this.items[i];

            // With several patterns, imported values live in per-pattern nodes, so each pattern
            // can deviate from the shared main node.
            if (countSinglePatterns > 1)
            {
                foreach (var singlePattern in singlePatterns)
                {
                    var fournisseurIndex = sfoInitTable.FirstOrDefault(item => item.FournisseurGroup.Key == sourceItem.FournisseurGroup.Key);

                    if (fournisseurIndex != null)
                    {
                        var nodeSfoInit = fournisseurIndex.Nodes.FirstOrDefault(tableItemRefNodeSfoInit => tableItemRefNodeSfoInit.SinglePatternKey.Key == singlePattern.Key.Key);

                        if (nodeSfoInit != null)
                        {
                            sourceItem.MainNode.CopyTo(nodeSfoInit, false);

                            // A node that now equals the main node overrides nothing and is
                            // removed. For example, if the imported value matches the entry's main
                            // value, pattern A's existing node is dropped.
                            if (!nodeSfoInit.IsDifferentToMainNode(fournisseurIndex.MainNode))
                            {
                                fournisseurIndex.RemoveNode(nodeSfoInit);
                            }
                        }
                        else
                        {
                            // The new node is attached only if its copied values differ from the
                            // main node, so no redundant override is stored.
                            nodeSfoInit = fournisseurIndex.CreateNode(singlePattern.Key);

                            sourceItem.MainNode.CopyTo(nodeSfoInit, false);

                            if (nodeSfoInit.IsDifferentToMainNode(fournisseurIndex.MainNode))
                            {
                                fournisseurIndex.AddNode(nodeSfoInit);
                            }
                        }
                    }
                }
            }
            else
            {
                // Only the first pattern is used here; an empty array writes nothing for this
                // item.
                var singlePattern = singlePatterns.FirstOrDefault();

                if (singlePattern != null)
                {
                    var fournisseurIndex = sfoInitTable.FirstOrDefault(item => item.FournisseurGroup.Key == sourceItem.FournisseurGroup.Key);

                    if (fournisseurIndex != null)
                    {
                        var nodeSfoInit = fournisseurIndex.Nodes.FirstOrDefault(tableItemRefNodeSfoInit => tableItemRefNodeSfoInit.SinglePatternKey.Key == singlePattern.Key.Key);

                        if (nodeSfoInit != null)
                        {
                            sourceItem.MainNode.CopyTo(nodeSfoInit, false);

                            if (!nodeSfoInit.IsDifferentToMainNode(fournisseurIndex.MainNode))
                            {
                                fournisseurIndex.RemoveNode(nodeSfoInit);
                            }
                        }
                        else
                        {
                            // The sole pattern has no node, so the imported values go straight
                            // into the entry's main node instead of creating an override.
                            sourceItem.MainNode.CopyTo(fournisseurIndex.MainNode, false);
                        }
                    }
                }
            }
        }

        return true;
    }

    public override bool WriteData(IPatternProjectData patternProjectData)
    {
        var sfoInitTable = patternProjectData.TableSfoInit;

        foreach (var item in this.items)
        {
            // Each item becomes a fresh entry keyed by GetNextFreeKey and flagged IsInSetup;
            // nothing is matched against existing entries.
            var sfoInit = sfoInitTable.CreateItem();

            sfoInit.Key = sfoInitTable.GetNextFreeKey();

            item.CopyTo(sfoInit, false);

            sfoInit.IsInSetup = true;

            sfoInitTable.Add(sfoInit);
        }           

        return true;
    }
}
