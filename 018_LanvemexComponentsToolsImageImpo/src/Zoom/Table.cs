/*
 * A table of Rows built like Row: the row and column counts are stored as given, and rows are
 * appended in order with AddRow. They are read back by index or enumeration, and out-of-range
 * indexes throw from the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Tools.ImageImport.Zoom
{
    public class Table : IEnumerable<Row>
    {
        private readonly IList<Row> rows = new List<Row>();

        public Table(int countRows, int countColumns)
        {
            CountRows = countRows;
            CountColumns = countColumns;
        }

        public int CountRows { get; }
        public int CountColumns { get; }

        public Row this[int index] => rows[index];

        public IEnumerator<Row> GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void AddRow(Row row)
        {
            rows.Add(row);
        }
    }
}
