using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace TableView
{
	/// <summary>
	/// One column of a <see cref="TableView"/>: its header (Title, a second line Title2 and/or an
	/// Image) and the cell content, which binds each row to ContextBindingPath through
	/// ContextConverter and ContentStringFormat.
	/// </summary>
	public class TableViewColumn
	{
		public string Title { get; set; }

		public string Title2 { get; set; }

		public Brush Image { get; set; }

		public double Width { get; set; }

		public HorizontalAlignment HorizontalContentAlignment { get; set; } = HorizontalAlignment.Left;

		public HorizontalAlignment HeaderAlignment { get; set; } = HorizontalAlignment.Center;

		public string ContextBindingPath { get; set; }

		public IValueConverter ContextConverter { get; set; }

		public string ContentStringFormat { get; set; }
	}
}
