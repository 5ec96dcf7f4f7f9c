/*
 * Wraps the color combination reference table of a single pattern in a view model that holds one
 * item view model per combination row. It keeps a link to the single pattern view model and to the
 * project data view model reached through it; item view models use the latter to resolve their
 * yarn colors. Item changes reach this table through FireItemChangeEvent and are raised again as a
 * weak ItemChanged event that carries the item. Cleanup clears that event after the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCombinationRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCombinationRef
{
    public class TableColorCombinationViewModel : TableRefBaseViewModel<ITableRefColorCombination, ITableItemRefColorCombination, ITableItemColorCombinationViewModel>, ITableColorCombinationViewModel
    {
        public TableColorCombinationViewModel(SinglePatternDataViewModel singlePatternDataViewModel, ITableRefColorCombination table) : base(table)
        {
            SinglePatternDataViewModel = singlePatternDataViewModel;
            // Must be set before the loop below, because each new item view model reads the color
            // schema table through PatternProjectDataViewModel while building its yarn collection.
            PatternProjectDataViewModel = singlePatternDataViewModel.ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel;
            foreach (var item in DataTable)
            {
                OnItemAdded(item);
            }
        }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public ISinglePatternData SinglePattern => DataTable.SinglePattern;

        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public event EventHandler<EventArgs<ITableItemColorCombinationViewModel, TableItemRefColorCombinationProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            base.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }

        internal void FireItemChangeEvent(ITableItemColorCombinationViewModel tableItemColorCombinationViewModel, EventArgs<TableItemRefColorCombinationProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemColorCombinationViewModel, TableItemRefColorCombinationProperties>(tableItemColorCombinationViewModel, e.Argument));
        }

        protected sealed override ITableItemColorCombinationViewModel OnItemAdded(ITableItemRefColorCombination item)
        {
            // A row that already has a view model, compared by reference, is not wrapped again and
            // yields null.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var viewModel = new TableItemColorCombinationViewModel(this, item);
                InternalItems.AddSyncToUiThread(viewModel);
                return viewModel;
            }
            return null;
        }

        protected override void SetBaseInformation()
        {
            // The white variant is formed by appending a suffix, which gives Dummy16_White.
            IconResource = "Dummy16";
            IconWhiteResource = IconResource + "_White";
            DisplayName = Translation["ToolWindowColorCombinationTitle"].ToString();
        }
    }
}
