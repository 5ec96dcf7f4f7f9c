using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using YElement = System.Xml.Linq.YElement;

namespace Phx.Components.Data.PatternData.State;

#region Interface Declaration

/// <summary>
/// Control data YLC turning on/off
/// </summary>
public interface IControlDataYlc : IControlDataBase
{
    /// <summary>
    /// switches a YLC on (=it had been off before) or off at the current position
    /// </summary>
    [CanBeNull]
    bool? IsOff
    {
        // Null means neither on nor off was set, true means switch off, and false means switch
        // back on.
        get;
    }

    /// <summary>
    /// The state is changed through the returned writeable interface.
    /// </summary>
    IControlDataYlcRw GetWriteable();
}

/// <summary>
/// writable interface of Control data YLC turning on/off
/// </summary>
[Guid("EE807E16-9FDD-41C8-A685-EEFCC862357F")]
public interface IControlDataYlcRw : IControlDataBaseRw
{
    /// <summary>
    /// switches a YLC on (=it had been off before) or off at the current position
    /// </summary>
    [CanBeNull]
    bool? IsOff
    {
        // Null means the switch state has not been assigned.
        get;
    }

    /// <summary>
    /// Once set, IsOff is no longer null, because no method here resets it.
    /// </summary>
    void SetIsOff(bool value);
}

#endregion Interface Declaration
