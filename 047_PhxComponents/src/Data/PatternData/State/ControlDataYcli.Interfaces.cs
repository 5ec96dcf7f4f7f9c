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
/// Control data YCL turning off
/// </summary>
public interface IControlDataYcli : IControlDataBase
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
    /// Changes go through the returned writeable interface, because this view exposes the key
    /// read-only.
    /// </summary>
    IControlDataYcliRw GetWriteable();
}

/// <summary>
/// writable interface of Control data YCL turning off
/// </summary>
[Guid("5DC46F6E-B71D-4A97-9D6D-2C6DDB542F83")]
public interface IControlDataYcliRw : IControlDataBaseRw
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
    /// This is the only way to assign the key; the property itself has no setter.
    /// </summary>
    void SetKey(Key16 newKey);
}

#endregion Interface Declaration
