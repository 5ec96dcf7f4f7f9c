/*
 * Holds the view models for every row of a Sintral print table. The constructor wraps each
 * existing data item through OnItemAdded and then loads the used and referenced flags. OnItemAdded
 * skips data items that already have a view model and fills in a SortIndex of 0 before wrapping
 * the item. Each item reports its changes through FireItemChangeEvent, and the table re-raises
 * them on its weak ItemChanged event with the item attached.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef
{
    public class TableSintralPrintViewModel : TableRefBaseViewModel<ITableRefSintralPrint, ITableItemRefSintralPrint, ITableItemSintralPrintViewModel>, ITableSintralPrintViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableSintralPrintViewModel(PatternProjectDataViewModel parentViewModel, ITableRefSintralPrint table)
            : base(table)
        {
            // Assigned after the base constructor has run and before any item is created, because
            // each new item view model receives this table and reads its parent through it.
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
        /// Hides the base ParentViewModel with the concrete PatternProjectDataViewModel type, which
        /// is also what PatternProjectDataViewModel returns.
        /// </summary>
        public new PatternProjectDataViewModel ParentViewModel { get; }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

        public event EventHandler<EventArgs<ITableItemSintralPrintViewModel, TableItemRefSintralPrintProperties>> ItemChanged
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
        /// Called by each item after it handles a data change; it repackages the property argument
        /// together with the item, so table-level listeners learn which row changed without
        /// subscribing to every row.
        /// </summary>
        internal void FireItemChangeEvent(ITableItemSintralPrintViewModel tableItemSintralPrintViewModel, EventArgs<TableItemRefSintralPrintProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemSintralPrintViewModel, TableItemRefSintralPrintProperties>(tableItemSintralPrintViewModel, e.Argument));
        }

        protected sealed override ITableItemSintralPrintViewModel OnItemAdded(ITableItemRefSintralPrint item)
        {
            // check if the Item is already available in the ViewModelList and do not create a new one (ViewModel) if there is one ...
            if (MyItems.All(itm => itm.DataItem != item))
            {
                // SortIndex equal 0 is used to automatically create the next available SortIndex
                if (item.SortIndex == 0)
                {
                    // The new index counts only items with the same IsFirmware value. With two
                    // firmware and three non-firmware items, a new non-firmware item gets
                    // SortIndex 4.
                    item.SortIndex = (ushort)(InternalItems.Count(itm=>itm.IsFirmware == item.IsFirmware) + 1);
                }

                var newItemViewModel = new TableItemSintralPrintViewModel(this, item);

                // add item safe manner
                Factory.AddSyncToUiThread(InternalItems, newItemViewModel);

                return newItemViewModel;
            }
            // Null tells the caller that no new view model was created because one already exists.
            return null;
        }

        /// <summary>
        /// Sets the title from the translation table, the Sintral group colour, and the icon names;
        /// the white icon name is the normal one with "_White" appended.
        /// </summary>
        protected override void SetBaseInformation()
        {
            DisplayName = Translation["PrintTableTitle"].ToString();
            BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupSintral;
            IconResource = @"SintralPrint16";
            IconWhiteResource = IconResource + "_White";
        }
    }
}
