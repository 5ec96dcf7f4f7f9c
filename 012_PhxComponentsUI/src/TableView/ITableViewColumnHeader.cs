/*
 * Lets a column header give both its column index and its column object.
 */
namespace TableView
{
	internal interface ITableViewColumnHeader
	{
		int ColumnIndex { get; }

		TableViewColumn Column { get; }
	}
}
