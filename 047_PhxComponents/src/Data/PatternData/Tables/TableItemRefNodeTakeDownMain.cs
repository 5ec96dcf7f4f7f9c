/*
 * Holds the settings of one node in a take-down table item: nullable machine values (type, value,
 * min/max values and needles, impulse, turn back, three control bytes) and belt values. Each value
 * has an "empty" flag, and four of them have a "modified by user" flag. Every public setter
 * records an undo/redo entry, assigns the field, marks the owning table item modified, raises
 * NodeChanged and usually publishes a TableItemModifyMessage. Process replays those entries
 * through the same setters. CopyTo, the comparison methods and Save/Load treat the fields in a
 * machine group and a belt group, with belt action tied to a single-pattern key of 0.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Each value field sits beside its own is...Empty flag, and the two are stored, copied and
/// compared separately. A node can therefore hold a number while being marked empty, and the
/// comparison methods ignore that number whenever the flag is set.
/// </summary>
internal class TableItemRefNodeTakeDownMain : TableItemRefNodeBase, ITableItemRefNodeTakeDownMain
{
    /// <summary>
    /// Owning table item that receives SetModified calls and leads to the pattern project. It can
    /// be null, and every use goes through the null-conditional operator. Relocate replaces it
    /// without raising any event.
    /// </summary>
    private TableItemRefTakeDownMain tableItemTakeDownMain;
    private string description;
    private WMNType? type;
    /// <summary>
    /// This field has the same name as the implicit setter parameter, so the Value setter must
    /// write this.value to reach the field; a bare value there means the incoming argument.
    /// </summary>
    private ushort? value;
    private bool isValueEmpty;
    private ushort? minValue;
    private bool isMinValueEmpty;
    /// <summary>
    /// The four ...ModifiedByUser flags are saved, loaded, copied and undoable like the others, but
    /// IsDifferentToMainNode never reads them. Two nodes that differ only in these flags therefore
    /// compare as equal.
    /// </summary>
    private bool isMinValueModifiedByUser;
    private ushort? maxValue;
    private bool isMaxValueEmpty;
    private bool isMaxValueModifiedByUser;
    private ushort? minNeedles;
    private bool isMinNeedlesEmpty;
    private bool isMinNeedlesModifiedByUser;
    private ushort? maxNeedles;
    private bool isMaxNeedlesEmpty;
    private bool isMaxNeedlesModifiedByUser;
    private byte? impulse;
    private bool isImpulseEmpty;
    private ushort? turnBack;
    private bool isTurnBackEmpty;
    private byte? stopMotionControl;
    private bool isStopMotionControlEmpty;
    private byte? blockingControl;
    private bool isBlockingControlEmpty;
    private byte? combControl;
    private bool isCombControlEmpty;
    /// <summary>
    /// Belt action and its empty flag are the only fields whose setter, CopyTo branch and Load case
    /// all check singlePatternKey.Key == 0. On a node with any other key they stay at whatever
    /// value they already had.
    /// </summary>
    private BeltActionType? beltAction;
    private bool isBeltActionEmpty;
    private ushort? beltWbValue;
    private bool isBeltWbValueEmpty;
    private byte? beltRelieveValue;
    private bool isBeltRelieveValueEmpty;
    /// <summary>
    /// Subscriptions to NodeChanged are held here instead of in a plain delegate field.
    /// FireChangedEvent is the only place that raises it.
    /// </summary>
    [NotNull]
    private readonly WeakEvent changedEvent = new WeakEvent();

    /// <summary>
    /// The constructor does not call InitDefaults, so every nullable field starts as null and every
    /// flag as false until InitDefaults or Load runs. The singlePatternKey set here can later be
    /// overwritten by the t0 attribute in Load.
    /// </summary>
    public TableItemRefNodeTakeDownMain(TableItemRefTakeDownMain tableItemTakeDownMain, Key16 singlePatternKey)
    {
        this.tableItemTakeDownMain = tableItemTakeDownMain;
        this.singlePatternKey = singlePatternKey;
    }

    /// <summary>
    /// Exposes the owner assigned in the constructor or by Relocate. It is null for a node created
    /// without an owner.
    /// </summary>
    [CanBeNull]
    internal TableItemRefTakeDownMain TableItemTakeDownMain
    {
        get
        {
            return tableItemTakeDownMain;
        }
    }
    /// <summary>
    /// Handlers receive the property enum member that changed, one call per changed property. A
    /// setter given an unchanged value raises nothing.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefNodeTakeDownMainProperties>> NodeChanged
    {
        add
        {
            changedEvent.Add(value);
        }
        remove
        {
            changedEvent.Remove(value);
        }
    }

    /// <summary>
    /// Writes the fields directly instead of using the setters, so no transaction entry,
    /// SetModified call, NodeChanged event or message is produced. The empty flags are left as they
    /// are, while the four modified-by-user flags are reset to false. The belt Wb value starts at
    /// 50 and the relieve value at 1.
    /// </summary>
    internal void InitDefaults()
    {
        description = string.Empty;
        type = WMNType.WM;
        value = 0;
        minValue = 0;
        maxValue = 0;
        isMinValueModifiedByUser = false;
        isMaxValueModifiedByUser = false;
        minNeedles = 0;
        maxNeedles = 0;
        isMinNeedlesModifiedByUser = false;
        isMaxNeedlesModifiedByUser = false;
        impulse = 0;
        turnBack = 0;
        stopMotionControl = 0;
        blockingControl = 0;
        combControl = 0;
        beltAction = BeltActionType.Wb;
        beltWbValue = 50;
        beltRelieveValue = 1;
    }

    /// <summary>
    /// All setters below follow this sequence. An equal value does nothing. Otherwise the old and
    /// new values are recorded, the field is assigned, the owner is marked modified, NodeChanged
    /// fires, and a TableItemModifyMessage is published unless loading or cloning is active.
    /// </summary>
    public string Description
    {
        get { return description; }
        set
        {
            // The guard keeps repeated assignments, such as a UI rebinding the same text, from
            // creating empty undo entries and events. It is an ordinal string comparison, so a
            // case change does count as a change.
            if (description != value)
            {
                // The entry is recorded before the field is overwritten so the old value is still
                // available. Moving this after the assignment would record the new value as both
                // old and new, and undo would then do nothing.
                AddTransactionTask(description, value, TableItemRefNodeTakeDownMainProperties.Description);

                description = value;

                // With no owner the assignment still happens and NodeChanged still fires; only the
                // modified mark is skipped.
                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.Description);
                // During loading or cloning the per-property message is suppressed, so bulk
                // population does not broadcast one TableItemModifyMessage per field. NodeChanged
                // and SetModified still run in that mode.
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Type has no empty flag. IsDifferentToMainNode compares it only when this node's type is
    /// non-null, so a null type never makes two nodes differ.
    /// </summary>
    public WMNType? Type
    {
        get { return type; }
        set
        {
            // Lifted comparison on the nullable enum: null against WM counts as a change, and WM
            // against WM does not.
            if (type != value)
            {
                AddTransactionTask(type, value, TableItemRefNodeTakeDownMainProperties.Type);

                type = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.Type);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as attribute t3 and compared only while IsValueEmpty is false.
    /// </summary>
    public ushort? Value
    {
        get { return value; }
        set
        {
            // null and 0 compare as different here. Setting Value from 0 to null therefore records
            // a transaction and fires NodeChanged.
            if (this.value != value)
            {
                AddTransactionTask(this.value, value, TableItemRefNodeTakeDownMainProperties.Value);

                this.value = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.Value);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as attribute u4, and only when true. Load leaves the field untouched if the attribute
    /// is absent, so a missing u4 means the flag keeps its prior value, which is false on a fresh
    /// node.
    /// </summary>
    public bool IsValueEmpty
    {
        get { return isValueEmpty; }
        set
        {
            if (isValueEmpty != value)
            {
                AddTransactionTask(isValueEmpty, value, TableItemRefNodeTakeDownMainProperties.IsValueEmpty);

                isValueEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsValueEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Paired with IsMinValueEmpty and IsMinValueModifiedByUser. Saved as t4 and compared only
    /// while its empty flag is false.
    /// </summary>
    public ushort? MinValue
    {
        get { return minValue; }
        set
        {
            if (minValue != value)
            {
                AddTransactionTask(minValue, value, TableItemRefNodeTakeDownMainProperties.MinValue);

                minValue = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.MinValue);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as u5 only when true. In IsDifferentToMainNode this flag is compared directly against
    /// the main node's flag even when the values themselves are skipped.
    /// </summary>
    public bool IsMinValueEmpty
    {
        get { return isMinValueEmpty; }
        set
        {
            if (isMinValueEmpty != value)
            {
                AddTransactionTask(isMinValueEmpty, value, TableItemRefNodeTakeDownMainProperties.IsMinValueEmpty);

                isMinValueEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsMinValueEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as m7 when true. Changing it goes through the full setter chain like a value, so it
    /// can be undone.
    /// </summary>
    public bool IsMinValueModifiedByUser
    {
        get { return isMinValueModifiedByUser; }
        set
        {
            if (isMinValueModifiedByUser != value)
            {
                AddTransactionTask(isMinValueModifiedByUser, value, TableItemRefNodeTakeDownMainProperties.IsMinValueModifiedByUser);

                isMinValueModifiedByUser = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsMinValueModifiedByUser);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as m6? No: saved as m5 when true. Not part of any comparison, only of copy, save/load
    /// and undo.
    /// </summary>
    public bool IsMinNeedlesModifiedByUser
    {
        get { return isMinNeedlesModifiedByUser; }
        set
        {
            if (isMinNeedlesModifiedByUser != value)
            {
                AddTransactionTask(isMinNeedlesModifiedByUser, value, TableItemRefNodeTakeDownMainProperties.IsMinNeedlesModifiedByUser);

                isMinNeedlesModifiedByUser = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsMinNeedlesModifiedByUser);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as t5 and compared only while IsMaxValueEmpty is false. No check ties it to MinValue,
    /// so a maximum below the minimum is accepted as is.
    /// </summary>
    public ushort? MaxValue
    {
        get { return maxValue; }
        set
        {
            if (maxValue != value)
            {
                AddTransactionTask(maxValue, value, TableItemRefNodeTakeDownMainProperties.MaxValue);

                maxValue = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.MaxValue);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as u6 only when true. It is compared against the main node regardless of the values.
    /// </summary>
    public bool IsMaxValueEmpty
    {
        get { return isMaxValueEmpty; }
        set
        {
            if (isMaxValueEmpty != value)
            {
                AddTransactionTask(isMaxValueEmpty, value, TableItemRefNodeTakeDownMainProperties.IsMaxValueEmpty);

                isMaxValueEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsMaxValueEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as m8 when true. Not read by the comparison methods.
    /// </summary>
    public bool IsMaxValueModifiedByUser
    {
        get { return isMaxValueModifiedByUser; }
        set
        {
            if (isMaxValueModifiedByUser != value)
            {
                AddTransactionTask(isMaxValueModifiedByUser, value, TableItemRefNodeTakeDownMainProperties.IsMaxValueModifiedByUser);

                isMaxValueModifiedByUser = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsMaxValueModifiedByUser);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as m6 when true. Not read by the comparison methods.
    /// </summary>
    public bool IsMaxNeedlesModifiedByUser
    {
        get { return isMaxNeedlesModifiedByUser; }
        set
        {
            if (isMaxNeedlesModifiedByUser != value)
            {
                AddTransactionTask(isMaxNeedlesModifiedByUser, value, TableItemRefNodeTakeDownMainProperties.IsMaxNeedlesModifiedByUser);

                isMaxNeedlesModifiedByUser = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsMaxNeedlesModifiedByUser);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as t6 and compared only while IsMinNeedlesEmpty is false. Like the other ushort
    /// fields, Load rejects text outside 0 to 65535 and reports it as invalid.
    /// </summary>
    public ushort? MinNeedles
    {
        get { return minNeedles; }
        set
        {
            if (minNeedles != value)
            {
                AddTransactionTask(minNeedles, value, TableItemRefNodeTakeDownMainProperties.MinNeedles);

                minNeedles = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.MinNeedles);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as u7 only when true.
    /// </summary>
    public bool IsMinNeedlesEmpty
    {
        get { return isMinNeedlesEmpty; }
        set
        {
            if (isMinNeedlesEmpty != value)
            {
                AddTransactionTask(isMinNeedlesEmpty, value, TableItemRefNodeTakeDownMainProperties.IsMinNeedlesEmpty);

                isMinNeedlesEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsMinNeedlesEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as t7 and compared only while IsMaxNeedlesEmpty is false. No relation to MinNeedles is
    /// enforced here.
    /// </summary>
    public ushort? MaxNeedles
    {
        get { return maxNeedles; }
        set
        {
            if (maxNeedles != value)
            {
                AddTransactionTask(maxNeedles, value, TableItemRefNodeTakeDownMainProperties.MaxNeedles);

                maxNeedles = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.MaxNeedles);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as u8 only when true.
    /// </summary>
    public bool IsMaxNeedlesEmpty
    {
        get { return isMaxNeedlesEmpty; }
        set
        {
            if (isMaxNeedlesEmpty != value)
            {
                AddTransactionTask(isMaxNeedlesEmpty, value, TableItemRefNodeTakeDownMainProperties.IsMaxNeedlesEmpty);

                isMaxNeedlesEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsMaxNeedlesEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// A byte, saved as t9. Load parses it with byte.TryParse, so stored text such as 300 is
    /// reported as invalid and leaves the field unchanged.
    /// </summary>
    public byte? Impulse
    {
        get { return impulse; }
        set
        {
            if (impulse != value)
            {
                AddTransactionTask(impulse, value, TableItemRefNodeTakeDownMainProperties.Impulse);

                impulse = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.Impulse);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as m1 only when true.
    /// </summary>
    public bool IsImpulseEmpty
    {
        get { return isImpulseEmpty; }
        set
        {
            if (isImpulseEmpty != value)
            {
                AddTransactionTask(isImpulseEmpty, value, TableItemRefNodeTakeDownMainProperties.IsImpulseEmpty);

                isImpulseEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsImpulseEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// A ushort saved as t8. Note that Save writes t8 for turn back before t9 for impulse, the
    /// reverse of the property order.
    /// </summary>
    public ushort? TurnBack
    {
        get { return turnBack; }
        set
        {
            if (turnBack != value)
            {
                AddTransactionTask(turnBack, value, TableItemRefNodeTakeDownMainProperties.TurnBack);

                turnBack = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.TurnBack);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as m0 only when true.
    /// </summary>
    public bool IsTurnBackEmpty
    {
        get { return isTurnBackEmpty; }
        set
        {
            if (isTurnBackEmpty != value)
            {
                AddTransactionTask(isTurnBackEmpty, value, TableItemRefNodeTakeDownMainProperties.IsTurnBackEmpty);

                isTurnBackEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsTurnBackEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// A byte saved as u0 and compared only while its empty flag is false.
    /// </summary>
    public byte? StopMotionControl
    {
        get { return stopMotionControl; }
        set
        {
            if (stopMotionControl != value)
            {
                AddTransactionTask(stopMotionControl, value, TableItemRefNodeTakeDownMainProperties.StopMotionControl);

                stopMotionControl = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.StopMotionControl);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as m2 only when true. This setter follows the same sequence as the others.
    /// </summary>
    public bool IsStopMotionControlEmpty
    {
        get { return isStopMotionControlEmpty; }
        set
        {
            if (isStopMotionControlEmpty != value)
            {
                AddTransactionTask(isStopMotionControlEmpty, value, TableItemRefNodeTakeDownMainProperties.IsStopMotionControlEmpty);
                isStopMotionControlEmpty = value;
                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsStopMotionControlEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }

            }
        }
    }

    /// <summary>
    /// A byte saved as u1.
    /// </summary>
    public byte? BlockingControl
    {
        get { return blockingControl; }
        set
        {
            if (blockingControl != value)
            {
                AddTransactionTask(blockingControl, value, TableItemRefNodeTakeDownMainProperties.BlockingControl);

                blockingControl = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.BlockingControl);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as m3 only when true.
    /// </summary>
    public bool IsBlockingControlEmpty
    {
        get { return isBlockingControlEmpty; }
        set
        {
            if (isBlockingControlEmpty != value)
            {
                AddTransactionTask(isBlockingControlEmpty, value, TableItemRefNodeTakeDownMainProperties.IsBlockingControlEmpty);

                isBlockingControlEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsBlockingControlEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// A byte saved as u2, the last field of the machine group that IsDifferentToMainNode checks.
    /// </summary>
    public byte? CombControl
    {
        get { return combControl; }
        set
        {
            if (combControl != value)
            {
                AddTransactionTask(combControl, value, TableItemRefNodeTakeDownMainProperties.CombControl);

                combControl = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.CombControl);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as m4 only when true.
    /// </summary>
    public bool IsCombControlEmpty
    {
        get { return isCombControlEmpty; }
        set
        {
            if (isCombControlEmpty != value)
            {
                AddTransactionTask(isCombControlEmpty, value, TableItemRefNodeTakeDownMainProperties.IsCombControlEmpty);

                isCombControlEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsCombControlEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }


    /// <summary>
    /// XmlIgnore keeps this out of XmlSerializer output; the file format here comes from Save and
    /// Load instead.
    /// </summary>
    [XmlIgnore]
    public BeltActionType? BeltAction
    {
        get { return beltAction; }
        set
        {
            // The key check is part of the change condition. On a node whose key is not 0, any
            // assignment, including one replayed by Process for undo or redo, is ignored silently,
            // with no transaction and no event.
            if (beltAction != value && singlePatternKey.Key == 0)
            {
                AddTransactionTask(beltAction, value, TableItemRefNodeTakeDownMainProperties.BeltAction);

                beltAction = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.BeltAction);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Same key-0 gate as BeltAction. Saved as k1 when true, but Load only reads k1 when the key is
    /// 0.
    /// </summary>
    [XmlIgnore]
    public bool IsBeltActionEmpty
    {
        get { return isBeltActionEmpty; }
        set
        {
            if (isBeltActionEmpty != value && singlePatternKey.Key == 0)
            {
                AddTransactionTask(isBeltActionEmpty, value, TableItemRefNodeTakeDownMainProperties.IsBeltActionEmpty);

                isBeltActionEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsBeltActionEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as k2. Compared only when the resolved belt action is Wb.
    /// </summary>
    public ushort? BeltWbValue
    {
        get { return beltWbValue; }
        set
        {
            if (beltWbValue != value)
            {
                AddTransactionTask(beltWbValue, value, TableItemRefNodeTakeDownMainProperties.BeltWbValue);

                beltWbValue = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.BeltWbValue);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as k3 only when true.
    /// </summary>
    public bool IsBeltWbValueEmpty
    {
        get { return isBeltWbValueEmpty; }
        set
        {
            if (isBeltWbValueEmpty != value)
            {
                AddTransactionTask(isBeltWbValueEmpty, value, TableItemRefNodeTakeDownMainProperties.IsBeltWbValueEmpty);

                isBeltWbValueEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsBeltWbValueEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// A byte saved as k4. Compared only when the resolved belt action is WbRelieve.
    /// </summary>
    public byte? BeltRelieveValue
    {
        get { return beltRelieveValue; }
        set
        {
            if (beltRelieveValue != value)
            {
                AddTransactionTask(beltRelieveValue, value, TableItemRefNodeTakeDownMainProperties.BeltRelieveValue);

                beltRelieveValue = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.BeltRelieveValue);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Saved as k5 only when true.
    /// </summary>
    public bool IsBeltRelieveValueEmpty
    {
        get { return isBeltRelieveValueEmpty; }
        set
        {
            if (isBeltRelieveValueEmpty != value)
            {
                AddTransactionTask(isBeltRelieveValueEmpty, value, TableItemRefNodeTakeDownMainProperties.IsBeltRelieveValueEmpty);

                isBeltRelieveValueEmpty = value;

                tableItemTakeDownMain?.SetModified();
                FireChangedEvent(TableItemRefNodeTakeDownMainProperties.IsBeltRelieveValueEmpty);
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
    }

    /// <summary>
    /// Walks owner, table, pattern project and its PatternCollection, then returns the first single
    /// pattern across all orders whose inner key equals this node's key. Returns null if any link
    /// is missing or nothing matches; if several patterns share the key, only the first in
    /// enumeration order is returned.
    /// </summary>
    public ISinglePatternData FindSinglePattern()
    {
        PatternCollection patternCollection = tableItemTakeDownMain?.Table?.PatternProject?.PatternCollection;
        return patternCollection?.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
    }

    /// <summary>
    /// Resolves the project through the owner and its table, giving null for a node without an
    /// owner or whose owner has no table.
    /// </summary>
    public override PatternProjectData PatternProject
    {
        get
        {
            return tableItemTakeDownMain?.Table?.PatternProject;
        }
    }

    /// <summary>
    /// Copies through the target's setters, so each differing field on the target records its own
    /// transaction entry and fires its own event. Equal values are skipped by those setters.
    /// </summary>
    public void CopyTo(ITableItemRefNodeTakeDownMain target, bool withEmptyDescription)
    {
        // Description is copied when it is non-empty, or always when withEmptyDescription is true.
        // For example, an empty source description with withEmptyDescription false leaves the
        // target's description as it was. The non-short-circuit | evaluates both operands, which
        // has no side effect here.
        if (!string.IsNullOrEmpty(description) | withEmptyDescription)
        {
            target.Description = description;
        }
        // The remaining fields are copied unconditionally in pairs, each value followed by its
        // flags.
        target.Type = type;
        target.Value = value;
        target.IsValueEmpty = isValueEmpty;
        target.MinValue = minValue;
        target.IsMinValueEmpty = isMinValueEmpty;
        target.IsMinValueModifiedByUser = isMinValueModifiedByUser;
        target.MaxValue = maxValue;
        target.IsMaxValueEmpty = isMaxValueEmpty;
        target.IsMaxValueModifiedByUser = isMaxValueModifiedByUser;
        target.MinNeedles = minNeedles;
        target.IsMinNeedlesEmpty = isMinNeedlesEmpty;
        target.IsMinNeedlesModifiedByUser = isMinNeedlesModifiedByUser;
        target.MaxNeedles = maxNeedles;
        target.IsMaxNeedlesEmpty = isMaxNeedlesEmpty;
        target.IsMaxNeedlesModifiedByUser = isMaxNeedlesModifiedByUser;
        target.Impulse = impulse;
        target.IsImpulseEmpty = isImpulseEmpty;
        target.TurnBack = turnBack;
        target.IsTurnBackEmpty = isTurnBackEmpty;
        target.StopMotionControl = stopMotionControl;
        target.IsStopMotionControlEmpty = isStopMotionControlEmpty;
        target.BlockingControl = blockingControl;
        target.IsBlockingControlEmpty = isBlockingControlEmpty;
        target.CombControl = combControl;
        target.IsCombControlEmpty = isCombControlEmpty;
        // Belt action and its flag are pushed only from a key-0 source. The target's own setter
        // also applies its key check, so both nodes must have key 0 for the value to arrive.
        if (singlePatternKey.Key == 0)
        {
            target.BeltAction = beltAction;
            target.IsBeltActionEmpty = isBeltActionEmpty;
        }
        // Belt Wb and relieve values are copied whatever the key.
        target.BeltWbValue = beltWbValue;
        target.IsBeltWbValueEmpty = isBeltWbValueEmpty;
        target.BeltRelieveValue = beltRelieveValue;
        target.IsBeltRelieveValueEmpty = isBeltRelieveValueEmpty;
    }

    /// <summary>
    /// This overload always throws NotImplementedException. Callers must use the overload that
    /// takes isWMF.
    /// </summary>
    public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
    {
        throw new NotImplementedException("Use IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool isWMF)");
    }

    /// <summary>
    /// Returns true as soon as one compared item differs, checking the description first and then
    /// one group chosen by isWMF: the machine group when true, the belt group when false. A full
    /// comparison needs two calls, as IsEqual makes.
    /// </summary>
    public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool isWMF, bool withDescription = true)
    {
        // The hard cast requires mainNodeBase to be a TableItemRefNodeTakeDownMain; any other type
        // throws InvalidCastException. IsEqual filters with "as" before calling.
        var typedMainNodeBase = (TableItemRefNodeTakeDownMain)mainNodeBase;
        if (withDescription)
        {
            // Both descriptions pass through TranslationManager.GetTextByGID, with null replaced
            // by the text "null", and the returned texts are compared ordinally. What decides the
            // result is the returned text, so two different identifiers that return the same text
            // count as equal.
            if (string.CompareOrdinal(TranslationManager.GetTextByGID(description ?? "null"), TranslationManager.GetTextByGID(typedMainNodeBase.description ?? "null")) != 0)
            {
                return true;
            }
        }
        if (isWMF)
        {
            {
                // The type is compared only when this node has one. For example, this null against
                // main WM is not a difference, while this WM against main null is.
                if (type != null)
                {
                    var mainValue = type;
                    var mainMainValue = typedMainNodeBase.type;
                    if (mainValue != mainMainValue)
                    {
                        return true;
                    }
                }
            }
            {
                // This pattern repeats for every value below. The value is compared only when this
                // node's empty flag is false and its value is non-null, and then the empty flags
                // are compared separately. For example, 5 against 7 with both flags false returns
                // true; both flags true returns false whatever the numbers are; this null against
                // main 7 with equal flags returns false.
                if (isValueEmpty == false)
                {
                    if (value != null)
                    {
                        // The widening to int? does not change the result of the comparison; the
                        // same cast pattern is used for both byte and ushort fields.
                        var mainValue = (int?)value;
                        var mainMainValue = (int?)typedMainNodeBase.value;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                // Checked even when the value comparison above was skipped, so a node marked empty
                // still differs from a main node that is not marked empty.
                if (isValueEmpty != typedMainNodeBase.isValueEmpty)
                {
                    return true;
                }
            }
            {
                if (isMinValueEmpty == false)
                {
                    if (minValue != null)
                    {
                        var mainValue = (int?)minValue;
                        var mainMainValue = (int?)typedMainNodeBase.minValue;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                if (isMinValueEmpty != typedMainNodeBase.isMinValueEmpty)
                {
                    return true;
                }
            }
            {
                if (isMaxValueEmpty == false)
                {
                    if (maxValue != null)
                    {
                        var mainValue = (int?)maxValue;
                        var mainMainValue = (int?)typedMainNodeBase.maxValue;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                if (isMaxValueEmpty != typedMainNodeBase.isMaxValueEmpty)
                {
                    return true;
                }
            }
            {
                if (isMinNeedlesEmpty == false)
                {
                    if (minNeedles != null)
                    {
                        var mainValue = (int?)minNeedles;
                        var mainMainValue = (int?)typedMainNodeBase.minNeedles;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                if (isMinNeedlesEmpty != typedMainNodeBase.isMinNeedlesEmpty)
                {
                    return true;
                }
            }
            {
                if (isMaxNeedlesEmpty == false)
                {
                    if (maxNeedles != null)
                    {
                        var mainValue = (int?)maxNeedles;
                        var mainMainValue = (int?)typedMainNodeBase.maxNeedles;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                if (isMaxNeedlesEmpty != typedMainNodeBase.isMaxNeedlesEmpty)
                {
                    return true;
                }
            }
            {
                if (isImpulseEmpty == false)
                {
                    if (impulse != null)
                    {
                        var mainValue = (int?)impulse;
                        var mainMainValue = (int?)typedMainNodeBase.impulse;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                if (isImpulseEmpty != typedMainNodeBase.isImpulseEmpty)
                {
                    return true;
                }
            }
            {
                if (isTurnBackEmpty == false)
                {
                    if (turnBack != null)
                    {
                        var mainValue = (int?)turnBack;
                        var mainMainValue = (int?)typedMainNodeBase.turnBack;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                if (isTurnBackEmpty != typedMainNodeBase.isTurnBackEmpty)
                {
                    return true;
                }
            }
            {
                // The three control bytes follow the same value-then-flag pattern as the fields
                // above.
                if (isStopMotionControlEmpty == false)
                {
                    if (stopMotionControl != null)
                    {
                        var mainValue = (int?)stopMotionControl;
                        var mainMainValue = (int?)typedMainNodeBase.stopMotionControl;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                if (isStopMotionControlEmpty != typedMainNodeBase.isStopMotionControlEmpty)
                {
                    return true;
                }
            }
            {
                if (isBlockingControlEmpty == false)
                {
                    if (blockingControl != null)
                    {
                        var mainValue = (int?)blockingControl;
                        var mainMainValue = (int?)typedMainNodeBase.blockingControl;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                if (isBlockingControlEmpty != typedMainNodeBase.isBlockingControlEmpty)
                {
                    return true;
                }
            }
            {
                if (isCombControlEmpty == false)
                {
                    if (combControl != null)
                    {
                        var mainValue = (int?)combControl;
                        var mainMainValue = (int?)typedMainNodeBase.combControl;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                if (isCombControlEmpty != typedMainNodeBase.isCombControlEmpty)
                {
                    return true;
                }
            }
        }
        else
        {
            {
                // Belt group: the belt action is compared like the values above, only when this
                // node's flag is false and its action is non-null.
                if (isBeltActionEmpty == false)
                {
                    if (beltAction != null)
                    {
                        var mainValue = beltAction;
                        var mainMainValue = typedMainNodeBase.beltAction;
                        if (mainValue != mainMainValue)
                        {
                            return true;
                        }
                    }
                }
            }
            {
                if (isBeltActionEmpty != typedMainNodeBase.isBeltActionEmpty)
                {
                    return true;
                }
            }
            // The action that picks which belt value matters is resolved from this node, then the
            // main node, then Wb. For example, this null and main WbRelieve gives WbRelieve, so
            // only relieve values are compared. Any other action compares neither belt value.
            var localBeltActionType = beltAction ?? typedMainNodeBase.BeltAction ?? BeltActionType.Wb;
            // With Wb, the Wb value and its empty flag are compared using the same pattern.
            if (localBeltActionType == BeltActionType.Wb)
            {
                {
                    if (isBeltWbValueEmpty == false)
                    {
                        if (beltWbValue != null)
                        {
                            var mainValue = (int?)beltWbValue;
                            var mainMainValue = (int?)typedMainNodeBase.beltWbValue;
                            if (mainValue != mainMainValue)
                            {
                                return true;
                            }
                        }
                    }
                }
                {
                    if (isBeltWbValueEmpty != typedMainNodeBase.isBeltWbValueEmpty)
                    {
                        return true;
                    }
                }
            }
            // A separate if rather than else if, but the resolved action can match at most one of
            // these two branches.
            if (localBeltActionType == BeltActionType.WbRelieve)
            {
                {
                    if (isBeltRelieveValueEmpty == false)
                    {
                        if (beltRelieveValue != null)
                        {
                            var mainValue = (int?)beltRelieveValue;
                            var mainMainValue = (int?)typedMainNodeBase.beltRelieveValue;
                            if (mainValue != mainMainValue)
                            {
                                return true;
                            }
                        }
                    }
                }
                {
                    if (isBeltRelieveValueEmpty != typedMainNodeBase.isBeltRelieveValueEmpty)
                    {
                        return true;
                    }
                }
            }
        }
        // Reached only when nothing in the description or the chosen group differed.
        return false;
    }

    /// <summary>
    /// Equal means the same runtime type and no difference in either group, with the description
    /// included. A null or differently typed argument returns false.
    /// </summary>
    public bool IsEqual(ITableItemRefNodeBase other)
    {
        var valueToCompare = other as TableItemRefNodeTakeDownMain;
        if (valueToCompare == null)
        {
            return false;
        }
        // Machine group, description included.
        if (IsDifferentToMainNode(valueToCompare, true))
        {
            return false;
        }
        // Belt group. Being part of this call, the description is compared a second time, which
        // cannot change the result.
        if (IsDifferentToMainNode(valueToCompare, false))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same as IsEqual but passes withDescription false to both calls, so only the machine and belt
    /// groups decide.
    /// </summary>
    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
    {
        var valueToCompare = other as TableItemRefNodeTakeDownMain;
        if (valueToCompare == null)
        {
            return false;
        }
        if (IsDifferentToMainNode(valueToCompare, true, false))
        {
            return false;
        }
        if (IsDifferentToMainNode(valueToCompare, false, false))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Moves the node to a new owner. Later setters call SetModified on the new owner, and
    /// PatternProject and FindSinglePattern resolve through it. Nothing is recorded for undo and no
    /// event fires.
    /// </summary>
    internal void Relocate(TableItemRefTakeDownMain modifyEnqueue)
    {
        this.tableItemTakeDownMain = modifyEnqueue;
    }

    /// <summary>
    /// Raises NodeChanged with the changed property's enum member as the payload.
    /// </summary>
    private void FireChangedEvent(TableItemRefNodeTakeDownMainProperties property)
    {
        changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeTakeDownMainProperties>(property));
    }

    /// <summary>
    /// Entries are only added when a TransactionManagerAccess instance exists and a transaction is
    /// open. Otherwise the edit simply happens with nothing to undo.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    /// <summary>
    /// Applies a recorded entry: Undo assigns the entry's old value and any other process type
    /// assigns the new value. Assignment goes through the public setters, so undo and redo mark the
    /// owner modified, fire NodeChanged and publish messages just as a user edit would.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        Enum property = dataTaskRef.Property;
        // Entries recorded for other kinds of objects carry other property enums and are ignored
        // here rather than rejected.
        if (!(property is TableItemRefNodeTakeDownMainProperties))
        {
            return;
        }

        // Each case casts the entry to the IDataTaskRef type matching the field: bool for flags,
        // ushort? or byte? for numbers, string for the description, and the nullable enums. A
        // mismatched entry would throw InvalidCastException.
        switch ((TableItemRefNodeTakeDownMainProperties)property)
        {

            case TableItemRefNodeTakeDownMainProperties.Type:

                Type = processType == ProcessType.Undo ? ((IDataTaskRef<WMNType?>)dataTaskRef).OldValue : ((IDataTaskRef<WMNType?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.Value:

                Value = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsValueEmpty:

                IsValueEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.MinValue:

                MinValue = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsMinValueEmpty:

                IsMinValueEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsMinValueModifiedByUser:

                IsMinValueModifiedByUser = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsMinNeedlesModifiedByUser:

                IsMinNeedlesModifiedByUser = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.MaxValue:

                MaxValue = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsMaxValueEmpty:

                IsMaxValueEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsMaxValueModifiedByUser:

                IsMaxValueModifiedByUser = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsMaxNeedlesModifiedByUser:

                IsMaxNeedlesModifiedByUser = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.MinNeedles:

                MinNeedles = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsMinNeedlesEmpty:

                IsMinNeedlesEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.MaxNeedles:

                MaxNeedles = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsMaxNeedlesEmpty:

                IsMaxNeedlesEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.TurnBack:

                TurnBack = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsTurnBackEmpty:

                IsTurnBackEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.Impulse:

                Impulse = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsImpulseEmpty:

                IsImpulseEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.StopMotionControl:

                StopMotionControl = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsStopMotionControlEmpty:

                IsStopMotionControlEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.BlockingControl:

                BlockingControl = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsBlockingControlEmpty:

                IsBlockingControlEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.CombControl:

                CombControl = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsCombControlEmpty:

                IsCombControlEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;

            // The description case sits here after the control flags. Its position in the switch
            // has no effect on the result.
            case TableItemRefNodeTakeDownMainProperties.Description:

                Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;

                break;
            // Goes through the key-gated BeltAction setter, so on a node whose key is not 0 this
            // replay changes nothing.
            case TableItemRefNodeTakeDownMainProperties.BeltAction:

                BeltAction = processType == ProcessType.Undo ? ((IDataTaskRef<BeltActionType?>)dataTaskRef).OldValue : ((IDataTaskRef<BeltActionType?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsBeltActionEmpty:

                IsBeltActionEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.BeltWbValue:

                BeltWbValue = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsBeltWbValueEmpty:

                IsBeltWbValueEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.BeltRelieveValue:

                BeltRelieveValue = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;

                break;
            case TableItemRefNodeTakeDownMainProperties.IsBeltRelieveValueEmpty:

                IsBeltRelieveValueEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;

                break;

            // An enum member of this property type with no case here throws. Any new property
            // needs its own case, or its undo fails.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Writes every field as an attribute of targetNode. It returns targetNode when attributes were
    /// written, or null when the schema version is -1.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // The format version comes from the storage schema. -1 means "do not write", 2 is the only
        // format this method writes, and anything else throws.
        int localVersion = schema[StorageDataIdentifier.dataset225];
        if (localVersion == -1)
        {
            return null;
        }
        else if (localVersion == 2)
        {
            // Key 0 is not written. Load then keeps the key given to the constructor, so the
            // constructor key matters for key-0 nodes.
            if (singlePatternKey.Key != 0)
            {
                targetNode.SetAttributeValue("t0", (int)singlePatternKey.Key);
            }
            // Nullable values are written with ToString, which gives an empty string for null.
            // Load turns an empty string back into null, so null survives a round trip, and enums
            // are written as member names that Load reads with Enum.TryParse.
            targetNode.SetAttributeValue("t1", type.ToString());
            if (!string.IsNullOrEmpty(description))
            {
                targetNode.SetAttributeValue("t2", description);
            }
            // Values are always written even when their empty flag is set, so the stored number is
            // kept alongside the flag.
            targetNode.SetAttributeValue("t3", value.ToString());

            targetNode.SetAttributeValue("t4", minValue.ToString());
            targetNode.SetAttributeValue("t5", maxValue.ToString());

            targetNode.SetAttributeValue("t6", minNeedles.ToString());
            targetNode.SetAttributeValue("t7", maxNeedles.ToString());

            targetNode.SetAttributeValue("t8", turnBack.ToString());
            targetNode.SetAttributeValue("t9", impulse.ToString());
            targetNode.SetAttributeValue("u0", stopMotionControl.ToString());
            targetNode.SetAttributeValue("u1", blockingControl.ToString());
            targetNode.SetAttributeValue("u2", combControl.ToString());
            // Flags are written only when true. Load never resets a flag that has no attribute, so
            // it relies on the node starting with its flags false.
            if (isValueEmpty)
            {
                targetNode.SetAttributeValue("u4", isValueEmpty);
            }
            if (isMinValueEmpty)
            {
                targetNode.SetAttributeValue("u5", isMinValueEmpty);
            }
            if (isMaxValueEmpty)
            {
                targetNode.SetAttributeValue("u6", isMaxValueEmpty);
            }
            if (isMinNeedlesEmpty)
            {
                targetNode.SetAttributeValue("u7", isMinNeedlesEmpty);
            }
            if (isMaxNeedlesEmpty)
            {
                targetNode.SetAttributeValue("u8", isMaxNeedlesEmpty);
            }
            if (isTurnBackEmpty)
            {
                targetNode.SetAttributeValue("m0", isTurnBackEmpty);
            }
            if (isImpulseEmpty)
            {
                targetNode.SetAttributeValue("m1", isImpulseEmpty);
            }
            if (isStopMotionControlEmpty)
            {
                targetNode.SetAttributeValue("m2", isStopMotionControlEmpty);
            }
            if (isBlockingControlEmpty)
            {
                targetNode.SetAttributeValue("m3", isBlockingControlEmpty);
            }
            if (isCombControlEmpty)
            {
                targetNode.SetAttributeValue("m4", isCombControlEmpty);
            }
            // The modified-by-user flags follow the same write-only-when-true rule as the empty
            // flags.
            if (isMinNeedlesModifiedByUser)
            {
                targetNode.SetAttributeValue("m5", isMinNeedlesModifiedByUser);
            }
            if (isMaxNeedlesModifiedByUser)
            {
                targetNode.SetAttributeValue("m6", isMaxNeedlesModifiedByUser);
            }
            if (isMinValueModifiedByUser)
            {
                targetNode.SetAttributeValue("m7", isMinValueModifiedByUser);
            }
            if (isMaxValueModifiedByUser)
            {
                targetNode.SetAttributeValue("m8", isMaxValueModifiedByUser);
            }

            // Belt action is written whatever the key, but Load ignores k0 and k1 unless the
            // node's key is 0.
            targetNode.SetAttributeValue("k0", beltAction.ToString());
            if (isBeltActionEmpty)
            {
                targetNode.SetAttributeValue("k1", isBeltActionEmpty);
            }
            targetNode.SetAttributeValue("k2", beltWbValue.ToString());
            if (isBeltWbValueEmpty)
            {
                targetNode.SetAttributeValue("k3", isBeltWbValueEmpty);
            }
            targetNode.SetAttributeValue("k4", beltRelieveValue.ToString());
            if (isBeltRelieveValueEmpty)
            {
                targetNode.SetAttributeValue("k5", isBeltRelieveValueEmpty);
            }


            // In this branch t1 and the other value attributes are always written, so the
            // condition holds and the version attribute v is always added.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", localVersion);
            }
        }
        else
        {
            // Any schema version other than -1 and 2 stops the save with VersionNotFoundException,
            // naming this type and the version.
            throw new VersionNotFoundException(GetType().FullName + ": " + localVersion);
        }

        // For version 2 this returns targetNode because attributes were always written.
        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <summary>
    /// Reads attributes one at a time into the fields directly, bypassing the setters, so loading
    /// records no transactions, fires no events and does not mark the owner modified. Returns false
    /// only for an unsupported version.
    /// </summary>
    public bool Load(YElement node)
    {
        // Both version 1 and version 2 are read by the same loop. The only version-specific step
        // is the description remapping after it.
        int localVersion = node.VersionAttribute();

        if (localVersion >= 1 && localVersion <= 2)
        {
            // Walks the attributes in document order until the EndAttribute marker. Each case
            // reads the current attribute's value, and a failed read or parse records an error and
            // moves on without aborting.
            for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.EndAttribute; xmlKind = node.AttribIteratorXmlKindNext())
            {
                switch (xmlKind)
                {
                    case XmlKind.Version:
                        break;

                    // The key must be read before k0 and k1, which check it. Save writes t0 first,
                    // so files it produced satisfy this. Being an out argument, the field is
                    // assigned by the call even when the call reports failure.
                    case XmlKind.t0:
                        if (!node.AttribIteratorValue(out singlePatternKey))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    // Empty text sets the type to null. Text that is not a WMNType member is
                    // reported and leaves the current type unchanged.
                    case XmlKind.t1:
                        if (node.AttribIteratorValue(out string typeString))
                        {
                            if (string.IsNullOrEmpty(typeString))
                            {
                                type = null;
                            }
                            else if (Enum.TryParse(typeString, out WMNType typeInt))
                            {
                                type = (WMNType?)typeInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.t2:

                        // The empty block means success needs no further work. As an out argument,
                        // description is overwritten by the call whether or not it succeeds.
                        if (node.AttribIteratorValue(out description))
                        {
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;

                    // Every numeric case follows this shape: empty text gives null, text that
                    // parses gives the number, and anything else is reported while the field keeps
                    // its previous value, such as the InitDefaults value.
                    case XmlKind.t3:
                        if (node.AttribIteratorValue(out string valueString))
                        {
                            if (string.IsNullOrEmpty(valueString))
                            {
                                value = null;
                            }
                            else if (ushort.TryParse(valueString, out ushort valueUInt))
                            {
                                value = valueUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.t4:
                        if (node.AttribIteratorValue(out string minValueString))
                        {
                            if (string.IsNullOrEmpty(minValueString))
                            {
                                minValue = null;
                            }
                            else if (ushort.TryParse(minValueString, out ushort minValueUInt))
                            {
                                minValue = minValueUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.t5:
                        if (node.AttribIteratorValue(out string maxValueString))
                        {
                            if (string.IsNullOrEmpty(maxValueString))
                            {
                                maxValue = null;
                            }
                            else if (ushort.TryParse(maxValueString, out ushort maxValueUInt))
                            {
                                maxValue = maxValueUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.t6:
                        if (node.AttribIteratorValue(out string minNeedlesString))
                        {
                            if (string.IsNullOrEmpty(minNeedlesString))
                            {
                                minNeedles = null;
                            }
                            else if (ushort.TryParse(minNeedlesString, out ushort minNeedlesUInt))
                            {
                                minNeedles = minNeedlesUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.t7:
                        if (node.AttribIteratorValue(out string maxNeedlesString))
                        {
                            if (string.IsNullOrEmpty(maxNeedlesString))
                            {
                                maxNeedles = null;
                            }
                            else if (ushort.TryParse(maxNeedlesString, out ushort maxNeedlesUInt))
                            {
                                maxNeedles = maxNeedlesUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.t8:
                        if (node.AttribIteratorValue(out string turnBackString))
                        {
                            if (string.IsNullOrEmpty(turnBackString))
                            {
                                turnBack = null;
                            }
                            else if (ushort.TryParse(turnBackString, out ushort turnBackUInt))
                            {
                                turnBack = turnBackUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    // Impulse and the three control values are bytes, so the range check here is 0
                    // to 255 rather than the ushort range above.
                    case XmlKind.t9:
                        if (node.AttribIteratorValue(out string impulseString))
                        {
                            if (string.IsNullOrEmpty(impulseString))
                            {
                                impulse = null;
                            }
                            else if (byte.TryParse(impulseString, out byte impulseByte))
                            {
                                impulse = impulseByte;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.u0:
                        if (node.AttribIteratorValue(out string stopMotionControlString))
                        {
                            if (string.IsNullOrEmpty(stopMotionControlString))
                            {
                                stopMotionControl = null;
                            }
                            else if (byte.TryParse(stopMotionControlString, out byte stopMotionControlUInt))
                            {
                                stopMotionControl = stopMotionControlUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.u1:
                        if (node.AttribIteratorValue(out string blockingControlString))
                        {
                            if (string.IsNullOrEmpty(blockingControlString))
                            {
                                blockingControl = null;
                            }
                            else if (byte.TryParse(blockingControlString, out byte blockingControlUInt))
                            {
                                blockingControl = blockingControlUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.u2:
                        if (node.AttribIteratorValue(out string combControlString))
                        {
                            if (string.IsNullOrEmpty(combControlString))
                            {
                                combControl = null;
                            }
                            else if (byte.TryParse(combControlString, out byte combControlUInt))
                            {
                                combControl = combControlUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    // Flag cases read straight into the field through an out argument, so the
                    // field is assigned even when the read fails and an error is reported.
                    case XmlKind.u4: //isValueEmpty
                        if (!node.AttribIteratorValue(out isValueEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.u5: //isMinValueEmpty
                        if (!node.AttribIteratorValue(out isMinValueEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.u6: //isMaxValueEmpty
                        if (!node.AttribIteratorValue(out isMaxValueEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.u7://isMinNeedlesEmpty:
                        if (!node.AttribIteratorValue(out isMinNeedlesEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.u8://isMaxNeedlesEmpty:
                        if (!node.AttribIteratorValue(out isMaxNeedlesEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.m0://isTurnBackEmpty:
                        if (!node.AttribIteratorValue(out isTurnBackEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.m1://isImpulseEmpty:
                        if (!node.AttribIteratorValue(out isImpulseEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.m2://isStopMotionControlEmpty:
                        if (!node.AttribIteratorValue(out isStopMotionControlEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.m3://isBlockingControlEmpty:
                        if (!node.AttribIteratorValue(out isBlockingControlEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.m4://isCombControlEmpty:
                        if (!node.AttribIteratorValue(out isCombControlEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.m5://isMinNeedlesModifiedByUser:
                        if (!node.AttribIteratorValue(out isMinNeedlesModifiedByUser))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.m6://isMaxNeedlesModifiedByUser:
                        if (!node.AttribIteratorValue(out isMaxNeedlesModifiedByUser))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.m7://isMinValueModifiedByUser:
                        if (!node.AttribIteratorValue(out isMinValueModifiedByUser))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.m8://isMaxValueModifiedByUser:
                        if (!node.AttribIteratorValue(out isMaxValueModifiedByUser))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    // On a node whose key is not 0 the attribute is skipped without any report, so
                    // belt action keeps its current value.
                    case XmlKind.k0:
                        if (singlePatternKey.Key != 0)
                        {
                            break;
                        }

                        if (node.AttribIteratorValue(out string beltActionString))
                        {
                            if (string.IsNullOrEmpty(beltActionString))
                            {
                                beltAction = null;
                            }
                            else if (Enum.TryParse(beltActionString, out BeltActionType tryBeltActionType))
                            {
                                beltAction = tryBeltActionType;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    // Same key gate as k0 for the belt action's empty flag.
                    case XmlKind.k1://isBeltActionEmpty:
                        if (singlePatternKey.Key != 0)
                        {
                            break;
                        }

                        if (!node.AttribIteratorValue(out isBeltActionEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    // Belt Wb and relieve values are read whatever the key, matching Save, which
                    // writes them whatever the key.
                    case XmlKind.k2://BeltWbValue:
                        if (node.AttribIteratorValue(out string beltWbValueString))
                        {
                            if (string.IsNullOrEmpty(beltWbValueString))
                            {
                                beltWbValue = null;
                            }
                            else if (ushort.TryParse(beltWbValueString, out ushort beltWbValueUInt))
                            {
                                beltWbValue = beltWbValueUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.k3://isBeltWbValueEmpty:
                        if (!node.AttribIteratorValue(out isBeltWbValueEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.k4://BeltRelieveValue:
                        if (node.AttribIteratorValue(out string beltRelieveValueString))
                        {
                            if (string.IsNullOrEmpty(beltRelieveValueString))
                            {
                                beltRelieveValue = null;
                            }
                            else if (byte.TryParse(beltRelieveValueString, out byte beltRelieveValueUInt))
                            {
                                beltRelieveValue = beltRelieveValueUInt;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.k5://isBeltRelieveValueEmpty:
                        if (!node.AttribIteratorValue(out isBeltRelieveValueEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                        }
                        break;

                    // Unknown attribute kinds produce a ValueIgnored warning rather than an error,
                    // and the load still succeeds.
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            // Runs after all attributes are read, so it sees the final description. It applies to
            // version-1 data only.
            if (node.VersionAttribute() == 1)
            {
                // One specific description identifier is replaced by another, and a second
                // identifier is cleared to empty. Both tests ignore case, and any other text is
                // kept.
                if (string.Compare("gid:{B87C10B0-77CB-11d3-BE11-00A0C9ECEF97}", description, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    description = "gid:{DFD19B80-69F6-4668-9FAF-C0E8C8CB7643}";
                }
                if (string.Compare("gid:{B87C10AF-77CB-11d3-BE11-00A0C9ECEF97}", description, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    description = string.Empty;
                }
            }
        }
        else
        {
            // Versions outside 1 to 2, including a missing version, are reported as unsupported.
            // The method returns false with no field changed.
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
            return false;
        }

        // Reached for versions 1 and 2 even if individual attributes were reported as invalid.
        // Those errors appear only in the file report.
        return true;
    }
}
