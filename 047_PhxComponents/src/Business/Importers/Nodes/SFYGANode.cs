/*
 * Assigns imported fournisseur groups, models and comments to yarn carriers, and makes sure each
 * referenced group exists in an order's fournisseur group table. Items are queued with Add as
 * SFYGAItem values. The collection overload visits each distinct order of the given single
 * patterns. It updates only carriers found by name, and it creates a group or overwrites the
 * group's model. The project overload uses the first order only and creates missing carriers keyed
 * by the number derived from the name. It leaves the model of a group that is already present
 * unchanged.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Business.Importers.Nodes;

[SuppressMessage("Minor Code Smell", "S1144:Unused private types or members should be removed", Justification = "Reserved for later usage")]
internal sealed class SFYGANode : NodeBase
{
    private readonly List<SFYGAItem> items = [];

    public void Add(SFYGAItem item)
    {
        this.items.Add(item);
    }

    public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
    {
        // The HashSet keeps each order once even when several single patterns share it, so an
        // order's tables are written once.
        var orders = singlePatterns
            .Select(singlePatternData => singlePatternData.Order)
            .ToHashSet();

        foreach (var order in orders)
        {
            var yarnCarrierTable = order.TableYc;
            var fournisseurGroupTable = order.TableFournisseurGroup;

            for (var i = 0; i < this.items.Count; ++i)
            {
                var sourceItem = this.items[i];

                // Carriers are matched by name here. An item whose name has no carrier in this
                // order is skipped, and no carrier is created.
                var yarnCarrier = yarnCarrierTable.FirstOrDefault(tableItemRefYc => tableItemRefYc.YarnCarrierSintralName == sourceItem.YarnCarrierName);

                if (yarnCarrier != null)
                {
                    yarnCarrier.FournisseurGroup = new(sourceItem.FournisseurGroup);
                    // A null description is stored as an empty comment.
                    yarnCarrier.FournisseurComment = sourceItem.Description ?? string.Empty;

                    // An existing group has its model overwritten; otherwise a new group with the
                    // carrier's group key and the item's model is added.
                    if (fournisseurGroupTable.ContainsKey(yarnCarrier.FournisseurGroup))
                    {
                        fournisseurGroupTable[yarnCarrier.FournisseurGroup.Value].Model = (FournisseurModel)sourceItem.FournisseurModel;
                    }
                    else
                    {
                        var fournisseurGroup = fournisseurGroupTable.CreateItem();

                        fournisseurGroup.Key = yarnCarrier.FournisseurGroup.Value;
                        fournisseurGroup.Model = (FournisseurModel)sourceItem.FournisseurModel;

                        fournisseurGroupTable.Add(fournisseurGroup);
                    }
                }
            }
        }

        return true;
    }

    public override bool WriteData(IPatternProjectData patternProjectData)
    {
        // Only the first order is written. With no pattern collection or no orders the call writes
        // nothing and still returns true.
        var order = patternProjectData.PatternCollection?.Orders.FirstOrDefault();

        if (order != null)
        {
            var yarnCarrierTable = order.TableYc;
            var fournisseurGroupTable = order.TableFournisseurGroup;

            for (var i = 0; i < this.items.Count; ++i)
            {
                var sourceItem = this.items[i];

                // Unlike the collection overload, an existing group keeps its model; only a
                // missing group is created with the item's model.
                if (!fournisseurGroupTable.ContainsKey(new(sourceItem.FournisseurGroup)))
                {
                    var fournisseurGroup = fournisseurGroupTable.CreateItem();

                    fournisseurGroup.Key = new Key16(sourceItem.FournisseurGroup);
                    fournisseurGroup.Model = (FournisseurModel)sourceItem.FournisseurModel;

                    fournisseurGroupTable.Add(fournisseurGroup);
                }

                // Carriers are looked up by the number derived from the name rather than by name.
                // A missing carrier is added with that number as its key before its fields are
                // filled.
                int yarnCarrierKey = YarnCarrierNameProvider.GetYarnCarrierNumber(sourceItem.YarnCarrierName);

                var tableItemYarnCarrier = yarnCarrierTable.FirstOrDefault(tableItemRefYc => tableItemRefYc.Key.Key == yarnCarrierKey);

                if (tableItemYarnCarrier == null)
                {
                    tableItemYarnCarrier = yarnCarrierTable.CreateItem();
                    tableItemYarnCarrier.Key = new Key16((ushort)yarnCarrierKey);
                    yarnCarrierTable.Add(tableItemYarnCarrier);
                }
                    
                tableItemYarnCarrier.YarnCarrierSintralName = sourceItem.YarnCarrierName;
                tableItemYarnCarrier.FournisseurGroup = new(sourceItem.FournisseurGroup);
                tableItemYarnCarrier.FournisseurComment = sourceItem.Description ?? string.Empty;
            }
        }

        return true;
    }

    /// <summary>
    /// One imported row holds a carrier name, a group number, a model as a raw int that is cast to
    /// FournisseurModel when written, and an optional description.
    /// </summary>
    internal struct SFYGAItem
    {
        public string YarnCarrierName { get; set; }

        public ushort FournisseurGroup { get; set; }

        public int FournisseurModel { get; set; }

        public string? Description { get; set; }
    }
}
