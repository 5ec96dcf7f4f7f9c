/*
 * Wraps the table's data items as row view models and defines two comparers that order those rows.
 * Each wrapper is tied to a parent TableSfoInitControlViewModel and passes list lookups, max sort
 * index, reordering and single-pattern item changes to that parent. The wrapper relays item change
 * events as property notifications, so bindings and sorts keyed on those properties refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Common.Life;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef;
using Phx.Components.UI.VmControls.Common.Tables.SfoInit;
using System;
using System.Linq.Expressions;

namespace Phx.Components.UI.VmControls.Common.Tables.SfoInit
{
	/// <summary>
	/// Sorts rows by FournisseurGroup ascending, then by SortIndexForWorkWithOrder. If either
	/// object is not a wrapper, the pair compares equal.
	/// </summary>
	internal class TableSfoInitWorkWithOrdersCustomSort : IComparer
	{
		private const int LeftItemToUpper = 1;
		private const int LeftItemToLower = -1;

		public int Compare(object x, object y)
		{
			if (x is TableItemSfoInitWrapperViewModel leftItem && y is TableItemSfoInitWrapperViewModel rightItem)
			{
				if (leftItem.FournisseurGroup > rightItem.FournisseurGroup)
				{
					return LeftItemToUpper;
				}
				else if (leftItem.FournisseurGroup == rightItem.FournisseurGroup)
				{
					if (leftItem.FournisseurGroup > rightItem.FournisseurGroup)
					{
						return LeftItemToUpper;
					}
					else if (leftItem.FournisseurGroup == rightItem.FournisseurGroup)
					{
						// Both indexes are scaled by SubSubPower and truncated to int, so indexes
						// whose scaled values truncate to the same integer compare equal. The sign
						// of the difference gives the order.
						var left = (int)(leftItem.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower);
						var right = (int)(rightItem.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower);
						return left - right;
					}
				}
				// Reached only when the left group is lower than the right.
				return LeftItemToLower;
			}

			return 0;
		}
	}

	/// <summary>
	/// Same ordering as the orders comparer, but the second key is SortIndexForWorkWithGroup.
	/// </summary>
	internal class TableSfoInitWorkWithGroupsCustomSort : IComparer
	{
		private const int LeftItemToUpper = 1;
		private const int LeftItemToLower = -1;

		public int Compare(object x, object y)
		{
			if (x is TableItemSfoInitWrapperViewModel leftItem && y is TableItemSfoInitWrapperViewModel rightItem)
			{
				if (leftItem.FournisseurGroup > rightItem.FournisseurGroup)
				{
					return LeftItemToUpper;
				}
				else if (leftItem.FournisseurGroup == rightItem.FournisseurGroup)
				{
					if (leftItem.FournisseurGroup > rightItem.FournisseurGroup)
					{
						return LeftItemToUpper;
					}
					else if (leftItem.FournisseurGroup == rightItem.FournisseurGroup)
					{
						var left = (int)(leftItem.SortIndexForWorkWithGroup * TableCustomSort.SubSubPower);
						var right = (int)(rightItem.SortIndexForWorkWithGroup * TableCustomSort.SubSubPower);
						return left - right;
					}
				}
				return LeftItemToLower;
			}

			return 0;
		}
	}

	public class TableItemSfoInitWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefSfoInit, ITableItemSfoInitViewModel, ITableItemRefNodeSfoInit, ITableItemNodeSfoInitViewModel>
	{
		/// <summary>
		/// Main-item wrapper: the current node is the item's main node.
		/// </summary>
		public TableItemSfoInitWrapperViewModel(TableSfoInitControlViewModel parentViewModel, ITableItemSfoInitViewModel itemViewModel) : 
			base(itemViewModel, WrapperType.MainItem, true)
		{
			ParentViewModel = parentViewModel;
			CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
		}

		/// <summary>
		/// Single-pattern wrapper: the current node is the given node, not the main one.
		/// </summary>
		public TableItemSfoInitWrapperViewModel(TableSfoInitControlViewModel parentViewModel, ITableItemSfoInitViewModel itemViewModel, ITableItemNodeSfoInitViewModel singlePatternNode) :
			base(itemViewModel, WrapperType.SinglePatternItem, true)
		{
			ParentViewModel = parentViewModel;
			CurrentNodeViewModel = singlePatternNode;
		}

		/// <summary>
		/// Leaves ParentViewModel null. SetParent must run before anything that goes through the
		/// parent.
		/// </summary>
		public TableItemSfoInitWrapperViewModel()
		{
		}

		/// <summary>
		/// Dragging is off for every wrapper, whatever IsMainItem holds.
		/// </summary>
		public override bool CanDrag
		{
			get
			{
				var temp = IsMainItem;
				return false;
			}
		}

		public override bool CanDrop => false;

		public TableSfoInitControlViewModel ParentViewModel { get; private set; }

		/// <summary>
		/// Only a real change is stored and reported, so the parent's SetItemToGlobalStatus runs
		/// once per change.
		/// </summary>
		public override bool IsInGlobalStatus { get => base.IsInGlobalStatus;
			set
			{
				if (IsInGlobalStatus != value)
				{
					base.IsInGlobalStatus = value;

					ParentViewModel.SetItemToGlobalStatus(this);
				}
			}
		}

		public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
		{
			return true;
		}

		/// <summary>
		/// Also resets the current node to the main node.
		/// </summary>
		public void SetParent(TableSfoInitControlViewModel tableSfoControlViewModel)
		{
			ParentViewModel = tableSfoControlViewModel;

			CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
		}

		internal override void InitItemViewModel()
		{
			base.InitItemViewModel();

			// The handler is removed again in Cleanup, so the item does not keep raising events to
			// a wrapper that has been cleaned up.
			ItemViewModel.ItemChanged += OnItemChanged;
		}

		public override void Cleanup()
		{
			base.Cleanup();

			ItemViewModel.ItemChanged -= OnItemChanged;
		}

		/// <summary>
		/// The first sort key for both comparers.
		/// </summary>
		public ushort FournisseurGroup => ItemViewModel.FournisseurGroup.Key;

		/// <summary>
		/// The parent owns the row list, and the base class works against that shared list.
		/// </summary>
		protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefSfoInit, ITableItemSfoInitViewModel, ITableItemRefNodeSfoInit, ITableItemNodeSfoInitViewModel>> GetInternalItems()
		{
			return ParentViewModel.InternalItems;
		}

		protected override int GetMaxSortIndex()
		{
			return ParentViewModel.GetMaxSortIndex();
		}

		protected override void OnAddSinglePatternItems(IList<ITableItemNodeSfoInitViewModel> newItems)
		{
			ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
		}

		protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefSfoInit, ITableItemSfoInitViewModel, ITableItemRefNodeSfoInit, ITableItemNodeSfoInitViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeSfoInitViewModel> oldItems)
		{
			return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
		}

		protected override void ReorderItems(int newSortIndex)
		{
			ParentViewModel.ReorderItems(this, newSortIndex);
		}

		/// <summary>
		/// Handles only these three properties and ignores any other value. A SortIndex change
		/// raises all three index notifications so that both custom sorts refresh.
		/// </summary>
		private void OnItemChanged(object sender, EventArgs<TableItemRefSfoInitProperties> e)
		{
			switch (e.Argument)
			{
				case TableItemRefSfoInitProperties.SortIndex:
					OnPropertyChanged(() => SortIndex);
					OnPropertyChanged(() => SortIndexForWorkWithGroup);
					OnPropertyChanged(() => SortIndexForWorkWithOrder);
					break;
				case TableItemRefSfoInitProperties.ItemColor:
					OnPropertyChanged(() => ItemColor);
					break;
				case TableItemRefSfoInitProperties.FournisseurGroup:
					OnPropertyChanged(() => FournisseurGroup);
					break;
			}
		}
	}
}
