#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node reclaiming reference. 
/// </summary>
public partial interface ITableItemRefNodeReclaiming : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeReclaimingProperties>>? NodeChanged;

    /// <summary>
    /// Copies the reclaiming value onto the target. The description flag defaults to true. This
    /// node has no overload for comparing with the main node.
    /// </summary>
    void CopyTo(ITableItemRefNodeReclaiming target, bool withEmptyDescription = true);
	/// <summary>
	/// Compares while ignoring the description. The argument is the base node type.
	/// </summary>
	public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

	/// <summary>
	/// Gets or sets the reclaiming (together with a comment).
	/// </summary>
	short? Value { get; set; }
}
