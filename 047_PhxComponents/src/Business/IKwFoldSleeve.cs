namespace Phx.Components.Business;

using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System.Runtime.InteropServices;

/// <summary>
/// Pattern additional service methods for sleeve halving
/// </summary>
[Guid( "E94BB560-CF7B-47BB-ACD0-5FC008E8BE6F" )]
public interface IKwFoldSleeve
{
    #region Properties

    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <value>The state.</value>
    IStateDataBase State { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the copy of the pattern element with modified layers according to current <see cref="KwLayerFilterType"/>.
    /// </summary>
    /// <param name="sourcePatternElement">The pattern element to copy from.</param>
    /// <param name="designFilterStateKind">Kind of the design filter state.</param>
    /// <returns>IPatternElementData.</returns>
    [NotNull]
    IPatternElementData GetCopyOfPatternElement( [NotNull] IPatternElementData sourcePatternElement, DesignFilterStateKind designFilterStateKind );

    /// <summary>
    /// Gets the copy of the pattern element with modified layers according to current <see cref="KwLayerFilterType"/>.
    /// </summary>
    /// <param name="sourcePatternElement">The pattern element to copy from.</param>
    /// <param name="kwLayerFilterType">The layer filter type.</param>
    /// <param name="isFolded">if set to <c>true</c> [is folded].</param>
    /// <param name="isCollapsed">if set to <c>true</c> [is collapsed].</param>
    /// <returns>IPatternElementData.</returns>
    [NotNull]
    IPatternElementData GetCopyOfPatternElement( [NotNull] IPatternElementData sourcePatternElement, KwLayerFilterType kwLayerFilterType, bool isFolded = false, bool isCollapsed = false );

    /// <summary>
    /// Calculates the and assign design filter state.
    /// </summary>
    /// <param name="designState">State of the design.</param>
    /// <param name="kwLayerFilterType">Type of the kw layer filter.</param>
    /// <param name="isFolded">if set to <c>true</c> [is folded].</param>
    /// <param name="isCollapsed">if set to <c>true</c> [is collapsed].</param>
    /// <returns>true if successful, otherwise false</returns>
    [NotNull]
    bool CalculateAndAssignDesignFilterState( [NotNull] IDesignStateData designState, KwLayerFilterType kwLayerFilterType, bool isFolded = false, bool isCollapsed = false );

    /// <summary>
    /// Applies the sleeve overlapping filter states.
    /// </summary>
    /// <param name="onlyFormData">if set to <c>true</c> [only form data].</param>
    /// <returns>Success state</returns>
    bool FoldSleeve( bool onlyFormData = false );

    /// <summary>
    /// Whether or not sleeve contains or locked border inside of pattern
    /// </summary>
    /// <returns>True if it does, false otherwise.</returns>
    bool HasDockingAreas();

    /// <summary>
    /// Whether or not sleeve is attached and suspended
    /// </summary>
    /// <returns>True if it does, false otherwise.</returns>
    bool HasSuspendAreas();

    /// <summary>
    /// Applies the current filter to show the sleeve and body. Hides the layer information.
    /// </summary>
    /// <returns>Success state</returns>
    bool CollapsSleeveAndBody();

    /// <summary>
    /// Applies the filter to show the patterns rows on Layer 0. Hides the rest.
    /// </summary>
    /// <returns>Success state</returns>
    bool ShowRowLayerL0();

    /// <summary>
    /// Applies the filter to show patterns rows on Layer 1. Hides the rest.
    /// </summary>
    /// <returns>Success state</returns>
    bool ShowRowLayerL1();

    /// <summary>
    /// Applies the filter to show the patterns columns on Layer 0. Hides the rest.
    /// </summary>
    /// <returns>Success state</returns>
    bool ShowColumnLayerL0();

    /// <summary>
    /// Applies the filter to show the patterns columns on Layer 1. Hides the rest.
    /// </summary>
    /// <returns>Success state</returns>
    bool ShowColumnLayerL1();

    /// <summary>
    /// Sets state data.
    /// </summary>
    /// <param name="state">The state.</param>
    void SetStateData( ISinglePatternStateDataBase state );

    /// <summary>
    /// Sets state data.
    /// </summary>
    /// <param name="state">The state.</param>
    void SetStateData( IPatternElementStateData state );

    #endregion
}
