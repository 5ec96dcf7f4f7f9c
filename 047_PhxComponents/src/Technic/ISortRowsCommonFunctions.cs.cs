using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic;

/// <summary>
/// Interface includes common functions for sort rows.
/// Class <see cref="ProcessUnitSortRows"/> implements this interface.
/// </summary>
[Guid("18735539-7283-4E2A-972A-E6BB596EC30A")]
public interface ISortRowsCommonFunctions
{
    /// <summary>
    /// Field to save source <see cref="ISinglePatternStateDataBase"/>.
    /// </summary>
    ITechnicStateData StateData
    {
        // Typed as ITechnicStateData; it must be set before Initialize reads row and pattern data.
        get;
        set;
    }

    /// <summary>
    /// Get flag if <see cref="Initialize"/> function is called successfully before.
    /// </summary>
    bool IsInitialized
    {
        // Read-only here; the documentation ties it to a successful Initialize call.
        get;
    }

    /// <summary>
    /// Call before all other functions!<br />
    /// Read out all necessary pattern/element data and row data. Split up this data into cache objects in context of mergin-data.
    /// Additional stitch length data is read out as well.<br />
    /// <paramref name="doGetAndSavePatternData"/> <c>false</c> will increase performance but is cache data can't initialize.<br />
    /// It's possible that some pattern and element data must unload before next call of this method. Check after this method call the log file for warnings.<br />
    /// </summary>
    bool Initialize(bool doGetAndSavePatternData = true);

    /// <summary>
    /// Get/set flag to also search for other <see cref="ITableItemRefCA"/> can modules for the Pattern Spans.<br />
    /// </summary>
    bool DoPatternSpansByStitchLengthExtraRow { get; set; }

    /// <summary>
    /// Get/set flag to search for other <see cref="ConnectionPoints"/> modules in <see cref="ModuleRegionKind.MainPattern"/> around needle 0 for the Pattern Spans.<br />
    /// </summary>
    bool DoPatternSpansByConnectionPointModules { get; set; }

    /// <summary>
    /// Get all evidence messages after <see cref="Initialize"/> call.
    /// </summary>
    List<EvidenceMessage> Messages
    {
        // Collected by Initialize, so it is only meaningful after that call.
        get;
    }

    /// <summary>
    /// Get all connection point KEs in language independent definition.
    /// </summary>
    IList<Key16> GetLocalizedKesWithConnectionPoints();

    /// <summary>
    /// Get all pattern data ordered by row index.
    /// Use this data to add calculated colors and flags for each needles.<br />
    /// </summary>
    SortRowsPatternData[] GetPatternDataByRowIndex();

    /// <summary>
    /// Method to check if plating can execute or not.
    /// Checks all yarns if some are defined in PLATING-SEQUENCE (or are a combination of two using a separator !).
    /// If all yarns using the same yarn-feeders (e.g. simple multicolor pattern) we can ignore EvaluateYarnCarriers and SortRows has a shorter runtime.
    /// </summary>
    bool IsAnySameYarnfeederUsed(Key16 ycDefinition1, Key16 ycDefinition2, out bool areAllSameYarnFeeders, out bool isPlatingColor);

    /// <summary>
    /// Call this method when all calculations based on cached data has finished.
    /// </summary>
    void DoExpand(SrcAndDestDataRow[] scrDataRows, bool doCalcShapeSpans = false, bool doAdaptationOfGoreFlags = false);
}
