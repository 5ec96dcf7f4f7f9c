using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// This builder equipping the pattern to change from intarsia to jacquard or from jacquard to intarsia. 
/// </summary>
[Guid( "1195F253-B265-451E-8A7E-1E4A9351586E" )]
public interface IJacquardTransitionDesign
{
    /// <summary>
    /// Gets or sets the state data.
    /// </summary>
    /// <value>The state data.</value>
    IDesignStateData StateData { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to use the selection.
    /// </summary>
    /// <value><c>true</c> if [use selection]; otherwise, <c>false</c>.</value>
    bool UseSelection { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to of only with task Stitch transfer and same color.
    /// </summary>
    /// <value><c>true</c> if [do only with task stitch transfer and same color]; otherwise, <c>false</c>.</value>
    bool DoOnlyWithStitchTransferAndSameColor { get; set; }

    /// <summary>
    /// Gets or sets the number of net needles.
    /// </summary>
    /// <value>The count net needles.</value>
    int CountNetNeedles { get; set; }

    /// <summary>
    /// Gets or sets the number of gaps in rows.
    /// </summary>
    /// <value>The count gap in rows.</value>
    int CountGapInRows { get; set; }

    /// <summary>
    /// Transition net end key or id
    /// </summary>
    UnionKeKeyOrId TransitionNetEndKeyOrId { get; set; }

    /// <summary>
    /// Processes this instance.
    /// </summary>
    void Process();

    /// <summary>
    /// Replaces the transition.
    /// </summary>
    /// <param name="designState">State of the design.</param>
    /// <param name="indexFirstRow">Index of the first row.</param>
    /// <param name="indexLastRow">Index of the last row.</param>
    /// <param name="firstColumnInside">The first column inside.</param>
    /// <param name="newKeTransition">newKeTransition</param>
    /// <param name="keKey">KeKey of the modul to replace</param>
    /// <param name="newKey">Key of the modul to replace</param>
    /// <returns><c>true</c> if everyting replaces, othewise <c>false</c>.</returns>
    bool ReplaceTransition( IDesignStateData designState, int indexFirstRow, int indexLastRow, int firstColumnInside, IRegionizedModuleData newKeTransition, KeKey16 keKey, KeKey16 newKey );
}
