/*
 * Node view model for an Sfo item. It has nullable working, lowering and commute corrections, an
 * operation mode as both a nullable enum and a selected entry from a get-only list, REC and PREC,
 * a read-only IsNotAtc flag, and NodeChanged. It matches the SfoInit node, minus Windings.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;
using System;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef
{
	public interface ITableItemNodeSfoViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeSfo>
	{
		event EventHandler<EventArgs<TableItemRefNodeSfoProperties>> NodeChanged;

		double? WorkingCorrection { get; set; }

		double? LoweringCorrection { get; set; }

		double? CommuteCorrection { get; set; }

		OperationModeSfo? OperationMode { get; set; }

		IOperationModeItemViewModel SelectedOperationMode { get; set; }

		IList<IOperationModeItemViewModel> OperationModeItems { get; }

		short? REC { get; set; }
		byte? PREC { get; set; }
		
		bool IsNotAtc { get; }
		
		/// <summary>
		/// Read-only item view model exposed by the node; the SfoInit node has no such member.
		/// </summary>
		ITableItemSfoViewModel TableItemSfoViewModel { get; }
	}
}
