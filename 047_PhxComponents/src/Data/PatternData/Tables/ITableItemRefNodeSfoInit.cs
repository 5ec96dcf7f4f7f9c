#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node sfo init reference. 
/// </summary>
public partial interface ITableItemRefNodeSfoInit : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeSfoInitProperties>>? NodeChanged;

    /// <summary>
    /// Copies the same values as the sfo node, plus Windings, which documents a range of 2 to 13.
    /// The description flag defaults to true.
    /// </summary>
    void CopyTo(ITableItemRefNodeSfoInit target, bool withEmptyDescription = true);
	/// <summary>
	/// Compares while ignoring the description. Windings and its Is...Empty flag are part of this
	/// node beyond the members of the sfo node.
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
	/// Gets or sets the number of positions on the length scale of the SFO.
	/// Possible values: 2 to 13
	/// </summary>
	byte? Windings { get; set; }

	/// <summary>
	/// Gets a value indicating whether this is Windings empty.
	/// </summary>
	bool IsWindingsEmpty { get; set; }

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
