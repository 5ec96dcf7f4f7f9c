/*
 * Wraps one multi-system yarn carrier reference row for binding: it exposes the row's description,
 * item color, multi-system color key and six yarn carrier color keys. Each setter writes to the
 * data item inside an Order_EditCommand transaction, and only when the value differs. Related
 * color view models are looked up by key from the pattern project's color tables and cached.
 * Data-item change events drive property notifications, clear the cached lookup that depends on
 * the changed key, and are passed on to this item's own subscribers and then to the parent table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;

/// <inheritdoc cref="ITableItemMultiSystemYarnCarrierViewModel" />
[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemMultiSystemYarnCarrierViewModel
	: TableItemRefBaseViewModel<TableMultiSystemYarnCarrierViewModel, ITableItemRefMultiSystemYarnCarrier>,
		ITableItemMultiSystemYarnCarrierViewModel
{
	/// <summary>
	///     Initializes a new instance of the <see cref="TableItemMultiSystemYarnCarrierViewModel" /> class.
	/// </summary>
	/// <param name="parentViewModel">The parent view model.</param>
	/// <param name="tableDataItem">The Item data to represent.</param>
	public TableItemMultiSystemYarnCarrierViewModel(TableMultiSystemYarnCarrierViewModel parentViewModel,
		ITableItemRefMultiSystemYarnCarrier tableDataItem)
		: base(parentViewModel, tableDataItem)
	{
		// Cleanup removes this subscription; until then the data item holds a reference to this
		// view model through the handler.
		DataItem.TableItemChanged += OnTableItemChanged;
	}

	/// <inheritdoc />
	public string DebuggerDisplay => $"{nameof(TableItemMultiSystemYarnCarrierViewModel)} Key : {Key.Key}";

	/// <inheritdoc />
	public string IndicatorText => string.Empty;

	/// <summary>
	/// Walks three parents up from the table view model to reach the pattern collection, because
	/// the cached lookups read the project's color and multi-system color tables from there.
	/// </summary>
	private IPatternCollectionViewModel PatternCollectionViewModel => ParentViewModel.ParentViewModel.ParentViewModel;

	/// <inheritdoc />
	public Color Color
	{
		// Color has no storage of its own and reads through ItemColor, so it changes whenever
		// ItemColor does.
		get => ItemColor.Color;

		set
		{
			// An unchanged color is skipped so no empty transaction is opened.
			if (ItemColor.Color != value)
			{
				// A new DataColor is built and assigned through the ItemColor setter, so a color
				// edit is recorded by the same transaction path as any other edit.
				ItemColor = new DataColor(value);
			}
		}
	}

	/// <inheritdoc />
	public ITableItemColorViewModel TableItemColorViewModel =>
		tableItemColorViewModel ?? (tableItemColorViewModel =
			PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel
				.Items
				.FirstOrDefault(itm => itm.Key.Equals(Key)));

	/// <inheritdoc />
	public string Description
	{
		get => DataItem.Description;
		set
		{
			// The setter raises no notification itself; the data item's TableItemChanged event
			// does that through OnTableItemChanged once the write happens.
			if (!Description.Equals(value))
			{
				// The write runs inside a transaction so it is recorded as one Order edit.
				TransactionManagerHelper.UseTransaction(TransactionId.Order_EditCommand, () => DataItem.Description = value);
			}
		}
	}

	/// <inheritdoc />
	public DataColor ItemColor
	{
		get => DataItem.ItemColor;
		set
		{
			// Equal values are skipped so no transaction or change event is produced.
			if (!ItemColor.Equals(value))
			{
				TransactionManagerHelper.UseTransaction(TransactionId.Order_EditCommand, () => DataItem.ItemColor = value);
			}
		}
	}

	/// <inheritdoc />
	public Key16 MultiSystemColorKey
	{
		get => DataItem.MultiSystemColorKey;
		set
		{
			// Changing this key reaches OnTableItemChanged, which drops the cached
			// MultiSystemColorViewModel so the next read looks up the new key.
			if (!MultiSystemColorKey.Equals(value))
			{
				TransactionManagerHelper.UseTransaction(TransactionId.Order_EditCommand,
					() => DataItem.MultiSystemColorKey = value);
			}
		}
	}

	/// <inheritdoc />
	public ITableItemMultiSystemColorViewModel MultiSystemColorViewModel =>
		multiSystemColorViewModel ?? (multiSystemColorViewModel =
			PatternCollectionViewModel.PatternProjectDataViewModel.TableMultiSystemColorViewModel
				.Items
				.FirstOrDefault(itm => itm.Key.Equals(MultiSystemColorKey)));

	/// <inheritdoc />
	public Key16 YarnCarrierColor1Key
	{
		// Maps to the data item's YcOrPlatingYcColor1Key; keys 2 to 6 follow the same pattern.
		get => DataItem.YcOrPlatingYcColor1Key;
		set
		{
			// Same guard and transaction pattern as the other key setters.
			if (!YarnCarrierColor1Key.Equals(value))
			{
				TransactionManagerHelper.UseTransaction(TransactionId.Order_EditCommand,
					() => DataItem.YcOrPlatingYcColor1Key = value);
			}
		}
	}

	/// <inheritdoc />
	public Key16 YarnCarrierColor2Key
	{
		get => DataItem.YcOrPlatingYcColor2Key;
		set
		{
			if (!YarnCarrierColor2Key.Equals(value))
			{
				TransactionManagerHelper.UseTransaction(TransactionId.Order_EditCommand,
					() => DataItem.YcOrPlatingYcColor2Key = value);
			}
		}
	}

	/// <inheritdoc />
	public Key16 YarnCarrierColor3Key
	{
		get => DataItem.YcOrPlatingYcColor3Key;
		set
		{
			if (!YarnCarrierColor3Key.Equals(value))
			{
				TransactionManagerHelper.UseTransaction(TransactionId.Order_EditCommand,
					() => DataItem.YcOrPlatingYcColor3Key = value);
			}
		}
	}

	/// <inheritdoc />
	public ITableItemColorViewModel YarnCarrierColor1ViewModel =>
		yarnCarrierColor1ViewModel ?? (yarnCarrierColor1ViewModel =
			PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel
				.Items
				.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor1Key)));

	/// <inheritdoc />
	public ITableItemColorViewModel YarnCarrierColor2ViewModel =>
		yarnCarrierColor2ViewModel ?? (yarnCarrierColor2ViewModel =
			PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel
				.Items
				.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor2Key)));

	/// <inheritdoc />
	public ITableItemColorViewModel YarnCarrierColor3ViewModel =>
		yarnCarrierColor3ViewModel ?? (yarnCarrierColor3ViewModel =
			PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel
				.Items
				.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor3Key)));

	/// <inheritdoc />
	public ITableItemColorViewModel YarnCarrierColor4ViewModel =>
		yarnCarrierColor4ViewModel ?? (yarnCarrierColor4ViewModel =
			PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel
				.Items
				.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor4Key)));

	/// <inheritdoc />
	public ITableItemColorViewModel YarnCarrierColor5ViewModel =>
		yarnCarrierColor5ViewModel ?? (yarnCarrierColor5ViewModel =
			PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel
				.Items
				.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor5Key)));

	/// <inheritdoc />
	public ITableItemColorViewModel YarnCarrierColor6ViewModel =>
		yarnCarrierColor6ViewModel ?? (yarnCarrierColor6ViewModel =
			PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel
				.Items
				.FirstOrDefault(itm => itm.Key.Equals(YarnCarrierColor6Key)));

	/// <inheritdoc />
	public Key16 YarnCarrierColor4Key
	{
		// Keys 4 to 6 are declared after the six lookup properties but work exactly like keys 1 to
		// 3.
		get => DataItem.YcOrPlatingYcColor4Key;
		set
		{
			if (!YarnCarrierColor4Key.Equals(value))
			{
				TransactionManagerHelper.UseTransaction(TransactionId.Order_EditCommand,
					() => DataItem.YcOrPlatingYcColor4Key = value);
			}
		}
	}

	/// <inheritdoc />
	public Key16 YarnCarrierColor5Key
	{
		get => DataItem.YcOrPlatingYcColor5Key;
		set
		{
			if (!YarnCarrierColor5Key.Equals(value))
			{
				TransactionManagerHelper.UseTransaction(TransactionId.Order_EditCommand,
					() => DataItem.YcOrPlatingYcColor5Key = value);
			}
		}
	}

	/// <inheritdoc />
	public Key16 YarnCarrierColor6Key
	{
		get => DataItem.YcOrPlatingYcColor6Key;
		set
		{
			if (!YarnCarrierColor6Key.Equals(value))
			{
				TransactionManagerHelper.UseTransaction(TransactionId.Order_EditCommand,
					() => DataItem.YcOrPlatingYcColor6Key = value);
			}
		}
	}

	/// <inheritdoc />
	public IEnumerable<Key16> YarnCarrierColors => DataItem.NonZeroYcOrPlatingYcColorKeys;

	/// <inheritdoc />
	public override int CompareTo(object obj)
	{
		// Two items of this type are ordered by numeric key; for keys 3 and 7 the result is 3 - 7
		// = -4, so key 3 sorts first.
		if (obj is TableItemMultiSystemYarnCarrierViewModel other)
		{
			return Key.Key - other.Key.Key;
		}

		// Any other object falls back to the base comparison.
		return base.CompareTo(obj);
	}

	/// <inheritdoc cref="IHighlightMouseOverInformation.ItemChanged" />
	public event EventHandler<EventArgs<TableItemRefMultiSystemYarnCarrierProperties>> ItemChanged
	{
		// Subscribers are held by the UiWeakEvent; the event is raised only from
		// OnTableItemChanged, never from the setters directly.
		add => itemChangedUiWeakEvent.Add(value);
		remove => itemChangedUiWeakEvent.Remove(value);
	}

	/// <inheritdoc />
	public override void Cleanup()
	{
		// Detaches from the data item before anything else, so no further change notifications
		// arrive while the caches are being cleared.
		DataItem.TableItemChanged -= OnTableItemChanged;

		// Resetting every cached lookup to null means any later read searches the tables again
		// instead of returning a stale view model.
		tableItemColorViewModel = null;
		multiSystemColorViewModel = null;
		yarnCarrierColor1ViewModel = null;
		yarnCarrierColor2ViewModel = null;
		yarnCarrierColor3ViewModel = null;
		yarnCarrierColor4ViewModel = null;
		yarnCarrierColor5ViewModel = null;
		yarnCarrierColor6ViewModel = null;

		// Removes all ItemChanged subscribers in one step.
		itemChangedUiWeakEvent.Clear();
	}

	/// <inheritdoc />
	public override string ToString() => DebuggerDisplay;

	/// <summary>
	/// Each case first notifies the changed raw property and then, where a lookup depends on it,
	/// clears that cache before notifying the lookup property, so a binding that re-reads it gets a
	/// result for the new key. A Key change resets TableItemColorViewModel because that lookup
	/// matches on Key. An ItemColor change notifies both Color and ItemColor, since Color is
	/// derived from it.
	/// </summary>
	private void OnTableItemChanged(object sender, EventArgs<TableItemRefMultiSystemYarnCarrierProperties> eventArgs)
	{
		switch (eventArgs.Argument)
		{
			case TableItemRefMultiSystemYarnCarrierProperties.Key:
				OnPropertyChanged(() => Key);

				tableItemColorViewModel = null;
				OnPropertyChanged(() => TableItemColorViewModel);
				break;

			case TableItemRefMultiSystemYarnCarrierProperties.ItemColor:
				OnPropertyChanged(() => Color);
				OnPropertyChanged(() => ItemColor);

				break;

			case TableItemRefMultiSystemYarnCarrierProperties.Description:
				OnPropertyChanged(() => Description);
				break;

			case TableItemRefMultiSystemYarnCarrierProperties.MultiSystemColorKey:
				OnPropertyChanged(() => MultiSystemColorKey);

				multiSystemColorViewModel = null;
				OnPropertyChanged(() => MultiSystemColorViewModel);
				break;

			case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor1Key:
				OnPropertyChanged(() => YarnCarrierColor1Key);

				yarnCarrierColor1ViewModel = null;
				OnPropertyChanged(() => YarnCarrierColor1ViewModel);
				break;

			case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor2Key:
				OnPropertyChanged(() => YarnCarrierColor2Key);

				yarnCarrierColor2ViewModel = null;
				OnPropertyChanged(() => YarnCarrierColor2ViewModel);
				break;

			case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor3Key:
				OnPropertyChanged(() => YarnCarrierColor3Key);

				yarnCarrierColor3ViewModel = null;
				OnPropertyChanged(() => YarnCarrierColor3ViewModel);
				break;

			case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor4Key:
				OnPropertyChanged(() => YarnCarrierColor4Key);

				yarnCarrierColor4ViewModel = null;
				OnPropertyChanged(() => YarnCarrierColor4ViewModel);
				break;

			case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor5Key:
				OnPropertyChanged(() => YarnCarrierColor5Key);

				yarnCarrierColor5ViewModel = null;
				OnPropertyChanged(() => YarnCarrierColor5ViewModel);
				break;

			case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor6Key:
				OnPropertyChanged(() => YarnCarrierColor6Key);

				yarnCarrierColor6ViewModel = null;
				OnPropertyChanged(() => YarnCarrierColor6ViewModel);
				break;
		}

		// Runs for every change argument, including values with no case above; this item's
		// subscribers are told first, then the parent table.
		itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefMultiSystemYarnCarrierProperties>(eventArgs.Argument));
		ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefMultiSystemYarnCarrierProperties>(eventArgs.Argument));
	}

	#region Fields

	/// <summary>
	/// Created once per instance and emptied in Cleanup.
	/// </summary>
	private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

	/// <summary>
	/// Cached lookup results. Null means either not yet resolved or no match, because
	/// FirstOrDefault gives null when no item has the key, so a missing key is searched again on
	/// each access.
	/// </summary>
	private ITableItemColorViewModel tableItemColorViewModel;
	private ITableItemMultiSystemColorViewModel multiSystemColorViewModel;
	private ITableItemColorViewModel yarnCarrierColor1ViewModel;
	private ITableItemColorViewModel yarnCarrierColor2ViewModel;
	private ITableItemColorViewModel yarnCarrierColor3ViewModel;
	private ITableItemColorViewModel yarnCarrierColor4ViewModel;
	private ITableItemColorViewModel yarnCarrierColor5ViewModel;
	private ITableItemColorViewModel yarnCarrierColor6ViewModel;

	#endregion Fields
}
