/*
 * Node view model contract for a reclaiming table item. It has a nullable double Value bounded by
 * read-only minimum and maximum, a read-only PnpIndexSortable, and NodeChanged carrying a node
 * properties value.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef
{
	public interface ITableItemNodeReclaimingViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeReclaiming>
	{
		event EventHandler<EventArgs<TableItemRefNodeReclaimingProperties>> NodeChanged;

		/// <summary>
		/// A nullable double here, whereas the per-pattern reclaiming view exposes a non-nullable
		/// short.
		/// </summary>
		double? Value { get; set; }

		double ValueRangeMaximum { get; }
		double ValueRangeMinimum { get; }

		uint? PnpIndexSortable { get; }
	}
}
