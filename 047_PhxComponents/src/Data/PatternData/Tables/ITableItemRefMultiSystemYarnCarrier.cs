using System;
using System.Collections.Generic;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for a local multi system yarn carrier item reference.
/// The requirement is that the local yarn carrier table contains an appropriate
/// yarn carrier object with the Key16 object returned by the method 'Key16'.
/// </summary>
public partial interface ITableItemRefMultiSystemYarnCarrier : ITableItemRefBase
{
    /// <summary>
    /// Event is thrown when properties of table multi system yarn carrier item changes.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefMultiSystemYarnCarrierProperties>>? TableItemChanged;

    ///<returns>A clone of the local multi system yarn carrier reference.</returns>
    ITableItemRefMultiSystemYarnCarrier PhxClone();

    /// <summary>
    /// Gets the number of colors associated with multi system yarn carrier.
    /// </summary>
    /// <value>
    /// The number of colors.
    /// </value>
    int NumberOfColors { get; }

    /// <summary>
    /// Gets or sets the multi system color key.
    /// </summary>
    Key16 MultiSystemColorKey { get; set; }

    /// <summary>
    /// Gets or sets the color of the item.
    /// </summary>
    /// <value>
    /// The color of the item.
    /// </value>
    DataColor ItemColor { get; set; }

    /// <summary>
    /// Gets or sets the description.
    /// We use an non empty description. In this case the term 'Yarn carrier' will be used as default term.
    /// </summary>
    string Description { get; set; }

    /// <summary>
    /// Gets or sets the yc color1 key.
    /// </summary>
    Key16 YcOrPlatingYcColor1Key { get; set; }

    /// <summary>
    /// Gets or sets the yc color2 key.
    /// </summary>
    Key16 YcOrPlatingYcColor2Key { get; set; }

    /// <summary>
    /// Gets or sets the yc color3 key.
    /// </summary>
    Key16 YcOrPlatingYcColor3Key { get; set; }

    /// <summary>
    /// Gets or sets the yc color4 key.
    /// </summary>
    Key16 YcOrPlatingYcColor4Key { get; set; }

    /// <summary>
    /// Gets or sets the yc color5 key.
    /// </summary>
    Key16 YcOrPlatingYcColor5Key { get; set; }

    /// <summary>
    /// Gets or sets the yc color6 key.
    /// </summary>
    Key16 YcOrPlatingYcColor6Key { get; set; }

    /// <summary>
    /// Get all yc color keys greater than 'NoYarnSelection'.
    /// </summary>
    /// <value>
    /// The color keys.
    /// </value>
    IEnumerable<Key16> NonZeroYcOrPlatingYcColorKeys { get; }

    /// <summary>
    /// Gets all yc colors.
    /// </summary>
    /// <value>
    /// All yc colors.
    /// </value>
    IEnumerable<Key16> YcOrPlatingYcColors { get; }

    /// <summary>
    /// Return a color key.
    /// <para>
    /// Sample:
    /// PropertyInColorCodeTable -> Transparency = 9
    /// PropertyInColorCodeTable -> PearlFactor = 13.3%
    /// Colour 1 is clear and is composed of: Transparency = 9 PearlFactor = 13.3%
    ///
    /// We assume that:
    /// Loc_Color_Code_Table.SetColorKey(1, KeyCreator.CreateColorKey(0, 0, 34, 184, 192, 50, 9, 13, 3, 0)),
    /// Loc_Color_Code_Table.SetColorKey(2, KeyCreator.CreateColorKey(0, 0, 34, 184, 192, 50, 9, 20, 6, 0))
    /// </para>
    ///
    /// - when using GetColor we get: GetColor(1) = Color captain key of color for yarn carrier 1, GetColor(2) = Color captain key of color for yarn carrier 2
    /// - when using GetDesignColorForYcCalculationOnly we get: GetDesignColorForYcCalculationOnly(1) = Color captain key of color for yarn carrier 1, GetDesignColorForYcCalculationOnly(2) = Color captain key of color for yarn carrier 1
    ///      
    /// <para>Remarks:</para>
    /// When the pattern is an 'interlock variation' or a 'plating pattern', this method cannot be used to describe the color of the stitch.
    /// In these cases, please use method 'GetDesignColorForYcCalculationOnly', instead.
    /// </summary>
    /// <param name="index">The one based index.</param>
    /// <returns>The color key object for IDs.</returns>
    Key16 GetYcOrPlatingColorKey(int index);

    /// <summary>
    /// Sets the color key at specified one based index.
    /// </summary>
    /// <param name="index">The one based index.</param>
    /// <param name="value">The color key.</param>
    void SetYcOrPlatingColorKey(int index, Key16 value);

    /// <summary>
    /// Returns the color key at the specified one based index.
    /// <para>
    /// Sample:
    /// PropertyInColorCodeTable -> Transparency = 9
    /// PropertyInColorCodeTable -> PearlFactor = 13.3%
    /// Colour 1 is clear and is composed of: Transparency = 9 PearlFactor = 13.3%
    ///
    /// We assume that:
    /// Loc_Color_Code_Table.SetColorKey(1, KeyCreator.CreateColorKey(0, 0, 34, 184, 192, 50, 9, 13, 3, 0)),
    /// Loc_Color_Code_Table.SetColorKey(2, KeyCreator.CreateColorKey(0, 0, 34, 184, 192, 50, 9, 20, 6, 0))
    /// </para>
    ///
    /// - when using GetColor we get: GetColor(1) = Color captain key of color for yarn carrier 1, GetColor(2) = Color captain key of color for yarn carrier 2
    /// - when using GetDesignColorForYcCalculationOnly we get: GetDesignColorForYcCalculationOnly(1) = Color captain key of color for yarn carrier 1, GetDesignColorForYcCalculationOnly(2) = Color captain key of color for yarn carrier 1
    /// </summary>
    /// <param name="index">The one based index.</param>
    /// <returns>The color key object for IDs.</returns>
    Key16 GetDesignColorForYcCalculationOnly(int index);

    /// <summary>
    /// Sets the color key at specified one based index.
    /// </summary>
    /// <param name="index">The one based index.</param>
    /// <param name="reAssignKey">The color key to set.</param>
    void SetDesignColorForYcCalculationOnly(int index, Key16 reAssignKey);

    /// <summary>
    /// Gets the color at the specified one based index.
    /// </summary>
    /// <param name="index">The one based index.</param>
    /// <returns>The color key at the specified one based index.</returns>
    Key16 GetColor(int index);
}
