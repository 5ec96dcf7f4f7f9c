using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Provides access to the module regions. It's main responsibility is to deliver access to the
/// rows contained in a given region.
/// </summary>
public interface IModuleRegionData : IDataContractRef
{
    #region non-static Events

    /// <summary>
    /// Occurs when a module region property has changed.
    /// </summary>
    event EventHandler< EventArgs< ModuleRegionDataProperties >> Changed;
    #endregion non-static Events

    #region non-static Methods

    /// <summary>
    /// This copies this region's properties into targetRegion, which must not be null.
    /// </summary>
    void CopyTo( [NotNull] IModuleRegionData targetRegion );

    #endregion non-static Methods

    #region non-static Properties

    /// <summary>
    /// Gets the module state data.
    /// </summary>
    /// <value>The module state data.</value>
    IModuleStateData ModuleStateData { get; }

    /// <summary>
    /// Gets/Sets the kind of region.
    /// </summary>
    ModuleRegionKind RegionKind { get; set; }

    /// <summary>
    /// Gets/Sets the visualization color
    /// </summary>
    DataColor Color { get; set; }

    /// <summary>
    /// Gets the key of the <see cref="IModuleRegionData"/>.
    /// </summary>
    Key16 Key { get; }

    /// <summary>
    /// Gets/sets the sorting index.
    /// </summary>
    int SortIndex { get; set; }

    /// <summary>
    /// Gets the number of rows spanning this region including the end row.
    /// </summary>
    int NrOfRows
    {
        // Both ends are counted, so a region from row 3 to row 5 has 3 rows.
        get;
    }

    /// <summary>
    /// Gets the first row of this region.
    /// </summary>
    [CanBeNull]
    IRowData FirstRow
    {
        // This is null when the region holds no rows.
        get;
    }

    /// <summary>
    /// Gets the last row of this region.
    /// </summary>
    [CanBeNull]
    IRowData LastRow
    {
        // This is null when the region holds no rows.
        get;
    }

    /// <summary>
    /// This never returns null; an empty region gives an empty sequence.
    /// </summary>
    [NotNull]
    IEnumerable< IRowData > Rows
    {
        get;
    }

    #endregion non-static Properties
}
