using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Reads the starts used in a design state. Both out lists are assigned on every normal return, as
/// C# requires for out parameters.
/// </summary>
[Guid("EF1DE1C9-F2CE-42DB-83C5-D7C08883B376")]
public interface IKwStartDataAnalysis
{
    /// <summary>
    /// Get all starts which are used int the specified design state data.
    /// </summary>
    /// <param name="stateData">The design state data.</param>
    /// <param name="startTubeDataList">The start tube data list.</param>
    /// <param name="kwStartList">The start type list.</param>
    void GetKwStartData( IDesignStateData stateData, out List<KwStartTubeData> startTubeDataList, out List<KwStartType> kwStartList );
}
