/*
 * Table-level contract for the SfoInit table on the generic ref-parameter table base, whose
 * ItemChanged passes the item view model together with a properties value.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef
{
	public interface ITableSfoInitViewModel : ITableRefParameterBaseViewModel<ITableRefSfoInit, ITableItemRefSfoInit, ITableItemSfoInitViewModel, ITableItemRefNodeSfoInit, ITableItemNodeSfoInitViewModel>
	{
		event EventHandler<EventArgs<ITableItemSfoInitViewModel, TableItemRefSfoInitProperties>> ItemChanged;
	}
}
