using System;

namespace Phx.Components.Business
{
    /// <summary>
    /// What removing the selected content of a state takes away (IStateSelection.RemoveSelectedContent):
    /// the selected rows, the selected columns (needles), the selected cells' content, or all three.
    /// </summary>
    [Flags]
    public enum RemoveSelectionRangeKind
    {
        Rows = 1,

        Columns = 2,

        Cells = 4,

        All = Rows | Columns | Cells,

        /// <summary>
        /// The selected rows of the rows passed in (the visible, filtered ones).
        /// </summary>
        VisibleRows = Rows,
    }
}
