#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node yc reference. 
/// </summary>
public partial interface ITableItemRefNodeYc : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeYcProperties>>? NodeChanged;

    /// <summary>
    /// This overload takes only the target, with no description flag. It copies the left and right
    /// home positions.
    /// </summary>
    void CopyTo(ITableItemRefNodeYc target);
    /// <summary>
    /// Compares while ignoring the description. A null home position counts as an unset value.
    /// </summary>
    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

    /// <summary>
    /// Gets or sets the parking area marker left of the needle bed.
    /// </summary>
    byte? LeftHomePosition { get; set; }

    /// <summary>
    /// Gets or sets the parking area marker right of the needle bed.
    /// </summary>
    byte? RightHomePosition { get; set; }
}
