/*
 * Holds the YCI table of a pattern project for the UI. It wraps each data row in a
 * TableItemYciViewModel, skipping rows that are already wrapped. Rows report their changes back
 * through FireItemChangeEvent, which re-raises them with the row attached. Used and referenced
 * flags are set up once, after every row has been wrapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Animation;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef
{
    public class TableYciViewModel :
        TableRefParameterBaseViewModel<ITableRefYci, ITableItemRefYci, ITableItemYciViewModel,
            ITableItemRefNodeYci, ITableItemNodeYciViewModel>, ITableYciViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableYciViewModel(PatternProjectDataViewModel parentViewModel, ITableRefYci table)
            : base(parentViewModel, table)
        {
            this.ParentViewModel = parentViewModel;

            foreach (ITableItemRefYci item in this.DataTable)
            {
                this.OnItemAdded(item);
            }

            // These run after the loop, so every data row already has its view model.
            this.InitUsedFlags();
            this.InitReferencedFlags();
        }

        public override ITableItemRefYci CreateItem()
        {
            return base.CreateItem();
        }

        public event EventHandler<EventArgs<ITableItemYciViewModel, TableItemRefYciProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            base.Cleanup();

            this.itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// The re-raised arguments carry the row view model, so table subscribers learn which row
        /// changed and which property.
        /// </summary>
        internal void FireItemChangeEvent(TableItemYciViewModel tableItemYciViewModel,
            EventArgs<TableItemRefYciProperties> e)
        {
            this.itemChangedUiWeakEvent.FireEvent(this,
                new EventArgs<ITableItemYciViewModel, TableItemRefYciProperties>(
                    tableItemYciViewModel, e.Argument));
        }

        protected sealed override ITableItemYciViewModel OnItemAdded(ITableItemRefYci item)
        {
            if (this.MyItems.All(itm => itm.DataItem != item))
            {
                // A SortIndex of 0 counts as unset and places the row at the end. With 4 rows
                // already wrapped, the new row gets 5.
                if (item.SortIndex == 0)
                {
                    item.SortIndex = (ushort) (this.InternalItems.Count + 1);
                }

                var itemViewModel = new TableItemYciViewModel(this, item);
                this.InternalItems.AddSyncToUiThread(itemViewModel);

                return itemViewModel;
            }

            return null;
        }

        protected override void SetBaseInformation()
        {
            this.DisplayName = this.Translation["YcYciTableTitle"].ToString();
            this.BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupYarnCarrier;
            this.IconResource = "YarnCarrierCorrectionYCI16";
            // The white icon name is the normal name with "_White" appended.
            this.IconWhiteResource = this.IconResource + "_White";
        }
    }
}
