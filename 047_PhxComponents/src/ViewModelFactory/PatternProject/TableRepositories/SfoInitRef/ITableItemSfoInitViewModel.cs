/*
 * Contract for one SfoInit table item on the ref-parameter item base. It adds a settable Key16
 * FournisseurGroup and an ItemChanged event with a properties value, but no index or per-pattern
 * value method.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef
{
	public interface ITableItemSfoInitViewModel : ITableItemRefParameterBaseViewModel<ITableItemRefSfoInit, ITableItemNodeSfoInitViewModel, ITableItemRefNodeSfoInit>
	{
		Key16 FournisseurGroup { get; set; }

		event EventHandler<EventArgs<TableItemRefSfoInitProperties>> ItemChanged;
	}
}
