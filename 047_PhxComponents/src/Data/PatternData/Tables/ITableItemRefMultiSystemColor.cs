#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for a local multi system color reference.
/// The requirement is that the local color code table contains an appropriate color object
/// with the Key16 object returned by the property 'Key16'. The appropriate EventHandler must be connected.
/// </summary>
public partial interface ITableItemRefMultiSystemColor : ITableItemRefBase 
{
    /// <summary>
    /// Event is thrown when properties of multi system color changes.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefMultiSystemColorProperties>>? TableItemChanged;

    ///<returns>A clone of the local multi system color reference.</returns>
    ITableItemRefMultiSystemColor PhxClone();

	/// <summary>
	/// Gets or sets the description.
	/// We use an non empty description. In this case the term 'Keyholder' will be used as default term.
	/// </summary>
    string Description { get; set; }

    /// <summary>
    /// Gets the number of colors associated with multi system yarn carrier.
    /// </summary>
    /// <value>
    /// The number of colors.
    /// </value>
    int NumberOfColors { get; }

    /// <summary>
    /// Gets or sets the multi system knitting info.
    /// </summary>
    MultiSystem MultiSystemKnitting { get; set; }

    /// <summary>
    /// Gets or sets the color key.
    /// </summary>
    Key16 Color1Key { get; set; }

    /// <summary>
    /// Gets or sets the color key.
    /// </summary>
    Key16 Color2Key { get; set; }

    /// <summary>
    /// Gets or sets the color key.
    /// </summary>
    Key16 Color3Key { get; set; }

    /// <summary>
    /// Gets or sets the color key.
    /// </summary>
    Key16 Color4Key { get; set; }

    /// <summary>
    /// Gets or sets the color key.
    /// </summary>
    Key16 Color5Key { get; set; }

    /// <summary>
    /// Gets or sets the color key.
    /// </summary>
    Key16 Color6Key { get; set; }

    /// <summary>
    /// Gets the array with all existent local color 6-byte table keys.
    /// </summary>
    IEnumerable<Key16> ColorKeys { get; }

    /// <summary>
    /// Returns the color key with the specified one based index.
    /// </summary>
    /// <param name="index">The one based index.</param>
    Key16 GetColorKey(int index);

    /// <summary>
    /// Sets the color key with specified one based index.
    /// </summary>
    /// <param name="index">The one based index.</param>
    /// <param name="colorKey">The color key to set.</param>
    void SetColorKey(int index, Key16 colorKey);

    /// <summary>
    /// Resets the color for the specified index.
    /// </summary>
    /// <param name="index">The one based index.</param>
	void Reset(int index);
}
