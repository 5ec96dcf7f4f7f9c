using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Machine;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// YC table.
/// </summary>
[Guid("D6BEFB6F-1DD6-4745-B00B-ED90255BE8A6")]
public interface ITableRefYc :
    ITableRefBase<ITableItemRefYc>
{
    /// <summary>
    /// Gets Order;
    /// </summary>
    [CanBeNull]
    IOrderData Order { get; }

    /// <summary>
    /// Gets TableTechnicColor;
    /// </summary>
    [NotNull]
    ITableRefTechnicColor TableTechnicColor { get; }

    /// <summary>
    /// Gets a reference to MachineData;
    /// </summary>
    [CanBeNull]
    IMachineData Machine { get; }
}
