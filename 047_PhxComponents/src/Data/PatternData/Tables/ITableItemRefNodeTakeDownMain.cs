#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node take down main reference. 
/// </summary>
public partial interface ITableItemRefNodeTakeDownMain : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeTakeDownMainProperties>>? NodeChanged;

    /// <summary>
    /// Copies the take down values, including the ModifiedByUser flags of the min and max values
    /// and needles. The description flag defaults to true.
    /// </summary>
    void CopyTo(ITableItemRefNodeTakeDownMain target, bool withEmptyDescription = true);
	/// <summary>
	/// This overload takes isWmf and a description flag that defaults to true. Unlike other nodes,
	/// the description is compared unless the caller passes false.
	/// </summary>
	bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool isWmf, bool withDescription = true);
    /// <summary>
    /// Compares while ignoring the description. The argument may be any node base.
    /// </summary>
    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

    /// <summary>
    /// Gets or sets the takedown man type. Default: BothSides.
    /// </summary>
    WMNType? Type { get; set; }

    /// <summary>
    /// Gets or sets the value of the take down. Possible values: 0 to 255.
    /// </summary>
    ushort? Value { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is Value empty.
    /// </summary>
    bool IsValueEmpty { get; set; }

    /// <summary>
    /// Gets or sets the min value of the take down from the knitting table. Possible values: 0 to 255.
    /// </summary>
    ushort? MinValue { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is MinValue empty.
    /// </summary>
    bool IsMinValueEmpty { get; set; }

    /// <summary>
    /// Gets a value indicating whether MinValue modified by user.
    /// </summary>
    bool IsMinValueModifiedByUser { get; set; }

    /// <summary>
    /// Gets or sets the max value of the take down from the knitting table. Possible values: 0 to 255.
    /// </summary>
    ushort? MaxValue { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is MaxValue empty.
    /// </summary>
    bool IsMaxValueEmpty { get; set; }

    /// <summary>
    /// Gets a value indicating whether MaxValue modified by user.
    /// </summary>
    bool IsMaxValueModifiedByUser { get; set; }

    /// <summary>
    /// Gets or sets the minimum number of needles that are used (together with a comment). Possible values: 0 to 32.
    /// </summary>
    ushort? MinNeedles { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is MinNeedles empty.
    /// </summary>
    bool IsMinNeedlesEmpty { get; set; }

    /// <summary>
    /// Gets a value indicating whether MinNeedles modified by user.
    /// </summary>
    bool IsMinNeedlesModifiedByUser { get; set; }

    /// <summary>
    /// Gets or sets the maximum number of needles that are used (together with a comment). Possible values: 0 to 32.
    /// </summary>
    ushort? MaxNeedles { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is MaxNeedles empty.
    /// </summary>
    bool IsMaxNeedlesEmpty { get; set; }

    /// <summary>
    /// Gets a value indicating whether MaxNeedles modified by user.
    /// </summary>
    bool IsMaxNeedlesModifiedByUser { get; set; }

    /// <summary>
    /// Gets or sets the minimum impulse. Range: 5...10
    /// </summary>
    byte? Impulse { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is Impulse empty.
    /// </summary>
    bool IsImpulseEmpty { get; set; }

    /// <summary>
    /// Gets or sets the take down turn around point. Range: 0...32.
    /// </summary>
    ushort? TurnBack { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is TurnBack empty.
    /// </summary>
    bool IsTurnBackEmpty { get; set; }

    /// <summary>
    /// Gets or sets the take down stop motion control. Range: 0...3.
    /// </summary>
    byte? StopMotionControl { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is StopMotionControl empty.
    /// </summary>
    bool IsStopMotionControlEmpty { get; set; }

    /// <summary>
    /// Gets or sets the takedown blocking control. Possible values:
    /// 0 = OFF
    /// 1 = STOP on error
    /// 2 = SLOW motion on error
    /// 3 = WARNING on error
    /// </summary>
    byte? BlockingControl { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is BlockingControl empty.
    /// </summary>
    bool IsBlockingControlEmpty { get; set; }

    /// <summary>
    /// Gets or sets the comb control system. Range: 0...4
    /// </summary>
    byte? CombControl { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is CombControl empty.
    /// </summary>
    bool IsCombControlEmpty { get; set; }

    /// <summary>
    /// Gets or sets the belt action.
    /// </summary>
    BeltActionType? BeltAction { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is BeltAction empty.
    /// </summary>
    bool IsBeltActionEmpty { get; set; }

    /// <summary>
    /// Gets or sets the belt take down WB value. Range: 0...511.
    /// </summary>
    ushort? BeltWbValue { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is BeltWbValue empty.
    /// </summary>
    bool IsBeltWbValueEmpty { get; set; }

    /// <summary>
    /// Gets or sets the belt take down relieve value. Range: 0...63.
    /// </summary>
    byte? BeltRelieveValue { get; set; }

    /// <summary>
    /// Gets a value indicating whether this is BeltRelieveValue empty.
    /// </summary>
    bool IsBeltRelieveValueEmpty { get; set; }
}
