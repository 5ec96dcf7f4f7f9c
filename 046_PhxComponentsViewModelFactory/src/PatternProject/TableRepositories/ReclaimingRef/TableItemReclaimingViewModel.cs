/*
 * Wraps one reclaiming table data item for the UI. Setters write to the data item inside a
 * transaction keyed by a TransactionId and raise nothing themselves. The data item's
 * TableItemChanged event comes back through OnTableItemChanged, which raises the matching property
 * notifications and forwards the change both to this item's weak ItemChanged event and to the
 * parent table. The second class shows, for one single pattern, the description and value the data
 * item reports. Cleanup must run to detach the data-item subscription.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;

[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemReclaimingViewModel : TableItemRefParameterBaseViewModel<TableReclaimingViewModel, ITableItemRefReclaiming, ITableItemNodeReclaimingViewModel,
	ITableItemRefNodeReclaiming>, ITableItemReclaimingViewModel
{
	/// <summary>
	/// Holds ItemChanged subscribers weakly; it fires after every TableItemChanged notification,
	/// including arguments that no switch case handles.
	/// </summary>
	private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

	public TableItemReclaimingViewModel(TableReclaimingViewModel parentViewModel, ITableItemRefReclaiming tableDataItem)
		: base(parentViewModel, tableDataItem)
	{
		// The data item's event keeps this view model reachable until Cleanup removes this
		// handler.
		DataItem.TableItemChanged += OnTableItemChanged;
	}

	public string DebuggerDisplay => $"{nameof(TableItemReclaimingViewModel)} {nameof(Key)} : {Key.Key}";

	public Validator IndexValidation
	{
		get
		{
			// A new validator is built on each read, so the list of denied values reflects the
			// table's indices at that moment.
			var validator = new Validator();

			var empty = new DenyEmptyValueRule();
			validator.AddRule(empty);

			var char1 = new BannedStringRule { BannedChars = "()[]{}" };
			validator.AddRule(char1);

			var deniedValues = new DenyValuesRule();
			var allValues = ParentViewModel.InternalItems.Select(itm => itm.PnpIndexEditable).ToList();
			// Remove drops one occurrence of this item's own text so the item doesn't clash with
			// itself; e.g. items showing "1", "2" and "3", with this item at "2", deny "1" and
			// "3".
			allValues.Remove(PnpIndexEditable);
			deniedValues.DeniedValues = allValues;

			validator.AddRule(deniedValues);

			// The per-item range is 1 to 50, while the table's IndexDirectValidation allows 1 to
			// 100.
			var indexRule = new IndexDirectRule { Minimum = 1, Maximum = 50 };
			validator.AddRule(indexRule);

			return validator;
		}
	}

	public override string IndicatorText
	{
		get
		{
			// Direct shows no text, Index shows the number or the UndefinedIndex text when unset,
			// and any other type yields null.
			switch (ItemType)
			{
				case TableItemReclaimingType.Direct:
					return string.Empty;

				case TableItemReclaimingType.Index:
					return PnpIndex.HasValue ? PnpIndex.ToString() : StaticTableItem.UndefinedIndex;
			}

			return null;
		}
	}

	public TableItemReclaimingType ItemType
	{
		get => DataItem.ItemType;
		set
		{
			// Skipping equal values avoids opening a transaction for an assignment that changes
			// nothing.
			if (ItemType == value)
			{
				return;
			}

			// Change notification arrives later through OnTableItemChanged when the data item
			// raises ItemType.
			TransactionManagerHelper.UseTransaction(TransactionId.PnpRefReclaimingItemType, () => DataItem.ItemType = value);
		}
	}

	public ushort? PnpIndex
	{
		get => DataItem.PnpIndex;
		set
		{
			if (PnpIndex == value)
			{
				return;
			}

			TransactionManagerHelper.UseTransaction(TransactionId.PnpRefReclaimingItemPnpIndex, () => DataItem.PnpIndex = value);
		}
	}

	public string PnpIndexEditable
	{
		get
		{
			// Text form used for editing: Direct maps to DirectValueString, and Index maps to the
			// number or to an empty string when unset.
			switch (ItemType)
			{
				case TableItemReclaimingType.Direct:
					return StaticTableItem.DirectValueString;

				case TableItemReclaimingType.Index:
					return PnpIndex.HasValue ? PnpIndex.ToString() : string.Empty;
			}

			return null;
		}
		set
		{
			if (PnpIndexEditable == value)
			{
				return;
			}

			// Parsable text sets the index first and then the type, as two separate transactions;
			// e.g. "7" gives PnpIndex 7 and type Index. Text outside the ushort range, such as
			// "-1" or "70000", fails to parse and falls through.
			if (ushort.TryParse(value, out var result))
			{
				PnpIndex = result;
				ItemType = TableItemReclaimingType.Index;
				return;
			}

			// The Direct text changes only the type and leaves any stored PnpIndex in place.
			if (value == StaticTableItem.DirectValueString)
			{
				ItemType = TableItemReclaimingType.Direct;
			}

			// Null or empty text clears the index and selects Index; any other text leaves the
			// item unchanged.
			if (string.IsNullOrEmpty(value))
			{
				PnpIndex = null;
				ItemType = TableItemReclaimingType.Index;
			}
		}
	}

	public event EventHandler<EventArgs<TableItemRefReclaimingProperties>> ItemChanged
	{
		add => itemChangedUiWeakEvent.Add(value);
		remove => itemChangedUiWeakEvent.Remove(value);
	}

	/// <summary>
	/// Each call creates a new value view model; nothing is cached.
	/// </summary>
	public ITableItemSinglePatternValueReclaimingViewModel
		GetSinglePatternValueReclaiming(ISinglePatternDataViewModel singlePatternDataViewModel) => new
		TableItemSinglePatternReclaimingValueViewModel(this, singlePatternDataViewModel);

	public override void Cleanup()
	{
		// Detaching first stops further data-item changes from reaching the weak event once it has
		// been cleared.
		DataItem.TableItemChanged -= OnTableItemChanged;
		itemChangedUiWeakEvent.Clear();
		base.Cleanup();
	}

	public override string ToString() => DebuggerDisplay;

	protected override ITableItemNodeReclaimingViewModel OnNodeAdded(ITableItemRefNodeReclaiming newItem, bool initial)
	{
		// If a node view model already wraps newItem, nothing is added and null is returned.
		if (NodeViewModels.All(itm => itm.NodeItem != newItem))
		{
			var newNode = new TableItemNodeReclaimingViewModel(this, newItem);

			// During initial population the node is added directly; later additions go through
			// Factory.AddSyncToUiThread.
			if (initial)
			{
				NodeViewModels.Add(newNode);
			}
			else
			{
				Factory.AddSyncToUiThread(NodeViewModels, newNode);
			}

			return newNode;
		}

		return null;
	}

	private void OnTableItemChanged(object sender, EventArgs<TableItemRefReclaimingProperties> e)
	{
		// Each data property maps to the view-model properties derived from it. PnpIndex and
		// ItemType both refresh PnpIndexEditable and IndicatorText, because those two read both
		// values.
		switch (e.Argument)
		{
			case TableItemRefReclaimingProperties.Key:
				OnPropertyChanged(() => Key);
				break;

			case TableItemRefReclaimingProperties.IsFirmware:
				OnPropertyChanged(() => IsFirmware);
				break;

			case TableItemRefReclaimingProperties.ItemColor:
				OnPropertyChanged(() => ItemColor);
				OnPropertyChanged(() => IndicatorColor);
				break;

			case TableItemRefReclaimingProperties.IsFavorite:
				OnPropertyChanged(() => IsFavorite);
				break;

			case TableItemRefReclaimingProperties.IsOverwritable:
				OnPropertyChanged(() => IsOverwritable);
				break;

			case TableItemRefReclaimingProperties.PnpIndex:
				OnPropertyChanged(() => PnpIndex);
				OnPropertyChanged(() => PnpIndexEditable);
				OnPropertyChanged(() => IndicatorText);

				// Node view models keep their own index display, so they are told to update it
				// too.
				NodeViewModels.OfType<TableItemNodeReclaimingViewModel>().ForEach(itm => itm.UpdateIndex());
				break;

			case TableItemRefReclaimingProperties.ItemType:
				OnPropertyChanged(() => ItemType);
				OnPropertyChanged(() => PnpIndexEditable);
				OnPropertyChanged(() => IndicatorText);
				break;

			case TableItemRefReclaimingProperties.SortIndex:
				OnPropertyChanged(() => SortIndex);
				break;

			// case TableItemRefReclaimingProperties.AreFullMarkBytesUsed: (other version)
			// 	OnPropertyChanged(() => IsUsedInSintralFunction);
			// 	break;

			case TableItemRefReclaimingProperties.IsInSetup:
				OnPropertyChanged(() => IsInSetup);
				break;

			case TableItemRefReclaimingProperties.MatchingName:
				OnPropertyChanged(() => MatchingName);
				break;

			case TableItemRefReclaimingProperties.IsFromTemplate:
				OnPropertyChanged(() => IsFromTemplate);
				break;
		}

		// Both forwards run for every argument, and the parent's event carries this item along
		// with the property.
		itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefReclaimingProperties>(e.Argument));
		ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefReclaimingProperties>(e.Argument));
	}
}

public class TableItemSinglePatternReclaimingValueViewModel : TableItemSinglePatternValuesViewModelBase<TableItemReclaimingViewModel, TableReclaimingViewModel, ITableItemRefReclaiming, ITableItemNodeReclaimingViewModel,
	ITableItemRefNodeReclaiming>, ITableItemSinglePatternValueReclaimingViewModel
{
	public TableItemSinglePatternReclaimingValueViewModel(TableItemReclaimingViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel)
		: base(parentViewModel, singlePatternDataViewModel)
	{
	}

	/// <summary>
	/// The data item returns a text ID for the pattern, and the translation manager turns that ID
	/// into the text shown.
	/// </summary>
	public string Description => TranslationManager.GetTextByGID(ParentViewModel.DataItem.GetDescription(SinglePatternDataViewModel.SinglePattern));

	public short Value => ParentViewModel.DataItem.GetValue(SinglePatternDataViewModel.SinglePattern);

	protected override void AddChangeHandler(ITableItemNodeReclaimingViewModel item) => item.NodeChanged += NodeChanged;

	protected override void RemoveChangeHandler(ITableItemNodeReclaimingViewModel item) => item.NodeChanged -= NodeChanged;

	/// <summary>
	/// Adding or removing a node can change both values the data item reports, so both are
	/// re-announced.
	/// </summary>
	protected override void UpdateAfterNodeAddOrRemove()
	{
		OnPropertyChanged(() => Description);
		OnPropertyChanged(() => Value);
	}

	private void NodeChanged(object sender, EventArgs<TableItemRefNodeReclaimingProperties> e)
	{
		switch (e.Argument)
		{
			// A node's Value change refreshes only Description; Value is refreshed only after a
			// node is added or removed.
			case TableItemRefNodeReclaimingProperties.Value:
				OnPropertyChanged(() => Description);
				break;

			// case TableItemRefNodeReclaimingProperties.AddedPos: (other version)
			// 	OnPropertyChanged(() => Value);
			// 	break;
		}
	}
}
