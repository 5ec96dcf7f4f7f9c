/*
 * Holds the yarn-carrier staggering table's item view models and their table-level change event.
 * The constructor stores the parent, wraps every existing row through OnItemAdded, and only then
 * runs InitUsedFlags and InitReferencedFlags, so both see the full item list. OnItemAdded gives
 * rows without a sort index one before wrapping them. Items report changes through
 * FireItemChangeEvent, which re-raises them with the item attached. SetBaseInformation supplies
 * the table's title, colour and icons.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef
{
	public class TableYdiViewModel : TableRefParameterBaseViewModel<ITableRefYdi, ITableItemRefYdi, ITableItemYdiViewModel,
		ITableItemRefNodeYdi, ITableItemNodeYdiViewModel>, ITableYdiViewModel
	{
		#region Private fields

		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
		#endregion

		#region Constructor / Destructor

		public TableYdiViewModel(PatternProjectDataViewModel parentViewModel, ITableRefYdi table) : base(parentViewModel, table)
		{
			ParentViewModel = parentViewModel;
			foreach(var itm in DataTable)
			{
				OnItemAdded(itm);
			}
			// Both run after the loop, so each one works on every wrapped item.
			InitUsedFlags();
			InitReferencedFlags();
		}

		#endregion

		#region public Properties

		public ITableItemYdiViewModel YdItem
		{
			get
			{
				return InternalItems.FirstOrDefault(itm => false /* itm.ItemType == TableItemYdiType.YcYdi: other version */);
			}
		}

		#endregion

		#region public Methods

		public override ITableItemRefYdi CreateItem()
		{
			return base.CreateItem();
		}

		#endregion

		#region Events
		public event EventHandler<EventArgs<ITableItemYdiViewModel, TableItemRefYdiProperties>> ItemChanged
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

		internal void FireItemChangeEvent(TableItemYdiViewModel tableItemYdiViewModel, EventArgs<TableItemRefYdiProperties> e)
		{
			// Pairs the item with the changed property for table-level subscribers.
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemYdiViewModel, TableItemRefYdiProperties>(tableItemYdiViewModel, e.Argument));
		}

		#endregion

		#region Protected Methods

		protected sealed override ITableItemYdiViewModel OnItemAdded(ITableItemRefYdi item)
		{
			// A data item that is already wrapped is skipped, and null is returned.
			if(MyItems.All(itm => !Equals(itm.DataItem, item)))
			{
				// A sort index of 0 counts as unset: with 4 items present the new row gets 5. The
				// value is written to the data item before it is wrapped.
				if(item.SortIndex == 0)
				{
					item.SortIndex = (ushort)(InternalItems.Count + 1);
				}

				var vm = new TableItemYdiViewModel(this, item);
				Factory.AddSyncToUiThread(InternalItems, vm);
				return vm;
			}
			return null;
		}
		protected override void SetBaseInformation()
		{
			// The title comes from the translation table under this key.
			DisplayName = Translation["YdYdiTableTitle"].ToString();
			BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupYarnCarrier;
			IconResource = "YarnCarrierStaggeringYDI16";
			// The white icon name is the base name plus "_White", giving
			// "YarnCarrierStaggeringYDI16_White".
			IconWhiteResource = IconResource + "_White";
		}
		#endregion
	}
}
