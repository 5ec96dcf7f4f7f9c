/*
 * Writable table item: the position arrays can be replaced, columns and rows added or removed, and
 * cell bytes read or written by row and column index.
 */
namespace Phx.Components.Data.PatternData.PrintData
{
    public interface IPrintItemTableRw : IPrintItemBaseRw
    {
        double[] ColumnWidthPositions { get; set; }
        double[] RowHeightPositions { get; set; }

        void AddColumn();
        void RemoveColumn();

        void AddRow();
        void RemoveRow();

        byte[] GetContent(int row, int column);
        void SetContent(int row, int column, byte[] newContent);
    }
}
