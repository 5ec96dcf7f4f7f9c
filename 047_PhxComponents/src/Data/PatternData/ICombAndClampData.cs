using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// Describes <see cref="IStateData" /> interface for root state data
/// </summary>
[Guid("32AFA3F5-D269-4E64-B14F-036219D54F84")]
public interface ICombAndClampData : IDataContractRef
{
    /// <summary>
    /// Notifies about a change in the given properties of the interface
    /// </summary>
    event EventHandler<EventArgs<CombAndClampDataProperties>> Changed;

    /// <summary>
    /// Each settable property below has a member of the same name in CombAndClampDataProperties,
    /// which identifies it in Changed.
    /// </summary>
    bool IsCombthreadModule { get; set; }

    bool IsClampingAtCastOff { get; set; }

    /// <summary>
    /// Unlike the three flags, this holds a UnionKeKeyOrId reference rather than a bool.
    /// </summary>
    UnionKeKeyOrId PickupAfterPressOffModule { get; set; }

    bool UseClamp { get; set; }

    /// <summary>
    /// Copies all properties to target
    /// </summary>
    void CopyTo(ICombAndClampData target);
}
