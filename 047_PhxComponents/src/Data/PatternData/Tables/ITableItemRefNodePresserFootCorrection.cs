#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node presser foot correction reference. 
/// </summary>
public partial interface ITableItemRefNodePresserFootCorrection : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodePresserFootCorrectionProperties>>? NodeChanged;

    /// <summary>
    /// Copies all four presser foot corrections onto the target. The description flag defaults to
    /// true.
    /// </summary>
    void CopyTo(ITableItemRefNodePresserFootCorrection target, bool withEmptyDescription = true);
	/// <summary>
	/// This overload adds a comment flag to the base comparison with the main node. The four
	/// corrections each document a range of -999 to 999, which is narrower than short.
	/// </summary>
	bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool withComment);
    /// <summary>
    /// Compares the four correction values while ignoring the description. The argument may be any
    /// node base.
    /// </summary>
    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

    /// <summary>
    /// Gets or sets the correction value for the moment when the presser foot goes down NIC32 (together with a comment). The value is in the range of -999 to 999.
    /// </summary>
    short? WPresserFootDownCorrectionNic32 { get; set; }

    /// <summary>
    /// Gets or sets the correction value for the moment when the presser foot goes up NIC32 (together with a comment). The value is in the range of -999 to 999.
    /// </summary>
    short? WPresserFootUpCorrectionNic32 { get; set; }

    /// <summary>
    /// Gets or sets the correction value for the moment when the presser foot goes down NIC32 (together with a comment). The value is in the range of -999 to 999.
    /// </summary>
    short? EPresserFootDownCorrectionNic32 { get; set; }

    /// <summary>
    /// Gets or sets the correction value for the moment when the presser foot goes up NIC32 (together with a comment). The value is in the range of -999 to 999.
    /// </summary>
    short? EPresserFootUpCorrectionNic32 { get; set; }
}
