namespace Phx.Components.Business;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Pattern additional service methods for form piece handling
/// </summary>
[Guid( "98287DD7-6172-46A1-94B2-218BF4AF3D4F" )]
public interface IKwFormPiecePatternHanding
{
    #region Methods

    /// <summary>
    /// Gets all <see cref="FormPiecePositionInfo"/>.
    /// </summary>
    /// <param name="singlePattern">The single pattern.</param>
    /// <param name="state">The state holds information about work layer and selection.</param>
    /// <param name="doIdentifyIfErrorsAreDetected">if set to <c>true</c> [do identify if errors are detected].</param>
    /// <param name="identifyStartAsFormPiece">if set to <c>true</c> [identify start as form piece].</param>
    /// <returns>
    /// List of form piece position infos.
    /// </returns>
    IList<FormPiecePositionInfo> GetAllFormPiecePositionInfos( ISinglePatternData singlePattern, IStateDataBase state, bool doIdentifyIfErrorsAreDetected, bool identifyStartAsFormPiece );

    /// <summary>
    /// Gets the form piece geometry point list.
    /// </summary>
    /// <param name="singlePattern">The single pattern.</param>
    /// <param name="state">The state holds information about work layer and selection.</param>
    /// <param name="positionInsideFormPiece">The position inside form piece.</param>
    /// <param name="onlyLayerAtPosition">if set to <c>true</c> [only layer at position].</param>
    /// <param name="onlyInsideSelection">if set to <c>true</c> [only inside selection].</param>
    /// <returns>List of single positions what describes the geometry of the found form piece. </returns>
    List<Position<int>> GetFormPieceGeometryPointList( ISinglePatternData singlePattern, IStateDataBase state, Position<int> positionInsideFormPiece, bool onlyLayerAtPosition, bool onlyInsideSelection );

    /// <summary>
    /// Gets the form piece geometry points.
    /// </summary>
    /// <param name="formPiecePositionInfo">The form piece position info.</param>
    /// <returns>IEnumerable{Position{System.Int32}}.</returns>
    IEnumerable<Position<int>> GetFormPieceGeometryPoints( FormPiecePositionInfo formPiecePositionInfo );

    /// <summary>
    /// Gets the form piece position info at needle position.
    /// </summary>
    /// <param name="singlePattern">The single pattern.</param>
    /// <param name="state">The state holds information about work layer and selection.</param>
    /// <param name="needlePositionInsideFormPiece">The needle position inside form piece.</param>
    /// <param name="onlyLayerAtPosition">if set to <c>true</c> [only layer at position].</param>
    /// <param name="onlyInsideSelection">if set to <c>true</c> [only inside selection].</param>
    /// <returns>
    /// FormPiecePositionInfo.
    /// </returns>
    FormPiecePositionInfo GetFormPiecePositionInfoAtNeedlePosition( ISinglePatternData singlePattern, IStateDataBase state, Position<int> needlePositionInsideFormPiece, bool onlyLayerAtPosition, bool onlyInsideSelection );

    /// <summary>
    /// Gets the kw form piece position information.
    /// </summary>
    /// <param name="singlePattern">The single pattern.</param>
    /// <param name="state">The state holds information about work layer and selection.</param>
    /// <param name="formPieceKey">The form piece key.</param>
    /// <param name="layerToProcess">The layer to process.</param>
    /// <param name="onlyInsideSelection">if set to <c>true</c> [only inside selection].</param>
    /// <param name="doIdentifyIfErrorsAreDetected">if set to <c>true</c> [do identify if errors are detected].</param>
    /// <returns>
    /// FormPiecePositionInfo.
    /// </returns>
    FormPiecePositionInfo GetKwFormPiecePositionInfo( ISinglePatternData singlePattern, IStateDataBase state, Key16 formPieceKey, KwLayer layerToProcess, bool onlyInsideSelection, bool doIdentifyIfErrorsAreDetected );

    /// <summary>
    /// Moves the selected form piece of the selected form pieces.
    /// </summary>
    /// <param name="singlePattern">The single pattern.</param>
    /// <param name="state">The state holds information about work layer and selection.</param>
    /// <param name="toMoveFormPiecePositionInfo">To move form piece position information.</param>
    /// <param name="relativeMovement">The relative movement.</param>
    /// <param name="currentLayer">The current layer.</param>
    /// <param name="onlyInsideSelection">if set to <c>true</c> [only inside selection, otherwise all layers are affected].</param>
    /// <param name="moveBasePattern">if set to <c>true</c> [move the base pattern with every necessary process].</param>
    /// <returns>True if successful, otherwise false.</returns>
    bool MoveFormPiece( ISinglePatternData singlePattern, IStateDataBase state, FormPiecePositionInfo toMoveFormPiecePositionInfo, Position<int> relativeMovement, KwLayer currentLayer, bool onlyInsideSelection, bool moveBasePattern );

    /// <summary>
    /// Moves all selected form pieces or all form pieces in layer.
    /// </summary>
    /// <param name="singlePattern">The single pattern.</param>
    /// <param name="state">The state holds information about work layer and selection.</param>
    /// <param name="formPiecesPositionInfos">The form pieces position infos.</param>
    /// <param name="relativeMovement">The relative movement.</param>
    /// <param name="layer">The layer.</param>
    /// <param name="onlyInsideSelection">if set to <c>true</c> [only inside selection, otherwise all layers are affected].</param>
    /// <param name="moveBasePattern">if set to <c>true</c> [move the base pattern with every necessary process].</param>
    /// <returns>True if successful, otherwise false.</returns>
    bool MoveFormPieces( ISinglePatternData singlePattern, IStateDataBase state, IList<FormPiecePositionInfo> formPiecesPositionInfos, Position<int> relativeMovement, KwLayer layer, bool onlyInsideSelection, bool moveBasePattern );

    /// <summary>
    /// Removes the kw form piece.
    /// </summary>
    /// <param name="singlePattern">The single pattern.</param>
    /// <param name="state">The state holds information about work layer and selection.</param>
    /// <param name="formPiecesPositionInfo">The form pieces position information.</param>
    /// <param name="layer">The layer.</param>
    /// <returns>True if successful, otherwise false.</returns>
    bool RemoveFormPieceKw( ISinglePatternData singlePattern, IStateDataBase state, FormPiecePositionInfo formPiecesPositionInfo, KwLayer layer );

    #endregion

}
