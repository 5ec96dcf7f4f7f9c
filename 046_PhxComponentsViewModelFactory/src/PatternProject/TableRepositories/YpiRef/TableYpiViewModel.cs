/*
 * View model for the whole YPI table: it wraps each data item in an item view model, assigns
 * missing sort indexes, and sets the table's display name, color and icon. The constructor adds
 * every existing data item and only then initialises the used and referenced flags, so those see
 * the full list. Items report their changes through FireItemChangeEvent, which re-raises them on
 * one ItemChanged event that carries the changed item.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Infrastructure;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef
{
    public class TableYpiViewModel : TableRefParameterBaseViewModel<ITableRefYpi, ITableItemRefYpi, ITableItemYpiViewModel, ITableItemRefNodeYpi, ITableItemNodeYpiViewModel>, ITableYpiViewModel
    {

        private readonly Infrastructure.UiWeakEvent itemChangedUiWeakEvent = new Infrastructure.UiWeakEvent();

        public TableYpiViewModel(PatternProjectDataViewModel parentViewModel, ITableRefYpi table) : base(parentViewModel, table)
        {
            ParentViewModel = parentViewModel;
            // Each existing data item is wrapped in turn; the flag set-up below needs all items to
            // be present first.
            foreach (var item in DataTable)
            {
                OnItemAdded(item);
            }
            InitUsedFlags();
            InitReferencedFlags();

        }

        public event EventHandler<EventArgs<ITableItemYpiViewModel, TableItemRefYpiProperties>> ItemChanged
        {
            add
            {
                itemChangedUiWeakEvent.Add(value);
            }
            remove
            {
                itemChangedUiWeakEvent.Remove(value);
            }
        }

        public override void Cleanup()
        {

            // Base cleanup runs first, then the handlers of the aggregated event are cleared.
            base.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }



        /// <summary>
        /// Called by the item view models; the item is packed into the event arguments so listeners
        /// know which item changed.
        /// </summary>
        internal void FireItemChangeEvent(TableItemYpiViewModel tableItemYpiViewModel, EventArgs<TableItemRefYpiProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemYpiViewModel, TableItemRefYpiProperties>(tableItemYpiViewModel, e.Argument));
        }

        protected sealed override ITableItemYpiViewModel? OnItemAdded(ITableItemRefYpi item)
        {
            // A data item that already has a view model is skipped and null is returned.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                // A sort index of 0 counts as unset. The new index is the number of items with the
                // same IsFirmware flag plus one: with three non-firmware items present, a new
                // non-firmware item gets 4. The data item itself is changed here.
                if (item.SortIndex == 0)
                {
                    item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
                }
                var itemVm = new TableItemYpiViewModel(this, item);
                // Even during construction, items are added through Factory.AddSyncToUiThread
                // rather than directly.
                Factory.AddSyncToUiThread(InternalItems, itemVm);
                return itemVm;
            }
            return null;
        }

        protected override void SetBaseInformation()
        {
            DisplayName = Translation[nameof(Ids_PhxResx.Ypi_ControlDataFindReplaceDialog)].ToString();
            BackgroundColor = Infrastructure.ApplicationSettings.DefaultColors.ColorGroupYarnCarrier;
            IconResource = "YarnCarrierPlatingYPI16";
            // The white icon name is the base icon name with "_White" appended.
            IconWhiteResource = IconResource + "_White";
        }
    }
}
