using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef
{
	/// <summary>
	/// Table view model for global function calls; its ItemChanged carries both the item view model
	/// and the changed property, unlike the per-item event.
	/// </summary>
	public interface ITableGlobalSintralFunctionCallViewModel
		: ITableRefBaseViewModel<ITableRefGlobalSintralFunctionCall, ITableItemRefGlobalSintralFunctionCall, ITableItemGlobalSintralFunctionCallViewModel>
	{
		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<ITableItemGlobalSintralFunctionCallViewModel, TableItemRefGlobalSintralFunctionCallProperties>>? ItemChanged;
	}
}
