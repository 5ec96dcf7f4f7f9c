namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Generic interface for a reference to the FormPiece table.
/// </summary>
public interface ITableRefFormPiece : ITableRefBase<ITableItemRefFormPiece>
{
    /// <summary>
    /// Retrieves the next free key for a form piece.
    /// </summary>
    /// <returns>The next free key as Key16.</returns>
    Key16 GetNextFreeKey();
}
