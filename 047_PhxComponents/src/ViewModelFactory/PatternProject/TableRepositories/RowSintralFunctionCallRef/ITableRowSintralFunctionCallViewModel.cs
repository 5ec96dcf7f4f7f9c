/*
 * Table-level contract for row Sintral function calls on the plain ref table base, which takes no
 * node types. ItemChanged passes the item view model with a properties value.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef
{
	public interface ITableRowSintralFunctionCallViewModel : ITableRefBaseViewModel<ITableRefRowSintralFunctionCall, ITableItemRefRowSintralFunctionCall, ITableItemRowSintralFunctionCallViewModel>
	{
		event EventHandler<EventArgs<ITableItemRowSintralFunctionCallViewModel, TableItemRefRowSintralFunctionCallProperties>> ItemChanged;
	}
}
