#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node cycle reference. 
/// </summary>
public partial interface ITableItemRefNodeCycle : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeCycleProperties>>? NodeChanged;

    /// <summary>
    /// Copies the cycle node onto the target. The description flag defaults to true.
    /// </summary>
    void CopyTo(ITableItemRefNodeCycle target, bool withEmptyDescription = true);
	/// <summary>
	/// This overload sits beside the base member and adds a flag for whether the comment takes part
	/// in the comparison with the main node.
	/// </summary>
	bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool withComment);
	/// <summary>
	/// Compares while ignoring the description. The argument is the base node type.
	/// </summary>
	public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

	/// <summary>
	/// Gets or sets the cycle (together with a comment).
	/// </summary>
	ushort? Value { get; set; }
}
