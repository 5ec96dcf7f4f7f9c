using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef
{
	/// <summary>
	/// Table view model for plating color rows; ItemChanged passes the changed row view model along
	/// with its changed property.
	/// </summary>
	public interface ITablePlatingColorViewModel
		: ITableRefBaseViewModel<ITableRefPlatingColor, ITableItemRefPlatingColor, ITableItemPlatingColorViewModel>
	{
		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<ITableItemPlatingColorViewModel, TableItemRefPlatingColorProperties>>? ItemChanged;
	}
}
