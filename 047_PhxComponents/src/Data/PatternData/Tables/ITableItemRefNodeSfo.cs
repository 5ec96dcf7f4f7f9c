#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node sfo reference. 
/// </summary>
public partial interface ITableItemRefNodeSfo : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeSfoProperties>>? NodeChanged;

    /// <summary>
    /// Copies the corrections, the operation mode, REC and PREC with their Is...Empty flags. The
    /// description flag defaults to true.
    /// </summary>
    void CopyTo(ITableItemRefNodeSfo target, bool withEmptyDescription = true);
    /// <summary>
    /// Compares while ignoring the description. The three corrections document -999 to 999, REC
    /// documents 0 to 999 and PREC documents 0 to 9. Each value has a settable Is...Empty flag
    /// beside its nullable value.
    /// </summary>
    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

    /// <summary>
    /// Gets or sets running. Possible values: -999 to + 999.
    /// </summary>
    short? WorkingCorrection { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is WorkingCorrection empty.
    /// </summary>
    bool IsWorkingCorrectionEmpty { get; set; }

    /// <summary>
    /// Gets or sets tuck. Possible values: -999 to + 999.
    /// </summary>
    short? LoweringCorrection { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is LoweringCorrection empty.
    /// </summary>
    bool IsLoweringCorrectionEmpty { get; set; }

    /// <summary>
    /// Gets or sets trans. Possible values: -999 to + 999.
    /// </summary>
    short? CommuteCorrection { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is CommuteCorrection empty.
    /// </summary>
    bool IsCommuteCorrectionEmpty { get; set; }

    /// <summary>
    /// Gets or sets sfo operation mode.
    /// </summary>
    OperationModeSfo? OperationMode { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is OperationMode empty.
    /// </summary>
    bool IsOperationModeEmpty { get; set; }

    /// <summary>
    /// Gets or sets REC. Valid range 0 to 999.
    /// </summary>
    short? REC { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is REC empty.
    /// </summary>
    bool IsRECEmpty { get; set; }

    /// <summary>
    /// Gets or sets PREC. The value must be between 0 and 9.
    /// </summary>
    byte? PREC { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is PREC empty.
    /// </summary>
    bool IsPRECEmpty { get; set; }
}
