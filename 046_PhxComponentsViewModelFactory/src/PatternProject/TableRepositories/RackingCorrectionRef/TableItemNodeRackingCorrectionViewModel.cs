/*
 * Edits one node of a racking correction table item, exposing its correction, direction,
 * overracking and speed values per bed as nullable properties backed directly by the wrapped node.
 * Every setter follows one path: skip if the value is unchanged, otherwise open a transaction with
 * a property-specific id, clear the owning item's IsOverwritable flag and write the value into the
 * node. Setters raise no notifications themselves. The node's NodeChanged event drives
 * OnNodeChanged, which raises the matching property notifications and then re-fires the change to
 * this class's own subscribers. The subscription made in the constructor stays until Cleanup
 * removes it, and UpdateIndex must be called from outside when the item's VciIndex changes.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;

using Data;
using Data.PatternData.Tables;
using Infrastructure;
using ViewModelFactory.Base.Table.Node;
using ViewModelFactory.StaticRepositories.DirectionType;
using static ViewModelFactory.ViewModel;
using static Phx.Components.Infrastructure.ValueRanges;

/// <summary>
/// The table item node rackingCorrectionViewModel.
/// </summary>
public class TableItemNodeRackingCorrectionViewModel : TableItemNodeBaseViewModel<TableRackingCorrectionViewModel, ITableItemRefNodeRackingCorrection>,
                                                       ITableItemNodeRackingCorrectionViewModel
{
    /// <summary>
    /// Backs the public NodeChanged event: handlers added through its accessors are stored here,
    /// fired at the end of OnNodeChanged with the same property value the node reported, and
    /// dropped by Cleanup.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemNodeRackingCorrectionViewModel"/> class.
    /// </summary>
    public TableItemNodeRackingCorrectionViewModel(TableItemRackingCorrectionViewModel parentViewModel, ITableItemRefNodeRackingCorrection node)
        : base(parentViewModel.ParentViewModel, node)
    {
        // The item view model is kept apart from the table passed to the base constructor, because
        // every setter clears its IsOverwritable flag and VciIndexSortable reads its VciIndex.
        ParentViewModel = parentViewModel;

        // This subscription is the only route by which node changes reach bindings, whether they
        // come from these setters or from other code writing to the node. Cleanup removes it;
        // until then the node's event holds a reference to this view model.
        NodeItem.NodeChanged += OnNodeChanged;
    }

    /// <inheritdoc/>
    public uint? VciIndexSortable
    {
        get
        {
            if (false /* other version: ParentViewModel.ItemType == TableItemRackingCorrectionType.Mixed (no mixed racking correction items here) */)
            {
                // Increase the variation to unlimited
                return uint.MaxValue;
            }

            // The sort key is derived from the owning item's VciIndex, so it is null whenever the
            // item has no index. The value is not cached; UpdateIndex tells bindings to read it
            // again.
            if (ParentViewModel.VciIndex.HasValue)
            {
                // The main node takes the item's block start and other nodes add their pattern
                // key, so sub-nodes sort right after their item. Example: VciIndex 3 gives 3000
                // for the main node, and a node whose SinglePatternKey.Key is 7 gets 3000 + 7 =
                // 3007.
                return IsMainNode
                    ? (uint)(ParentViewModel.VciIndex.Value * 1000)
                    : (uint)(ParentViewModel.VciIndex.Value * 1000 + NodeItem.SinglePatternKey.Key);
            }

            // Without an index the node has no sort position at all, rather than a default of
            // zero.
            return null;
        }
    }

    /// <summary>
    /// Gets or sets the correction of the additional bed front.
    /// </summary>
    public sbyte? CorrectionAdditionalBedFront
    {
        get => NodeItem.CorrectionAdditionalBedFront;
        set
        {
            // The equality check on the nullable value stops a binding that writes back the
            // current value from opening a transaction and clearing the item's overwritable flag.
            // Null compared with null counts as unchanged; null compared with a number counts as a
            // change.
            if (CorrectionAdditionalBedFront != value)
            {
                // Each property has its own transaction id, so the flag reset and the value write
                // run as one unit labelled by the edited field.
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionCorrectionAdditionalBedFront,
                    () =>
                    {
                        // Any manual edit of a node value marks the whole owning item as no longer
                        // overwritable. The flag is cleared before the value is written.
                        ParentViewModel.IsOverwritable = false;

                        // No OnPropertyChanged is raised here. The notification comes back through
                        // the node's NodeChanged event and OnNodeChanged.
                        NodeItem.CorrectionAdditionalBedFront = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets the maximum value of the correction. <see cref="Table_RackingCorrection_Correction_MaxValue"/>
    /// </summary>
    public ushort ValueRangeMaximumCorrection => Table_RackingCorrection_Correction_MaxValue;

    /// <summary>
    /// Gets the minimum value of the correction. <see cref="Table_RackingCorrection_Correction_MinValue"/>
    /// </summary>
    public ushort ValueRangeMinimumCorrection => Table_RackingCorrection_Correction_MinValue;

    /// <summary>
    /// Gets the maximum value of the Overracking. <see cref="Table_RackingCorrection_Overracking_MaxValue"/>
    /// </summary>
    public ushort ValueRangeMaximumOverracking => Table_RackingCorrection_Overracking_MaxValue;

    /// <summary>
    /// Gets the minimum value of the Overracking <see cref="Table_RackingCorrection_Overracking_MinValue"/>
    /// </summary>
    public short ValueRangeMinimumOverracking => Table_RackingCorrection_Overracking_MinValue;

    /// <summary>
    /// Gets or sets the correction of the additional bed left.
    /// </summary>
    public sbyte? CorrectionAdditionalBedLeft
    {
        get => NodeItem.CorrectionAdditionalBedLeft;
        set
        {
            // Same pattern as CorrectionAdditionalBedFront: an unchanged value is ignored,
            // otherwise the item's flag is cleared and the node is written inside this property's
            // transaction.
            if (CorrectionAdditionalBedLeft != value)
            {
                // The transaction id is specific to the left additional bed correction, so a
                // mismatched id here would label the edit as a different field.
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionCorrectionAdditionalBedLeft,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.CorrectionAdditionalBedLeft = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the correction of the additional bed rear.
    /// </summary>
    public sbyte? CorrectionAdditionalBedRear
    {
        get => NodeItem.CorrectionAdditionalBedRear;
        set
        {
            // Null counts as a distinct value here, so clearing a rear correction that was set
            // still runs the transaction and resets the item's flag.
            if (CorrectionAdditionalBedRear != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionCorrectionAdditionalBedRear,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.CorrectionAdditionalBedRear = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the correction of the additional bed right.
    /// </summary>
    public sbyte? CorrectionAdditionalBedRight
    {
        get => NodeItem.CorrectionAdditionalBedRight;
        set
        {
            // The guard and transaction follow the same rule as the other correction setters; only
            // the id and the node field differ.
            if (CorrectionAdditionalBedRight != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionCorrectionAdditionalBedRight,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.CorrectionAdditionalBedRight = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the correction of the needle bed rear.
    /// </summary>
    public sbyte? CorrectionNeedleBedRear
    {
        get => NodeItem.CorrectionNeedleBedRear;
        set
        {
            // The needle bed rear correction uses the same edit path as the additional bed
            // corrections, including the reset of the item's overwritable flag.
            if (CorrectionNeedleBedRear != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionCorrectionNeedleBedRear,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.CorrectionNeedleBedRear = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the DirectionAdditionalBedFront.
    /// </summary>
    public DirectionType? DirectionAdditionalBedFront
    {
        // The raw direction is null when none is set. The matching list item is exposed separately
        // through DirectionAdditionalBedFrontViewModel.
        get => NodeItem.DirectionAdditionalBedFront;
        set
        {
            // Changing the direction also changes DirectionAdditionalBedFrontViewModel, but that
            // property's notification is raised in OnNodeChanged, not here.
            if (DirectionAdditionalBedFront != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionDirectionAdditionalBedFront,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.DirectionAdditionalBedFront = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets the DirectionAdditionalBedFrontViewModel.
    /// </summary>
    public IDirectionTypeItemViewModel DirectionAdditionalBedFrontViewModel
    {
        get
        {
            // Looks up the shared direction type list on every read and returns the first item
            // whose Value equals the current direction. It returns null when no list item matches.
            // Because nothing is cached, OnNodeChanged raises a notification for this property
            // together with the raw direction.
            return Factory.GetDirectionTypeViewModel().Items.FirstOrDefault(itm => itm.Value == DirectionAdditionalBedFront);
        }
    }

    /// <summary>
    /// Gets or sets the DirectionAdditionalBedLeft.
    /// </summary>
    public DirectionType? DirectionAdditionalBedLeft
    {
        get => NodeItem.DirectionAdditionalBedLeft;
        set
        {
            // Same guarded, transactional write as the other direction setters; the wrapper view
            // model is refreshed only through the node's change event.
            if (DirectionAdditionalBedLeft != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionDirectionAdditionalBedLeft,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.DirectionAdditionalBedLeft = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets the DirectionAdditionalBedLeftViewModel.
    /// </summary>
    public IDirectionTypeItemViewModel DirectionAdditionalBedLeftViewModel
    {
        get
        {
            // Recomputed from the current left direction on each read; null when the list holds no
            // item with that value.
            return Factory.GetDirectionTypeViewModel().Items.FirstOrDefault(itm => itm.Value == DirectionAdditionalBedLeft);
        }
    }

    /// <summary>
    /// Gets or sets the DirectionAdditionalBedRear.
    /// </summary>
    public DirectionType? DirectionAdditionalBedRear
    {
        get => NodeItem.DirectionAdditionalBedRear;
        set
        {
            // Unchanged values, including null replaced by null, leave both the node and the
            // item's overwritable flag untouched.
            if (DirectionAdditionalBedRear != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionDirectionAdditionalBedRear,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.DirectionAdditionalBedRear = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets the DirectionAdditionalBedRearViewModel.
    /// </summary>
    public IDirectionTypeItemViewModel DirectionAdditionalBedRearViewModel
    {
        get
        {
            // Resolves the rear additional bed direction against the same shared list, so every
            // direction property of a node maps onto identical item instances.
            return Factory.GetDirectionTypeViewModel().Items.FirstOrDefault(itm => itm.Value == DirectionAdditionalBedRear);
        }
    }

    /// <summary>
    /// Gets or sets the DirectionAdditionalBedRight.
    /// </summary>
    public DirectionType? DirectionAdditionalBedRight
    {
        get => NodeItem.DirectionAdditionalBedRight;
        set
        {
            // The right additional bed direction keeps the same rule: one transaction per actual
            // change, with the item's flag cleared first.
            if (DirectionAdditionalBedRight != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionDirectionAdditionalBedRight,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.DirectionAdditionalBedRight = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets the DirectionAdditionalBedRightViewModel.
    /// </summary>
    public IDirectionTypeItemViewModel DirectionAdditionalBedRightViewModel
    {
        get
        {
            // Stays consistent with DirectionAdditionalBedRight only because OnNodeChanged raises
            // both notifications for the same node property.
            return Factory.GetDirectionTypeViewModel().Items.FirstOrDefault(itm => itm.Value == DirectionAdditionalBedRight);
        }
    }

    /// <summary>
    /// Gets or sets the DirectionNeedleBedRear.
    /// </summary>
    public DirectionType? DirectionNeedleBedRear
    {
        get => NodeItem.DirectionNeedleBedRear;
        set
        {
            // The needle bed rear direction is edited like the additional bed directions; the id
            // selects the transaction label.
            if (DirectionNeedleBedRear != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionDirectionNeedleBedRear,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.DirectionNeedleBedRear = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets the DirectionNeedleBedRearViewModel.
    /// </summary>
    public IDirectionTypeItemViewModel DirectionNeedleBedRearViewModel
    {
        get
        {
            // Resolved on every read like the other direction wrappers; null if the list has no
            // matching value.
            return Factory.GetDirectionTypeViewModel().Items.FirstOrDefault(itm => itm.Value == DirectionNeedleBedRear);
        }
    }

    /// <summary>
    /// Gets or sets the overracking of the additional bed front.
    /// </summary>
    public sbyte? OverrackingAdditionalBedFront
    {
        get => NodeItem.OverrackingAdditionalBedFront;
        set
        {
            // Overracking values are signed and nullable. The setter only checks for change and
            // passes the value to the node unchanged; the ValueRange properties carry the limits
            // for the UI.
            if (OverrackingAdditionalBedFront != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionOverrackingAdditionalBedFront,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.OverrackingAdditionalBedFront = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the overracking of the additional bed left.
    /// </summary>
    public sbyte? OverrackingAdditionalBedLeft
    {
        get => NodeItem.OverrackingAdditionalBedLeft;
        set
        {
            // Same change check and transaction as OverrackingAdditionalBedFront, with the left
            // bed's transaction id.
            if (OverrackingAdditionalBedLeft != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionOverrackingAdditionalBedLeft,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.OverrackingAdditionalBedLeft = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the overracking of the additional bed rear.
    /// </summary>
    public sbyte? OverrackingAdditionalBedRear
    {
        get => NodeItem.OverrackingAdditionalBedRear;
        set
        {
            // A change to the rear overracking clears the owning item's overwritable flag like
            // every other node edit.
            if (OverrackingAdditionalBedRear != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionOverrackingAdditionalBedRear,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.OverrackingAdditionalBedRear = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the overracking of the additional bed right.
    /// </summary>
    public sbyte? OverrackingAdditionalBedRight
    {
        get => NodeItem.OverrackingAdditionalBedRight;
        set
        {
            // The right additional bed overracking follows the shared setter pattern; its
            // notification arrives through OnNodeChanged.
            if (OverrackingAdditionalBedRight != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionOverrackingAdditionalBedRight,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.OverrackingAdditionalBedRight = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the overracking of the needle bed rear.
    /// </summary>
    public sbyte? OverrackingNeedleBedRear
    {
        get => NodeItem.OverrackingNeedleBedRear;
        set
        {
            // The needle bed rear overracking uses the same guarded transactional write as the
            // additional bed values.
            if (OverrackingNeedleBedRear != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionOverrackingNeedleBedRear,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.OverrackingNeedleBedRear = value;
                    });
            }
        }
    }

    /// <summary>
    /// The owning item view model, set once in the constructor. Setters write its IsOverwritable
    /// flag and VciIndexSortable reads its VciIndex.
    /// </summary>
    private TableItemRackingCorrectionViewModel ParentViewModel { get; }

    /// <summary>
    /// Gets or sets the speed of the additional bed divided.
    /// </summary>
    public byte? SpeedAdditionalBedDivided
    {
        get => NodeItem.SpeedAdditionalBedDivided;
        set
        {
            // Speeds are unsigned bytes, so the UI cannot enter negative values through this
            // property; null means no speed is set.
            if (SpeedAdditionalBedDivided != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionSpeedAdditionalBedDivided,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.SpeedAdditionalBedDivided = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the speed of the additional bed front.
    /// </summary>
    public byte? SpeedAdditionalBedFront
    {
        get => NodeItem.SpeedAdditionalBedFront;
        set
        {
            // Same change check, transaction and flag reset as the other speed setters, using the
            // front bed's transaction id.
            if (SpeedAdditionalBedFront != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionSpeedAdditionalBedFront,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.SpeedAdditionalBedFront = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the speed of the additional bed rear.
    /// </summary>
    public byte? SpeedAdditionalBedRear
    {
        get => NodeItem.SpeedAdditionalBedRear;
        set
        {
            // The rear additional bed speed is written only when it differs, so re-binding the
            // same value does not touch the owning item.
            if (SpeedAdditionalBedRear != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionSpeedAdditionalBedRear,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.SpeedAdditionalBedRear = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the speed of the needle bed rear.
    /// </summary>
    public byte? SpeedNeedleBedRear
    {
        get => NodeItem.SpeedNeedleBedRear;
        set
        {
            // The needle bed rear speed follows the same pattern; OnNodeChanged raises its
            // notification once the node reports the change.
            if (SpeedNeedleBedRear != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableRackingCorrectionSpeedNeedleBedRear,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;

                        NodeItem.SpeedNeedleBedRear = value;
                    });
            }
        }
    }

    /// <inheritdoc/>
    public event EventHandler<EventArgs<TableItemRefNodeRackingCorrectionProperties>> NodeChanged
    {
        // Subscribers of this view model's event are kept in itemChangedUiWeakEvent, separate from
        // the node's own NodeChanged, which only this class subscribes to.
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc/>
    public override void Cleanup()
    {
        // Unhooks the handler added in the constructor, so the node stops calling into this view
        // model once it is discarded.
        NodeItem.NodeChanged -= OnNodeChanged;

        // Drops all handlers added through NodeChanged, so no subscriber is reached after cleanup.
        itemChangedUiWeakEvent.Clear();
    }

    private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeRackingCorrectionProperties> e)
    {
        // Maps the node property that changed to the view model property of the same name.
        // Direction cases also notify the derived ...ViewModel wrapper, since it has no backing
        // field. A value without a case raises no property notification, but it is still forwarded
        // to NodeChanged subscribers after the switch.
        switch (e.Argument)
        {
            case TableItemRefNodeRackingCorrectionProperties.Description:
                // Description is declared outside this class, but the node still reports its
                // changes here, so the notification is raised from this handler.
                OnPropertyChanged(() => Description);
                break;

            case TableItemRefNodeRackingCorrectionProperties.CorrectionNeedleBedRear:
                OnPropertyChanged(() => CorrectionNeedleBedRear);
                break;

            case TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedRear:
                OnPropertyChanged(() => CorrectionAdditionalBedRear);
                break;

            case TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedFront:
                OnPropertyChanged(() => CorrectionAdditionalBedFront);
                break;

            case TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedLeft:
                OnPropertyChanged(() => CorrectionAdditionalBedLeft);
                break;

            case TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedRight:
                OnPropertyChanged(() => CorrectionAdditionalBedRight);
                break;

            case TableItemRefNodeRackingCorrectionProperties.DirectionNeedleBedRear:
                OnPropertyChanged(() => DirectionNeedleBedRear);
                OnPropertyChanged(() => DirectionNeedleBedRearViewModel);
                break;

            case TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedRear:
                OnPropertyChanged(() => DirectionAdditionalBedRear);
                OnPropertyChanged(() => DirectionAdditionalBedRearViewModel);
                break;

            case TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedFront:
                OnPropertyChanged(() => DirectionAdditionalBedFront);
                OnPropertyChanged(() => DirectionAdditionalBedFrontViewModel);
                break;

            case TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedLeft:
                OnPropertyChanged(() => DirectionAdditionalBedLeft);
                OnPropertyChanged(() => DirectionAdditionalBedLeftViewModel);
                break;

            case TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedRight:
                OnPropertyChanged(() => DirectionAdditionalBedRight);
                OnPropertyChanged(() => DirectionAdditionalBedRightViewModel);
                break;

            case TableItemRefNodeRackingCorrectionProperties.SpeedNeedleBedRear:
                OnPropertyChanged(() => SpeedNeedleBedRear);
                break;

            case TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedRear:
                OnPropertyChanged(() => SpeedAdditionalBedRear);
                break;

            case TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedFront:
                OnPropertyChanged(() => SpeedAdditionalBedFront);
                break;

            case TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedDivided:
                OnPropertyChanged(() => SpeedAdditionalBedDivided);
                break;

            case TableItemRefNodeRackingCorrectionProperties.OverrackingNeedleBedRear:
                OnPropertyChanged(() => OverrackingNeedleBedRear);
                break;

            case TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedRear:
                OnPropertyChanged(() => OverrackingAdditionalBedRear);
                break;

            case TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedFront:
                OnPropertyChanged(() => OverrackingAdditionalBedFront);
                break;

            case TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedLeft:
                OnPropertyChanged(() => OverrackingAdditionalBedLeft);
                break;

            case TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedRight:
                OnPropertyChanged(() => OverrackingAdditionalBedRight);
                break;
        }

        // inform all aggregate views
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeRackingCorrectionProperties>(e.Argument));
    }

    internal void UpdateIndex()
    {
        // Nothing here watches the owning item's VciIndex. The caller must invoke this after the
        // index changes so sorted views re-read VciIndexSortable.
        OnPropertyChanged(() => VciIndexSortable);
    }
}
