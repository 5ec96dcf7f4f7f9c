/*
 * Holds the track table's item view models, one per data row, and gathers their change events into
 * one table-level ItemChanged event. The constructor stores the owning order view model first,
 * then wraps every existing row through OnItemAdded, which skips rows already wrapped. Each item
 * calls FireItemChangeEvent, which re-raises the change together with the item.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using System;
using System.Linq;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcTrackRef
{
	public class TableYcTrackViewModel: TableRefBaseViewModel<ITableRefYcTrack, ITableItemRefYcTrack, ITableItemYcTrackViewModel>, ITableYcTrackViewModel
	{		
		#region Private

		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		#endregion

		#region Constructor / Destructor

		public TableYcTrackViewModel(OrderDataViewModel parentViewModel, ITableRefYcTrack table) : base(table)
		{
			// Assigned before the items are wrapped, because each new item gets this table as its
			// parent and PatternProjectDataViewModel reads through ParentViewModel.
			ParentViewModel = parentViewModel;
			foreach(var itm in DataTable)
			{
				OnItemAdded(itm);
			}
		}
		#endregion

		#region public Properties
		/// <summary>
		/// Gets the parent view model.
		/// </summary>
		/// <value>
		/// The parent view model.
		/// </value>
		public OrderDataViewModel ParentViewModel { get; }

		public override IPatternProjectDataViewModel PatternProjectDataViewModel
		{
			// Walks two levels up: from the order view model to its parent, then to that parent's
			// project data view model.
			get{ return ParentViewModel.ParentViewModel.PatternProjectDataViewModel;}
		}

		public IOrderDataViewModel OrderDataViewModel
		{
			get { return ParentViewModel; }
		}
		#endregion

		#region Events
		public event EventHandler<EventArgs<ITableItemYcTrackViewModel, TableItemRefYcTrackProperties>> ItemChanged
		{
			add { itemChangedUiWeakEvent.Add(value); }
			remove { itemChangedUiWeakEvent.Remove(value); }
		}
		#endregion

		#region Cleanup

		public override void Cleanup()
		{
			base.Cleanup();
			itemChangedUiWeakEvent.Clear();
		}
		#endregion

		#region internal Methods
		internal void FireItemChangeEvent(ITableItemYcTrackViewModel tableItemSintralPrintViewModel, EventArgs<TableItemRefYcTrackProperties> e)
		{
			// Pairs the item with the changed property, so one table subscription covers changes
			// on every row.
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemYcTrackViewModel, TableItemRefYcTrackProperties>(tableItemSintralPrintViewModel, e.Argument));
		}
		#endregion

		#region Protected Methods
		protected sealed override ITableItemYcTrackViewModel OnItemAdded(ITableItemRefYcTrack item)
		{
			// A data item that is already wrapped is not added again; the method then returns null
			// instead of a view model.
			if(MyItems.All(itm => !Equals(itm.DataItem, item)))
			{
				var vm = new TableItemYcTrackViewModel(this, item);
				// The new item is added to InternalItems through Factory.AddSyncToUiThread rather
				// than directly.
				Factory.AddSyncToUiThread(InternalItems, vm);
				return vm;
			}
			return null;
		}
		protected override void SetBaseInformation()
		{
			
		}
		#endregion
	}
}
