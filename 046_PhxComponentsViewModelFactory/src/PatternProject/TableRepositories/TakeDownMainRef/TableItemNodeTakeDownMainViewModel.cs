/*
 * Wraps one take-down main table node for UI binding, exposing its stored fields as properties and
 * sending every edit through TransactionManagerHelper.UseTransaction. Each setter first compares
 * the new value with the current one. Inside the transaction it then marks the owning table item
 * as not overwritable and writes the node. Several fields are stored as tenths in a ushort and
 * shown as doubles, so getters divide by 10 and setters multiply by 10 and round. Notifications
 * flow the other way: the node's NodeChanged event is turned into PropertyChanged for the affected
 * properties and then re-fired to this view model's own weak subscribers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;
using Phx.Components.ViewModelFactory.StaticRepositories.WMNType;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef
{
    /// <summary>
    /// Keeps two parents. The base receives the table view model, taken from the item's own
    /// ParentViewModel. The private ParentViewModel keeps the table item itself, whose
    /// IsOverwritable every edit clears and whose MainNodeViewModel, NodeViewModels and WMFIndex
    /// are read here.
    /// </summary>
    public class
        TableItemNodeTakeDownMainViewModel : TableItemNodeBaseViewModel<TableTakeDownMainViewModel,
        ITableItemRefNodeTakeDownMain>,
        ITableItemNodeTakeDownMainViewModel
    {
        /// <summary>
        /// Backs the public NodeChanged event. Subscribers are held through UiWeakEvent and are
        /// dropped in Cleanup, after which no forwarded change reaches them.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableItemNodeTakeDownMainViewModel(TableItemTakeDownMainViewModel parentViewModel, ITableItemRefNodeTakeDownMain node)
            : base(parentViewModel.ParentViewModel, node)
        {
            ParentViewModel = parentViewModel;

            // Paired with the unsubscribe in Cleanup. Until Cleanup runs, the node holds a
            // reference to this view model through this handler.
            NodeItem.NodeChanged += OnNodeChanged;
        }

        public IBeltActionTypeItemViewModel BeltActionTypeItemViewModel
        {
            // Looked up on every read from the factory's belt action list by matching Value. It
            // yields null when no item matches, and OnNodeChanged raises it again whenever
            // BeltAction changes.
            get { return ViewModel.Factory.GetBeltActionTypeViewModel().Items.FirstOrDefault(itm => itm.Value == BeltAction); }
        }

        public byte? BlockingControl
        {
            get { return NodeItem.BlockingControl; }
            set
            {
                // The nullable bytes are compared as int?, so null equals only null. Going from
                // null to 5 or from 5 to null counts as a change, while 5 to 5 starts no
                // transaction.
                var currentValueAsInt = BlockingControl.HasValue ? (int) BlockingControl : (int?) null;
                var setValueAsInt = value.HasValue ? (int) value : (int?) null;
                if (currentValueAsInt != setValueAsInt)
                {
                    // Setters raise no PropertyChanged themselves; any refresh of bindings arrives
                    // through OnNodeChanged when the node reports the write.
                    TransactionManagerHelper.UseTransaction((TransactionId) 60279, () =>
                    {
                        // IsOverwritable is cleared inside the same action as the node write, so
                        // both changes belong to one UseTransaction call.
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.BlockingControl = value;
                    });
                }
            }
        }

        public bool IsMinNeedlesModifiedByUser
        {
            get { return NodeItem.IsMinNeedlesModifiedByUser; }
            set
            {
                // Plain bool comparison, so setting the same value does nothing. The MinNeedles
                // setter also sets this flag as a side effect, as MaxNeedles, MinValue and
                // MaxValue do for their own flags.
                if (IsMinNeedlesModifiedByUser != value)
                    TransactionManagerHelper.UseTransaction((TransactionId) 60280, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.IsMinNeedlesModifiedByUser = value;
                    });
            }
        }

        public bool IsMinValueModifiedByUser
        {
            get { return NodeItem.IsMinValueModifiedByUser; }
            set
            {
                if (IsMinValueModifiedByUser != value)
                    TransactionManagerHelper.UseTransaction((TransactionId) 90068, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.IsMinValueModifiedByUser = value;
                    });
            }
        }

        public bool IsMaxValueModifiedByUser
        {
            get { return NodeItem.IsMaxValueModifiedByUser; }
            set
            {
                if (IsMaxValueModifiedByUser != value)
                    TransactionManagerHelper.UseTransaction((TransactionId) 90069, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.IsMaxValueModifiedByUser = value;
                    });
            }
        }

        public bool IsMaxNeedlesModifiedByUser
        {
            get { return NodeItem.IsMaxNeedlesModifiedByUser; }
            set
            {
                if (IsMaxNeedlesModifiedByUser != value)
                    TransactionManagerHelper.UseTransaction((TransactionId) 60281, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.IsMaxNeedlesModifiedByUser = value;
                    });
            }
        }

        public byte? CombControl
        {
            get { return NodeItem.CombControl; }
            set
            {
                var currentValueAsInt = CombControl.HasValue ? (int) CombControl : (int?) null;
                var setValueAsInt = value.HasValue ? (int) value : (int?) null;
                if (currentValueAsInt != setValueAsInt)
                {
                    TransactionManagerHelper.UseTransaction((TransactionId) 60282, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.CombControl = value;
                    });
                }
            }
        }

        public byte? Impulse
        {
            get { return NodeItem.Impulse; }
            set
            {
                var currentValueAsInt = Impulse.HasValue ? (int) Impulse : (int?) null;
                var setValueAsInt = value.HasValue ? (int) value : (int?) null;
                if (currentValueAsInt != setValueAsInt)
                {
                    TransactionManagerHelper.UseTransaction((TransactionId) 60283, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.Impulse = value;
                    });
                }
            }
        }

        /// <summary>
        /// The ushort? is compared through int? in the same way as the byte fields above.
        /// </summary>
        public ushort? MaxNeedles
        {
            get { return NodeItem.MaxNeedles; }
            set
            {
                var currentValueAsInt = MaxNeedles.HasValue ? (int) MaxNeedles : (int?) null;
                var setValueAsInt = value.HasValue ? (int) value : (int?) null;
                if (currentValueAsInt != setValueAsInt)
                {
                    TransactionManagerHelper.UseTransaction((TransactionId) 60284, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.MaxNeedles = value;
                        // The lifted comparison with 0 is true for null as well as for any nonzero
                        // count. An input of 0 clears the flag, 12 sets it, and null sets it too.
                        NodeItem.IsMaxNeedlesModifiedByUser = (int?) value != 0;
                    });
                }
            }
        }

        public double? MaxValue
        {
            get
            {
                // Stored in tenths: a raw 25 reads as 2.5, and null stays null.
                var currentValue = NodeItem.MaxValue;
                if (!currentValue.HasValue) return null;
                return (double) currentValue/10;
            }
            set
            {
                // The check compares against the scaled getter value, before any rounding. With 25
                // stored, setting 2.5 returns early. Setting 2.54 passes the check, rounds back to
                // 25 and still runs the transaction, which clears IsOverwritable.
                if (MaxValue.Equals(value)) return;

                ushort? newValue = null;
                // Math.Round defaults to rounding halves to even. So 1.25 becomes 12.5 and is
                // stored as 12, while 1.75 becomes 17.5 and is stored as 18.
                if (value.HasValue) newValue = (ushort) Math.Round(value.Value*10);

                TransactionManagerHelper.UseTransaction((TransactionId) 60285, () =>
                {
                    ParentViewModel.IsOverwritable = false;
                    NodeItem.MaxValue = newValue;
                    // Same null-or-nonzero rule as in MaxNeedles, applied to the rounded value. An
                    // input of 0.04 rounds to 0 and therefore clears the flag.
                    NodeItem.IsMaxValueModifiedByUser = (int?) newValue != 0;
                });
            }
        }

        /// <summary>
        /// XmlIgnore keeps this property out of XmlSerializer output. BeltActionTypeItemViewModel
        /// is derived from it.
        /// </summary>
        [XmlIgnore]
        public BeltActionType? BeltAction
        {
            get { return NodeItem.BeltAction; }
            set
            {
                // Equals on a nullable enum treats two nulls as equal, so clearing an already
                // empty action starts no transaction.
                if (BeltAction.Equals(value)) return;

                TransactionManagerHelper.UseTransaction((TransactionId) 60286, () =>
                {
                    ParentViewModel.IsOverwritable = false;
                    NodeItem.BeltAction = value;
                });
            }
        }

        public double? BeltWbValue
        {
            get
            {
                var currentValue = NodeItem.BeltWbValue;
                if (!currentValue.HasValue) return null;
                return (double) currentValue/10;
            }
            set
            {
                // Uses the same tenths scaling and rounding as MaxValue; for example, 3.5 is
                // stored as 35.
                if (BeltWbValue.Equals(value)) return;

                ushort? newValue = null;
                if (value.HasValue) newValue = (ushort) Math.Round(value.Value*10);

                TransactionManagerHelper.UseTransaction((TransactionId) 60287, () =>
                {
                    ParentViewModel.IsOverwritable = false;
                    // Unlike MaxValue and MinValue, this write is not followed by any
                    // modified-by-user flag.
                    NodeItem.BeltWbValue = newValue;
                });
            }
        }

        public byte? BeltRelieveValue
        {
            get { return NodeItem.BeltRelieveValue; }
            set
            {
                // The raw byte is kept without the tenths scaling that BeltWbValue uses.
                if (BeltRelieveValue.Equals(value)) return;

                TransactionManagerHelper.UseTransaction((TransactionId) 60288, () =>
                {
                    ParentViewModel.IsOverwritable = false;
                    NodeItem.BeltRelieveValue = value;
                });
            }
        }

        public ushort? MinNeedles
        {
            get { return NodeItem.MinNeedles; }
            set
            {
                var currentValueAsInt = MinNeedles.HasValue ? (int) MinNeedles : (int?) null;
                var setValueAsInt = value.HasValue ? (int) value : (int?) null;
                if (currentValueAsInt != setValueAsInt)
                {
                    TransactionManagerHelper.UseTransaction((TransactionId) 60289, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.MinNeedles = value;
                        // Mirrors MaxNeedles: any value other than 0, including null, marks the
                        // minimum as user-modified.
                        NodeItem.IsMinNeedlesModifiedByUser = (int?) value != 0;
                    });
                }
            }
        }

        public double? MinValue
        {
            get
            {
                var currentValue = NodeItem.MinValue;
                if (!currentValue.HasValue) return null;
                return (double) currentValue/10;
            }
            set
            {
                if (MinValue.Equals(value)) return;

                ushort? newValue = null;
                if (value.HasValue) newValue = (ushort) Math.Round(value.Value*10);

                TransactionManagerHelper.UseTransaction((TransactionId) 60290, () =>
                {
                    ParentViewModel.IsOverwritable = false;
                    NodeItem.MinValue = newValue;
                    // Same rule as MaxValue, so an input that rounds to 0 clears
                    // IsMinValueModifiedByUser.
                    NodeItem.IsMinValueModifiedByUser = (int?) newValue != 0;
                });
            }
        }

        /// <summary>
        /// Set only in the constructor. Every setter writes its IsOverwritable, and the setup
        /// editor and the sort index read from it.
        /// </summary>
        private TableItemTakeDownMainViewModel ParentViewModel { get; }

        public byte? StopMotionControl
        {
            get { return NodeItem.StopMotionControl; }
            set
            {
                var currentValueAsInt = StopMotionControl.HasValue ? (int) StopMotionControl : (int?) null;
                var setValueAsInt = value.HasValue ? (int) value : (int?) null;
                if (currentValueAsInt != setValueAsInt)
                {
                    TransactionManagerHelper.UseTransaction((TransactionId) 60291, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.StopMotionControl = value;
                    });
                }
            }
        }

        public ushort? TurnBack
        {
            get { return NodeItem.TurnBack; }
            set
            {
                var currentValueAsInt = TurnBack.HasValue ? (int) TurnBack : (int?) null;
                var setValueAsInt = value.HasValue ? (int) value : (int?) null;
                if (currentValueAsInt != setValueAsInt)
                {
                    TransactionManagerHelper.UseTransaction((TransactionId) 60292, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.TurnBack = value;
                    });
                }
            }
        }

        public WMNType? Type
        {
            get { return NodeItem.Type; }
            set
            {
                // Compared with != on WMNType?, so going from null to null is no change. A change
                // on the main node is pushed to every sibling's MaxValueForSetupEditor in
                // OnNodeChanged.
                if (Type != value)
                    TransactionManagerHelper.UseTransaction((TransactionId) 60293, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.Type = value;
                    });
            }
        }

        public IWmnTypeItemViewModel TypeViewModel
        {
            // Looked up in the same way as BeltActionTypeItemViewModel, and raised together with
            // Type.
            get { return ViewModel.Factory.GetWmnTypeViewModel().Items.FirstOrDefault(itm => itm.Value == Type); }
        }

        /// <summary>
        /// Chooses which stored field the setup editor shows. The node's own Type wins, then the
        /// main node's Type, and WM is the default. WM maps to Value and
        /// WMN maps to MaxValue, both in tenths. Any other type reads as 0.
        /// </summary>
        public double? MaxValueForSetupEditor
        {
            get
            {
                // Example: if the node's Type is null and the main node's Type is WMN, WMN is
                // chosen, so a MaxValue of 42 shows as 4.2. If both types are null, WM is used and
                // Value is read instead.
                var usedType = WMNType.WM;
                if (NodeItem.Type.HasValue)
                {
                    usedType = NodeItem.Type.Value;
                }
                else if (ParentViewModel.MainNodeViewModel.Type.HasValue)
                {
                    usedType = ParentViewModel.MainNodeViewModel.Type.Value;
                }

                switch (usedType)
                {
                    case WMNType.WM:
                        var pressureValue = NodeItem.Value;
                        if (!pressureValue.HasValue) return null;
                        return (double) pressureValue/10;
                    case WMNType.WMN:
                        var pressureDifferenceValue = NodeItem.MaxValue;
                        if (!pressureDifferenceValue.HasValue) return null;
                        return (double) pressureDifferenceValue/10;
                    default:
                        return 0;
                }
            }
            set
            {
                // Compares with the getter under the same type choice. For a type outside WM and
                // WMN the getter reads 0, so setting 0 returns here while any other value goes on
                // to the transaction.
                if (MaxValueForSetupEditor.Equals(value)) { return; }

                // The type is resolved again here in the same way as in the getter, so the write
                // lands in the field the getter reads.
                var usedType = WMNType.WM;
                if (NodeItem.Type.HasValue)
                {
                    usedType = NodeItem.Type.Value;
                }
                else if (ParentViewModel.MainNodeViewModel.Type.HasValue)
                {
                    usedType = ParentViewModel.MainNodeViewModel.Type.Value;
                }

                ushort? newValue = null;
                // Rounded with the same half-to-even tenths rule as MaxValue.
                if (value.HasValue) { newValue = (ushort)Math.Round(value.Value * 10); }

                TransactionManagerHelper.UseTransaction((TransactionId) 60294, () =>
                {
                    ParentViewModel.IsOverwritable = false;
                    // For any type other than WM or WMN, the transaction
                    // still runs and clears IsOverwritable, but it stores no value. Unlike the
                    // MaxValue setter, this path leaves IsMaxValueModifiedByUser unchanged.
                    switch (usedType)
                    {
                        case WMNType.WM:
                            NodeItem.Value = newValue;
                            break;
                        case WMNType.WMN:
                            NodeItem.MaxValue = newValue;
                            break;
                    }
                });

            }
        }

        /// <summary>
        /// Uses the same tenths scaling as MaxValue. MaxValueForSetupEditor reads this field when
        /// the resolved type is WM, and OnNodeChanged raises both when it changes.
        /// </summary>
        public double? Value
        {
            get
            {
                var currentValue = NodeItem.Value;
                if (!currentValue.HasValue) return null;
                return (double) currentValue/10;
            }
            set
            {
                if (Value.Equals(value)) return;

                ushort? newValue = null;
                if (value.HasValue) newValue = (ushort) Math.Round(value.Value*10);

                TransactionManagerHelper.UseTransaction((TransactionId) 60294, () =>
                {
                    ParentViewModel.IsOverwritable = false;
                    // Unlike the MaxValue and MinValue setters, no modified-by-user flag is set
                    // here.
                    NodeItem.Value = newValue;
                });
            }
        }

        #region Value Ranges

        /// <summary>
        /// These bounds come from ValueRanges for binding by editors. None of the setters in this
        /// class checks a value against them.
        /// </summary>
        public ushort ValueRangeMaximumImpulse
        {
            get { return ValueRanges.Table_TakeDownMain_Wmi_MaxValue; }
        }

        public ushort ValueRangeMinimumImpulse
        {
            get { return ValueRanges.Table_TakeDownMain_Wmi_MinValue; }
        }

    public ushort ValueRangeMaximumStopMotionControl
    {
      get { return ValueRanges.Table_TakeDownMain_Wmc_MaxValue; }
    }

    public ushort ValueRangeMinimumStopMotionControl
    {
      get { return ValueRanges.Table_TakeDownMain_Wmc_MinValue; }
    }

        public ushort ValueRangeMaximumBlockingControl
        {
            get { return ValueRanges.Table_TakeDownMain_WmPlusC_MaxValue; }
        }

        public ushort ValueRangeMinimumBlockingControl
        {
            get { return ValueRanges.Table_TakeDownMain_WmPlusC_MinValue; }
        }

        public ushort ValueRangeMaximumCombControl
        {
            get { return ValueRanges.Table_TakeDownMain_WmkPlusC_MaxValue; }
        }

        public ushort ValueRangeMinimumCombControl
        {
            get { return ValueRanges.Table_TakeDownMain_WmkPlusC_MinValue; }
        }

        public ushort ValueRangeMaximumBeltValue_Wb
        {
            get { return ValueRanges.Table_TakeDownMain_BeltValue_Wb_MaxValue; }
        }

        public ushort ValueRangeMinimumBeltValue_Wb
        {
            get { return ValueRanges.Table_TakeDownMain_BeltValue_Wb_MinValue; }
        }

        public ushort ValueRangeMaximumBeltValue_WbRelieve
        {
            get { return ValueRanges.Table_TakeDownMain_BeltValue_WbRelieve_MaxValue; }
        }

        public ushort ValueRangeMinimumBeltValue_WbRelieve
        {
            get { return ValueRanges.Table_TakeDownMain_BeltValue_WbRelieve_MinValue; }
        }

        #endregion


        public uint? WMFIndexSortable
        {
            get
            {
                if (false /* other version: ParentViewModel.ItemType == TableItemTakeDownMainType.Comment (no comment items here) */) return uint.MaxValue;
                // The else belongs to the inner if. Example: with WMFIndex 3, the main node gets
                // 3000 and a node whose SinglePatternKey.Key is 7 gets 3007. Without a WMFIndex
                // the result is null.
                if (ParentViewModel.WMFIndex.HasValue)
                    if (IsMainNode) { return (uint)(ParentViewModel.WMFIndex.Value*1000); }
                    else { return (uint)(ParentViewModel.WMFIndex.Value*1000 + NodeItem.SinglePatternKey.Key); }
                return null;
            }
        }

        public event EventHandler<EventArgs<TableItemRefNodeTakeDownMainProperties>> NodeChanged
        {
            // Handlers go into the weak event, which OnNodeChanged fires after it has raised its
            // own PropertyChanged notifications.
            add { itemChangedUiWeakEvent.Add(value); }
            remove { itemChangedUiWeakEvent.Remove(value); }
        }

        public override void Cleanup()
        {
            // Undoes the constructor's subscription so the node no longer calls into this view
            // model, then drops every forwarded subscriber.
            NodeItem.NodeChanged -= OnNodeChanged;
            itemChangedUiWeakEvent.Clear();
        }

        private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeTakeDownMainProperties> e)
        {
            // Each node property is mapped to the view model properties that read it. Derived
            // ones, such as TypeViewModel, BeltActionTypeItemViewModel and MaxValueForSetupEditor,
            // are raised together with their source.
            switch (e.Argument)
            {
                case TableItemRefNodeTakeDownMainProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;

                case TableItemRefNodeTakeDownMainProperties.Type:
                    OnPropertyChanged(() => Type);
                    OnPropertyChanged(() => TypeViewModel);

                    // Only a Type change on the main node fans out. A sibling with no Type of its
                    // own falls back to the main node's Type, so its MaxValueForSetupEditor may
                    // now read a different field. The loop also reaches this node if it is listed
                    // in NodeViewModels.
                    if (IsMainNode)
                    {
                        foreach (
                            var curNode in
                                ParentViewModel.NodeViewModels.OfType
                                    <TableItemNodeTakeDownMainViewModel>())
                        {
                            curNode.UpdateMaxValueForSetupEditor();
                        }
                    }
                    break;

                case TableItemRefNodeTakeDownMainProperties.Value:
                    OnPropertyChanged(() => Value);
                    // MaxValueForSetupEditor may be reading Value, so it is raised here as well.
                    // The MaxValue case below does the same.
                    OnPropertyChanged(() => MaxValueForSetupEditor);
                    break;


                case TableItemRefNodeTakeDownMainProperties.MinValue:
                    OnPropertyChanged(() => MinValue);
                    break;

                case TableItemRefNodeTakeDownMainProperties.MaxValue:
                    OnPropertyChanged(() => MaxValue);
                    OnPropertyChanged(() => MaxValueForSetupEditor);
                    break;

                case TableItemRefNodeTakeDownMainProperties.MinNeedles:
                    OnPropertyChanged(() => MinNeedles);
                    break;

                case TableItemRefNodeTakeDownMainProperties.MaxNeedles:
                    OnPropertyChanged(() => MaxNeedles);
                    break;

                case TableItemRefNodeTakeDownMainProperties.Impulse:
                    OnPropertyChanged(() => Impulse);
                    break;

                case TableItemRefNodeTakeDownMainProperties.TurnBack:
                    OnPropertyChanged(() => TurnBack);
                    break;

                case TableItemRefNodeTakeDownMainProperties.StopMotionControl:
                    OnPropertyChanged(() => StopMotionControl);
                    break;

                case TableItemRefNodeTakeDownMainProperties.BlockingControl:
                    OnPropertyChanged(() => BlockingControl);
                    break;

                case TableItemRefNodeTakeDownMainProperties.CombControl:
                    OnPropertyChanged(() => CombControl);
                    break;

                case TableItemRefNodeTakeDownMainProperties.BeltAction:
                    OnPropertyChanged(() => BeltAction);
                    OnPropertyChanged(()=>BeltActionTypeItemViewModel);
                    break;

                case TableItemRefNodeTakeDownMainProperties.BeltWbValue:
                    OnPropertyChanged(() => BeltWbValue);
                    break;

                case TableItemRefNodeTakeDownMainProperties.BeltRelieveValue:
                    OnPropertyChanged(() => BeltRelieveValue);
                    break;

                case TableItemRefNodeTakeDownMainProperties.IsMaxNeedlesModifiedByUser:
                    OnPropertyChanged(() => IsMaxNeedlesModifiedByUser);
                    break;

                case TableItemRefNodeTakeDownMainProperties.IsMinNeedlesModifiedByUser:
                    OnPropertyChanged(() => IsMinNeedlesModifiedByUser);
                    break;

                case TableItemRefNodeTakeDownMainProperties.IsMinValueModifiedByUser:
                    OnPropertyChanged(() => IsMinValueModifiedByUser);
                    break;

                case TableItemRefNodeTakeDownMainProperties.IsMaxValueModifiedByUser:
                    OnPropertyChanged(() => IsMaxValueModifiedByUser);
                    break;
            }

            // Fired for every argument, including ones no case handles, and only after the
            // PropertyChanged calls. Subscribers therefore see this view model already notified.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeTakeDownMainProperties>(e.Argument));
        }

        private void UpdateMaxValueForSetupEditor()
        {
            // Private, and called from the main node's OnNodeChanged on each sibling of this
            // class.
            OnPropertyChanged(() => MaxValueForSetupEditor);
        }

        internal void UpdateIndex()
        {
            // Only raises the change; the value is recomputed from ParentViewModel.WMFIndex on the
            // next read. A change to that index shows up in bindings only after this method is
            // called.
            OnPropertyChanged(() => WMFIndexSortable);
        }
    }
}
