/*
 * Two statistics entry shapes that count front and rear occurrences per color key and keep a
 * settable set of column numbers; the second also carries a needle action symbol id.
 */
namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using Phx.Components.Data;

    public interface IStatisticStitchLengthItem : IStatisticBaseItem
    {
        Key16 ColorKey { get; set; }

        int CountFront { get; set; }

        int CountRear { get; set; }

        /// <summary>
        /// A set, so each column number is held once however often it occurs.
        /// </summary>
        HashSet<int> ColumnOccurrences { get; set; }
    }

    public interface IStatisticStitchLengthWithNeedleActionItem : IStatisticBaseItem
    {
        Key16 ColorKey { get; set; }

        int CountFront { get; set; }

        int CountRear { get; set; }

        HashSet<int> ColumnOccurrences { get; set; }

        Phx.Components.Data.PatternData.State.SymbolId SymbolId { get; }
    }
}
