using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Machine;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the TechnicColor table.
/// </summary>
public interface ITableRefTechnicColor :
    ITableRefBase<ITableItemRefTechnicColor>
{
    /// <summary>
    /// Gets Order;
    /// </summary>
    [CanBeNull]
    IOrderData Order { get; }

    /// <summary>
    /// Gets a reference to MachineData;
    /// </summary>
    [CanBeNull]
    IMachineData Machine { get; }

    /// <summary>
    /// Searches for main and sub item usage for a specific carrier in the knitting data.
    /// </summary>
    /// <param name="yarnCarrierKey">The search key.</param>
    /// <returns>True if found; oterwise false.</returns>
    [Pure]
    bool IsYarnCarrierUsedByUsedTechnicColor(Key16 yarnCarrierKey);
}
