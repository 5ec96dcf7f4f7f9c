/*
 * Builds the table view model for single-pattern groups. It creates one item view model per data
 * row, then one extra item that does not come from the data table. The table also collects item
 * changes from its items, which call FireItemChangeEvent, and raises them as its own ItemChanged
 * carrying the changed item.
 */
using System;
using System.Linq;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef
{
    public sealed class TableSinglePatternGroupViewModel : TableRefBaseViewModel<ITableRefSinglePatternGroup, ITableItemRefSinglePatternGroup, ITableItemSinglePatternGroupViewModel>,
                                                           ITableSinglePatternGroupViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableSinglePatternGroupViewModel([NotNull] PatternProjectDataViewModel parentViewModel, [NotNull] ITableRefSinglePatternGroup table)
            : base(table)
        {
            this.ParentViewModel = parentViewModel;

            // Adds a view model for each existing row. OnItemAdded skips rows that already have
            // one.
            foreach (ITableItemRefSinglePatternGroup dataItem in this.DataTable)
            {
                this.OnItemAdded(dataItem);
            }

            // This extra "no grouping" item is created and filled with an empty key, a translated
            // default name and a fixed sort index before it is added.
            var indifferentItem = this.CreateItem();
            indifferentItem.Key = Key16.Empty;
            indifferentItem.Name = this.Translation["SinglePatternGroupManagement_NoGrouping_DefaultName"].ToString();
            indifferentItem.SortIndex = 9999;
            this.OnItemAdded(indifferentItem);
        }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel => this.ParentViewModel;

        [NotNull]
        public PatternProjectDataViewModel ParentViewModel { get; }

        public event EventHandler<EventArgs<ITableItemSinglePatternGroupViewModel, TableItemRefSinglePatternGroupProperties>> ItemChanged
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
        /// Repackages an item's change so that table listeners also learn which item changed.
        /// </summary>
        internal void FireItemChangeEvent(ITableItemSinglePatternGroupViewModel tableItemSinglePatternGroupViewModel, EventArgs<TableItemRefSinglePatternGroupProperties> e)
        {
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemSinglePatternGroupViewModel, TableItemRefSinglePatternGroupProperties>(tableItemSinglePatternGroupViewModel, e.Argument));
        }

        /// <summary>
        /// A row is wrapped only when no current item references the same data item, so duplicates
        /// are ignored. For a duplicate the method returns null rather than the existing view
        /// model.
        /// </summary>
        protected sealed override ITableItemSinglePatternGroupViewModel OnItemAdded(ITableItemRefSinglePatternGroup item)
        {
            if (this.MyItems.All(itm => (itm.DataItem != item)))
            {
                var tableItemSinglePatternGroupViewModel = new TableItemSinglePatternGroupViewModel(this, item);
                this.InternalItems.AddSyncToUiThread(tableItemSinglePatternGroupViewModel);

                return tableItemSinglePatternGroupViewModel;
            }
            return null;
        }

        protected override void SetBaseInformation()
        {
        }
    }
}
