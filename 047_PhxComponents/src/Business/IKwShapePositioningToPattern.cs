namespace Phx.Components.Business;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// This services provide methods to specify form piece positions inside a <see cref="SinglePatternData"/>
/// </summary>
[Guid( "90CEE621-487B-4456-9455-72897C53BDE0" )]
public interface IKwShapePositioningToPattern
{
    /// <summary>
    /// Gets placements of already placed kw shapes.
    /// </summary>
    /// <param name="singlePattern">The single pattern.</param>
    /// <returns>List with <see cref="FormPieceSinglePatternPlacement" /> descriptions.</returns>
    ICollection<FormPieceSinglePatternPlacement> GetExistingFormPiecePlacements( ISinglePatternData singlePattern );

    /// <summary>
    /// Sets kw shape to-pattern placements and handles borders and knitting elements accognizing.
    /// The kw shape is not considered!
    /// </summary>
    /// <param name="singlePattern">The single pattern.</param>
    /// <param name="formPiecePlacements">The form piece placements.</param>
    /// <returns>True if successful, otherwise false.</returns>
    bool SetFormPiecePlacementsToPattern( ISinglePatternData singlePattern, ICollection<FormPieceSinglePatternPlacement> formPiecePlacements );

    /// <summary>
    /// Gets the proposal for shape positions on given ISingleBatternData.
    /// The shape size is considered. The method looks for all format placements and tries to fill the pattern best as possible.
    /// It leaves out areas not used for knitting.
    /// </summary>
    /// <param name="singlePattern">The single pattern.</param>
    /// <param name="size">The size.</param>
    /// <returns>IList{KwShapePositionData}.</returns>
    ICollection<FormPieceAutoArrangePlacement> GetProposalForShapePositions( ISinglePatternData singlePattern, IShapeSizeData size );
}
