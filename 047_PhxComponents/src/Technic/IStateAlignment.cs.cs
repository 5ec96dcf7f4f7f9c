using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

/// <summary>
/// Builds or realigns states by horizontal shape alignment; the alignment type exposed below is
/// read-only, so it has to come from the implementing type.
/// </summary>
[Guid("9210C667-5640-4357-8FE3-7DED78354FCB")]
public interface IStateAlignment
{
    /// <summary>
    /// Creates a new <paramref name="state"/> with different horizontal aligned shapes.
    /// The current <paramref name="state"/> is entirely ignored in this process.
    /// </summary>
    /// <returns>aligned form state</returns>
    IPatternElementStateData GetNewAlignedState(IDesignStateData designState, StateAlignmentType stateAlignmentType = StateAlignmentType.ShapeSymbols, IEnumerable<Key16> alignmentColors = null);

    /// <summary>
    /// Aligns width in pattern to the left and right side -> Aligns the form.<br />  
    /// Only supported on intermediate stage designState since the analysis of the garment peak and radial sleeve are only to be found there <br />  
    /// </summary>
    void AlignState(IDesignStateData designState, StateAlignmentType stateAlignmentType = StateAlignmentType.ShapeSymbols, IEnumerable<Key16> alignmentColors = null);

    /// <summary>
    /// Alignment of the state based on shape symbols
    /// </summary>
    void AlignExpandedStateToShapeSymbols(IExpandedStateData state);

    /// <summary>
    /// Alignment of the state based on shape symbols
    /// </summary>
    void AlignMergedStateToShapeSymbols(IStateDataBase mergedState);

    /// <summary>
    /// Does nothing when <see cref="StateAlignmentType"/> wasn't <see cref="Phx.Components.Technic.StateAlignmentType.ShapeSymbols"/>
    /// </summary>
    /// <param name="state">The pattern to be manipulated, it will be beautiyfied as a result of this call</param>
    void RealignState(IDesignStateData state);

    /// <summary>
    /// Provides the <see cref="StateAlignmentType"/> that is used for the alignment of this <see cref="IStateAlignment"/> instance. This has to be set after construction as constructors do not support exposing
    /// cps-ram base types.
    /// </summary>
    StateAlignmentType StateAlignmentType { get; }
}
