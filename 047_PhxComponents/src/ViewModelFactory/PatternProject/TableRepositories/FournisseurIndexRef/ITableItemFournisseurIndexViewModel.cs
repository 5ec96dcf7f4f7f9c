using System;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef
{
	/// <summary>
	/// Interface for view model for table items with ref.
	/// </summary>
	public interface ITableItemFournisseurIndexViewModel
		: ITableItemRefBaseViewModel<ITableItemRefFournisseurIndex>
	{
		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefYarnProperties>>? ItemChanged;

		/// <summary>Gets or sets the item color.</summary>
		[NotNull]
		public DataColor ItemColor { get; set; }

		/// <summary>Gets or sets the color.</summary>
		public Color Color { get; set; }
	}
}
