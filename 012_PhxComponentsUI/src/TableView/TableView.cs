/*
 * A ListView that builds its GridView columns from the Columns collection. Every change to Columns
 * rebuilds all grid columns from scratch. Each column gets a text cell bound through its path,
 * converter and format, and a header that stacks an optional image above up to two title lines.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace TableView
{
	/// <summary>
	/// The table of the print pages: shows its items one row each, in the columns added to
	/// Columns (in their order).
	/// </summary>
	public class TableView : ListView
	{
		private const double ImageSize = 16;

		private readonly GridView gridView = new GridView();

		public TableView()
		{
			// Subscribed before any column exists, so columns added later, for example from
			// markup, are picked up.
			this.Columns.CollectionChanged += this.OnColumnsChanged;
			this.View = this.gridView;
		}

		public ObservableCollection<TableViewColumn> Columns { get; } = new ObservableCollection<TableViewColumn>();

		private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Rebuilding everything keeps each header's index equal to the column's position.
			// Removing the first of three columns renumbers the other two to 0 and 1.
			this.gridView.Columns.Clear();
			for (var index = 0; index < this.Columns.Count; index++)
			{
				this.gridView.Columns.Add(CreateGridColumn(this.Columns[index], index));
			}
		}

		private static GridViewColumn CreateGridColumn(TableViewColumn column, int index)
		{
			// A null path becomes an empty path, which in WPF binds the cell to the row item
			// itself.
			var binding = new Binding(column.ContextBindingPath ?? string.Empty)
			{
				Converter = column.ContextConverter,
				StringFormat = column.ContentStringFormat
			};

			var cell = new FrameworkElementFactory(typeof(TextBlock));
			cell.SetBinding(TextBlock.TextProperty, binding);
			// Aligns the text inside its cell. HeaderAlignment does the same for the header.
			cell.SetValue(FrameworkElement.HorizontalAlignmentProperty, column.HorizontalContentAlignment);

			return new GridViewColumn
			{
				Width = column.Width,
				Header = new TableViewColumnHeader(column, index),
				CellTemplate = new DataTemplate { VisualTree = cell }
			};
		}

		/// <summary>
		/// Header of one column: the image (if any) above the title lines.
		/// </summary>
		private sealed class TableViewColumnHeader : StackPanel, ITableViewColumnHeader
		{
			public TableViewColumnHeader(TableViewColumn column, int columnIndex)
			{
				this.Column = column;
				this.ColumnIndex = columnIndex;
				this.HorizontalAlignment = column.HeaderAlignment;

				if (column.Image != null)
				{
					// The image is drawn as a 16 by 16 rectangle filled with the column's brush.
					this.Children.Add(new Rectangle { Width = ImageSize, Height = ImageSize, Fill = column.Image, HorizontalAlignment = column.HeaderAlignment });
				}

				if (!string.IsNullOrEmpty(column.Title))
				{
					this.Children.Add(new TextBlock { Text = column.Title, HorizontalAlignment = column.HeaderAlignment });
				}

				if (!string.IsNullOrEmpty(column.Title2))
				{
					this.Children.Add(new TextBlock { Text = column.Title2, HorizontalAlignment = column.HeaderAlignment });
				}
			}

			/// <summary>
			/// The position at the last rebuild.
			/// </summary>
			public int ColumnIndex { get; }

			public TableViewColumn Column { get; }
		}
	}
}
