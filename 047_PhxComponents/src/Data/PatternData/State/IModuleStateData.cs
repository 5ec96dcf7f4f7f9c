using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using _ = System.Int32;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Module data.
/// </summary>
public interface IModuleStateData : IStateDataBase
{
    #region non-static Properties

    /// <summary>
    /// Reference to module template data.
    /// </summary>
    IModuleData Module { get; }

    /// <summary>
    /// Get technical rows packed into <see cref="RowData"/>
    /// </summary>
    int NrOfTechnicalRows { get; }

    /// <summary>
    /// Get design rows packed into <see cref="RowData"/>
    /// </summary>
    int NrOfDesignRows { get; }

    /// <summary>
    /// Gets the technical rows. (Returns an empty IReadOnlyList if NrOfTechnicalRows is 0.)
    /// </summary>
    /// <value>The technical rows.</value>
    IReadOnlyList< IRowData > TechnicalRows { get; }

    /// <summary>
    /// Gets the design rows. (Returns an empty IReadOnlyList if NrOfDesignRows is 0.)
    /// </summary>
    /// <value>The design rows.</value>
    IReadOnlyList< IRowData > DesignRows { get; }

    /// <summary>
    /// Gets the region from rowindex.
    /// </summary>
    /// <param name="rowIndex">Index of the row.</param>
    /// <returns>Located <see cref="IModuleRegionData"/> or null.</returns>
    [CanBeNull]
    IModuleRegionData GetRegionByRowIndex( int rowIndex );

    /// <summary>
    /// This never returns null; a region with no rows gives an empty sequence.
    /// </summary>
    [NotNull]
    IEnumerable< IRowData > GetRowsOfRegion( [NotNull] IModuleRegionData region );

    /// <summary>
    /// The index is the region's position in Regions.
    /// </summary>
    int IndexOfRegion( IModuleRegionData region );

    /// <summary>
    /// The order here follows MoveRegion.
    /// </summary>
    IReadOnlyList< IModuleRegionData > Regions { get; }

    /// <summary>
    /// Adds a region to the module.
    /// </summary>
    /// <param name="startRowId">The row id of the first row.</param>
    /// <param name="endRowId">The row id of the last row.</param>
    /// <returns>The region.</returns>
    IModuleRegionData AddRegion( uint startRowId, uint endRowId );

    /// <summary>
    /// Adds a region to the module.
    /// </summary>
    /// <param name="regionRows">The sequence of rows used for the module.</param>
    /// <returns>The region.</returns>
    IModuleRegionData AddRegion( [NotNull] IRowData[] regionRows );

    /// <summary>
    /// Copy a module region (including Key/Kind/Color)
    /// </summary>
    /// <param name="sourceRegion">Source Key.</param>
    /// <returns>targeted Region</returns>
    IModuleRegionData CopyRegion( IModuleRegionData sourceRegion );

    /// <summary>
    /// Copy a module region by regionType (Key/Color new)
    /// </summary>
    /// <param name="regionKind">Source Key.</param>
    /// <returns>targeted Region</returns>
    IModuleRegionData CopyRegion( ModuleRegionKind regionKind );

    /// <summary>
    /// This changes the region's position in Regions, so the index that IndexOfRegion returns
    /// changes as well.
    /// </summary>
    void MoveRegion( IModuleRegionData region, int newIndex );

    /// <summary>
    /// This returns false when no region has the given key.
    /// </summary>
    bool RemoveRegion( Key16 regionKey );

    /// <summary>
    /// This returns false when the region is not part of this module.
    /// </summary>
    bool RemoveRegion( IModuleRegionData region );

    /// <summary>
    /// Gets the nr of Needles of Module over a region
    /// </summary>
    /// <returns>Width of the module as integer</returns>
    int GetWidthOfRegion( IModuleRegionData region );

    #endregion non-static Properties
}
