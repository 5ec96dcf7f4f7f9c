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
    }
}
