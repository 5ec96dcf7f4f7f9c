#nullable enable
using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for a local needle bed distance reference.
/// The requirement is that the local needle bed distance table contains an appropriate
/// needle bed distance table item (<see cref="ITableItemRefNeedleBedDistance"/>) with the specified parameter.
/// </summary>
public partial interface ITableItemRefNeedleBedDistance : ITableItemRefBase
{
    /// <summary>
    /// Event is thrown when properties of local needle bed distance table changes.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNeedleBedDistanceProperties>>? TableItemChanged;

    ///<returns>A clone of the local needle bed distance reference. (Properties are not cloned)</returns>
    ITableItemRefNeedleBedDistance PhxClone();

    /// <summary>
    /// Gets the local needle bed distance table that contains the this needle bed distance table item.
    /// </summary>
    ITableRefNeedleBedDistance? Table { get; }

    /// <summary>
    /// Gets or sets the color of the item. 
    /// </summary>
    DataColor ItemColor { get; set; }

    /// <summary>
    /// Gets or sets value indicating the sort index. Sort index starts with 0x2324 (= 8996).
    /// </summary>
    ushort SortIndex { get; set; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    string Description { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is read only.
    /// </summary>
    bool IsReadOnly { get; set; }

    /// <summary>
    /// Gets or sets the value of distance for the needle bed complete (<see cref="NeedleBed.NeedleBed"/>.
    /// </summary>
    ushort DistanceComplete { get; set; }

    /// <summary>
    /// Gets or sets the value of distance for front needle bed <see cref="NeedleBed.FrontNeedleBed"/>.
    /// </summary>
    ushort DistanceFront { get; set; }

    /// <summary>
    /// Gets or sets the value of distance for rear needle bed <see cref="NeedleBed.RearNeedleBed"/>.
    /// </summary>
    ushort DistanceRear { get; set; }
}
