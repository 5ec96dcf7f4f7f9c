/*
 * Wraps one yarn measure wheel table item view model as a table row, showing either the item's
 * main node or one single-pattern node. The parent table view model is the row owner: it gets
 * global-status changes, adds and removes single-pattern rows, and supplies the row list and the
 * maximum sort index. NodeChanged subscriptions follow CurrentNodeViewModel and are dropped in
 * Cleanup. The carrier row shown comes from the parent's carrier table, looked up by the node's
 * carrier key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnMeasureWheel
{
	public class TableItemYarnMeasureWheelWrapperViewModel : TableItemBaseWrapperViewModel<
		Phx.Components.Data.PatternData.Tables.ITableItemRefYarnMeasureWheel, ITableItemYarnMeasureWheelViewModel, Phx.Components.Data.PatternData.Tables.ITableItemRefNodeYarnMeasureWheel, ITableItemNodeYarnMeasureWheelViewModel>
	{
		/// <summary>
		/// Main-item row: the wrapper shows the item's own main node.
		/// </summary>
		public TableItemYarnMeasureWheelWrapperViewModel(TableYarnMeasureWheelControlViewModel parentViewModel,
			ITableItemYarnMeasureWheelViewModel itemViewModel)
			: base(itemViewModel, WrapperType.MainItem, true)
		{
			ParentViewModel = parentViewModel;
			CurrentNodeViewModel = itemViewModel.MainNodeViewModel;
		}

		/// <summary>
		/// Single-pattern row: the wrapper shows the given node instead of the main node, so one
		/// item can back several rows.
		/// </summary>
		public TableItemYarnMeasureWheelWrapperViewModel(TableYarnMeasureWheelControlViewModel parentViewModel,
			ITableItemYarnMeasureWheelViewModel itemViewModel, ITableItemNodeYarnMeasureWheelViewModel singlePatternNode)
			:base(itemViewModel, WrapperType.SinglePatternItem, true)
		{
			ParentViewModel = parentViewModel;
			CurrentNodeViewModel = singlePatternNode;
		}
		
		/// <summary>
		/// Leaves ParentViewModel and the node unset, so SetParent must run before any member that
		/// uses them; the IsInGlobalStatus setter, for one, dereferences ParentViewModel.
		/// </summary>
		public TableItemYarnMeasureWheelWrapperViewModel()
		{
		}

		#region Properties

		public Key16? YarnCarrierKey
		{
			get => CurrentNodeViewModel.YYarnCarrierKey;
			// Null is stored as Key16.Empty, so the node never holds a null key.
			set => CurrentNodeViewModel.YYarnCarrierKey = value ?? Key16.Empty;
		}


		public override bool IsInGlobalStatus
		{
			get => base.IsInGlobalStatus;
			set
			{
				// The parent is told only on a real change, so setting the same value twice calls
				// SetItemToGlobalStatus once.
				if (IsInGlobalStatus != value)
				{
					base.IsInGlobalStatus = value;
					ParentViewModel.SetItemToGlobalStatus(this);
				}
			}
		}

		public TableYarnMeasureWheelControlViewModel ParentViewModel { get; private set; }

		/// <summary>
		/// With no current node this gives an empty string, but with a node that lacks
		/// single-pattern data it gives null.
		/// </summary>
		public string? OrderName => CurrentNodeViewModel is not null ? CurrentNodeViewModel.SinglePatternDataViewModel?.OrderDataViewModel.Name : string.Empty;


		public byte YarnMeasureWheelNumber => ItemViewModel.YarnMeasureWheelNumber;

		#endregion Properties

		public void SetParent(TableYarnMeasureWheelControlViewModel tableYarnMeasureWheelControlViewModel)
		{
			ParentViewModel = tableYarnMeasureWheelControlViewModel;
			// Rebinding always selects the main node, replacing any single-pattern node set
			// earlier.
			CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
		}

		#region Methods

		/// <summary>
		/// Takes the first carrier row whose Key equals the current node's carrier key, or the main
		/// node's key when there is no current node; it is null when there is no parent, no carrier
		/// table or no match.
		/// </summary>
		public ITableItemYcViewModel? SelectedYcItemViewModel
		{
			get
			{
				ITableItemYcViewModel? result = null;
				if (this.CurrentNodeViewModel is not null)
				{
					result = ParentViewModel?.TableYcViewModel?.Items.FirstOrDefault(itm =>
						itm.Key.Equals(this.CurrentNodeViewModel.YYarnCarrierKey));
				}
				else
				{
					result = ParentViewModel?.TableYcViewModel?.Items.FirstOrDefault(itm =>
						itm.Key.Equals(this.ItemViewModel.MainNodeViewModel.YYarnCarrierKey));
				}

				return result;
			}
		}

		/// <summary>
		/// Makes bindings re-run the lookup above, for example after the carrier table's rows
		/// change.
		/// </summary>
		public void UpdateYcItem() => OnPropertyChanged(() => SelectedYcItemViewModel);

		#endregion

		internal override void InitItemViewModel()
		{
			base.InitItemViewModel();
			// Paired with the unsubscription in Cleanup so a discarded wrapper stops receiving
			// item events.
			ItemViewModel.ItemChanged += OnItemChanged;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			ItemViewModel.ItemChanged -= OnItemChanged;
			// The node handler is detached here because OnCurrentNodeViewModelChanged only runs
			// when the node is replaced.
			if (CurrentNodeViewModel is not null)
			{
				CurrentNodeViewModel.NodeChanged -= CurrentNodeViewModelOnNodeChanged;
			}
		}

		#region Base class methods and events

		protected override void OnAddSinglePatternItems(IList<ITableItemNodeYarnMeasureWheelViewModel> newItems)
		{
			// The parent owns the row collection, so new single-pattern nodes become rows there;
			// the list is copied before being handed over.
			ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
		}

		protected override IEnumerable<TableItemBaseWrapperViewModel<Phx.Components.Data.PatternData.Tables.ITableItemRefYarnMeasureWheel, ITableItemYarnMeasureWheelViewModel, Phx.Components.Data.PatternData.Tables.ITableItemRefNodeYarnMeasureWheel, ITableItemNodeYarnMeasureWheelViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeYarnMeasureWheelViewModel> oldItems)
		{	
			return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
		}

		protected override void ReorderItems(int newSortIndex)
		{
		}

		protected override IEnumerable<TableItemBaseWrapperViewModel<Phx.Components.Data.PatternData.Tables.ITableItemRefYarnMeasureWheel, ITableItemYarnMeasureWheelViewModel, Phx.Components.Data.PatternData.Tables.ITableItemRefNodeYarnMeasureWheel, ITableItemNodeYarnMeasureWheelViewModel>> GetInternalItems()
		{
			// Sorting in the base class works over the parent's full row list, not just this
			// item's rows.
			return ParentViewModel.InternalItems;
		}

		protected override int GetMaxSortIndex()
		{
			return ParentViewModel.GetMaxSortIndex();
		}

		private void OnItemChanged(object? sender, EventArgs<Phx.Components.Data.PatternData.Tables.TableItemRefYarnMeasureWheelProperties> e)
		{
			if (false) // other version: e.Argument == TableItemRefYarnMeasureWheelProperties.CarrierId (no such property here)
				OnPropertyChanged(() => SelectedYcItemViewModel);
		}
		internal override void OnCurrentNodeViewModelChanged(ITableItemNodeYarnMeasureWheelViewModel? oldValue, ITableItemNodeYarnMeasureWheelViewModel? newValue)
		{
			// Moves the NodeChanged subscription from the old node to the new one, so only the
			// current node's events reach this wrapper and no handler is attached twice.
			if (oldValue is not null)
			{
				oldValue.NodeChanged -= CurrentNodeViewModelOnNodeChanged;
			}
			if (newValue is not null)
			{
				newValue.NodeChanged += CurrentNodeViewModelOnNodeChanged;
			}
		}

		#endregion Base class methods and events

		private void CurrentNodeViewModelOnNodeChanged(object? sender,
			EventArgs<Phx.Components.Data.PatternData.Tables.TableItemRefNodeYarnMeasureWheelProperties> e)
		{
			switch (e.Argument)
			{
				// A position change can move the carrier, so the table is refreshed and
				// YarnCarrierKey is re-raised; a length change only needs the refresh.
				// other version: TableItemRefNodeYarnMeasureWheelProperties.YarnMeasureWheelPositionChanged,
				// YarnMeasureWheelLengthChanged (no such properties here)
				// case Phx.Components.Data.PatternData.Tables.TableItemRefNodeYarnMeasureWheelProperties.YarnMeasureWheelPositionChanged:
				// 	ParentViewModel.RefreshTable();
				// 	OnPropertyChanged(() => YarnCarrierKey);
				// 	break;
				// case Phx.Components.Data.PatternData.Tables.TableItemRefNodeYarnMeasureWheelProperties.YarnMeasureWheelLengthChanged:
				// 	ParentViewModel.RefreshTable();
				// 	break;
			}
		}
	}
}
