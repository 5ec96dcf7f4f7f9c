/*
 * Table-level contract for the reclaiming table on the generic ref-parameter table base.
 * ItemChanged passes an item view model with a properties value. IndexDirectValidation is a
 * table-level validator apart from each item's IndexValidation.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef
{
	public interface ITableReclaimingViewModel : ITableRefParameterBaseViewModel<ITableRefReclaiming, ITableItemRefReclaiming, ITableItemReclaimingViewModel, ITableItemRefNodeReclaiming, ITableItemNodeReclaimingViewModel>
	{
		event EventHandler<EventArgs<ITableItemReclaimingViewModel, TableItemRefReclaimingProperties>> ItemChanged;

		Validator IndexDirectValidation { get; }
	}
}
