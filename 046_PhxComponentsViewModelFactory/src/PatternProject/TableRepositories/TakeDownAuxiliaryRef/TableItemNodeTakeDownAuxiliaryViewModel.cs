/*
 * Presents one node of a take-down auxiliary table item (its pressure, rotation speed, system
 * number and open instruction) by reading and writing the node data object held in NodeItem. Each
 * setter changes the node inside a transaction and marks the owning item view model as not
 * overwritable. The node's own NodeChanged notifications come back through OnNodeChanged, which
 * raises property notifications and then passes the same argument on to this view model's weak
 * NodeChanged listeners. The owning item calls UpdateIndex when its index moves, because
 * WPFIndexSortable is derived from that index.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;

/// <summary>
/// The subscription to NodeItem.NodeChanged made in the constructor stays in place until Cleanup
/// removes it.
/// </summary>
public class TableItemNodeTakeDownAuxiliaryViewModel : TableItemNodeBaseViewModel<TableTakeDownAuxiliaryViewModel, ITableItemRefNodeTakeDownAuxiliary>, ITableItemNodeTakeDownAuxiliaryViewModel
{
    /// <summary>
    /// Holds the listeners of the public NodeChanged event; Cleanup clears it.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    public TableItemNodeTakeDownAuxiliaryViewModel(TableItemTakeDownAuxiliaryViewModel parentViewModel, ITableItemRefNodeTakeDownAuxiliary node) : base(parentViewModel.ParentViewModel, node)
    {
        // Keeps the item view model itself, whereas the base constructor receives that item's
        // parent table view model.
        ParentViewModel = parentViewModel;
        NodeItem.NodeChanged += OnNodeChanged;
    }

    private TableItemTakeDownAuxiliaryViewModel ParentViewModel { get; }

    /// <summary>
    /// Gives a sort key that places every node after its item: main node = WPFIndex × 1000, other
    /// nodes = WPFIndex × 1000 + SinglePatternKey.Key; for example, item index 3 gives 3000 for the
    /// main node and 3007 for the node with key 7, and a null item index gives null.
    /// </summary>
    public uint? WPFIndexSortable => false /* other version: ParentViewModel.ItemType == TableItemTakeDownAuxiliaryType.Comment (no comment items here) */
        ? uint.MaxValue
        : ParentViewModel?.WPFIndex == null
            ? null
            : IsMainNode
                ? (uint)(ParentViewModel.WPFIndex.Value * 1000)
                : (uint)(ParentViewModel.WPFIndex.Value * 1000 + NodeItem.SinglePatternKey.Key);

    public byte? Pressure
    {
        get => NodeItem.Pressure;
        set
        {
            // Only a real change opens a transaction, so writing the same value again records
            // nothing and raises nothing.
            if (Pressure != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableItemNodeTakeDownAuxiliaryViewModelPressure, () =>
                {
                    // Clearing IsOverwritable inside the same transaction as the write keeps both
                    // changes together; the same pattern repeats in the other setters.
                    ParentViewModel.IsOverwritable = false;
                    NodeItem.Pressure = value;
                });
            }
        }
    }

    /// <summary>
    /// These six bounds come straight from the ValueRanges constants; none of the setters in this
    /// class checks a value against them.
    /// </summary>
    public ushort ValueRangeMaximumRotationSpeed => ValueRanges.Table_TakeDownAuxiliary_Wplus_MaxValue;

    public ushort ValueRangeMinimumRotationSpeed => ValueRanges.Table_TakeDownAuxiliary_Wplus_MinValue;

    public ushort ValueRangeMaximumPressure => ValueRanges.Table_TakeDownAuxiliary_WplusP_MaxValue;

    public ushort ValueRangeMinimumPressure => ValueRanges.Table_TakeDownAuxiliary_WplusP_MinValue;

    public ushort ValueRangeMaximumSystemNumber => ValueRanges.Table_TakeDownAuxiliary_WplusC_MaxValue;

    public ushort ValueRangeMinimumSystemNumber => ValueRanges.Table_TakeDownAuxiliary_WplusC_MinValue;

    public byte? RotationSpeed
    {
        get => NodeItem.RotationSpeed;
        set
        {
            if (RotationSpeed != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableItemNodeTakeDownAuxiliaryViewModelRotationSpeed,
                    () =>
                        {
                            ParentViewModel.IsOverwritable = false;
                            NodeItem.RotationSpeed = value;
                        });
            }
        }
    }

    public byte? SystemNumber
    {
        get => NodeItem.SystemNumber;
        set
        {
            if (SystemNumber != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableItemNodeTakeDownAuxiliaryViewModelSystemNumber,
                    () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.SystemNumber = value;
                    });
            }
        }
    }

    public TakeDownAuxiliaryOpenInstruction? TakeDownAuxiliaryOpenInstruction
    {
        get => NodeItem.TakeDownAuxiliaryOpenInstruction;
        set
        {
            if (TakeDownAuxiliaryOpenInstruction != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableItemNodeTakeDownAuxiliaryViewModelTakeDownAuxiliaryOpenInstruction,
                () =>
                {
                    ParentViewModel.IsOverwritable = false;
                    NodeItem.TakeDownAuxiliaryOpenInstruction = value;
                });
            }
        }
    }

    /// <summary>
    /// Looks up the entry in the factory's open-instruction list whose Value equals the current
    /// instruction; gives null when no entry matches.
    /// </summary>
    public ITakeDownAuxiliaryOpenInstructionItemViewModel TakeDownAuxiliaryOpenInstructionViewModel =>
        ViewModel.Factory.GetTakeDownAuxiliaryOpenInstructionViewModel().Items.FirstOrDefault(itm => itm.Value == TakeDownAuxiliaryOpenInstruction);

    /// <summary>
    /// Listeners are stored in a UiWeakEvent instead of a normal delegate field.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefNodeTakeDownAuxiliaryProperties>> NodeChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Detaches from the node and drops all listeners; after this, node changes no longer reach
    /// this view model.
    /// </summary>
    public override void Cleanup()
    {
        NodeItem.NodeChanged -= OnNodeChanged;
        itemChangedUiWeakEvent.Clear();
    }

    private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeTakeDownAuxiliaryProperties> e)
    {
        // Arguments without a case below raise no property notification, but they are still
        // forwarded.
        switch (e.Argument)
        {
            case TableItemRefNodeTakeDownAuxiliaryProperties.Description:
                OnPropertyChanged(() => Description);
                break;

            case TableItemRefNodeTakeDownAuxiliaryProperties.TakeDownAuxiliaryOpenInstruction:
                OnPropertyChanged(() => TakeDownAuxiliaryOpenInstruction);
                break;

            case TableItemRefNodeTakeDownAuxiliaryProperties.RotationSpeed:
                OnPropertyChanged(() => RotationSpeed);
                break;

            case TableItemRefNodeTakeDownAuxiliaryProperties.Pressure:
                OnPropertyChanged(() => Pressure);
                break;

            case TableItemRefNodeTakeDownAuxiliaryProperties.SystemNumber:
                OnPropertyChanged(() => SystemNumber);
                break;
        }

        // Forwards every argument, handled or not, to this view model's own NodeChanged listeners.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeTakeDownAuxiliaryProperties>(e.Argument));
    }

    /// <summary>
    /// WPFIndexSortable depends on the item's WPFIndex, which this class does not watch, so the
    /// item must call this after its index changes.
    /// </summary>
    internal void UpdateIndex()
    {
        OnPropertyChanged(() => WPFIndexSortable);
    }
}
