using System.Drawing;
using System.Runtime.InteropServices;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data
{
    /// <summary>
    /// The fixed Guid gives the interface a stable identity. The two
    /// GetBoundingRectOfSelectionInState overloads take either explicit rows or columns, which
    /// default to null, or a state filter.
    /// </summary>
    [Guid("8CF9E734-2EE0-4578-8940-1440BEE9E4E6")]
    public interface ISelectionBoundingRect
    {
        /// <summary>
        /// Returns a System.Drawing.Rectangle, whose Right and Bottom are X + Width and Y + Height,
        /// one past the last covered cell.
        /// </summary>
        Rectangle GetBoundingRect(IRowData[] rows, Position<int> position, int maxRacking, bool isRackingMode);

        /// <summary>
        /// Gibt das BoundingRect des gegebenen Ziels zurück.<br />
        /// Das können <paramref name="columns">Spalten</paramref> oder <paramref name="rows">Zeilen</paramref> sein.
        /// </summary>
        Rectangle GetBoundingRectOfSelectionInState(IStateDataBase stateDataBase, IReadOnlyList<IRowData> rows = null, IReadOnlyList<IColumnData> columns = null);

        /// <summary>
        /// Gets the bounding rect of selection in state filter.
        /// </summary>
        /// <param name="stateFilter">The state filter.</param>
        Rectangle GetBoundingRectOfSelectionInState(IStateFilter stateFilter);
    }
}
