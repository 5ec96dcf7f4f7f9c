using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Handling for tubular structures with the jacquard machine (create start and startless)
/// </summary>
[Guid( "192DDD2D-9F1F-4D11-9E73-4826CC0FF43A" )]
public interface IKwStart
{
    #region Properties

    /// <summary>
    /// Gets the evidence messages.
    /// </summary>
    /// <value>The evidence messages.</value>
    IReadOnlyList<EvidenceMessage> EvidenceMessages { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Checks the start.
    /// </summary>
    /// <param name="module">The module.</param>
    /// <returns><c>true</c> if succeeded, otherwise <c>false</c>.</returns>
    bool CheckStartModule( IRegionizedModuleData module );

    /// <summary>
    /// Checks the start module height with kw layer
    /// </summary>
    /// <param name="module">The module.</param>
    /// <param name="indexTube">The Tube/Repeat with the start</param>
    /// <param name="waistbandRepeat">if set to <c>true</c> [waistband repeat].</param>
    /// <returns><c>true</c> if succeeded, otherwise <c>false</c>.</returns>
    bool CheckStartModuleHeightWithKwLayer( IRegionizedModuleData module, int indexTube, int waistbandRepeat );

    /// <summary>
    /// Inserts the short tubular start for the current short tubular or sleeve
    /// </summary>
    /// <param name="numberOfStart">number of Starts for each tube</param>
    /// <returns><c>true</c> if succeeded, otherwise <c>false</c>.</returns>
    bool InsertStartForShortTubulars( int numberOfStart );

    /// <summary>
    /// Inits the specified design state data.
    /// </summary>
    /// <param name="designStateData">The design state data.</param>
    /// <param name="startTubeDatas">The start tube data list.</param>
    /// <param name="startTypeDatas">The start type datas.</param>
    void Init( IDesignStateData designStateData, IReadOnlyList<KwStartTubeData> startTubeDatas, IReadOnlyList<KwStartType> startTypeDatas );
    #endregion
}
