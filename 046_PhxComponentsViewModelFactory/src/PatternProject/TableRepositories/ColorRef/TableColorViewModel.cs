/*
 * Wraps a color reference table in view models, creating one TableItemColorViewModel per data item
 * and skipping items that already have one. Main items and sub items are paired by a shared
 * MainIndex, and each add or removal of a sub item makes its main item refresh its sub-item state.
 * Removing an item also removes the color parameter with the same key, inside one transaction.
 * Item changes are relayed to subscribers through a weakly held event that Cleanup clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef
{
	public class TableColorViewModel : TableRefBaseViewModel<ITableRefColor, ITableItemRefColor, ITableItemColorViewModel>, ITableColorViewModel
	{
		/// <summary>
		/// Holds ItemChanged subscribers weakly and is emptied in Cleanup.
		/// </summary>
		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		public TableColorViewModel(ITableRefColor table)
			: base(table)
		{
			foreach (var item in DataTable)
			{
				OnItemAdded(item);
			}

		}
		public TableColorViewModel(PatternProjectDataViewModel parentViewModel, ITableRefColor table)
			: base(table)
		{
			ParentViewModel = parentViewModel;

			foreach (var item in DataTable)
			{
				OnItemAdded(item);
			}

			// Called only after the loop has built view models for every data item; the
			// single-argument constructor skips both flag setups.
			InitUsedFlags();
			InitReferencedFlags();
		}
		public PatternProjectDataViewModel ParentViewModel { get; }
		public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

		protected IEnumerable<TableItemColorViewModel> MyItems => InternalItems.OfType<TableItemColorViewModel>();
		public event EventHandler<EventArgs<ITableItemColorViewModel, TableItemRefColorProperties>> ItemChanged
		{
			add => itemChangedUiWeakEvent.Add(value);
			remove => itemChangedUiWeakEvent.Remove(value);
		}

		public ITableItemColorViewModel DeleteColorItemViewModel { get; private set; }

        #region public functions
        public override void Cleanup()
        {
            base.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }

        public override bool RemoveItem(ITableItemColorViewModel itemToRemove)
		{
			// If CanRemoveItem is false, no transaction starts and false is returned; otherwise
			// the matching color parameter goes first and the result is that of DataTable.Remove.
			return CanRemoveItem(itemToRemove) && TransactionManagerHelper.UseTransaction(TransactionId.ColorTableViewModel_RemoveDataItem, () =>
			{
				var colorParameter = PatternProjectDataViewModel?.TableColorParameterViewModel?.Items.FirstOrDefault(itm => itm.Key.Equals(itemToRemove.Key));
				if (colorParameter != null)
				{
                    PatternProjectDataViewModel.TableColorParameterViewModel?.RemoveItem(colorParameter);
				}
				return DataTable.Remove(itemToRemove.DataItem);
			});
		}

        #endregion
		internal void FireItemChangeEvent(ITableItemColorViewModel tableItemColorViewModel, EventArgs<TableItemRefColorProperties> e)
		{
			// Pairs the changed item view model with the property argument, so subscribers learn
			// which item changed.
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemColorViewModel, TableItemRefColorProperties>(tableItemColorViewModel, e.Argument));
		}

		internal TableItemColorViewModel GetMainItem(TableItemColorViewModel subItem)
		{
			// A sub item with MainIndex 3 maps to the first non-sub item with MainIndex 3, or null
			// if there is none.
			return MyItems.FirstOrDefault(itm => !itm.IsSubItem && itm.MainIndex == subItem.MainIndex);
		}

		protected sealed override ITableItemColorViewModel OnItemAdded(ITableItemRefColor item)
		{
			// An item that is already wrapped gets no second view model, and the method returns
			// null.
			if (MyItems.All(itm => itm.DataItem != item))
			{
				var itemColorViewModel = new TableItemColorViewModel(this, item);
				InternalItems.AddSyncToUiThread(itemColorViewModel);
				if (itemColorViewModel.IsSubItem)
				{
					GetMainItem(itemColorViewModel)?.UpdateHasSubItems();
				}

				if (false /* itemColorViewModel.ColorType == TableColorTypes.Delete: other version */)
				{
                    this.DeleteColorItemViewModel = itemColorViewModel;
				}
                return itemColorViewModel;
			}

			return null;
		}
		protected override void OnItemRemoved(ITableItemRefBase item)
		{
			var oldItem = MyItems.FirstOrDefault(itm => itm.DataItem == item);
			if (oldItem != null && oldItem.IsSubItem)
			{
				// Looked up before the base removal, then refreshed afterwards so it sees the sub
				// item gone.
				var mainItem = GetMainItem(oldItem);
				base.OnItemRemoved(item);

				mainItem?.UpdateHasSubItems();
			}
			else
			{
				base.OnItemRemoved(item);
			}
		}

		protected override void SetBaseInformation()
		{
			DisplayName = Translation["PatternColor_NeedleDataFindReplaceDialog"].ToString();

			// The white icon name is derived by suffix, here giving "YarnColor16_White".
			IconResource = "YarnColor16";
			IconWhiteResource = IconResource + "_White";
		}
	}
}
