/*
 * Wraps a carriage speed reference table in a view model that creates one item view model per data
 * row and relays their changes as a table-level ItemChanged event. The constructor wraps every row
 * already in DataTable, then initialises the used and referenced flags, then builds a Validator
 * with an index rule. Items call FireItemChangeEvent when their data row changes, so table
 * listeners learn which item changed and which property. When a pattern collection view model is
 * stored, a machine exchange makes every node of every item recompute its maximum speed. Cleanup
 * detaches that handler and clears the weak event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef
{
    public class TableCarriageSpeedViewModel : TableRefParameterBaseViewModel<ITableRefCarriageSpeed, ITableItemRefCarriageSpeed, ITableItemCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed, ITableItemNodeCarriageSpeedViewModel>, ITableCarriageSpeedViewModel
    {
        public TableCarriageSpeedViewModel(PatternProjectDataViewModel parentViewModel, ITableRefCarriageSpeed table) : base(parentViewModel, table)
        {
            ParentViewModel = parentViewModel;
            if (false /* ParentViewModel.PatternProjectData.ProjectKind == PatternProjectKind.ProjectSingleStandard: other version */ || false /* ParentViewModel.PatternProjectData.ProjectKind == PatternProjectKind.ProjectSingleCustomised: other version */)
            {
                PatternCollectionViewModel = ParentViewModel.PatternCollectionViewModel;
                PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += OnMachineExchanged;
            }

            

            // Existing rows are wrapped before the flag initialisation below, so InitUsedFlags and
            // InitReferencedFlags run with every row already in InternalItems.
            foreach (var item in DataTable)
            {
                OnItemAdded(item);
            }
            InitUsedFlags();
            InitReferencedFlags();

            IndexDirectValidation = new Validator();

            // The rule is configured with a lower bound of 2 and an upper bound of 20, and it is
            // the only rule added to IndexDirectValidation.
            Base.ValidationHelper.IndexDirectRule indexDirectRule = new Base.ValidationHelper.IndexDirectRule()
            {
                Minimum = 2,
                Maximum = 20,
            };
            IndexDirectValidation.AddRule(indexDirectRule);

        }

        /// <summary>
        /// Walks all items and their nodes, casting each node to the concrete node view model so it
        /// can refresh its maximum speed after the machine has changed.
        /// </summary>
        private void OnMachineExchanged(object sender, EventArgs e)
        {
            foreach (var item in InternalItems)
            {
                foreach (var node in item.NodeCollection)
                {
                    ((TableItemNodeCarriageSpeedViewModel)node).UpdateMaxSpeed();
                }
            }
        }

        public IPatternCollectionViewModel PatternCollectionViewModel { get; }

        public Validator IndexDirectValidation { get; }

        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public override ITableItemRefCarriageSpeed CreateItem()
        {
            return base.CreateItem();
        }

        public event EventHandler<EventArgs<ITableItemCarriageSpeedViewModel, TableItemRefCarriageSpeedProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            // Unsubscribes only when a pattern collection view model was stored; otherwise no
            // handler was attached to a machine data view model.
            if (PatternCollectionViewModel != null)
            {
                PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= OnMachineExchanged;
            }

            base.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Item view models call this from their data change handler; it adds the item to the
        /// arguments so table listeners know which row changed.
        /// </summary>
        internal void FireItemChangeEvent(TableItemCarriageSpeedViewModel tableItemCarriageSpeedViewModel, EventArgs<TableItemRefCarriageSpeedProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemCarriageSpeedViewModel, TableItemRefCarriageSpeedProperties>(tableItemCarriageSpeedViewModel, e.Argument));
        }

        protected sealed override ITableItemCarriageSpeedViewModel OnItemAdded(ITableItemRefCarriageSpeed item)
        {
            // Rows that already have a view model, compared by reference, are skipped and yield
            // null, so calling this twice for one row creates only one view model.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                // A SortIndex of 0 is replaced with one past the count of items that share the
                // row's IsFirmware value; with three firmware items present, a new firmware row
                // gets 4.
                if (item.SortIndex == 0)
                {
                    item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
                }
                var viewModel = new TableItemCarriageSpeedViewModel(this, item);
                InternalItems.AddSyncToUiThread(viewModel);
                return viewModel;
            }
            return null;
        }

        protected override void SetBaseInformation()
        {
            DisplayName = Translation["CarriageSpeed_ControlDataFindReplaceDialog"].ToString();
            BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupCarriageSpeed;
            IconResource = "CarriageSpeed16";
            // The white icon name is the base icon name with a suffix, here CarriageSpeed16_White.
            IconWhiteResource = IconResource + "_White";
        }
    }
}
