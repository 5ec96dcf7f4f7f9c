namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

/// <summary>
/// Stitches used for protection rows, with and without combing.
/// </summary>
public interface IProtectionRowsRef : IDataContractRef
{
    event EventHandler<EventArgs<ProtectionRowsRefProperties>> Changed;

    /// <summary>
    /// Always present, so callers need no null check.
    /// </summary>
    [NotNull]
    ITableItemRefFabricPiece TableItemFabricPiece { get; }

    /// <summary>
    /// target must not be null.
    /// </summary>
    void CopyTo([NotNull] IProtectionRowsRef target);

    #region Properties
    /// <summary> die Masche, die zum kämmen verwendet werden soll. Falls für KnittelBreite3Stechen Ksl-Ende
    ///           nichts gesetzt ist ein Default von Leermasche. Am teilrand ist je nach Einstellung keine Masche nötig.
    /// </summary>
    UnionKeKeyOrId WithCombKnittingElementOrNeedleAction { get; set; }

    /// <summary> die Masche, die ohne zu kämmen verwendet werden soll. Falls für KnittelBreite3Stechen Ksl-Ende
    ///           nichts gesetzt ist ein Default von Leermasche. Am teilrand ist je nach Einstellung keine Masche nötig.
    /// </summary>
    UnionKeKeyOrId WithoutCombKnittingElementOrNeedleAction { get; set; }
    #endregion
}
