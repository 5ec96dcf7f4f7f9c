/*
 * Holds the view models for every row of a stitch length group table, a parameter table whose base
 * type also carries node item types. The constructor passes the project view model to the base,
 * wraps each existing data item through OnItemAdded, and then loads the used and referenced flags.
 * OnItemAdded skips data items that already have a view model and fills in a SortIndex of 0 before
 * wrapping the item. Item changes reach table-level listeners through FireItemChangeEvent and the
 * weak ItemChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup
{
    public class TableStitchLengthGroupViewModel : TableRefParameterBaseViewModel<ITableRefStitchLengthGroup, ITableItemRefStitchLengthGroup, ITableItemStitchLengthGroupViewModel, ITableItemRefNodeStitchLengthGroup, ITableItemNodeStitchLengthGroupViewModel>, ITableStitchLengthGroupViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableStitchLengthGroupViewModel(PatternProjectDataViewModel parentViewModel, ITableRefStitchLengthGroup table)
            : base(parentViewModel, table)
        {
            // Also assigned here after the base constructor, before any item view model is built,
            // since each item is handed this table.
            ParentViewModel = parentViewModel;
            // create the ViewModels for the items already in the table
            foreach (var itm in DataTable)
            {
                OnItemAdded(itm);
            }

            // load initial information into Used and Referenced flags
            InitUsedFlags();
            InitReferencedFlags();
        }

        /// <summary>
        /// Adds no behaviour of its own; creation is left entirely to the base class.
        /// </summary>
        public override ITableItemRefStitchLengthGroup CreateItem()
        {
            return base.CreateItem();
        }

        public event EventHandler<EventArgs<ITableItemStitchLengthGroupViewModel, TableItemRefStitchLengthGroupProperties>> ItemChanged
        {
            add { itemChangedUiWeakEvent.Add(value); }
            remove { itemChangedUiWeakEvent.Remove(value); }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Takes the concrete item type and republishes the change as the interface type together
        /// with the changed property, so subscribers need only one handler for the whole table.
        /// </summary>
        internal void FireItemChangeEvent(TableItemStitchLengthGroupViewModel tableItemStitchLengthGroupViewModel, EventArgs<TableItemRefStitchLengthGroupProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemStitchLengthGroupViewModel, TableItemRefStitchLengthGroupProperties>(tableItemStitchLengthGroupViewModel, e.Argument));
        }

        protected sealed override ITableItemStitchLengthGroupViewModel OnItemAdded(ITableItemRefStitchLengthGroup item)
        {
            // check if the Item is already available in the ViewModelList and do not create a new one (ViewModel) if there is one ...
            if (MyItems.All(itm => itm.DataItem != item))
            {
                // SortIndex equal 0 is used to automatically create the next available SortIndex
                if (item.SortIndex == 0)
                {
                    // Numbering is separate for firmware and non-firmware items. With one firmware
                    // item and no others, a new firmware item with SortIndex 0 becomes 2, while a
                    // new non-firmware one becomes 1.
                    item.SortIndex = (ushort)(InternalItems.Count(itm=> itm.IsFirmware == item.IsFirmware) + 1);
                }

                var newItemViewModel = new TableItemStitchLengthGroupViewModel(this, item);

                // add item safe manner
                Factory.AddSyncToUiThread(InternalItems, newItemViewModel);
                
                return newItemViewModel;
            }
            // Returns null when the data item already has a view model, so callers must expect no
            // result for duplicates.
            return null;
        }

        /// <summary>
        /// IconResource is not set in this method, so the white icon name is built from whatever
        /// IconResource holds at this point, with "_White" appended.
        /// </summary>
        protected override void SetBaseInformation()
        {
            DisplayName = Translation["SetupData_StitchLengthContainer_Npgk"].ToString();
            BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupStitchLength;
            IconWhiteResource = IconResource + "_White";
        }

    }
}
