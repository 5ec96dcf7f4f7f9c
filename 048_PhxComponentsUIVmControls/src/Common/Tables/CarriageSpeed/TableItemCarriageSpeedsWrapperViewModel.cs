/*
 * Wraps one carriage speed table item for the table editor, either as its main row or as a row for
 * one single pattern node. It decides when the item's type may change and when the row may be
 * dragged or dropped. List-level work is forwarded to the parent
 * TableCarriageSpeedControlViewModel, which must be set through a constructor or SetParent before
 * use. That work covers the internal items, the maximum sort index, adding and removing single
 * pattern rows, reordering and global status. InitItemViewModel subscribes to the item's
 * ItemChanged event and Cleanup unsubscribes; the handler turns item property changes into
 * notifications for the wrapper's dependent properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;

namespace Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed
{
	/// <summary>
	/// Class TableItemCarriageSpeedsWrapperViewModel wraps an <see cref="ITableItemRefCarriageSpeed"/> object which is used in the table editor.
	/// </summary>
	public class TableItemCarriageSpeedsWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefCarriageSpeed, ITableItemCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed, ITableItemNodeCarriageSpeedViewModel>
    {
		/// <summary>
		/// Main-row wrapper: the current node is the item's main node.
		/// </summary>
		public TableItemCarriageSpeedsWrapperViewModel([NotNull] TableCarriageSpeedControlViewModel parentViewModel, [NotNull] ITableItemCarriageSpeedViewModel itemViewModel) : base(itemViewModel, WrapperType.MainItem, true)
		{
			ParentViewModel = parentViewModel;
			CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
		}

		/// <summary>
		/// Single pattern wrapper: the current node is the given node rather than the main node.
		/// </summary>
		public TableItemCarriageSpeedsWrapperViewModel([NotNull] TableCarriageSpeedControlViewModel parentViewModel, [NotNull] ITableItemCarriageSpeedViewModel itemViewModel, [NotNull] ITableItemNodeCarriageSpeedViewModel singlePatternNode) : base(itemViewModel, WrapperType.SinglePatternItem, true)
		{
			ParentViewModel = parentViewModel;
			CurrentNodeViewModel = singlePatternNode;
		}

		/// <summary>
		/// only for serialization purpose
		/// </summary>
	    // ReSharper disable once UnusedMember.Global
	    public TableItemCarriageSpeedsWrapperViewModel()
		{
		}

		#region Properties

	    /// <summary>
	    /// An Index item may become a direct value only while it is not used in a Sintral function.
	    /// </summary>
	    public override bool CanChangeToDirectValue
	    {
		    get
		    {
				return ItemViewModel.ItemType == TableItemCarriageSpeedType.Index && !ItemViewModel.IsUsedInSintralFunction;
		    }
	    }

	    /// <summary>
	    /// Any DirectValue item may switch back to Index.
	    /// </summary>
	    public override bool CanChangeToIndexValue
	    {
		    get
		    {
				return ItemViewModel.ItemType == TableItemCarriageSpeedType.DirectValue;
			}
		}

	    /// <summary>
	    /// Only main rows of type Index or DirectValue can be dragged. Under ShowAll and
	    /// ShowSintralFunctionsOnly, firmware items are also excluded. For example, a firmware
	    /// Index row can be dragged under ShowUsedInProjectOnly but not under ShowAll.
	    /// </summary>
	    public override bool CanDrag
		{
			get
			{
				if (!IsMainItem)
					return false;
				if(ParentViewModel.ActiveTableFilter == TableFilter.ShowAll || ParentViewModel.ActiveTableFilter == TableFilter.ShowSintralFunctionsOnly)
					if (ItemViewModel.IsFirmware)
						return false;
				return ItemViewModel.ItemType == TableItemCarriageSpeedType.Index || ItemViewModel.ItemType == TableItemCarriageSpeedType.DirectValue;
			}
		}

		/// <summary>
		/// Only main rows of type Index or DirectValue accept drops.
		/// </summary>
		public override bool CanDrop
		{
			get
			{
				if (!IsMainItem)
					return false;
				return ItemViewModel.ItemType == TableItemCarriageSpeedType.Index || ItemViewModel.ItemType == TableItemCarriageSpeedType.DirectValue;
			}
		}

		public bool CanEditIndex
		{
			// True exactly when the item is used in a Sintral function.
			get { return ItemViewModel.IsUsedInSintralFunction || false /* other version: ItemViewModel.ItemType == TableItemCarriageSpeedType.VariableDirectValue || ItemViewModel.ItemType == TableItemCarriageSpeedType.VariableIndex */; }
		}

		public string IndexToolTip
		{
			get
			{
			    // Only DirectValue items show a tooltip; every other type gets an empty string.
			    if (ItemViewModel.ItemType == TableItemCarriageSpeedType.DirectValue)
			        return Translation["Table_DirectValue"].ToString();
				return string.Empty;
			}
		}

		public override bool IsInGlobalStatus
		{
			get
			{
				return base.IsInGlobalStatus;
			}
			set
			{
				// Equal values are ignored so the parent only hears of real changes. The base
				// value is set first, so the parent already sees the new status.
				if (IsInGlobalStatus == value)
					return;
				base.IsInGlobalStatus = value;
				ParentViewModel.SetItemToGlobalStatus(this);
			}
		}
		public TableCarriageSpeedControlViewModel ParentViewModel { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Dragged objects of another wrapper type are accepted. Carriage speed rows are accepted
		/// only when both sides share the same IsFirmware value, so a firmware row cannot be
		/// dropped onto a non-firmware row.
		/// </summary>
		public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
	    {
		    var dragDropItem = dataGridDragDropItem as TableItemCarriageSpeedsWrapperViewModel;
			if(dragDropItem is null)
				return true;
		    return ItemViewModel.IsFirmware == dragDropItem.ItemViewModel.IsFirmware;
	    }

	    /// <summary>
	    /// Only an Index item changes, and only to DirectValue; other types stay as they are.
	    /// </summary>
	    public override void ChangeToDirectValue()
		{
			if (ItemViewModel.ItemType == TableItemCarriageSpeedType.Index)
				ItemViewModel.ItemType = TableItemCarriageSpeedType.DirectValue;
		}
		/// <summary>
		/// Only a DirectValue item changes, and only to Index.
		/// </summary>
		public override void ChangeToIndexValue()
		{
			if (ItemViewModel.ItemType == TableItemCarriageSpeedType.DirectValue)
				ItemViewModel.ItemType = TableItemCarriageSpeedType.Index;
		}

		/// <summary>
		/// Wires a wrapper made by the parameterless constructor to its parent and treats it as a
		/// main row by pointing the current node at the main node.
		/// </summary>
		public void SetParent(TableCarriageSpeedControlViewModel tableCarriageSpeedControlViewModel)
		{
			ParentViewModel = tableCarriageSpeedControlViewModel;
			CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
		}
		internal override void InitItemViewModel()
		{
			base.InitItemViewModel();
			// Paired with the unsubscribe in Cleanup. Until Cleanup runs, the item's event keeps
			// this wrapper reachable.
			ItemViewModel.ItemChanged += OnItemChanged;
		}
		public override void Cleanup()
		{
			base.Cleanup();
			ItemViewModel.ItemChanged -= OnItemChanged;
		}

	    #endregion
		#region protected Methods
		/// <summary>
		/// These overrides let the base class act on the parent's row list and sort order.
		/// </summary>
		protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefCarriageSpeed, ITableItemCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed, ITableItemNodeCarriageSpeedViewModel>> GetInternalItems()
		{
			return ParentViewModel.InternalItems;
		}

		protected override int GetMaxSortIndex()
		{
			return ParentViewModel.GetMaxSortIndex();
		}
		protected override void OnAddSinglePatternItems(IList<ITableItemNodeCarriageSpeedViewModel> newItems)
		{
			ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
		}

		protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefCarriageSpeed, ITableItemCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed, ITableItemNodeCarriageSpeedViewModel>> OnRemoveSinglePatternItems(
			IList<ITableItemNodeCarriageSpeedViewModel> oldItems)
		{
			return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
		}

		protected override void ReorderItems(int newSortIndex)
		{
			ParentViewModel.ReorderItems(this, newSortIndex);
		}
		#endregion
		#region private Methods
		/// <summary>
		/// Maps each changed item property to the wrapper properties derived from it. A sort index
		/// change refreshes all three sort index views. A type change refreshes CanEditIndex and
		/// IndexToolTip. A change in Sintral use refreshes CanEditIndex and
		/// IsNotUsedInSintralFunction. Properties without a case raise nothing.
		/// </summary>
		private void OnItemChanged(object sender, EventArgs<TableItemRefCarriageSpeedProperties> e)
		{
			switch (e.Argument)
			{
				case TableItemRefCarriageSpeedProperties.ItemColor:
					OnPropertyChanged(() => ItemColor);
					break;
				case TableItemRefCarriageSpeedProperties.SortIndex:
					OnPropertyChanged(()=>SortIndex);
					OnPropertyChanged(()=> SortIndexForWorkWithGroup);
					OnPropertyChanged(()=> SortIndexForWorkWithOrder);
					break;
				// case TableItemRefCarriageSpeedProperties.ItemName: (other version)
				// 	break;
				case TableItemRefCarriageSpeedProperties.ItemType:
					OnPropertyChanged(() => CanEditIndex);
					OnPropertyChanged(() => IndexToolTip);
					break;
				case TableItemRefCarriageSpeedProperties.IsUsedInSintralFunction:
					OnPropertyChanged(() => CanEditIndex);
					OnPropertyChanged(() => IsNotUsedInSintralFunction);
					break;
			}
		}
		#endregion


	}
}
