/*
 * Wraps one stitch length table node and exposes its protection flag, description, right-carriage
 * correction and power tension mode for binding, plus one child view model per gauge Np/mm value.
 * Setters write to the node in a transaction that also clears the owning row's IsOverwritable
 * flag. Node events become property notifications and are relayed to NodeChanged subscribers, and
 * ValuesChanged adds or removes children to mirror the node's gauge values. The WithInheritance
 * properties fall back to the row's main node when this node leaves a value unset.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef
{
    public class TableItemNodeStitchLengthViewModel :
        TableItemNodeBaseViewModel<TableStitchLengthViewModel, ITableItemRefNodeStitchLength>,
        ITableItemNodeStitchLengthViewModel
    {
        /// <summary>
        /// Holds the handlers added through NodeChanged; OnNodeChanged fires it for every node
        /// change and Cleanup clears it.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Mutable backing list of gauge view models; outside code sees it only through the
        /// read-only GaugeNpMmValueCollection wrapper, which still reports adds and removes.
        /// </summary>
        private AsyncObservableCollection<ITableItemNodeStitchLengthGaugeNpMmValueViewModel> GaugeNpMmValueItems
        {
            get;
        } = new AsyncObservableCollection<ITableItemNodeStitchLengthGaugeNpMmValueViewModel>();

        /// <summary>
        /// The base receives the row's parent, while ParentViewModel keeps the row itself.
        /// </summary>
        public TableItemNodeStitchLengthViewModel(TableItemStitchLengthViewModel parentViewModel,
            ITableItemRefNodeStitchLength node)
            : base(parentViewModel.ParentViewModel, node)
        {
            ParentViewModel = parentViewModel;

            // Handlers are attached before the initial children are built, and Cleanup removes
            // both.
            NodeItem.NodeChanged += OnNodeChanged;
            NodeItem.ValuesChanged += OnCollectionChanged;

            GaugeNpMmValueCollection =
                new ReadOnlyObservableCollection<ITableItemNodeStitchLengthGaugeNpMmValueViewModel>(
                    GaugeNpMmValueItems);

            // Builds one child per gauge value already on the node; later additions and removals
            // arrive through OnCollectionChanged.
            InitGaugeNpMmValues();
        }

        public uint? NpIndexSortable
        {
            get
            {
                if (false /* other version: TableItemStitchLengthViewModel.ItemType == TableItemStitchLengthType.LastRow (no last-row stitch length items here) */)
                {
                    return uint.MaxValue;
                }

                // Rows are spaced by 1000: the main node takes NpIndex × 1000 and every other node
                // adds its SinglePatternKey. For NpIndex 3 the main node gets 3000 and key 7 gives
                // 3007, so a row's nodes sort together after the main node while keys stay below
                // 1000; without an NpIndex the key is null.
                if (TableItemStitchLengthViewModel.NpIndex != null)
                {
                    if (IsMainNode)
                    {
                        return (uint)(TableItemStitchLengthViewModel.NpIndex.Value * 1000);
                    }

                    return (uint)(TableItemStitchLengthViewModel.NpIndex.Value * 1000 + NodeItem.SinglePatternKey!.Key);
                }

                return null;
            }
        }

        public ITableItemStitchLengthViewModel TableItemStitchLengthViewModel => ParentViewModel;


        public bool? IsProtect
        {
            get => NodeItem.IsProtect;

            set
            {
                // Equal values skip the transaction. Null is a valid value meaning unset, resolved
                // by IsProtectWithInheritance.
                if (IsProtect != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemNodeStitchLengthViewModel_IsProtect, () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.IsProtect = value;
                    });
                }
            }
        }

        public bool IsProtectWithInheritance
        {
            get
            {
                // An unset flag takes the main node's value, and if that is unset too the result
                // is false.
                if (IsProtect == null)
                {
                    var result = ParentViewModel.MainNodeViewModel.IsProtect;
                    return result != null && (bool)result;
                }

                return (bool)IsProtect;
            }
        }

        public string DescriptionWithInheritance
        {
            get
            {
                // Only null inherits; an empty description is kept as is, and the main node's
                // description may itself be null.
                if (Description == null)
                {
                    return ParentViewModel.MainNodeViewModel.Description;
                }

                return Description;
            }
        }

        public double? CorrectionRightCarriage
        {
            get
            {
                // Stored as signed hundredths, so corrections can be negative: a stored -50 reads
                // as -0.5.
                if(NodeItem.CorrectionRightCarriage == null)
                {
                    return null;
                }

                return NodeItem.CorrectionRightCarriage / 100.0;
            }

            set
            {
                if (CorrectionRightCarriage != value)
                {
                    short? newValue = null;
                    if (value != null)
                    {
                        // Rounded to whole hundredths before storing: 0.125 gives 12.5, which
                        // Math.Round's default to-even midpoint rule turns into 12, and -0.333
                        // gives -33.
                        newValue = (short?)Math.Round((double)(value* 100.0));
                    }

                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemNodeStitchLengthViewModel_CorrectionRightCarriage, () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.CorrectionRightCarriage = newValue;
                    });
                }
            }
        }

        public ITableItemNodeStitchLengthGaugeNpMmValueViewModel CurrentNpMmValueViewModel
        {
            get
            {
                // Without a pattern collection there is no machine gauge to match, so null is
                // returned.
                if (ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel != null)
                {
                    if (false /* other version: ApplicationSettings.ApplicationKind == ApplicationKind.PhxToolboxEditor (no toolbox editor application here) */)
                    {
                        return  GaugeNpMmValueItems.FirstOrDefault();
                    }

                    // Picks the child whose GaugeId equals the machine's current gauge; null when
                    // the node holds no value for that gauge.
                    var currentGaugeId = ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel
                        .MachineDataViewModel.MachineGaugesViewModel.GaugeId;

                    return GaugeNpMmValueItems.FirstOrDefault(itm => itm.GaugeId == currentGaugeId);
                }

                return null;
            }
        }

        public ReadOnlyObservableCollection<ITableItemNodeStitchLengthGaugeNpMmValueViewModel>
            GaugeNpMmValueCollection { get; }

        public TableItemStitchLengthViewModel ParentViewModel { get; }

        public PowerTensionSettingsMode? PowerTensionSettings
        {
            get => NodeItem.PowerTensionSettings;

            set
            {
                if (PowerTensionSettings != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemNodeStitchLengthViewModel_PowerTensionSettings,
                        () =>
                        {
                            ParentViewModel.IsOverwritable = false;
                            NodeItem.PowerTensionSettings = value;
                        });
                }
            }
        }

        public IPowerTensionSettingsModeItemViewModel? PowerTensionSettingsViewModel
        {
            get
            {
                if (PowerTensionSettings != null)
                {
                    // Maps the enum value to the matching item of the factory's power tension
                    // repository; null when unset or when no item has that value.
                    var repository = ViewModel.Factory.GetPowerTensionSettingsModeViewModel();
                    var item =
                        repository.Items.FirstOrDefault(itm => itm.Value == PowerTensionSettings);
                    return item;
                }

                return null;
            }
        }

        /// <summary>
        /// Add and remove are routed to itemChangedUiWeakEvent instead of a field-backed delegate.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeStitchLengthProperties>> NodeChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Reverses the constructor's subscriptions, cleans up each child so its model handler is
        /// removed too, then drops all NodeChanged subscribers.
        /// </summary>
        public override void Cleanup()
        {
            NodeItem.NodeChanged -= OnNodeChanged;
            NodeItem.ValuesChanged -= OnCollectionChanged;

            foreach (var stitchLengthGaugeNpMmValue in GaugeNpMmValueItems)
            {
                ((ICleanup)stitchLengthGaugeNpMmValue).Cleanup();
            }

            itemChangedUiWeakEvent.Clear();
        }

        private void InitGaugeNpMmValues()
        {
            foreach (var stitchLengthGaugeNpMmValue in NodeItem.GaugeNpMmValues)
            {
                var t = new TableItemNodeStitchLengthGaugeNpMmValueViewModel(this, stitchLengthGaugeNpMmValue);
                GaugeNpMmValueItems.Add(t);
            }
        }

        private void OnCollectionChanged(object sender, EventArgs<TableItemRefNodeStitchLengthValuesChangeType, IStitchLengthGaugeNpMmValue> e)
        {
            // Add and Remove are the only change types handled; any other type is ignored.
            switch (e.FirstArgument)
            {
                case TableItemRefNodeStitchLengthValuesChangeType.Add:
                    // The child is created here but inserted through Factory.AddSyncToUiThread
                    // rather than added to the list directly.
                    var tmb = new TableItemNodeStitchLengthGaugeNpMmValueViewModel(this, e.SecondArgument!);
                    Factory.AddSyncToUiThread(GaugeNpMmValueItems, tmb);
                    break;
                case TableItemRefNodeStitchLengthValuesChangeType.Remove:
                    // Children are matched by reference to the removed model object, and a value
                    // with no child is ignored. A found child is cleaned up after removal so it
                    // stops listening to the model.
                    var t = GaugeNpMmValueItems.FirstOrDefault(itm => itm.StitchLengthGaugeNpMmValue == e.SecondArgument);

                    if (t != null)
                    {
                        Factory.RemoveSyncToUiThread(GaugeNpMmValueItems, t);
                        ((ICleanup)t).Cleanup();
                    }

                    break;
            }
        }

        private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeStitchLengthProperties> e)
        {
            // Each handled property raises its own notification and, where one exists, that of its
            // inheritance or view model counterpart.
            switch (e.Argument)
            {
                case TableItemRefNodeStitchLengthProperties.Description:
                    OnPropertyChanged(() => Description);
                    OnPropertyChanged(() => DescriptionWithInheritance);
                    break;
                case TableItemRefNodeStitchLengthProperties.PowerTensionSettings:
                    OnPropertyChanged(() => PowerTensionSettings);
                    OnPropertyChanged(() => PowerTensionSettingsViewModel);
                    break;
                case TableItemRefNodeStitchLengthProperties.CorrectionRightCarriage:
                    OnPropertyChanged(() => CorrectionRightCarriage);
                    break;
                case TableItemRefNodeStitchLengthProperties.IsProtect:
                    OnPropertyChanged(() => IsProtect);
                    OnPropertyChanged(() => IsProtectWithInheritance);
                    break;
            }

            // Relayed to NodeChanged subscribers for every argument, including properties the
            // switch does not handle.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeStitchLengthProperties>(e.Argument));
        }
    }
}
