/*
 * Wraps a stitch-length table for the UI. The constructor wraps each existing data item through
 * OnItemAdded, then initialises the used and referenced flags. It also sets up a validator that
 * applies only the direct-index range rule from 1 to 100. Item view models report their changes
 * through FireItemChangeEvent, which re-raises them on the table's ItemChanged event with the item
 * attached, so one subscription covers the whole table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using static Phx.Components.ViewModelFactory.Factory;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef
{
	/// <summary>
	/// Table
	/// </summary>
	public class TableStitchLengthSecondViewModel
		: TableRefParameterBaseViewModel<ITableRefStitchLengthSecond,
			   ITableItemRefStitchLengthSecond, ITableItemStitchLengthSecondViewModel,
			   ITableItemRefNodeStitchLengthSecond, ITableItemNodeStitchLengthSecondViewModel>, 
		   ITableStitchLengthSecondViewModel
	{
		#region global fields

		/// <summary>
		/// Holds the table-level ItemChanged subscribers; Cleanup clears it.
		/// </summary>
		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		#endregion

		#region ctor +dtor

		public TableStitchLengthSecondViewModel(PatternProjectDataViewModel parentViewModel,
			ITableRefStitchLengthSecond table)
			: base(parentViewModel, table)
		{
			ParentViewModel = parentViewModel;

			foreach (ITableItemRefStitchLengthSecond item in DataTable)
			{
				OnItemAdded(item);
			}

			InitUsedFlags();
			InitReferencedFlags();

			// Unlike the per-item IndexValidation, this validator has no empty, banned-character
			// or duplicate checks.
			IndexDirectValidation = new Validator();

			IndexDirectRule directValueRule = new IndexDirectRule();
			directValueRule.Minimum = 1;
			directValueRule.Maximum = 100;

			IndexDirectValidation.AddRule(directValueRule);
		}

		#endregion

		/// <summary>
		/// Index validation Direct only
		/// </summary>
		public Validator IndexDirectValidation { get; }

		public override ITableItemRefStitchLengthSecond CreateItem()
		{
			return base.CreateItem();
		}

		#region events

		public event EventHandler<EventArgs<ITableItemStitchLengthSecondViewModel, TableItemRefStitchLengthSecondProperties>
		> ItemChanged
		{
			add { itemChangedUiWeakEvent.Add(value); }
			remove { itemChangedUiWeakEvent.Remove(value); }
		}

		#endregion

		#region public methods

		public override void Cleanup()
		{
			itemChangedUiWeakEvent.Clear();

			base.Cleanup();
		}
		#endregion

		 /// <summary>
		 /// Called by each item view model after it has notified its own subscribers. It pairs the
		 /// item with the changed property in a new argument object.
		 /// </summary>
		 internal void FireItemChangeEvent(
		TableItemStitchLengthSecondViewModel tableItemStitchLengthSecondViewModel,
		EventArgs<TableItemRefStitchLengthSecondProperties> e)
	{
		itemChangedUiWeakEvent.FireEvent(this,
			new EventArgs<ITableItemStitchLengthSecondViewModel, TableItemRefStitchLengthSecondProperties>(
				tableItemStitchLengthSecondViewModel, e.Argument));
	}

		protected sealed override ITableItemStitchLengthSecondViewModel OnItemAdded(ITableItemRefStitchLengthSecond item)
		{
			// Skips data items that are already wrapped and returns null for them.
			if (MyItems.All(itm => itm.DataItem != item))
			{
				// A SortIndex of 0 is treated as unset and replaced by the next number among items
				// with the same IsFirmware value. For example, three non-firmware items already
				// present give a new non-firmware item the number 4.
				if (item.SortIndex == 0)
				{
					item.SortIndex = (UInt16)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
				}

				TableItemStitchLengthSecondViewModel vmDataItem =
					new TableItemStitchLengthSecondViewModel(this, item);

				// Goes through AddSyncToUiThread even during construction.
				AddSyncToUiThread(InternalItems, vmDataItem);

				return vmDataItem;
			}

			return null;
		}

		#region protected

		protected override void SetBaseInformation()
		{
			// The title comes from the translation table, and the white icon name is derived from
			// the normal one as "StitchLengthSecond16_White".
			DisplayName = Translation["NpsTableTitle"].ToString();
			IconResource = "StitchLengthSecond16";
			IconWhiteResource = IconResource + "_White";
			BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupStitchLength;
		}

		#endregion
	}
}
