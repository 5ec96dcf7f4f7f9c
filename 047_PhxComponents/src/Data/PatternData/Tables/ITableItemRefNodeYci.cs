#nullable enable
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node yci reference. 
/// </summary>
public partial interface ITableItemRefNodeYci : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeYciProperties>>? NodeChanged;

    /// <summary>
    /// Event is thrown when the yarn carrier collection changes.
    /// </summary>
    event EventHandler<EventArgs<YarnCarrierCollectionChangeType, IYciYarnCarrierValue>>? YarnCarrierCollectionChanged;

    /// <summary>
    /// Copies the node onto the target. The description flag defaults to true. Values are keyed by
    /// yarn carrier number, so the copy affects the target's collection, which raises
    /// YarnCarrierCollectionChanged.
    /// </summary>
    void CopyTo(ITableItemRefNodeYci target, bool withEmptyDescription = true);
    /// <summary>
    /// Compares while ignoring the description. The indexer returns null for a carrier number that
    /// has no value, so ExistsValue or a null check must come before a dereference.
    /// </summary>
    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

    /// <summary>
    /// Gets all yarn carrier values.
    /// </summary>
    IReadOnlyCollection<IYciYarnCarrierValue> Values { get; }

    /// <summary>
    /// Determines whether the collection contains a value with the specified yarn carrier number.
    /// </summary>
    /// <param name="yarnCarrierNumber">The yarn carrier number.</param>
    /// <returns>
    /// 	<c>true</c> if collection contains a value with the specified yarn carrier number; otherwise, <c>false</c>.
    /// </returns>
    bool ExistsValue(byte yarnCarrierNumber);

    /// <summary>
    /// Gets the yarn carrier value at the specified yarn carrier number.
    /// </summary>
    /// <value>
    /// The instance for the specied yarn carrier number or null if no value with specified yarn carrier number exists.
    /// </value>
    IYciYarnCarrierValue? this[byte yarnCarrierNumber] { get; }

    /// <summary>
    /// Creates new yarn carrier value instance for the specied yarn carrier number.
    /// </summary>
    /// <param name="yarnCarrierNumber">The yarn carrier number.</param>
    /// <returns>The instance for the specied yarn carrier number.</returns>
    IYciYarnCarrierValue CreateValue(byte yarnCarrierNumber);

    /// <summary>
    /// Removes and invalidates the yarn carrier value for the specied yarn carrier number.
    /// </summary>
    /// <param name="yarnCarrierNumber">The yarn carrier number.</param>
    void RemoveValue(byte yarnCarrierNumber);
}
