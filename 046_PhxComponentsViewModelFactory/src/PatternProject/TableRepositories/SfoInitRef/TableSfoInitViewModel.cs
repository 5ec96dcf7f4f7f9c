/*
 * Holds the SFO init parameter table of a pattern project and wraps each data item in an item view
 * model. It runs the same construction sequence as the other tables: it wraps the existing items,
 * then sets up the used and referenced flags. Item view models report changes through
 * FireItemChangeEvent, which re-raises them with the item on the weak ItemChanged event. Unlike
 * the function-call table, this one also gives items without a sort position a new position as
 * they are added.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;

using System;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef
{
    public class TableSfoInitViewModel :
        TableRefParameterBaseViewModel<ITableRefSfoInit, ITableItemRefSfoInit, ITableItemSfoInitViewModel, ITableItemRefNodeSfoInit, ITableItemNodeSfoInitViewModel>,
        ITableSfoInitViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// The parameter base gets the project view model as well as the table, and the local
        /// ParentViewModel keeps it too.
        /// </summary>
        public TableSfoInitViewModel(PatternProjectDataViewModel parentViewModel, ITableRefSfoInit table)
            : base(parentViewModel, table)
        {
            ParentViewModel = parentViewModel;

            foreach (var item in DataTable)
            {
                this.OnItemAdded(item);
            }

            InitUsedFlags();
            InitReferencedFlags();
        }

        public override ITableItemRefSfoInit CreateItem()
        {
            return base.CreateItem();
        }

        public event EventHandler<EventArgs<ITableItemSfoInitViewModel, TableItemRefSfoInitProperties>> ItemChanged
        {
            add
            {
                this.itemChangedUiWeakEvent.Add(value);
            }
            remove
            {
                this.itemChangedUiWeakEvent.Remove(value);
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            this.itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Pairs the changed item with the property argument so that table-level subscribers know
        /// which row changed.
        /// </summary>
        internal void FireItemChangeEvent(TableItemSfoInitViewModel tableItemSfoViewModel, EventArgs<TableItemRefSfoInitProperties> e)
        {
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemSfoInitViewModel, TableItemRefSfoInitProperties>(tableItemSfoViewModel, e.Argument));
        }

        /// <summary>
        /// Items already wrapped are skipped and null is returned. A SortIndex of 0 counts as unset
        /// and is replaced by the current item count plus one, so with four items already wrapped
        /// the new one gets 5. This write goes straight to the data item, outside any transaction.
        /// </summary>
        protected sealed override ITableItemSfoInitViewModel OnItemAdded(ITableItemRefSfoInit item)
        {
            if (this.MyItems.All(itm => itm.DataItem != item))
            {
                if (item.SortIndex == 0)
                {
                    item.SortIndex = (ushort)(this.InternalItems.Count + 1);
                }
                var newItem = new TableItemSfoInitViewModel(this, item);
                this.InternalItems.AddSyncToUiThread(newItem);
                return newItem;
            }
            return null;
        }

        /// <summary>
        /// The white icon name is built by appending "_White" to the normal icon name.
        /// </summary>
        protected override void SetBaseInformation()
        {
            this.DisplayName = this.Translation["FournisseurSfoiTableTitle"].ToString();
            this.BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupYarnCarrier;
            this.IconResource = "Dummy16";
            this.IconWhiteResource = this.IconResource + "_White";
        }
    }
}
