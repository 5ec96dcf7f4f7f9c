/*
 * Wraps one stitch length group record as a view model that owns a view model per group node and a
 * list of the stitch length items attached to the group. Node view models are created in
 * OnNodeAdded, which skips nodes that are already wrapped. New nodes are added directly during
 * initial load and through the factory otherwise. Changes reported by the data record become
 * property notifications, are re-fired through a weak ItemChanged event and are then handed to the
 * owning table; an NpgkIndex change also makes every node refresh its sort key. Cleanup detaches
 * from the record before the base cleanup runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Extensions;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup
{
    /// <summary>
    /// Both the debugger text and ToString come from DebuggerDisplay; for example, a key of 5 shows
    /// as "TableItemStitchLengthGroupViewModel Key : 5".
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemStitchLengthGroupViewModel :
        TableItemRefParameterBaseViewModel<TableStitchLengthGroupViewModel, ITableItemRefStitchLengthGroup,
            ITableItemNodeStitchLengthGroupViewModel, ITableItemRefNodeStitchLengthGroup>,
        ITableItemStitchLengthGroupViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new();

        public TableItemStitchLengthGroupViewModel(TableStitchLengthGroupViewModel parentViewModel,
            ITableItemRefStitchLengthGroup tableDataItem) : base(parentViewModel, tableDataItem)
        {
            // Cleanup removes this subscription again before the base cleanup runs.
            DataItem.TableItemChanged += OnTableItemChanged;
            TableItemStitchLengthItems = new();
            // The read-only wrapper exposes the same list, so items added or removed through
            // AddStitchLength and RemoveStitchLength appear in it.
            TableItemStitchLengthViewModels = new(TableItemStitchLengthItems);
        }

        public ObservableCollection<ITableItemStitchLengthViewModel> TableItemStitchLengthItems { get; }

        public string DebuggerDisplay => $"{nameof(TableItemStitchLengthGroupViewModel)} {nameof(Key)} : {Key.Key}";
        public ITableStitchLengthGroupViewModel TableStitchLengthGroupViewModel => ParentViewModel;

        /// <summary>
        /// Fetched from the helper on every read, with this group passed in.
        /// </summary>
        public Validator IndexValidation => ValidationHelper.GetStitchLengthGroupIndexValidation(this);

        public ReadOnlyObservableCollection<ITableItemStitchLengthViewModel> TableItemStitchLengthViewModels { get; }

        public ushort NpgkIndex
        {
            get => DataItem.NpgkIndex;
            set
            {
                // Only a differing value opens a transaction. The change notice comes back through
                // OnTableItemChanged, not from this setter.
                if (NpgkIndex != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.TableItemStitchLengthGroupViewModel_NpgkIndex,
                        () => DataItem.NpgkIndex = value);
                }
            }
        }

        /// <summary>
        /// The indicator shows the NpgkIndex number, so an NpgkIndex change also raises
        /// IndicatorText.
        /// </summary>
        public override string IndicatorText => NpgkIndex.ToString();

        public event EventHandler<
                EventArgs<TableItemRefStitchLengthGroupProperties>>
            ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        public override string ToString()
        {
            return DebuggerDisplay;
        }

        protected override ITableItemNodeStitchLengthGroupViewModel OnNodeAdded(
            ITableItemRefNodeStitchLengthGroup newItem, bool initial)
        {
            // Returns null when a view model for this node reference already exists, so a repeated
            // add creates no duplicate.
            if (NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                var item = new TableItemNodeStitchLengthGroupViewModel(this, newItem);

                // During initial loading the node is added directly to the collection; later
                // additions go through Factory.AddSyncToUiThread instead.
                if (initial)
                {
                    NodeViewModels.Add(item);
                }
                else
                {
                    Factory.AddSyncToUiThread(NodeViewModels, item);
                }

                return item;
            }

            return null;
        }

        private void OnTableItemChanged(object sender,
            EventArgs<TableItemRefStitchLengthGroupProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefStitchLengthGroupProperties.NpgkIndex:
                    OnPropertyChanged(() => NpgkIndex);
                    OnPropertyChanged(() => IndicatorText);
                    // Each node's NpgkIndexSortable is derived from this index, so every node view
                    // model of the concrete type is told to refresh it.
                    NodeViewModels.OfType<TableItemNodeStitchLengthGroupViewModel>()
                        .ForEach(itm => itm.UpdateIndex());
                    break;
                case TableItemRefStitchLengthGroupProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                case TableItemRefStitchLengthGroupProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;
                case TableItemRefStitchLengthGroupProperties.ItemColor:
                    // ItemColor and IndicatorColor are raised together for a single color change.
                    OnPropertyChanged(() => ItemColor);
                    OnPropertyChanged(() => IndicatorColor);
                    break;
                case TableItemRefStitchLengthGroupProperties.IsFavorite:
                    OnPropertyChanged(() => IsFavorite);
                    break;
                case TableItemRefStitchLengthGroupProperties.IsOverwritable:
                    OnPropertyChanged(() => IsOverwritable);
                    break;
                case TableItemRefStitchLengthGroupProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;
                case TableItemRefStitchLengthGroupProperties.IsUsedInSintralFunction:
                    OnPropertyChanged(() => IsUsedInSintralFunction);
                    break;
                case TableItemRefStitchLengthGroupProperties.IsInSetup:
                    OnPropertyChanged(() => IsInSetup);
                    break;
                case TableItemRefStitchLengthGroupProperties.MatchingName:
                    OnPropertyChanged(() => MatchingName);
                    break;
                case TableItemRefStitchLengthGroupProperties.IsFromTemplate:
                    OnPropertyChanged(() => IsFromTemplate);
                    break;
            }

            // Fires for every argument, including ones the switch does not handle. It goes first
            // to this item's subscribers and then to the owning table's FireItemChangeEvent.
            itemChangedUiWeakEvent.FireEvent(this,
                new EventArgs<TableItemRefStitchLengthGroupProperties>(e.Argument));
            ParentViewModel.FireItemChangeEvent(this,
                new EventArgs<TableItemRefStitchLengthGroupProperties>(e.Argument));
        }

        /// <summary>
        /// Remove leaves the list unchanged if the item is not in it; AddStitchLength appends
        /// without checking for duplicates.
        /// </summary>
        internal void RemoveStitchLength(TableItemStitchLengthViewModel tableItemStitchLengthViewModel)
        {
            TableItemStitchLengthItems.Remove(tableItemStitchLengthViewModel);
        }

        internal void AddStitchLength(TableItemStitchLengthViewModel tableItemStitchLengthViewModel)
        {
            TableItemStitchLengthItems.Add(tableItemStitchLengthViewModel);
        }
    }
}
