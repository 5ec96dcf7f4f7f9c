#nullable enable
using System; 
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node racking correction reference. 
/// </summary>
public partial interface ITableItemRefNodeRackingCorrection : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeRackingCorrectionProperties>>? NodeChanged;

    /// <summary>
    /// This short overload takes only the description flag, which defaults to true. A call with
    /// just a target binds here, because the longer overload has no defaults.
    /// </summary>
    void CopyTo(ITableItemRefNodeRackingCorrection target, bool withEmptyDescription = true);
    /// <summary>
    /// This overload also receives whether additional needle beds exist and whether the additional
    /// bed is divided. These match the AdditionalBed members and the SpeedAdditionalBedDivided
    /// member, so they decide which of the many per-bed values take part in the copy. Callers that
    /// know the machine layout should pass them explicitly, not rely on the short overload.
    /// </summary>
    void CopyTo(ITableItemRefNodeRackingCorrection target, bool withEmptyDescription, bool hasAdditionalNeedleBeds, bool hasAdditionalNeedleBedDevided);
    /// <summary>
    /// Unlike the other node types, this comparison with the main node takes the two needle bed
    /// layout flags instead of a comment flag. Values of beds the layout lacks can therefore be
    /// left out of the decision. No overload here accepts a description flag.
    /// </summary>
    bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool hasAdditionalNeedleBeds, bool hasAdditionalNeedleBedDevided);
	/// <summary>
	/// Compares while ignoring the description. Each value (correction, direction, speed,
	/// overracking per bed) is paired with an Is...Empty flag that has a setter. An unset value can
	/// therefore be stated by the flag as well as by null, and both take part in equality.
	/// </summary>
	public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

	/// <summary>
	/// Gets or sets correction.
	/// </summary>
	sbyte? CorrectionNeedleBedRear { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is CorrectionNeedleBedRear empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is CorrectionNeedleBedRear empty; otherwise, <c>false</c>.
	/// </value>
	bool IsCorrectionNeedleBedRearEmpty { get; set; }

	/// <summary>
	/// Gets or sets correction.
	/// </summary>
	sbyte? CorrectionAdditionalBedRear { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is CorrectionAdditionalBedRear empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is CorrectionAdditionalBedRear empty; otherwise, <c>false</c>.
	/// </value>
	bool IsCorrectionAdditionalBedRearEmpty { get; set; }

	/// <summary>
	/// Gets or sets correction.
	/// </summary>
	sbyte? CorrectionAdditionalBedFront { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is CorrectionAdditionalBedFront empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is CorrectionAdditionalBedFront empty; otherwise, <c>false</c>.
	/// </value>
	bool IsCorrectionAdditionalBedFrontEmpty { get; set; }

	/// <summary>
	/// Gets or sets correction.
	/// </summary>
	sbyte? CorrectionAdditionalBedLeft { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is CorrectionAdditionalBedLeft empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is CorrectionAdditionalBedLeft empty; otherwise, <c>false</c>.
	/// </value>
	bool IsCorrectionAdditionalBedLeftEmpty { get; set; }

	/// <summary>
	/// Gets or sets correction.
	/// </summary>
	sbyte? CorrectionAdditionalBedRight { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is CorrectionAdditionalBedRight empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is CorrectionAdditionalBedRight empty; otherwise, <c>false</c>.
	/// </value>
	bool IsCorrectionAdditionalBedRightEmpty { get; set; }

	/// <summary>
	/// Gets or sets Direction.
	/// </summary>
	DirectionType? DirectionNeedleBedRear { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is DirectionNeedleBedRear empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is DirectionNeedleBedRear empty; otherwise, <c>false</c>.
	/// </value>
	bool IsDirectionNeedleBedRearEmpty { get; set; }

	/// <summary>
	/// Gets or sets Direction.
	/// </summary>
	DirectionType? DirectionAdditionalBedRear { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is DirectionAdditionalBedRear empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is DirectionAdditionalBedRear empty; otherwise, <c>false</c>.
	/// </value>
	bool IsDirectionAdditionalBedRearEmpty { get; set; }

	/// <summary>
	/// Gets or sets Direction.
	/// </summary>
	DirectionType? DirectionAdditionalBedFront { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is DirectionAdditionalBedFront empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is DirectionAdditionalBedFront empty; otherwise, <c>false</c>.
	/// </value>
	bool IsDirectionAdditionalBedFrontEmpty { get; set; }

	/// <summary>
	/// Gets or sets Direction.
	/// </summary>
	DirectionType? DirectionAdditionalBedLeft { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is DirectionAdditionalBedLeft empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is DirectionAdditionalBedLeft empty; otherwise, <c>false</c>.
	/// </value>
	bool IsDirectionAdditionalBedLeftEmpty { get; set; }

	/// <summary>
	/// Gets or sets Direction.
	/// </summary>
	DirectionType? DirectionAdditionalBedRight { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is DirectionAdditionalBedRight empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is DirectionAdditionalBedRight empty; otherwise, <c>false</c>.
	/// </value>
	bool IsDirectionAdditionalBedRightEmpty { get; set; }

	/// <summary>
	/// Gets or sets speed.
	/// </summary>
	byte? SpeedNeedleBedRear { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is SpeedNeedleBedRear empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is SpeedNeedleBedRear empty; otherwise, <c>false</c>.
	/// </value>
	bool IsSpeedNeedleBedRearEmpty { get; set; }

	/// <summary>
	/// Gets or sets speed.
	/// </summary>
	byte? SpeedAdditionalBedRear { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is SpeedAdditionalBedRear empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is SpeedAdditionalBedRear empty; otherwise, <c>false</c>.
	/// </value>
	bool IsSpeedAdditionalBedRearEmpty { get; set; }

	/// <summary>
	/// Gets or sets speed.
	/// </summary>
	byte? SpeedAdditionalBedFront { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is SpeedAdditionalBedFront empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is SpeedAdditionalBedFront empty; otherwise, <c>false</c>.
	/// </value>
	bool IsSpeedAdditionalBedFrontEmpty { get; set; }

	/// <summary>
	/// Gets or sets speed.
	/// </summary>
	byte? SpeedAdditionalBedDivided { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is SpeedAdditionalBedDivided empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is SpeedAdditionalBedDivided empty; otherwise, <c>false</c>.
	/// </value>
	bool IsSpeedAdditionalBedDividedEmpty { get; set; }

	/// <summary>
	/// Gets or sets Overracking.
	/// </summary>
	sbyte? OverrackingNeedleBedRear { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is OverrackingNeedleBedRear empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is OverrackingNeedleBedRear empty; otherwise, <c>false</c>.
	/// </value>
	bool IsOverrackingNeedleBedRearEmpty { get; set; }

	/// <summary>
	/// Gets or sets Overracking.
	/// </summary>
	sbyte? OverrackingAdditionalBedRear { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is OverrackingAdditionalBedRear empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is OverrackingAdditionalBedRear empty; otherwise, <c>false</c>.
	/// </value>
	bool IsOverrackingAdditionalBedRearEmpty { get; set; }

	/// <summary>
	/// Gets or sets Overracking.
	/// </summary>
	sbyte? OverrackingAdditionalBedFront { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is OverrackingAdditionalBedFront empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is OverrackingAdditionalBedFront empty; otherwise, <c>false</c>.
	/// </value>
	bool IsOverrackingAdditionalBedFrontEmpty { get; set; }

	/// <summary>
	/// Gets or sets Overracking.
	/// </summary>
	sbyte? OverrackingAdditionalBedLeft { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is OverrackingAdditionalBedLeft empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is OverrackingAdditionalBedLeft empty; otherwise, <c>false</c>.
	/// </value>
	bool IsOverrackingAdditionalBedLeftEmpty { get; set; }

	/// <summary>
	/// Gets or sets Overracking.
	/// </summary>
	sbyte? OverrackingAdditionalBedRight { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is OverrackingAdditionalBedRight empty.
	/// </summary>
	/// <value>
	/// 	<c>true</c> when this is OverrackingAdditionalBedRight empty; otherwise, <c>false</c>.
	/// </value>
	bool IsOverrackingAdditionalBedRightEmpty { get; set; }
}
