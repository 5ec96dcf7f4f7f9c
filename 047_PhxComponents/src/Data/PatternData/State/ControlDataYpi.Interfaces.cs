using System;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using YElement = System.Xml.Linq.YElement;

namespace Phx.Components.Data.PatternData.State;

#region Interface Declaration

/// <summary>
/// Control data YP-Eye
/// </summary>
public interface IControlDataYpi : IControlDataBase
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
    /// Null means no eye instruction has been given.
    /// </summary>
    YpiInstructionKind? YpiInstruction
    {
        get;
    }

    /// <summary>
    /// Edits go through the writeable interface returned here.
    /// </summary>
    IControlDataYpiRw GetWriteable();
}

/// <summary>
/// The Guid pins the COM identity of the interface, so it must not change.
/// </summary>
[Guid("9E9BAE23-0181-47D3-9B17-636A7D1D6B89")]
/// <summary>
/// writable interface of Control data YP-Eye
/// </summary>
public interface IControlDataYpiRw : IControlDataBaseRw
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
    /// Null means no instruction has been set yet.
    /// </summary>
    YpiInstructionKind? YpiInstruction
    {
        get;
    }

    /// <summary>
    /// The instruction can only be changed through this method, so it takes a non-null kind.
    /// </summary>
    void SetYpiInstruction(YpiInstructionKind kind);

    /// <summary>
    /// This is the only way to assign the carrier key.
    /// </summary>
    void SetKey(Key16 newKey);
}

#endregion Interface Declaration
