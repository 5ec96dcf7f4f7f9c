/*
 * Wraps one stitch-length table data item for the UI. It reads and writes the item's type and
 * index inside transactions, and converts the index to editable text and back. It also builds a
 * validator for that text, checked against the other items of the parent table. The constructor
 * subscribes to the data item's change event. OnTableItemChanged turns each changed property into
 * property-change notifications, refreshes the node view models when type or index change, and
 * then passes the change to this item's ItemChanged subscribers and to the parent table's
 * FireItemChangeEvent. Cleanup detaches that handler again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using static Phx.Components.ViewModelFactory.Factory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef
{
	/// <summary>
	/// Table item
	/// </summary>
	[DebuggerDisplay("{DebuggerDisplay}")]
	public class TableItemStitchLengthSecondViewModel
		: TableItemRefParameterBaseViewModel<TableStitchLengthSecondViewModel,
			   ITableItemRefStitchLengthSecond, ITableItemNodeStitchLengthSecondViewModel,
			   ITableItemRefNodeStitchLengthSecond>, ITableItemStitchLengthSecondViewModel
	{
		#region global fields

		/// <summary>
		/// Holds the ItemChanged subscribers; Cleanup clears it.
		/// </summary>
		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		#endregion

		#region ctor +dtor

		public TableItemStitchLengthSecondViewModel(TableStitchLengthSecondViewModel parentViewModel,
			ITableItemRefStitchLengthSecond tableDataItem)
			: base(parentViewModel, tableDataItem)
		{
			DataItem.TableItemChanged += OnTableItemChanged;
		}

		#endregion

		#region properties

		/// <summary>
		/// A new validator is built on every get, so the duplicate check always reflects the
		/// table's current items.
		/// </summary>
		public Validator IndexValidation
		{
			get
			{
				Validator val = new Validator();

				DenyEmptyValueRule denyPercent = new DenyEmptyValueRule();

				val.AddRule(denyPercent);

				BannedStringRule bannedStrings = new BannedStringRule();
				bannedStrings.BannedChars = "()[]{}";
				val.AddRule(bannedStrings);

				DenyValuesRule denyValues = new DenyValuesRule();
				// The list also holds this item's own value; Remove drops only its first
				// occurrence, so if this item and another both hold "5", one "5" stays denied.
				List<string> valuesToDeny = ParentViewModel.InternalItems.Select(itm => itm.NpsIndexEditable).ToList();
				valuesToDeny.Remove(NpsIndexEditable);
				denyValues.DeniedValues = valuesToDeny;
				val.AddRule(denyValues);

				// Same range rule as the table's IndexDirectValidation: values from 1 to 100.
				IndexDirectRule directValueRule = new IndexDirectRule();
				directValueRule.Minimum = 1;
				directValueRule.Maximum = 100;

				val.AddRule(directValueRule);

				return val;
			}
		}

		public string DebuggerDisplay => $"{nameof(TableItemStitchLengthSecondViewModel)} Key : {Key.Key}";

		public override string IndicatorText
		{
			get
			{
				// Only index-type items show text: the number, or the undefined marker when no
				// index is set; every other type shows an empty string.
				if (ItemType == TableItemStitchLengthSecondType.Index)
				{
					if (NpsIndex != null) return NpsIndex.ToString();
					return StaticTableItem.UndefinedIndex;
				}

				return string.Empty;
			}
		}

		public TableItemStitchLengthSecondType ItemType
		{
			get { return DataItem.ItemType; }
			set
			{
				// The guard avoids opening a transaction when the value does not change; NpsIndex
				// uses the same pattern.
				if (ItemType != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.ItemStitchLengthSecondItemType,
						() => DataItem.ItemType = value);
				}
			}
		}

		/// <summary>
		/// Table index
		/// </summary>
		public UInt16? NpsIndex
		{
			get { return DataItem.NpsIndex; }
			set
			{
				if (NpsIndex != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.ItemStitchLengthSecondIndex,
						() => DataItem.NpsIndex = value);
				}
			}
		}

		/// <summary>
		/// Table index as editable text (direct value marker or index)
		/// </summary>
		public string NpsIndexEditable
		{
			get
			{
				// DirectValue shows the marker string, Index shows the number or empty text when
				// unset, and any other type yields null.
				switch (ItemType)
				{
					case TableItemStitchLengthSecondType.DirectValue:
						return StaticTableItem.DirectValueString;
					case TableItemStitchLengthSecondType.Index:
						if (NpsIndex != null) return NpsIndex.ToString();
						return string.Empty;
				}

				return null;
			}
			set
			{
				// Checks run in order. Numeric text such as "12" sets NpsIndex to 12 and the type
				// to Index. The direct marker changes only the type and keeps the stored index.
				// Empty or null text clears the index and sets Index. Any other text, including
				// "70000", which overflows UInt16, changes nothing. Each property setter runs its
				// own transaction.
				if (NpsIndexEditable != value)
				{
					UInt16 numValue;
					if (UInt16.TryParse(value, out numValue))
					{
						NpsIndex = numValue;
						ItemType = TableItemStitchLengthSecondType.Index;
						return;
					}

					if (value == StaticTableItem.DirectValueString)
					{
						ItemType = TableItemStitchLengthSecondType.DirectValue;
					}

					if (string.IsNullOrEmpty(value))
					{
						NpsIndex = null;
						ItemType = TableItemStitchLengthSecondType.Index;
					}
				}
			}
		}

		#endregion

		#region events

		/// <summary>
		/// Subscriptions go into itemChangedUiWeakEvent instead of a plain delegate field.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefStitchLengthSecondProperties>> ItemChanged
		{
			add { itemChangedUiWeakEvent.Add(value); }
			remove { itemChangedUiWeakEvent.Remove(value); }
		}

		#endregion

		#region public methods

		/// <summary>
		/// Detaches from the data item first, so later data changes no longer reach this view
		/// model, then drops subscribers before the base cleanup.
		/// </summary>
		public override void Cleanup()
		{
			DataItem.TableItemChanged -= OnTableItemChanged;

			itemChangedUiWeakEvent.Clear();

			base.Cleanup();
		}

		public override string ToString()
		{
			return DebuggerDisplay;
		}

		#endregion

		#region protected

		protected override ITableItemNodeStitchLengthSecondViewModel OnNodeAdded(
			ITableItemRefNodeStitchLengthSecond newItem, bool initial)
		{
			// Returns null when the node is already wrapped, so a repeated add notification
			// creates no duplicate. During the initial load the node is added directly; later
			// additions go through AddSyncToUiThread.
			if (NodeViewModels.All(itm => itm.NodeItem != newItem))
			{
				TableItemNodeStitchLengthSecondViewModel node =
					new TableItemNodeStitchLengthSecondViewModel(this, newItem);

				if (initial) NodeViewModels.Add(node);
				else
				{
					AddSyncToUiThread(NodeViewModels, node);
				}

				return node;
			}

			return null;
		}

		#endregion

		#region private methods

		private void OnTableItemChanged(object sender, EventArgs<TableItemRefStitchLengthSecondProperties> e)
		{
			switch (e.Argument)
			{
				case TableItemRefStitchLengthSecondProperties.Key:
					OnPropertyChanged(() => Key);
					break;
				case TableItemRefStitchLengthSecondProperties.IsFirmware:
					OnPropertyChanged(() => IsFirmware);
					break;
				case TableItemRefStitchLengthSecondProperties.ItemColor:
					OnPropertyChanged(() => ItemColor);
					OnPropertyChanged(() => IndicatorColor);
					break;
				case TableItemRefStitchLengthSecondProperties.IsFavorite:
					OnPropertyChanged(() => IsFavorite);
					break;
				case TableItemRefStitchLengthSecondProperties.IsOverwritable:
					OnPropertyChanged(() => IsOverwritable);
					break;
				case TableItemRefStitchLengthSecondProperties.IsInSetup:
					OnPropertyChanged(() => IsInSetup);
					break;
				case TableItemRefStitchLengthSecondProperties.IsUsedInSintralFunction:
					OnPropertyChanged(() => IsUsedInSintralFunction);
					break;
				case TableItemRefStitchLengthSecondProperties.SortIndex:
					OnPropertyChanged(() => SortIndex);
					break;
				// Type and index both affect the editable text and the indicator, so both cases
				// raise those notifications and make every node recompute its index.
				case TableItemRefStitchLengthSecondProperties.ItemType:
					OnPropertyChanged(() => ItemType);
					OnPropertyChanged(() => NpsIndexEditable);
					OnPropertyChanged(() => IndicatorText);
					NodeViewModels.OfType<TableItemNodeStitchLengthSecondViewModel>().ForEach(itm => itm.UpdateIndex());
					break;
				case TableItemRefStitchLengthSecondProperties.NpsIndex:
					OnPropertyChanged(() => NpsIndex);
					OnPropertyChanged(() => NpsIndexEditable);
					OnPropertyChanged(() => IndicatorText);
					NodeViewModels.OfType<TableItemNodeStitchLengthSecondViewModel>().ForEach(itm => itm.UpdateIndex());
					break;
				case TableItemRefStitchLengthSecondProperties.MatchingName:
					OnPropertyChanged(() => MatchingName);
					break;
				case TableItemRefStitchLengthSecondProperties.IsFromTemplate:
					OnPropertyChanged(() => IsFromTemplate);
					break;
			}

			// Runs for every argument, including ones without a matching case above, so listeners
			// see every data change.
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefStitchLengthSecondProperties>(e.Argument));
			ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefStitchLengthSecondProperties>(e.Argument));
		}

		#endregion
	}
}
