using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Service methods for managing multiple form pieces and unions form pieces form <see cref="SinglePatternData"/>.
/// </summary>
[Guid( "5B25DD1D-C7F9-4139-B8E8-7F333372A448" )]
public interface IKwFormPieceManager
{
    #region Methods

    /// <summary>
    /// Determines whether a name is valid and unused in a given <see cref="ISinglePatternData"/>.
    /// </summary>
    /// <param name="singlePattern">Form pieces are stored in this.</param>
    /// <param name="nameToCheck">The name to check.</param>
    /// <returns>True it is, otherwise false.</returns>
    bool IsNameValidAndUnused( ISinglePatternData singlePattern, string nameToCheck );

    /// <summary>
    /// Creates a new form piece in a given <see cref="ISinglePatternData"/>.
    /// </summary>
    /// <param name="singlePattern">Form piece are stored in this.</param>
    /// <param name="nameForNewformPiece">The name for new formPiece.</param>
    /// <param name="caFormpiece">The button colour array index.</param>
    /// <returns>Key of the new form piece.</returns>
    Key16 CreateNewFormPiece( ISinglePatternData singlePattern, string nameForNewformPiece, byte caFormpiece );

    /// <summary>
    /// Duplicates the given form piece in a given <see cref="ISinglePatternData"/>.
    /// </summary>
    /// <param name="singlePattern">Form piece are stored in this.</param>
    /// <param name="keyOfformPieceToDuplicate">The key of formPiece to duplicate.</param>
    /// <returns>Key of the duplicated formpiece.</returns>
    Key16 DuplicateFormPiece( ISinglePatternData singlePattern, Key16 keyOfformPieceToDuplicate );

    /// <summary>
    /// Unions two given form pieces in a given <see cref="ISinglePatternData" />.
    /// </summary>
    /// <param name="singlePattern">Form pieces are stored in this.</param>
    /// <param name="keyOfformPieceToKeep">The key of formPiece to keep.</param>
    /// <param name="keyOfformPieceToAdd">The key of formPiece to add.</param>
    /// <returns>Success state</returns>
    bool CombineFormPieces( ISinglePatternData singlePattern, Key16 keyOfformPieceToKeep, Key16 keyOfformPieceToAdd );

    /// <summary>
    /// Removes a given form piece from <see cref="ISinglePatternData" />.
    /// </summary>
    /// <param name="singlePattern">Form pieces are stored in this.</param>
    /// <param name="keyOfformPieceToRemove">The key of formPiece to remove.</param>
    /// <param name="keepFormpieceType">if set to <c>true</c> [do not remove form piece type].</param>
    /// <returns>Success state</returns>
    bool RemoveFormPiece( ISinglePatternData singlePattern, Key16 keyOfformPieceToRemove, bool keepFormpieceType = false );

    /// <summary>
    /// Gets the key for form piece.
    /// </summary>
    /// <param name="singlePattern">Form pieces are stored in this.</param>
    /// <param name="name">The name.</param>
    /// <returns>Key of the form piece.</returns>
    Key16 GetKeyForFormPiece( ISinglePatternData singlePattern, string name );

    /// <summary>
    /// Gets the name for form piece.
    /// </summary>
    /// <param name="singlePattern">Form pieces are stored in this.</param>
    /// <param name="key">The key.</param>
    /// <returns>Name of the form piece.</returns>
    string GetNameForFormPiece( ISinglePatternData singlePattern, Key16 key );

    /// <summary>
    /// Renames the formpiece in a given <see cref="ISinglePatternData" />.
    /// </summary>
    /// <param name="singlePattern">Form pieces are stored in this.</param>
    /// <param name="key">The key of formPiece to rename.</param>
    /// <param name="newName">The new name.</param>
    /// <returns>Success state</returns>
    bool RenameFormPiece( ISinglePatternData singlePattern, Key16 key, string newName );

    #endregion
}
