/*
 * Represents one node of a yarn-carrier table item and keeps a list of yarn-carrier value view
 * models that mirrors the node's values. The constructor subscribes to the node's change events,
 * wraps each existing value, then exposes the list through a read-only wrapper. Added, removed and
 * exchanged values arrive through OnCollectionChanged, which keeps the list in step with the node.
 * The sort key YcliIndexSortable depends on the parent item's index, so the parent has to call
 * UpdateIndex when that index changes.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Extensions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef
{
	public class TableItemNodeYcliViewModel : TableItemNodeBaseViewModel<TableYcliViewModel, ITableItemRefNodeYcli>, ITableItemNodeYcliViewModel
	{
		#region Private Fields

		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		#endregion

		#region Constructor / Destructor

		/// <summary>
		/// The base class gets the table, the parent item's own parent, while ParentViewModel here
		/// holds the item; the two parents are different objects.
		/// </summary>
		public TableItemNodeYcliViewModel(TableItemYcliViewModel parentViewModel, ITableItemRefNodeYcli node) : base(parentViewModel.ParentViewModel, node)
		{
			ParentViewModel = parentViewModel;
			NodeItem.NodeChanged += OnNodeChanged;
			NodeItem.YarnCarrierCollectionChanged += OnCollectionChanged;
			InitYarnCarrierValues();
			// The read-only collection wraps YarnCarrierValues itself, so later adds and removes
			// in OnCollectionChanged show through it without rebuilding.
			YarnCarrierCollection = new ReadOnlyObservableCollection<ITableItemNodeYcliYarnCarrierValueViewModel>(YarnCarrierValues);
		}
		#endregion

		#region Public Properties
		public ITableItemYcliViewModel TableItemYcliViewModel { get { return ParentViewModel;} }
		public uint? YcliIndexSortable
		{
			get
			{
				if(false /* other version: ParentViewModel.ItemType == TableItemYcliType.YcNodi (no YcNodi items here) */) return uint.MaxValue;

				// With no parent index the node has no sort key, and null is returned.
				if(ParentViewModel.YcliIndex == null)
				{
					return null;
				}
				//Add pattern index if not main node
				return IsMainNode ? (uint?)(ParentViewModel.YcliIndex*1000) : (uint?)(ParentViewModel.YcliIndex*1000 + NodeItem.SinglePatternKey.Key);
			}
		}

		public TableItemYcliViewModel ParentViewModel { get; }
		public ITableItemNodeYcliYarnCarrierValueViewModel this[byte yarnCarrierNumber]
		{
			// Returns the first value with that yarn-carrier number, or null if the node has none.
			get { return YarnCarrierValues.FirstOrDefault(itm => itm.YarnCarrierNumber == yarnCarrierNumber); }
		}
		/// <summary>
		/// Passes the node's own value objects through, not the view models in
		/// YarnCarrierCollection.
		/// </summary>
		public System.Collections.Generic.IEnumerable<IYcliYarnCarrierValue> Values { get { return NodeItem.Values; } }
		public ReadOnlyObservableCollection<ITableItemNodeYcliYarnCarrierValueViewModel> YarnCarrierCollection { get; }
		#endregion

		#region private Properties

		private AsyncObservableCollection<ITableItemNodeYcliYarnCarrierValueViewModel> YarnCarrierValues { get; } = new AsyncObservableCollection<ITableItemNodeYcliYarnCarrierValueViewModel>();

		#endregion

		#region Events

		public event EventHandler<EventArgs<TableItemRefNodeYcliProperties>> NodeChanged
		{
			add { itemChangedUiWeakEvent.Add(value); }
			remove { itemChangedUiWeakEvent.Remove(value); }
		}
		#endregion

		#region Cleanup
		public override void Cleanup()
		{
			NodeItem.NodeChanged -= OnNodeChanged;
			NodeItem.YarnCarrierCollectionChanged -= OnCollectionChanged;
			// Each value view model is cleaned up before the list is cleared, so none stays
			// attached to its value.
			YarnCarrierValues.ForEach(itm => ((ICleanup)itm).Cleanup());
			YarnCarrierValues.Clear();
			itemChangedUiWeakEvent.Clear();
		}
		#endregion

		#region Private Methods

		private void InitYarnCarrierValues()
		{
			foreach(var itm in NodeItem.Values)
			{
				var vm = new TableItemNodeYcliYarnCarrierValueViewModel(this, itm);
				YarnCarrierValues.Add(vm);
			}
		}

		private void OnCollectionChanged(object sender, EventArgs<YarnCarrierCollectionChangeType, IYcliYarnCarrierValue> e)
		{
			switch(e.FirstArgument)
			{
				case YarnCarrierCollectionChangeType.Added:
					
					var newYarnCarrierValue = new TableItemNodeYcliYarnCarrierValueViewModel(this, e.SecondArgument);
					YarnCarrierValues.Add(newYarnCarrierValue);
					break;
				case YarnCarrierCollectionChangeType.Removed:

					// A removed value is matched by object identity; if none matches, nothing
					// changes.
					var removedYarnCarrierValue = YarnCarrierValues.FirstOrDefault(itm => itm.YcliYarnCarrierValue == e.SecondArgument);
					if(removedYarnCarrierValue != null)
					{
						YarnCarrierValues.Remove(removedYarnCarrierValue);
						((TableItemNodeYcliYarnCarrierValueViewModel)removedYarnCarrierValue).Cleanup();
					}
					break;
				case YarnCarrierCollectionChangeType.Exchanged:
					//First remove
					var removedUpdateValue = YarnCarrierValues.FirstOrDefault(itm => itm.YarnCarrierNumber == e.SecondArgument.YarnCarrierNumber);
					if(removedUpdateValue != null)
					{
						YarnCarrierValues.Remove(removedUpdateValue);
						((TableItemNodeYcliYarnCarrierValueViewModel)removedUpdateValue).Cleanup();
					}

					// A new view model is added even when no old one was found, so an exchange
					// with no earlier match behaves like an add.
					var updateYarnCarrierValue = new TableItemNodeYcliYarnCarrierValueViewModel(this, e.SecondArgument);
					YarnCarrierValues.Add(updateYarnCarrierValue);
					break;
			}
		}

		private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeYcliProperties> e)
		{
			// Description is the only property with a PropertyChanged notification here; every
			// change is still raised through NodeChanged below.
			if(e.Argument == TableItemRefNodeYcliProperties.Description)
			{
				OnPropertyChanged(() => Description);
			}
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeYcliProperties>(e.Argument));
		}
		#endregion

		internal void UpdateIndex()
		{
			// The node is not told when the parent item's index changes, so this explicit call
			// refreshes the derived sort key.
			OnPropertyChanged(() => YcliIndexSortable);
		}
	}
}
