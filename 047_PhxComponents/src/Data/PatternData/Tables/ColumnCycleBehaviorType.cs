/*
 * How a column cycle piece behaves: repeatable, middle or repetition piece.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum ColumnCycleBehaviorType
{
    RepeatablePiece,
    MiddlePiece,
    RepetitionPiece,
}
