/*
 * Flags from comparing two states. Settable flags record single differences, while read-only ones
 * such as size, control data and local tables are reported by the implementation.
 */
namespace Phx.Components.Data.PatternData;

public interface IStateCompareResult
{
    bool IsCommentChanged { get; set; }

    bool IsWidthChanged { get; set; }
    bool IsHeightChanged { get; set; }

    bool IsAnyColorIndexChanged { get; set; }
    bool IsAnyNeedleActionInfoChanged { get; set; }
    bool IsAnyShapeInfoChanged { get; set; }
    bool IsAnyNPJChanged { get; set; }
    bool IsAnyWarpInfoChanged { get; set; }

    bool IsAnyControlDataChanged { get; }

    bool IsAnyNeedleRangeChanged { get; set; }
    bool IsAnyNeedleRangeChangedInTechnicRow { get; set; }

    bool IsAnyLocalTableChanged { get; }

    bool IsSizeChanged { get; }
    bool IsChanged { get; }
    /// <summary>
    /// Separates comment-only edits from other changes.
    /// </summary>
    bool IsOnlyCommentChanged { get; }
}
