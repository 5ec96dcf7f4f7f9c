using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef
{
	/// <summary>
	/// Table view model for jacquard rows; ItemChanged passes the changed row view model together
	/// with the changed property.
	/// </summary>
	public interface ITableJacquardViewModel
		: ITableRefBaseViewModel<ITableRefJacquard, ITableItemRefJacquard, ITableItemJacquardViewModel>
	{
		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<ITableItemJacquardViewModel, TableItemRefJacquardProperties>>? ItemChanged;
	}
}
