/*
 * Contract for one reclaiming table item on the ref-parameter item base. It has an item type, a
 * nullable ushort PnpIndex with a string copy for editing and a validator, and an ItemChanged
 * event with a properties value.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef
{
	public interface ITableItemReclaimingViewModel : ITableItemRefParameterBaseViewModel<ITableItemRefReclaiming, ITableItemNodeReclaimingViewModel, ITableItemRefNodeReclaiming>
	{
		TableItemReclaimingType ItemType { get; set; }

		ushort? PnpIndex { get; set; }

		string PnpIndexEditable   { get; set; }

		Validator IndexValidation { get; }

		event EventHandler<EventArgs<TableItemRefReclaimingProperties>> ItemChanged;

		/// <summary>
		/// Gets the per-pattern reclaiming value view model for the given single pattern; the
		/// result implements ICleanup and exposes one short Value.
		/// </summary>
		ITableItemSinglePatternValueReclaimingViewModel GetSinglePatternValueReclaiming(ISinglePatternDataViewModel singlePatternDataViewModel);
	}
}
