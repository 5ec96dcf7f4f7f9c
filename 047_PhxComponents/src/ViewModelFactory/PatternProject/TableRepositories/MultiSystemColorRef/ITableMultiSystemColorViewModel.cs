using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef
{
	/// <summary>
	/// Table view model for multi-system color rows; ItemChanged passes the row view model and the
	/// property that changed on it.
	/// </summary>
	public interface ITableMultiSystemColorViewModel
		: ITableRefBaseViewModel<ITableRefMultiSystemColor, ITableItemRefMultiSystemColor, ITableItemMultiSystemColorViewModel>
	{
		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<ITableItemMultiSystemColorViewModel, TableItemRefMultiSystemColorProperties>>? ItemChanged;
	}
}
