/*
 * Builds the stitch length table view model. On construction it wraps every data item of the table
 * through OnItemAdded, initialises the used and referenced flags, and sets up a 1 to 500 index
 * validator. Item view models report changes through FireItemChangeEvent, and gauge NP/mm values
 * report theirs through FireStitchLengthChangeEvent. Both are re-fired as weak events that carry
 * the sender view model. OnMachineExchanged pushes machine data down to every gauge value, and
 * OnConfigurationChanged raises IsStitchLengthInMM.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef
{
    public class TableStitchLengthViewModel :
        TableRefParameterBaseViewModel<ITableRefStitchLength, ITableItemRefStitchLength, ITableItemStitchLengthViewModel,
            ITableItemRefNodeStitchLength, ITableItemNodeStitchLengthViewModel>, ITableStitchLengthViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new();
        private readonly UiWeakEvent stitchLengthChangedUiWeakEvent = new();

        public TableStitchLengthViewModel(PatternProjectDataViewModel parentViewModel, ITableRefStitchLength table) : base(
            parentViewModel, table)
        {
            ParentViewModel = parentViewModel;
            if (false /* other version: ParentViewModel.PatternProjectData.ProjectKind is PatternProjectKind.SinglePattern or PatternProjectKind.RaportPattern (PatternProjectKind holds neither) */)
            {
                PatternCollectionViewModel = ParentViewModel.PatternCollectionViewModel;
                PatternCollectionViewModel.MachineDataViewModel.MachineExchanged +=
                    OnMachineExchanged;
                PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged +=
                    OnConfigurationChanged;
            }

            foreach (var tableItemRefStitchLength in DataTable)
            {
                OnItemAdded(tableItemRefStitchLength);
            }

            InitUsedFlags();
            InitReferencedFlags();

            // Direct index entries are accepted from 1 to 500 through an IndexDirectRule.
            IndexDirectValidation = new();
            var indexDirectRule = new
                ValidationHelper.IndexDirectRule
            {
                Minimum = 1,
                Maximum = 500
            };
            IndexDirectValidation.AddRule(indexDirectRule);
        }

        public Validator IndexDirectValidation { get; }
        public IPatternCollectionViewModel PatternCollectionViewModel { get; }

        public override ITableItemRefStitchLength CreateItem()
        {
            return base.CreateItem();
        }

        public event EventHandler<
            EventArgs<ITableItemStitchLengthViewModel, TableItemRefStitchLengthProperties>>
            ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public event EventHandler<
            EventArgs<ITableItemNodeStitchLengthGaugeNpMmValueViewModel,
                StitchLengthGaugeNpMmValueProperties>> StitchLengthChanged
        {
            add => stitchLengthChangedUiWeakEvent.Add(value);
            remove => stitchLengthChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            // Unsubscribes only when PatternCollectionViewModel was set, matching the conditional
            // subscription in the constructor; the base cleanup runs afterwards.
            if (PatternCollectionViewModel != null)
            {
                PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= OnMachineExchanged;
                PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged -=
                    OnConfigurationChanged;
            }

            base.Cleanup();
        }

        /// <summary>
        /// Re-fires an item's change as a table-level event that also carries the item view model,
        /// so one subscriber can follow every item.
        /// </summary>
        internal void FireItemChangeEvent(TableItemStitchLengthViewModel tableItemStitchLengthViewModel,
            EventArgs<TableItemRefStitchLengthProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this,
                new EventArgs<ITableItemStitchLengthViewModel, TableItemRefStitchLengthProperties>(
                    tableItemStitchLengthViewModel, e.Argument));
        }

        /// <summary>
        /// Carries both the gauge value view model and the changed property, and is fired through
        /// the separate StitchLengthChanged event.
        /// </summary>
        internal void FireStitchLengthChangeEvent(
            ITableItemNodeStitchLengthGaugeNpMmValueViewModel tableItemNodeStitchLengthGaugeNpMmValueViewModel,
            StitchLengthGaugeNpMmValueProperties e)
        {
            var eventArgs =
                new
                    EventArgs<ITableItemNodeStitchLengthGaugeNpMmValueViewModel, StitchLengthGaugeNpMmValueProperties>(
                        tableItemNodeStitchLengthGaugeNpMmValueViewModel, e);
            stitchLengthChangedUiWeakEvent.FireEvent(this, eventArgs);
        }

        protected sealed override ITableItemStitchLengthViewModel OnItemAdded(ITableItemRefStitchLength item)
        {
            // Returns null when a view model already wraps this data item reference.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                // A SortIndex of 0 is replaced by the next position among items with the same
                // IsFirmware flag. With three non-firmware items present, a new non-firmware item
                // gets 4. The value is written straight to the data item.
                if (item.SortIndex == 0)
                {
                    item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
                }

                var tableItemStitchLengthViewModel = new TableItemStitchLengthViewModel(this, item);
                // The new view model is added through Factory.AddSyncToUiThread rather than
                // directly.
                Factory.AddSyncToUiThread(InternalItems, tableItemStitchLengthViewModel);
                return tableItemStitchLengthViewModel;
            }

            return null;
        }

        protected override void SetBaseInformation()
        {
            DisplayName = Translation["NPTableTitle"].ToString();
            IconResource = "StitchLength16";
            // The white icon name is the base name plus a suffix, giving StitchLength16_White.
            IconWhiteResource = IconResource + "_White";
            BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupStitchLength;
        }

        private void OnMachineExchanged(object sender, EventArgs e)
        {
            // Walks every item, node and gauge NP/mm value and has each one refresh its machine
            // data. The cast requires every gauge value to be a
            // TableItemNodeStitchLengthGaugeNpMmValueViewModel; any other type throws
            // InvalidCastException.
            foreach (var item in InternalItems)
            {
                foreach (var node in item.NodeCollection)
                {
                    foreach (var gaugeNpMmValue in node.GaugeNpMmValueCollection)
                    {
                        ((TableItemNodeStitchLengthGaugeNpMmValueViewModel)gaugeNpMmValue).UpdateMachineData();
                    }
                }
            }
        }

        /// <summary>
        /// False whenever the parent has no pattern collection; otherwise it follows the
        /// configuration's stitch length unit setting.
        /// </summary>
        public bool IsStitchLengthInMM => ParentViewModel.PatternCollectionViewModel is not null &&
                                          ParentViewModel.PatternCollectionViewModel.ConfigurationDataViewModel
                                              .IsStitchLengthInMM;

        /// <summary>
        /// True exactly when no pattern collection is present, which is the opposite of the first
        /// condition in IsStitchLengthInMM.
        /// </summary>
        public bool ShowAllValues => ParentViewModel.PatternCollectionViewModel is null;

        private void OnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
        {
            // All other configuration properties are ignored; only the stitch length unit switch
            // raises a notification here.
            if (e.Argument == ConfigurationProperties.StitchLengthInMM)
            {
                OnPropertyChanged(() => IsStitchLengthInMM);
            }
        }
    }
}
