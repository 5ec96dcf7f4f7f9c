/*
 * Statistic entry for one knitting element, keyed by a fixed KeKey16, with a module count and a
 * list of start positions.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;

namespace Phx.Components.Business;

public class StatisticKnittingElementItem : StatisticBaseItem, IStatisticKnittingElementItem
{
    public StatisticKnittingElementItem(KeKey16 keKey)
    {
        this.KeKey = keKey;
        // Starts empty and cannot be replaced, only added to.
        StartPositions = new List<Tuple<int, int>>();
    }


    public KeKey16 KeKey { get; }
    public int CountModules { get; set; }
    public IList<Tuple<int, int>> StartPositions { get; }
}
