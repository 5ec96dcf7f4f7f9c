/*
 * Read-only table print item holding column and row position arrays and raw byte content per cell;
 * edits go through GetWritable.
 */
namespace Phx.Components.Data.PatternData.PrintData
{
    public interface IPrintItemTable : IPrintItemBase
    {
        double[] ColumnWidthPositions { get; }
        double[] RowHeightPositions { get; }

        byte[] GetContent(int row, int column);

        IPrintItemTableRw GetWritable();
    }
}
