using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business;

/// <summary>
/// Groups the row range marks of a module: each row range (a run of rows carrying one mark, as the
/// state data's control data ranges give it) builds a group under its mark's key.
/// </summary>
public sealed class RowRangeGrouper : IRowRangeGrouper
{
    private readonly List<ControlDataRange> groups = new List<ControlDataRange>();

    public bool CreateRowRangeGroups(IRegionizedModuleData ke)
    {
        groups.Clear();
        IModuleStateData stateData = ke.StateData;
        groups.AddRange(stateData.GetControlDataRanges(ControlDataKind.RowRangeMarks, 0, stateData.NrOfRows - 1));
        return HasEntries;
    }

    // No built caller reaches it (both selection view models gate it behind another version's
    // head mark type), and nothing shows which keys count as a group's sub keys.
    public IEnumerable<Key16> GetAvailableSubKeys(Key16 key) => throw new NotSupportedException();

    public bool IsUsed(Key16 key) => groups.Any(group => group.Key.Key == key.Key);

    public bool HasEntries => groups.Count > 0;
}
