#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node column cycle reference. 
/// </summary>
public partial interface ITableItemRefNodeColumnCycle : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeColumnCycleProperties>>? NodeChanged;

    /// <summary>
    /// The description flag defaults to true. The size modification text is a member of this
    /// interface, so a copy is expected to carry it as well as Value.
    /// </summary>
    void CopyTo(ITableItemRefNodeColumnCycle target, bool withEmptyDescription = true);
	/// <summary>
	/// This overload adds to the base comparison with the main node a flag for whether the comment
	/// is compared.
	/// </summary>
	bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool withComment);
    /// <summary>
    /// The description is left out of this comparison. Any ITableItemRefNodeBase can be passed, not
    /// only column cycle nodes.
    /// </summary>
    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

    /// <summary>
    /// Gets or sets the column cycle (together with a comment).
    /// </summary>
    ushort? Value { get; set; }

    /// <summary>
    /// Gets or sets the size modification text.
    /// </summary>
    string? SizeModificationText { get; set; }
}
