using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using YElement = System.Xml.Linq.YElement;

namespace Phx.Components.Data.PatternData.State;

#region Interface Declaration

/// <summary>
/// werden YPC-Presets aus dem Template eingelesen?
/// </summary>
[Guid("D4BF6162-AEC0-4EE9-8688-A693B1CC1727")]
public interface IControlDataYcPresetRw : IControlDataBaseRw
{
    // *********************************
    // XML-Properties:
    /// <summary>
    /// Requesting YC preset swing optional.
    /// </summary>
    bool? IsSwing
    {
        // Null means the preset leaves swing unset, so whatever the carrier already has is kept.
        get;
        set;
    }

    /// <summary>
    /// Clamp value optional.
    /// </summary>
    ClampInstruction? ClampInstruction { get; }

    /// <summary>
    /// There is no setter for the property, so the clamp value can only be changed through this
    /// method, which takes a non-nullable value.
    /// </summary>
    void SetClampInstruction(ClampInstruction value);

    /// <summary>
    /// Requesting row clamp offset as deci row optional.
    /// </summary>
    ushort? ClampOffsetRows { get; }

    /// <summary>
    /// The offset is counted in tenths of a row, so a value of 15 means one and a half rows.
    /// </summary>
    void SetClampOffsetRows(ushort value);

    /// <summary>
    /// Clamp open value optional.
    /// </summary>
    ClampInstruction? ClampOpenInstruction { get; }

    void SetClampOpenInstruction(ClampInstruction value);

    /// <summary>
    /// Requesting row clamp open offset as deci row optional.
    /// </summary>
    ushort? ClampOpenOffsetRows { get; }

    void SetClampOpenOffsetRows(ushort value);

    /// <summary>
    /// Null means the preset does not ask for a border position.
    /// </summary>
    IControlDataEnums.YCBorderPos? YcBorderPos { get; }

    void SetYcBorderPos(IControlDataEnums.YCBorderPos value);

    /// <summary>
    /// This is a needle offset from the border position in YcBorderPos, and null means none is
    /// requested.
    /// </summary>
    ushort? YcBorderPosOffsetNeedle { get; }

    void SetYcBorderPosOffsetNeedle(ushort value);

    /// <summary>
    /// Null means the preset does not decide whether the carrier is left out of combining.
    /// </summary>
    bool? IsExcludeFromCombining
    {
        get;
        set;
    }

    /// <summary>
    /// This tells the caller whether the preset requests anything at all, so an empty preset can be
    /// skipped.
    /// </summary>
    bool IsEmpty { get; }
}

#endregion Interface Declaration
