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
/// This is the read-only view of a carrier reference, and GetWriteable gives the editable form.
/// </summary>
public interface IControlDataYci : IControlDataBase
{
    /// <summary>
    /// Yarn carrier id as Key16 (0xFFFF for empty).
    /// </summary>
    Key16? Key { get; }
    
    /// <summary>
    /// Changes go through the returned writeable interface, because this one has no setters.
    /// </summary>
    IControlDataYciRw GetWriteable();
}

/// <summary>
/// The Guid pins the COM identity of the interface, so it must not change.
/// </summary>
[Guid("9EB6A368-E849-4443-8672-ECDF1C92E1A2")]
public interface IControlDataYciRw : IControlDataBaseRw
{
    /// <summary>
    /// Yarn carrier id as Key16 (0xFFFF for empty).
    /// </summary>
    Key16? Key
    {
        get;
    }


    /// <summary>
    /// The key can only be set through this method, and it accepts a non-null key.
    /// </summary>
    void SetKey(Key16 newKey);
}

#endregion Interface Declaration
