/*
 * Presents a yarn measure data table as a list of item view models. The constructor wraps every
 * existing data row through OnItemAdded and then initializes the used and referenced flags. Item
 * view models report their changes through FireItemChangeEvent, which re-raises them to
 * ItemChanged subscribers held in a weak event. Cleanup drops those subscribers before base
 * cleanup runs.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using System.ComponentModel;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureNpRef
{
    public class TableYarnMeasureNpViewModel
        : TableRefParameterBaseViewModel<ITableRefYarnMeasureNp, ITableItemRefYarnMeasureNp, ITableItemYarnMeasureNpViewModel, ITableItemRefNodeYarnMeasureNp,
            ITableItemNodeYarnMeasureNpViewModel>,
            ITableYarnMeasureNpViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new();

        public TableYarnMeasureNpViewModel(PatternProjectDataViewModel parentViewModel, ITableRefYarnMeasureNp table)
            : base(parentViewModel, table)
        {
            ParentViewModel = parentViewModel;
            // Wraps each row already in the table, so the flag initialization below runs over a
            // filled item list.
            foreach (ITableItemRefYarnMeasureNp tableItem in DataTable)
                OnItemAdded(tableItem);

            InitUsedFlags();
            InitReferencedFlags();
        }

        public override ITableItemRefYarnMeasureNp CreateItem() => base.CreateItem();

        public event EventHandler<EventArgs<ITableItemYarnMeasureNpViewModel, TableItemRefYarnMeasureNpProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            // Removes all ItemChanged subscribers before the base class cleans up.
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }
        #region Private Methods

        /// <summary>
        /// Pairs the changed item view model with the changed property and raises them with this
        /// table as sender.
        /// </summary>
        internal void FireItemChangeEvent(TableItemYarnMeasureNpViewModel tableItemYarnMeasureNpViewModel, EventArgs<TableItemRefYarnMeasureNpProperties> e) =>
            itemChangedUiWeakEvent.FireEvent(this,
                new EventArgs<ITableItemYarnMeasureNpViewModel, TableItemRefYarnMeasureNpProperties>(tableItemYarnMeasureNpViewModel, e.Argument));

        protected sealed override ITableItemYarnMeasureNpViewModel OnItemAdded(ITableItemRefYarnMeasureNp item)
        {
            // Returns null without adding anything when the data item is already wrapped, so a row
            // is never wrapped twice.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                // ReSharper disable once PossibleNullReferenceException
                if (item.SortIndex == 0)
                    item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);

                TableItemYarnMeasureNpViewModel newItem = new(this, item);
                Factory.AddSyncToUiThread(InternalItems, newItem);
                return newItem;
            }
            return null;
        }

        protected override void SetBaseInformation()
        {
            DisplayName = Translation["NpsTableTitle"].ToString();
            IconResource = "Dummy16";
            IconWhiteResource = IconResource + "_White";
        }

        #endregion
    }
}
