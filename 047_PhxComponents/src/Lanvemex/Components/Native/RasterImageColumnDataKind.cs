namespace Phx.Components.Native
{
    /// <summary>
    /// Byte-backed kinds for the nd bar columns.
    /// </summary>
    public enum RasterImageColumnDataKind : byte
    {
        ColumnNumber = 0,
        ColumnId,
        ColumnKwLayer,
        ColumnCycles,

        /// <summary>
        /// The needle area itself: the bar drawing tools' position kind when the mouse is over the
        /// needle area rather than over a column bar.
        /// </summary>
        NeedleData,
    }
}
