namespace Phx.Components.Business
{
    /// <summary>
    /// How the border of a selection is moved (<see cref="IStateSelection"/>.ExecuteSelectionBorder):
    /// the number of rows/needles on each side and the kind of border, as the selection border
    /// dialog sets them.
    /// </summary>
    public class SelectionBorderParameter
    {
        public int CountTop { get; set; }

        public int CountBottom { get; set; }

        public int CountLeft { get; set; }

        public int CountRight { get; set; }

        /// <summary>All four counts are kept equal.</summary>
        public bool IsSymmetric { get; set; }

        /// <summary>The border goes into the selection instead of around it.</summary>
        public bool IsSelectionInward { get; set; }

        /// <summary>The border is added to the selection.</summary>
        public bool IsExtendSelection { get; set; }

        /// <summary>The corners are taken diagonally.</summary>
        public bool IsWithDiagonalCorner { get; set; }

        public bool IsDouble1x1 { get; set; }
    }
}
