/*
 * Keeps the project's yarn measure wheel table in step with the yarn carrier (YC) wheel
 * assignments of every order, and builds per-wheel yarn summaries from it.
 * UpdateTableYarnMeasureWheel walks each order's YC table, clears wheel numbers of unused or
 * trackless carriers, creates missing wheels and makes sure each single pattern of the order has
 * exactly one node on the carrier's wheel, then runs GetYarnTableDatas.
 * RemoveUnusedItemsInTableYarnMeasureWheel prunes nodes whose carrier no longer points at their
 * wheel. SetYarnCarrierToMeasureWheel and SetYarnYcuCarrierToMeasureWheel rebind one order's nodes
 * on a chosen wheel; instance flags make a call that arrives while one is running return at once.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business;

/// <summary>
/// Maintains the yarn measure wheel table of a pattern project.
/// </summary>
internal class MeasuringWheelYlc : IMeasuringWheelYlc
{
    /// <summary>
    /// Set to true while SetYarnCarrierToMeasureWheel is changing nodes and carriers, and reset to
    /// false at its end; any call made while it is true returns immediately without changes. An
    /// early return before it is set leaves it false.
    /// </summary>
    private bool isNotFirstCall = false;
    /// <summary>
    /// Same guard as isNotFirstCall, but for SetYarnYcuCarrierToMeasureWheel only; the two flags
    /// are independent.
    /// </summary>
    private bool isNotYcuFirstCall = false;

    /// <summary>
    /// Pairs of (wheel number, node) taken from wheels other than the target wheel whose node uses
    /// the carrier being assigned. CheckYarnCarrierAssignment fills it at the start of
    /// SetYarnCarrierToMeasureWheel, before any node is changed, and the field is reset to null at
    /// the end of that method.
    /// </summary>
    private List<(byte, ITableItemRefNodeYarnMeasureWheel)>? deleteList = null;

    /// <summary>
    /// Use this method to add single pattern nodes to the yarn measure wheel table.
    /// </summary>
    /// <param name="patternProjectData">Source data</param>
    public void UpdateTableYarnMeasureWheel(IPatternProjectData patternProjectData)
    {
        if (patternProjectData == null || patternProjectData.PatternCollection == null)
        {
            return;
        }

        ITableRefYarnMeasureWheel refMeasureWheel = patternProjectData.TableYarnMeasureWheel;

        foreach (IOrderData order in patternProjectData.PatternCollection.Orders)
        {
            foreach (ITableItemRefYc itemYc in order.TableYc)
            {
                // A wheel number of 0 means no wheel. Carriers that are unused or have a track
                // below 1 lose their wheel, and carriers already at 0 are skipped, so neither
                // creates nodes.
                if (!itemYc.IsUsed || itemYc.Track < 1)
                {
                    itemYc.YarnMeasureWheelNumber = 0;
                }
                else if (itemYc.YarnMeasureWheelNumber > 0)
                {
                    // Wheels are matched by number, not key; if several share a number only the
                    // first is used.
                    ITableItemRefYarnMeasureWheel? itemWheel = refMeasureWheel.FirstOrDefault(m => m.YarnMeasureWheelNumber == itemYc.YarnMeasureWheelNumber);

                    if (itemWheel == null)
                    {
                        //Create a new wheel if this one does not exist
                        ITableItemRefYarnMeasureWheel itemYarnMeasureWheel = refMeasureWheel.CreateItem();
                        itemYarnMeasureWheel.YarnMeasureWheelNumber = itemYc.YarnMeasureWheelNumber;
                        // The new wheel gets the table's next free key; it then gets one node per
                        // single pattern of the order, each bound to this carrier.
                        itemYarnMeasureWheel.Key = refMeasureWheel.GetNextFreeKey();

                        foreach (ISinglePatternData sp in order.SinglePatterns)
                        {
                            ITableItemRefNodeYarnMeasureWheel node = itemYarnMeasureWheel.CreateNode(sp.Key);
                            node.YYarnCarrierKey = itemYc.Key;
                            itemYarnMeasureWheel.AddNode(node);
                        }
                    }
                    else
                    {
                        //Update wheel nodes
                        foreach (ISinglePatternData sp in order.SinglePatterns)
                        {
                            // Keys are compared by their Key values, so nodes match a single
                            // pattern even when they hold a different key instance.
                            List<ITableItemRefNodeYarnMeasureWheel> spNodes = itemWheel.Nodes.Where(n => n.SinglePatternKey.Key == sp.Key.Key).ToList();

                            // Example: an order with single patterns sp1 and sp2, carrier A on
                            // wheel 3. Wheel 3 has nodes (sp1,B), (sp1,A), (sp1,A) and nothing for
                            // sp2. Here sp2 gets a new (sp2,A) node; sp1 falls to the else branch,
                            // loses (sp1,B) and its second (sp1,A), leaving one node.
                            if (!spNodes.Any())
                            {
                                //No node for this single pattern exists -> create new
                                ITableItemRefNodeYarnMeasureWheel node = itemWheel.CreateNode(sp.Key);
                                node.YYarnCarrierKey = itemYc.Key;
                                itemWheel.AddNode(node);
                            }
                            else
                            {
                                //Node(s) for this single pattern exist -> must have the correct YC
                                List<ITableItemRefNodeYarnMeasureWheel> nodesWithCorrectYc = spNodes.Where(n => n.YYarnCarrierKey.Key == itemYc.Key.Key).ToList();

                                //Remove nodes with incorrect YC
                                foreach (ITableItemRefNodeYarnMeasureWheel node in spNodes.Where(n => n.YYarnCarrierKey.Key != itemYc.Key.Key).ToList())
                                {
                                    // Both node lists were copied with ToList, so removing from
                                    // the wheel does not disturb the sequence being iterated.
                                    itemWheel.RemoveNode(node);
                                }

                                if (!nodesWithCorrectYc.Any())
                                {
                                    //Create new node
                                    ITableItemRefNodeYarnMeasureWheel node = itemWheel.CreateNode(sp.Key);
                                    node.YYarnCarrierKey = itemYc.Key;
                                    itemWheel.AddNode(node);
                                }
                                else
                                {
                                    //Remove duplicate nodes
                                    foreach (ITableItemRefNodeYarnMeasureWheel node in nodesWithCorrectYc.Skip(1))
                                    {
                                        itemWheel.RemoveNode(node);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Rebuilds the per-wheel yarn data from the table as it stands after all orders were
        // processed.
        GetYarnTableDatas(patternProjectData);
    }

    /// <summary>
    /// Removes unused items in wheel tables.
    /// </summary>
    /// <param name="patternProjectData">Source data.</param>
    public void RemoveUnusedItemsInTableYarnMeasureWheel(IPatternProjectData patternProjectData)
    {
        if (patternProjectData == null || patternProjectData.PatternCollection == null)
        {
            return;
        }

        ITableRefYarnMeasureWheel tableYarnMeasureWheel = patternProjectData.TableYarnMeasureWheel;

        // One list reused for every wheel; it is cleared per wheel and removals run only after
        // that wheel's nodes were enumerated, so the Nodes collection is not changed during the
        // loop.
        IList<ITableItemRefNodeYarnMeasureWheel> nodesToDelete = new List<ITableItemRefNodeYarnMeasureWheel>();

        foreach (ITableItemRefYarnMeasureWheel itemYarnMeasureWheel in tableYarnMeasureWheel) //wheels
        {
            nodesToDelete.Clear();

            foreach (ITableItemRefNodeYarnMeasureWheel itemNode in itemYarnMeasureWheel.Nodes) //nodes
            {
                // get corresponding single pattern
                ISinglePatternData? sp = null;
                // Single patterns are searched across all orders, because a wheel can hold nodes
                // from any order.
                sp = patternProjectData.PatternCollection.Orders.SelectMany(a => a.SinglePatterns)?.FirstOrDefault(s => s.Key.Key == itemNode.SinglePatternKey.Key);

                if (sp != null)
                {
                    // A node stays only if its carrier exists in the owning order, is used, has a
                    // track of at least 1 and points at this very wheel number; otherwise it is
                    // queued for removal.
                    if (!IsYcUsedInOrderAndIsAssignedToWheel(sp.Order, itemNode.YYarnCarrierKey, itemYarnMeasureWheel.YarnMeasureWheelNumber))
                    {
                        nodesToDelete.Add(itemNode);
                    }
                }
                else if (Key16.Empty.Key != itemNode.SinglePatternKey.Key)
                {
                    nodesToDelete.Add(itemNode);
                }
            }

            foreach (ITableItemRefNodeYarnMeasureWheel nodeToDelete in nodesToDelete)
            {
                itemYarnMeasureWheel.RemoveNode(nodeToDelete);
            }
        }
    }

    /// <summary>
    /// Sets the yarn carrier to that specific measuring wheel.
    /// </summary>
    /// <param name="patternProjectData">The data of the current loaded project.</param>
    /// <param name="yarnCarrierKey">This key represents the selected yarn carrier.</param>
    /// <param name="order">This order has a patternmodifier with the selected yarn carrier and the yarn measure wheel number.</param>
    /// <param name="yarnMeasureWheelNumber">This number represents the selected measuring wheel.</param>
    public void SetYarnCarrierToMeasureWheel(IPatternProjectData patternProjectData, Key16 yarnCarrierKey, IOrderData order, byte yarnMeasureWheelNumber)
    {
        // Guard against re-entry: a call arriving while a previous one is still running does
        // nothing.
        if (this.isNotFirstCall) return;

        if (patternProjectData?.PatternCollection == null || order == null) return;

        ITableRefYarnMeasureWheel yarnMeasureWheel = patternProjectData.TableYarnMeasureWheel;

        ITableItemRefYarnMeasureWheel? itemYarnMeasureWheel = yarnMeasureWheel.FirstOrDefault(i => i.YarnMeasureWheelNumber == yarnMeasureWheelNumber);

        // Returning here happens before the flag is set and before deleteList is filled, so a
        // missing wheel leaves no state behind.
        if (itemYarnMeasureWheel == null) return;
        
        if (!isNotFirstCall)
        {
            // Other wheels must be inspected now, before the carrier numbers below are changed.
            deleteList = CheckYarnCarrierAssignment(patternProjectData, yarnCarrierKey, order, yarnMeasureWheelNumber);
        }

        isNotFirstCall = true;

        List<ITableItemRefNodeYarnMeasureWheel> newNodes = new List<ITableItemRefNodeYarnMeasureWheel>();
        List<ITableItemRefNodeYarnMeasureWheel> nodesToDelete = new List<ITableItemRefNodeYarnMeasureWheel>();

        // shift node
        foreach (ITableItemRefNodeYarnMeasureWheel node in itemYarnMeasureWheel.Nodes)
        {
            ISinglePatternData? sp = order.SinglePatterns.FirstOrDefault(sp => sp.Key.Key == node.SinglePatternKey.Key);

            if (sp != null && node.YYarnCarrierKey.Key != yarnCarrierKey.Key)
            {
                ITableItemRefNodeYarnMeasureWheel newNode = itemYarnMeasureWheel.CreateNode(sp.Key);

                node.CopyTo(newNode);
                newNode.YYarnCarrierKey = yarnCarrierKey;

                nodesToDelete.Add(node);
                newNodes.Add(newNode);
            }
        }

        // Removals and additions run after the loop because the wheel's Nodes collection cannot be
        // changed while it is enumerated; removing first keeps old and new nodes of one single
        // pattern from coexisting.
        nodesToDelete.ForEach(i => itemYarnMeasureWheel.RemoveNode(i));
        newNodes.ForEach(i => itemYarnMeasureWheel.AddNode(i));

        // set yarn measure wheel number for all other yarn carriers
        foreach (ITableItemRefYc yarnCarrier in order.TableYc)
        {
            if (yarnCarrier == null) continue;

            if (!yarnCarrier.IsUsed || yarnCarrier.Track < 1)
            {
                yarnCarrier.YarnMeasureWheelNumber = 0;
            } 
            else if (yarnCarrier.Key.Key == yarnCarrierKey.Key)
            {
                yarnCarrier.YarnMeasureWheelNumber = yarnMeasureWheelNumber;
            } 
            else if (yarnCarrier.YarnMeasureWheelNumber == yarnMeasureWheelNumber)
            {
                yarnCarrier.YarnMeasureWheelNumber = 0;
            }
        }

        // Every collected node on another wheel is replaced there by a copy whose carrier key is
        // Key16.Empty, so the other wheel keeps an entry for that single pattern, with its other
        // data, but no longer claims the carrier. Example: A moved to wheel 3 while wheel 7 holds
        // (sp1,A) for this order; wheel 7 ends with (sp1, empty carrier).
        if (deleteList != null && deleteList.Any())
        {
            Dictionary<byte, List<ITableItemRefNodeYarnMeasureWheel>> deletedNodesDict = new Dictionary<byte, List<ITableItemRefNodeYarnMeasureWheel>>();
            Dictionary<byte, List<ITableItemRefNodeYarnMeasureWheel>> newNodesDict = new Dictionary<byte, List<ITableItemRefNodeYarnMeasureWheel>>();

            foreach (var tp in deleteList)
            {
                ITableItemRefYarnMeasureWheel? itemWheel = yarnMeasureWheel.FirstOrDefault(i => i.YarnMeasureWheelNumber == tp.Item1);

                if (itemWheel != null)
                {
                    ITableItemRefNodeYarnMeasureWheel newNode = itemWheel.CreateNode(tp.Item2.SinglePatternKey);
                    tp.Item2.CopyTo(newNode);
                    newNode.YYarnCarrierKey = Key16.Empty;

                    // newNodesDict gathers the original nodes per wheel number, which are removed
                    // later; when the wheel already has an entry the node is appended to its
                    // existing list.
                    if (newNodesDict.TryGetValue(tp.Item1, out var list))
                    {
                        if (list == null)
                            list = new List<ITableItemRefNodeYarnMeasureWheel>();
                        list.Add(tp.Item2);
                    }
                    else
                    {
                        newNodesDict.Add(tp.Item1, new List<ITableItemRefNodeYarnMeasureWheel> { tp.Item2 });
                    }

                    // deletedNodesDict gathers the carrier-less copies per wheel number, which are
                    // added later.
                    if (deletedNodesDict.TryGetValue(tp.Item1, out var list1))
                    {
                        if (list1 == null)
                            list1 = new List<ITableItemRefNodeYarnMeasureWheel>();
                        list1.Add(newNode);
                    }
                    else
                    {
                        deletedNodesDict.Add(tp.Item1, new List<ITableItemRefNodeYarnMeasureWheel> { newNode });
                    }
                }
            }

            // All originals are removed from every affected wheel before any copy is added below.
            foreach (var dKeyValue in newNodesDict)
            {
                ITableItemRefYarnMeasureWheel? itemWheel = yarnMeasureWheel.FirstOrDefault(i => i.YarnMeasureWheelNumber == dKeyValue.Key);

                if (itemWheel != null)
                {
                    dKeyValue.Value.ForEach(i => itemWheel.RemoveNode(i));
                }
            }

            foreach (var dKeyValue in deletedNodesDict)
            {
                ITableItemRefYarnMeasureWheel? itemWheel = yarnMeasureWheel.FirstOrDefault(i => i.YarnMeasureWheelNumber == dKeyValue.Key);

                if (itemWheel != null)
                {
                    dKeyValue.Value.ForEach(i => itemWheel.AddNode(i));
                }
            }
        }

        // Both pieces of state are reset so the next call starts fresh and the collected nodes are
        // not reused.
        this.isNotFirstCall = false;
        deleteList = null;
    }

    /// <summary>
    /// Sets the Ycu to that specific measuring wheel.
    /// </summary>
    /// <param name="patternProjectData">The data of the current loaded project.</param>
    /// <param name="ycuNumber">This number represents the selected Ycu.</param>
    /// <param name="order">This order has a patternmodifier with the selected yarn carrier and the yarn measure wheel number.</param>
    /// <param name="yarnMeasureWheelNumber">This number represents the selected measuring wheel.</param>
    public void SetYarnYcuCarrierToMeasureWheel(IPatternProjectData patternProjectData, byte ycuNumber, IOrderData order, byte yarnMeasureWheelNumber)
    {
        // Guard against re-entry: a call arriving while a previous one is still running does
        // nothing.
        if (this.isNotYcuFirstCall) return;

        if (patternProjectData?.PatternCollection == null || order == null) return;

        ITableRefYarnMeasureWheel yarnMeasureWheel = patternProjectData.TableYarnMeasureWheel;
        ITableItemRefYarnMeasureWheel? itemYarnMeasureWheel = yarnMeasureWheel.FirstOrDefault(i => i.YarnMeasureWheelNumber == yarnMeasureWheelNumber);

        // Returning here happens before the flag is set, so a missing wheel leaves the flag false.
        if (itemYarnMeasureWheel == null) return;

        this.isNotYcuFirstCall = true;


        List<ITableItemRefNodeYarnMeasureWheel> newNodes = new List<ITableItemRefNodeYarnMeasureWheel>();
        List<ITableItemRefNodeYarnMeasureWheel> nodesToDelete = new List<ITableItemRefNodeYarnMeasureWheel>();

        // shift node
        foreach (ITableItemRefNodeYarnMeasureWheel node in itemYarnMeasureWheel.Nodes)
        {
            ISinglePatternData? sp = order.SinglePatterns.FirstOrDefault(sp => sp.Key.Key == node.SinglePatternKey.Key);

            if (sp != null && node.YCUNumber != ycuNumber)
            {
                ITableItemRefNodeYarnMeasureWheel newNode = itemYarnMeasureWheel.CreateNode(sp.Key);

                node.CopyTo(newNode);
                newNode.YCUNumber = ycuNumber;

                nodesToDelete.Add(node);
                newNodes.Add(newNode);
            }
        }

        // Removal before addition, after enumeration, so the Nodes collection is never changed
        // mid-loop.
        nodesToDelete.ForEach(i => itemYarnMeasureWheel.RemoveNode(i));
        newNodes.ForEach(i => itemYarnMeasureWheel.AddNode(i));

        this.isNotYcuFirstCall = false;
    }

    /// <summary>
    /// Produces, per wheel number, one record for each yarn reachable from the wheel's nodes: node,
    /// then single pattern, then its order's carrier, then yarn-to-color assignments, then yarn.
    /// Returns null when the project or its pattern collection is missing.
    /// </summary>
    public IReadOnlyDictionary<byte, IReadOnlyList<IMeasuringWheelYlcYarnDatas>> GetYarnTableDatas(IPatternProjectData patternProjectData)
    {
        if (patternProjectData == null || patternProjectData.PatternCollection == null)
        {
            return null;
        }

        IDictionary<byte, IList<IMeasuringWheelYlcYarnDatas>> dict = new Dictionary<byte, IList<IMeasuringWheelYlcYarnDatas>>();

        // Wheel numbers 1 to 16 are always present, with empty lists if no data is found; other
        // numbers appear only when a record for them is added.
        InitDictionary(dict);

        foreach (ITableItemRefYarnMeasureWheel itemYarnMeasureWheel in patternProjectData.TableYarnMeasureWheel)
        {
            foreach (ITableItemRefNodeYarnMeasureWheel node in itemYarnMeasureWheel.Nodes)
            {
                ISinglePatternData? singlePattern = null;
                singlePattern = patternProjectData.PatternCollection.Orders.SelectMany(a => a.SinglePatterns)?.FirstOrDefault(s => s.Key.Key == node.SinglePatternKey.Key);

                // Nodes are skipped when their single pattern is not found in any order or their
                // carrier key is not in that order's YC table, so nodes without a carrier
                // contribute only if the table holds their key.
                if (singlePattern != null && singlePattern.Order.TableYc.ContainsKey(node.YYarnCarrierKey))
                {
                    ITableItemRefYc yc = singlePattern.Order.TableYc[node.YYarnCarrierKey];
                    List<ITableItemRefYarnToColorAssignment> yarnToColors = new List<ITableItemRefYarnToColorAssignment>();

                    // A directly assigned yarn color on the carrier takes precedence; only when it
                    // has no assignment entry are the carrier's technic colors assigned to this
                    // same carrier used, each one that has an entry.
                    if (patternProjectData.TableYarnToColorAssignment.ContainsKey(yc.AssignedYarnColor))
                    {
                    yarnToColors.Add(patternProjectData.TableYarnToColorAssignment[yc.AssignedYarnColor]);
                    }
                    else
                    {
                        var matches = yc.TableTechnicColor.Where(item => item.AssignedYarnCarrierKey.Key == yc.Key.Key);

                        matches.ForEach(i =>
                        {
                            if (patternProjectData.TableYarnToColorAssignment.ContainsKey(i.Key))
                            {
                                yarnToColors.Add(patternProjectData.TableYarnToColorAssignment[i.Key]);
                            }
                        });
                    }

                    // One record per assignment whose yarn exists in the yarn table. Example: a
                    // carrier with no direct color and two technic colors, both assigned and both
                    // with known yarns, yields two records on that wheel.
                    if (yarnToColors.Any())
                    {
                        yarnToColors.ForEach(i =>
                        {
                            ITableItemRefYarnToColorAssignment yarnToColor = i;

                            if (patternProjectData.TableYarn.ContainsKey(yarnToColor.YarnKey))
                            {
                                ITableItemRefYarn yarn = patternProjectData.TableYarn[yarnToColor.YarnKey];

                                MeasuringWheelYlcYarnDatas data = new MeasuringWheelYlcYarnDatas()
                                {
                                    YarnMeasureWheelNumber = itemYarnMeasureWheel.YarnMeasureWheelNumber,
                                    SinglePattern = singlePattern,
                                    YYarnCarrierKey = node.YYarnCarrierKey,
                                    YarnCarrierSintralName = yc.YarnCarrierSintralName,
                                    YarnKey = yarnToColor.YarnKey,
                                    ThreadCount = yarnToColor.ThreadCount,
                                    Description = yarn.Description,
                                    YarnNumber = yarn.YarnNumber,
                                    QualityUnit = yarn.QualityUnit,
                                    Quality = yarn.Quality,
                                    ThreadsInYarn = yarn.ThreadsInYarn,
                                };

                                if (dict.TryGetValue(itemYarnMeasureWheel.YarnMeasureWheelNumber, out IList<IMeasuringWheelYlcYarnDatas>? valuesList))
                                {
                                    valuesList.Add(data);
                                }
                                else
                                {
                                    dict.Add(itemYarnMeasureWheel.YarnMeasureWheelNumber, new List<IMeasuringWheelYlcYarnDatas>()
                                    {
                                        data
                                    });
                                }
                            }
                        });
                    }
                }
            }
        }

        // Copies each list into a new List exposed as a read-only list, so the returned dictionary
        // does not share lists with the working dictionary.
        Dictionary<byte, IReadOnlyList<IMeasuringWheelYlcYarnDatas>> dict2 = new Dictionary<byte, IReadOnlyList<IMeasuringWheelYlcYarnDatas>>();

        dict.ForEach(d =>
        {
            IReadOnlyList<IMeasuringWheelYlcYarnDatas> newItem = d.Value.ToList();
            dict2.Add(d.Key, newItem);
        });

        return dict2;
    }

    /// <summary>
    /// Seeds the dictionary with keys 1 to 16 and an empty list each; does nothing on null. The
    /// byte counter stops at 16, so it never wraps.
    /// </summary>
    private void InitDictionary(IDictionary<byte, IList<IMeasuringWheelYlcYarnDatas>> dict)
    {
        if (dict == null)
        {
            return;
        }

        for (byte i = 1; i <= 16; i++)
        {
            dict.Add(i, new List<IMeasuringWheelYlcYarnDatas>());
        }
    }

    /// <summary>
    /// True only when the carrier exists in the order's YC table, is used, has a track of at least
    /// 1 and points at the given wheel number; a null order or unknown carrier gives false.
    /// </summary>
    private bool IsYcUsedInOrderAndIsAssignedToWheel(IOrderData order, Key16 yarnCarrierKey, byte yarnMeasureWheelNumber)
    {
        if (order == null)
        {
            return false;
        }

        if (order.TableYc.ContainsKey(yarnCarrierKey))
        {
            ITableItemRefYc itemYc = order.TableYc[yarnCarrierKey];

            if (!itemYc.IsUsed || itemYc.Track < 1 || itemYc.YarnMeasureWheelNumber != yarnMeasureWheelNumber)
            {
                return false;
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Removes, for every single pattern of every order, its nodes from all wheels by calling
    /// RemoveSinglePatternYlcTableNodes per single pattern.
    /// </summary>
    private void RemoveAllYlcTableNodes(IPatternProjectData patternProjectData)
    {
        if (patternProjectData == null || patternProjectData.PatternCollection == null)
        {
            return;
        }

        foreach (IOrderData order in patternProjectData.PatternCollection.Orders)
        {
            foreach (ISinglePatternData singlePattern in order.SinglePatterns)
            {
                RemoveSinglePatternYlcTableNodes(patternProjectData, singlePattern);
            }
        }
    }

    /// <summary>
    /// Passes the single pattern to RemoveNode of every wheel in the table; the wheel's RemoveNode
    /// decides which nodes match.
    /// </summary>
    private void RemoveSinglePatternYlcTableNodes(IPatternProjectData patternProjectData, ISinglePatternData singlePattern)
    {
        if (patternProjectData == null || patternProjectData.PatternCollection == null || singlePattern == null)
        {
            return;
        }

        foreach (ITableItemRefYarnMeasureWheel itemYarnMeasureWheel in patternProjectData.TableYarnMeasureWheel)
        {
            itemYarnMeasureWheel.RemoveNode(singlePattern);
        }
    }

    /// <summary>
    /// After setting a new YC for a wheel, this method collects the nodes of all other wheels that use the same YC.
    /// This is done to preserve table pattern in table data.
    /// </summary>
    /// <param name="patternProjectData">Data.</param>
    /// <param name="yarnCarrierKey">YC to check.</param>
    /// <param name="order">Order to check in.</param>
    /// <param name="yarnMeasureWheelNumber">Destination wheel.</param>
    /// <returns>List of nodes in other wheels, which have to be replaced by nodes without YC.</returns>
    private List<(byte, ITableItemRefNodeYarnMeasureWheel)>? CheckYarnCarrierAssignment(IPatternProjectData patternProjectData, 
                                                                                        Key16 yarnCarrierKey, 
                                                                                        IOrderData order, 
                                                                                        byte yarnMeasureWheelNumber)
    {
        if (patternProjectData == null || patternProjectData.PatternCollection == null)
        {
            return null;
        }

        ITableRefYarnMeasureWheel yarnMeasureWheel = patternProjectData.TableYarnMeasureWheel;

        ITableItemRefYarnMeasureWheel? itemYarnMeasureWheel = yarnMeasureWheel.FirstOrDefault(i => i.YarnMeasureWheelNumber == yarnMeasureWheelNumber);

        // Returns null when the target wheel does not exist; the caller then skips the replacement
        // step because deleteList is null.
        if (itemYarnMeasureWheel is null) return null;

        var items = new List<(byte, ITableItemRefNodeYarnMeasureWheel)>();

        // Without an order, every node using the carrier on any other wheel is collected, whatever
        // single pattern it belongs to; SetYarnCarrierToMeasureWheel always passes a non-null
        // order.
        if (order == null)
        {
            foreach (ITableItemRefYarnMeasureWheel wheelItem in yarnMeasureWheel)
            {
                if (wheelItem != null && wheelItem.YarnMeasureWheelNumber != yarnMeasureWheelNumber)
                {
                    foreach(var subItem in wheelItem.Nodes.Where(n => n.YYarnCarrierKey.Key == yarnCarrierKey.Key).ToList())
                    {
                        if (subItem != null)
                        {
                            items.Add((wheelItem.YarnMeasureWheelNumber, subItem));
                        }
                    }
                }
            }

            return items;
        }

        foreach (ITableItemRefYarnMeasureWheel wheelItem in yarnMeasureWheel)
        {
            if (wheelItem != null && wheelItem.YarnMeasureWheelNumber != yarnMeasureWheelNumber)
            {
                // Nodes are filtered by carrier and copied with ToList; only nodes of this order's
                // single patterns are collected, so other orders keep their use of the same
                // carrier key.
                foreach (ITableItemRefNodeYarnMeasureWheel node in wheelItem.Nodes.Where(n => n.YYarnCarrierKey.Key == yarnCarrierKey.Key).ToList())
                {
                    if (node != null && order.SinglePatterns.Any(sp => sp.Key.Key == node.SinglePatternKey.Key))
                    {
                        items.Add((wheelItem.YarnMeasureWheelNumber, node));
                    }
                }
            }
        }

        // An empty list means no other wheel holds a node of this order with the carrier.
        return items;
    }
}
