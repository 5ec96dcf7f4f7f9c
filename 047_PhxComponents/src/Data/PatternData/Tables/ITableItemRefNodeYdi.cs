#nullable enable
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node ydi reference. 
/// </summary>
public partial interface ITableItemRefNodeYdi : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeYdiProperties>>? NodeChanged;

    /// <summary>
    /// Copies the track values onto the target. The description flag defaults to true.
    /// </summary>
    void CopyTo(ITableItemRefNodeYdi target, bool withEmptyDescription = true);
    /// <summary>
    /// This overload adds a comment flag to the base comparison with the main node.
    /// </summary>
    bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool withComment);
	/// <summary>
	/// Compares while ignoring the description. Unlike the yci node, the track indexer is declared
	/// as not nullable.
	/// </summary>
	public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

	/// <summary>
	/// Gets all track values.
	/// </summary>
	IEnumerable<IYdiTrackValue> TrackValues { get; }

	/// <summary>
	/// Gets the track value at the specified track.
	/// </summary>
	IYdiTrackValue this[byte track] { get; }
}
