#nullable enable
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node stitch length reference. 
/// </summary>
public partial interface ITableItemRefNodeStitchLength : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeStitchLengthProperties>>? NodeChanged;

    /// <summary>
    /// Event is thrown when values collection changes.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeStitchLengthValuesChangeType, IStitchLengthGaugeNpMmValue>>? ValuesChanged;

    /// <summary>
    /// Copies the node onto the target. The description flag defaults to true. The gauge values are
    /// a collection that raises ValuesChanged, so a copy may change the target's collection as well
    /// as its scalar values.
    /// </summary>
    void CopyTo(ITableItemRefNodeStitchLength target, bool withEmptyDescription = true);
    /// <summary>
    /// Compares while ignoring the description. The argument may be any node base.
    /// </summary>
    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

    /// <summary>
    /// Gets or sets the power tension setting.
    /// </summary>
    PowerTensionSettingsMode? PowerTensionSettings { get; set; }

    /// <summary>
    /// Gets or sets the correction right carriage.
    /// </summary>
    short? CorrectionRightCarriage { get; set; }

    /// <summary>
    /// Gets or sets the protect.
    /// </summary>
    bool? IsProtect { get; set; }

    /// <summary>
    /// Gets the gauge users local values.
    /// </summary>
    IReadOnlyList<IStitchLengthGaugeNpMmValue> GaugeNpMmValues { get; }

    /// <summary>
    /// Creates new gauge users local instance.
    /// </summary>
    IStitchLengthGaugeNpMmValue CreateGaugeNpMmValue(byte gaugeId);

    /// <summary>
    /// Adds the gauge users local value.
    /// </summary>
    void AddGaugeNpMmValue(IStitchLengthGaugeNpMmValue value);

    /// <summary>
    /// Deletes the gauge users local value.
    /// </summary>
    void DeleteGaugeNpMmValue(IStitchLengthGaugeNpMmValue value);
}
