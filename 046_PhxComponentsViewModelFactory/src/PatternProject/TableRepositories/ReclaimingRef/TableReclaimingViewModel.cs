/*
 * Table-level view model for reclaiming items. The constructor wraps every existing data item
 * through OnItemAdded, assigning sort indices that are still 0, then initializes the used and
 * referenced flags and builds a 1–100 index validator. Item view models report their changes
 * through FireItemChangeEvent, which re-raises them on the table's weak ItemChanged event together
 * with the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;

public class TableReclaimingViewModel : TableRefParameterBaseViewModel<ITableRefReclaiming, ITableItemRefReclaiming, ITableItemReclaimingViewModel,
	ITableItemRefNodeReclaiming, ITableItemNodeReclaimingViewModel>, ITableReclaimingViewModel
{
	private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

	public TableReclaimingViewModel(PatternProjectDataViewModel parentViewModel, ITableRefReclaiming table)
		: base(parentViewModel, table)
	{
		ParentViewModel = parentViewModel;
		// OnItemAdded is sealed, so this call from the constructor can't reach an override in a
		// subclass.
		foreach (var tableDataItem in DataTable)
		{
			OnItemAdded(tableDataItem);
		}

		InitUsedFlags();
		InitReferencedFlags();
		IndexDirectValidation = new Validator();
		var indexRule = new IndexDirectRule { Minimum = 1, Maximum = 100 };
		IndexDirectValidation.AddRule(indexRule);
	}

	public Validator IndexDirectValidation { get; }

	public override ITableItemRefReclaiming CreateItem() => base.CreateItem();

	public event EventHandler<EventArgs<ITableItemReclaimingViewModel, TableItemRefReclaimingProperties>> ItemChanged
	{
		add => itemChangedUiWeakEvent.Add(value);
		remove => itemChangedUiWeakEvent.Remove(value);
	}

	public override void Cleanup()
	{
		base.Cleanup();
		itemChangedUiWeakEvent.Clear();
	}

	/// <summary>
	/// The per-item change is rewrapped with the item attached, so table subscribers can tell which
	/// item changed.
	/// </summary>
	internal void FireItemChangeEvent(TableItemReclaimingViewModel tableItemReclaimingViewModel, EventArgs<TableItemRefReclaimingProperties> e) =>
		itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemReclaimingViewModel, TableItemRefReclaimingProperties>(
			tableItemReclaimingViewModel, e.Argument));

	protected sealed override ITableItemReclaimingViewModel OnItemAdded(ITableItemRefReclaiming item)
	{
		// Data items that are already wrapped are skipped and yield null.
		if (MyItems.All(itm => itm.DataItem != item))
		{
			if (item.SortIndex == 0)
			{
				// A SortIndex of 0 counts as unassigned. The new index is the number of already
				// wrapped items with the same IsFirmware value plus one; e.g. with three firmware
				// items present, a new firmware item gets 4.
				item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
			}

			var newItem = new TableItemReclaimingViewModel(this, item);
			Factory.AddSyncToUiThread(InternalItems, newItem);

			return newItem;
		}

		return null;
	}

	protected override void SetBaseInformation()
	{
		DisplayName = Translation["PnpTableTitle"].ToString();
		IconResource = "Reclaiming16";
		// The white icon name is derived from the normal name by adding a suffix.
		IconWhiteResource = IconResource + "_White";
		BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupStitchLength;
	}
}
