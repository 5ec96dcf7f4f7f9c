/*
 * Node view model for an SfoInit item. It has nullable working, lowering and commute corrections,
 * and an operation mode held both as a nullable enum and as a selected item from a get-only
 * OperationModeItems list. It also has windings, REC and PREC, a read-only IsNotAtc flag, and
 * NodeChanged with a properties value.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;
using System;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef
{
	public interface ITableItemNodeSfoInitViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeSfoInit>
	{
		event EventHandler<EventArgs<TableItemRefNodeSfoInitProperties>> NodeChanged;

		double? WorkingCorrection { get; set; }

		double? LoweringCorrection { get; set; }

		double? CommuteCorrection { get; set; }
		
		bool IsNotAtc { get; }

		OperationModeSfo? OperationMode { get; set; }

		IOperationModeItemViewModel SelectedOperationMode { get; set; }

		IList<IOperationModeItemViewModel> OperationModeItems { get;  }

		/// <summary>
		/// Windings exists on this node and not on the Sfo node.
		/// </summary>
		byte? Windings { get; set; }

		short? REC { get; set; }

		byte? PREC { get; set; }
	}
}
