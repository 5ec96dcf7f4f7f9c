/*
 * Base view model for table items with position data. It exposes the data item's absolute,
 * internal, last, target and group positions and its per-axis fixing flags, and each setter writes
 * through a transaction only when the value differs. It also mirrors the data item's knitting
 * range placements: the constructor subscribes to the data item's collection event, wraps every
 * existing placement in a view model and exposes the list read-only. The add, remove and clear
 * methods change the data item, and the view model list follows through that event. Cleanup
 * removes this item's grading point lookup entry, cleans up the placement view models and
 * unsubscribes.
 */
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Extensions;
using Phx.Extensions.UI;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

public abstract class TableItemRefPositionInfoBaseViewModel<TViewModel, TDataTableItem>
	: TableItemRefBaseViewModel<TViewModel, TDataTableItem>,
		ITableItemRefPositionInfoBaseViewModel<TDataTableItem>
	where TViewModel : TableRefBaseViewModel
	where TDataTableItem : class, ITableItemRefPositionInfoBase
{
	protected TableItemRefPositionInfoBaseViewModel(TViewModel parentViewModel, TDataTableItem tableDataItem)
		: base(parentViewModel, tableDataItem)
	{
		tableDataItem.KnittingRangePlacementCollectionChanged += OnKnittingRangePlacementCollectionChanged;
		InitKnittingRangePlacements();
		// The read-only wrapper is built over the same list after it is filled, so later additions
		// and removals made by the handler show through it.
		KnittingRangePlacementCollection = new ReadOnlyObservableCollection<IKnittingRangePlacementDataViewModel>(KnittingRangePlacements);
	}

	public Position<int> AbsolutePositionInStitches
	{
		get => DataItem.AbsolutePositionInStitches;
		set
		{
			if (AbsolutePositionInStitches != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_POSITION_IN_STITCHES, () => DataItem.AbsolutePositionInStitches = value);
			}
		}
	}

	/// <summary>
	/// The group-move flags and the all-sizes flags below are kept per axis, each with its own
	/// transaction id.
	/// </summary>
	public bool IsAbsolutePositionXFixedForGroupMove
	{
		get => DataItem.IsAbsolutePositionXFixedForGroupMove;
		set
		{
			if (IsAbsolutePositionXFixedForGroupMove != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_FIX_POSITION_X_FOR_GROUP_MOVE, () => DataItem.IsAbsolutePositionXFixedForGroupMove = value);
			}
		}
	}

	public bool IsAbsolutePositionYFixedForGroupMove
	{
		get => DataItem.IsAbsolutePositionYFixedForGroupMove;
		set
		{
			if (IsAbsolutePositionYFixedForGroupMove != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_FIX_POSITION_Y_FOR_GROUP_MOVE, () => DataItem.IsAbsolutePositionYFixedForGroupMove = value);
			}
		}
	}

	public Position<double> GroupPositionInPercentage
	{
		get => DataItem.GroupPositionInPercentage;
		set
		{
			if (GroupPositionInPercentage != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_GROUP_POSITION_IN_PERCENTAGE, () => DataItem.GroupPositionInPercentage = value);
			}
		}
	}

	/// <summary>
	/// Rebuilds the whole stitch position while keeping the current Y, so the write goes through
	/// AbsolutePositionInStitches and its transaction. With (5, 7) stored, setting X to 9 writes
	/// (9, 7). The Y setter below keeps X the same way.
	/// </summary>
	public int AbsolutePositionXInStitches
	{
		get => DataItem.AbsolutePositionInStitches.X;
		set
		{
			if (AbsolutePositionXInStitches != value)
			{
				AbsolutePositionInStitches = new Position<int>(value, AbsolutePositionYInStitches);
			}
		}
	}

	public int AbsolutePositionYInStitches
	{
		get => DataItem.AbsolutePositionInStitches.Y;
		set
		{
			if (AbsolutePositionYInStitches != value)
			{
				AbsolutePositionInStitches = new Position<int>(AbsolutePositionXInStitches, value);
			}
		}
	}

	/// <summary>
	/// The data position is converted to a WPF Point with ToPoint and back with ToPosition, and the
	/// comparison is done on the converted Point.
	/// </summary>
	public Point AbsolutePositionInCm
	{
		get => DataItem.AbsolutePositionInCm.ToPoint();
		set
		{
			if (AbsolutePositionInCm != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_POSITION, () => DataItem.AbsolutePositionInCm = value.ToPosition());
			}
		}
	}

	/// <summary>
	/// A separate data member with its own transaction id, independent of AbsolutePositionInCm.
	/// </summary>
	public Point AbsolutePositionInternalInCm
	{
		get => DataItem.AbsolutePositionInternalInCm.ToPoint();
		set
		{
			if (AbsolutePositionInternalInCm != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_INTERNAL_POSITION, () => DataItem.AbsolutePositionInternalInCm = value.ToPosition());
			}
		}
	}

	public double AbsolutePositionXInCm
	{
		get => DataItem.AbsolutePositionInCm.X;
		set
		{
			// The comparison is exact, with no tolerance. The new position keeps the stored Y and
			// is written under the same transaction id as the Point setter; the Y setter below
			// keeps X instead.
			if (!AbsolutePositionXInCm.Equals(value))
			{
				var newValue = new Position<double>(value, DataItem.AbsolutePositionInCm.Y);
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_POSITION, () => DataItem.AbsolutePositionInCm = newValue);
			}
		}
	}

	public double AbsolutePositionYInCm
	{
		get => DataItem.AbsolutePositionInCm.Y;
		set
		{
			if (!AbsolutePositionYInCm.Equals(value))
			{
				var newValue = new Position<double>(DataItem.AbsolutePositionInCm.X, value);
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_POSITION, () => DataItem.AbsolutePositionInCm = newValue);
			}
		}
	}

	public new TDataTableItem DataItem
	{
		// Hides the base DataItem with a typed view of the inherited dataItem field, which the
		// getter casts on each read.
		get => (TDataTableItem)dataItem;
		set => dataItem = value;
	}

	public Key16 GradingPointKey
	{
		get => DataItem.GradingPointKey;
		set
		{
			// Only the Key members are compared, so a value with the same Key is not written.
			if (GradingPointKey.Key != value.Key)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_GRADING_POINT_ID, () => DataItem.GradingPointKey = value);
			}
		}
	}

	public bool IsAbsolutePositionXFixedAllSizes
	{
		get => DataItem.IsAbsolutePositionXFixedAllSizes;
		set
		{
			if (IsAbsolutePositionXFixedAllSizes != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_FIX_POSITION_X_FOR_ALL_SIZES, () => DataItem.IsAbsolutePositionXFixedAllSizes = value);
			}
		}
	}

	public bool IsAbsolutePositionXMovedInternal
	{
		get => DataItem.IsAbsolutePositionXMovedInternal;
		set
		{
			if (IsAbsolutePositionXMovedInternal != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_POSITION_X_MOVED_INTERNAL, () => DataItem.IsAbsolutePositionXMovedInternal = value);
			}
		}
	}

	public bool IsAbsolutePositionYFixedAllSizes
	{
		get => DataItem.IsAbsolutePositionYFixedAllSizes;
		set
		{
			if (IsAbsolutePositionYFixedAllSizes != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_FIX_POSITION_Y_FOR_ALL_SIZES, () => DataItem.IsAbsolutePositionYFixedAllSizes = value);
			}
		}
	}

	public bool IsAbsolutePositionYMovedInternal
	{
		get => DataItem.IsAbsolutePositionYMovedInternal;
		set
		{
			if (IsAbsolutePositionYMovedInternal != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_POSITION_Y_MOVED_INTERNAL, () => DataItem.IsAbsolutePositionYMovedInternal = value);
			}
		}
	}

	/// <summary>
	/// Explicit interface implementation that returns the typed DataItem as the base interface.
	/// </summary>
	ITableItemRefPositionInfoBase ITableItemRefPositionInfoBaseViewModel.DataItem => DataItem;
	/// <summary>
	/// True exactly when the subclass reports that the item is not a shape line.
	/// </summary>
	public bool IsShapeMark => !IsShapeLine;
	public abstract bool IsShapeLine { get; }

	public Point LastAbsolutePositionInCm
	{
		get => (DataItem.LastAbsolutePositionInCm).ToPoint();
		set
		{
			if (LastAbsolutePositionInCm != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_LAST_POSITION, () => DataItem.LastAbsolutePositionInCm = value.ToPosition());
			}
		}
	}

	public Point TargetPositionInCm
	{
		get => DataItem.TargetPositionInCm.ToPoint();
		set
		{
			if (TargetPositionInCm != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_TARGET_POSITION, () => DataItem.TargetPositionInCm = value.ToPosition());
			}
		}
	}

	public ReadOnlyObservableCollection<IKnittingRangePlacementDataViewModel> KnittingRangePlacementCollection { get; }
	public abstract ISingleShapeDataViewModel SingleShapeDataViewModel { get; }
	public abstract ITableItemGradingPointViewModel TableItemGradingPointViewModel { get; }

	/// <summary>
	/// Filled by the constructor and the collection handler and cleared by Cleanup; outside code
	/// reads it through KnittingRangePlacementCollection.
	/// </summary>
	internal AsyncObservableCollection<IKnittingRangePlacementDataViewModel> KnittingRangePlacements { get; } = [];

	public IKnittingRangePlacementData CreateKnittingRangePlacementData() => DataItem.CreateKnittingRangePlacementData();

	public IKnittingRangePlacementDataViewModel AddKnittingRangePlacementData(IKnittingRangePlacementData knittingRangePlacementData)
	{
		DataItem.AddKnittingRangePlacementData(knittingRangePlacementData);
		// The returned view model is found by reference to its data in the collection, which the
		// Added event fills; if no entry matches, the result is null.
		return KnittingRangePlacementCollection.FirstOrDefault(itm => itm.KnittingRangePlacementData == knittingRangePlacementData);
	}

	/// <summary>
	/// No view models are created here; any are added by the collection handler.
	/// </summary>
	public void AddKnittingRangePlacementDataRange(IKnittingRangePlacementData[] knittingRangePlacementData)
	{
		DataItem.AddKnittingRangePlacementDataRange(knittingRangePlacementData);
	}

	public bool RemoveKnittingRangePlacementData(IKnittingRangePlacementData knittingRangePlacementData)
	{
		return DataItem.RemoveKnittingRangePlacementData(knittingRangePlacementData);
	}

	public void ClearAllKnittingRangePlacementData() => DataItem.ClearAllKnittingRangePlacementData();

	public override void Cleanup()
	{
		// Uses the current GradingPointKey and shape size Id, so it matches an entry registered
		// under those same values.
		RemoveGradingPointLookupDictionary();

		// Each placement view model is cleaned up before the list is emptied. The cast matches the
		// type this class creates in InitKnittingRangePlacements and in the Added case.
		KnittingRangePlacements.ForEach(itm => ((KnittingRangePlacementDataViewModel)itm).Cleanup());
		KnittingRangePlacements.Clear();
		DataItem.KnittingRangePlacementCollectionChanged -= OnKnittingRangePlacementCollectionChanged;
	}

	/// <summary>
	/// Registers this item in the table grading point view model under its grading point key and
	/// shape size Id. Nothing happens when that view model is not a TableGradingPointViewModel.
	/// </summary>
	protected void UpdateGradingPointLookupDictionary()
	{
		if (SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel is TableGradingPointViewModel tableGradingPointViewModel)
		{
			var shapeSizeDataViewModel = SingleShapeDataViewModel.ShapeSizeDataViewModel;
			tableGradingPointViewModel.AddOrUpdateLookupEntry(GradingPointKey, shapeSizeDataViewModel.Id, this);
		}
	}

	private void InitKnittingRangePlacements()
	{
		foreach (var knittingRangePlacementData in DataItem.KnittingRangePlacementCollection)
		{
			KnittingRangePlacements.Add(new KnittingRangePlacementDataViewModel(this, knittingRangePlacementData));
		}
	}

	/// <summary>
	/// Added wraps the new placement in a view model. Removed finds the view model by reference to
	/// its data, removes it from the list and then cleans it up. Other change types and placements
	/// with no view model are ignored.
	/// </summary>
	private void OnKnittingRangePlacementCollectionChanged(object sender, EventArgs<KnittingRangePlacementCollectionChangeType, IKnittingRangePlacementData> e)
	{
		switch (e.FirstArgument)
		{
			case KnittingRangePlacementCollectionChangeType.Added:
				KnittingRangePlacements.Add(new KnittingRangePlacementDataViewModel(this, e.SecondArgument));
				break;
			case KnittingRangePlacementCollectionChangeType.Removed:
				var itemViewModel = KnittingRangePlacements.FirstOrDefault(itm => itm.KnittingRangePlacementData == e.SecondArgument);
				if (itemViewModel is not null)
				{
					KnittingRangePlacements.Remove(itemViewModel);
					((KnittingRangePlacementDataViewModel)itemViewModel).Cleanup();
				}
				break;
		}
	}

	/// <summary>
	/// Mirrors UpdateGradingPointLookupDictionary and removes the entry for the same key, size Id
	/// and item.
	/// </summary>
	private void RemoveGradingPointLookupDictionary()
	{
		if (SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel is TableGradingPointViewModel tableGradingPointViewModel)
		{
			var shapeSizeDataViewModel = SingleShapeDataViewModel.ShapeSizeDataViewModel;
			tableGradingPointViewModel.RemoveLookupEntry(GradingPointKey, shapeSizeDataViewModel.Id, this);
		}
	}
}
