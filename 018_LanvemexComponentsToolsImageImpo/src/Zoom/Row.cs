/*
 * A row of Items that stores its column count and row index as given. Items are appended in order
 * with AddItem and read by position or enumeration. ColumnCount is not compared with the items
 * added, and out-of-range indexes throw from the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Tools.ImageImport.Zoom
{
    public class Row : IEnumerable<Item>
    {
        readonly IList<Item> items = new List<Item>();

        public Row(int columnCount, int rowIndex)
        {
            ColumnCount = columnCount;
            Index = rowIndex;
        }

        public Item this[int index] => items[index];

        public int ColumnCount { get; }
        public int Index { get; }

        public IEnumerator<Item> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void AddItem(Item item)
        {
            items.Add(item);
        }
    }
}
