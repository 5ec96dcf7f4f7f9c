using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using YElement = System.Xml.Linq.YElement;

namespace Phx.Components.Data.PatternData.State;

#region Interface Declaration

/// <summary>
/// Control data YD X-Position
/// </summary>
public interface IControlDataYdi : IControlDataBase
{
    /// <summary>
    /// Yarn carrier id as Key16 (0xFFFF for empty).
    /// </summary>
    Key16? Key
    {
        // Null or the 0xFFFF key means that no carrier is referenced.
        get;
    }

    /// <summary>
    /// Edits go through the writeable interface returned here.
    /// </summary>
    IControlDataYdiRw GetWriteable();
}

/// <summary>
/// The Guid pins the COM identity of the interface, so it must not change.
/// </summary>
[Guid("B60ED63F-764C-4385-9B67-EA39FF034C29")]
public interface IControlDataYdiRw : IControlDataBaseRw
{
    /// <summary>
    /// Yarn carrier id as Key16 (0xFFFF for empty).
    /// </summary>
    Key16? Key
    {
        // The key is read-only here, and SetKey changes it.
        get;
    }

    /// <summary>
    /// This is the only way to assign the carrier key.
    /// </summary>
    void SetKey(Key16 newKey);
}

#endregion Interface Declaration
