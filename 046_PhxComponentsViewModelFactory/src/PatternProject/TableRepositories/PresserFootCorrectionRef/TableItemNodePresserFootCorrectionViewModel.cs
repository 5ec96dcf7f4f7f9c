/*
 * Wraps one presser foot correction node of a table item for editing, exposing its four correction
 * values in display units that are half the stored integers. Setters convert back, skip unchanged
 * input, and write inside a named transaction that also clears the parent item's IsOverwritable
 * flag. Changes reported by the node become property change notifications and are then forwarded
 * through NodeChanged, which the single pattern view model subscribes to. EsciIndexSortable gives
 * a sort key that groups nodes under their parent's index. UpdateIndex announces that key again,
 * and Cleanup detaches both event paths.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrectionRef;

public class TableItemNodePresserFootCorrectionViewModel : TableItemNodeBaseViewModel<
        TablePresserFootCorrectionViewModel, ITableItemRefNodePresserFootCorrection>,
    ITableItemNodePresserFootCorrectionViewModel
{
    /// <summary>
    /// Holds the NodeChanged subscribers and is cleared in Cleanup, so none remain after the node
    /// view model is retired.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary>
    /// The base receives the parent's own ParentViewModel, the table. The item parent is kept here
    /// because the setters and EsciIndexSortable need its IsOverwritable and EsciIndex.
    /// </summary>
    public TableItemNodePresserFootCorrectionViewModel(TableItemPresserFootCorrectionViewModel parentViewModel,
        ITableItemRefNodePresserFootCorrection node) : base(parentViewModel.ParentViewModel, node)
    {
        ParentViewModel = parentViewModel;
        // Stays subscribed for the node's lifetime; Cleanup removes it.
        NodeItem.NodeChanged += OnNodeChanged;
    }

    private TableItemPresserFootCorrectionViewModel ParentViewModel { get; }

    public uint? EsciIndexSortable
    {
        get
        {
            if (false /* ParentViewModel.ItemType == TableItemPresserFootCorrectionType.DefaultValues: other version */)
            {
                return uint.MaxValue; // Place them invariant last
            }

            // With EsciIndex 7, the main node gets 7000 and a node whose single pattern key is 3
            // gets 7003. The main node therefore sorts first in its group, and groups stay apart
            // while keys stay under 1000.
            if (ParentViewModel.EsciIndex is not null)
            {
                return IsMainNode
                    ? (uint?)(ParentViewModel.EsciIndex * 1000) // add "0xxx" for sorting
                    : (uint?)(ParentViewModel.EsciIndex * 1000 + NodeItem.SinglePatternKey.Key); // same group, consecutive IDs
            }

            // Without an EsciIndex on the parent there is no sort key.
            return null;
        }
    }

    public double? WPresserFootDownCorrectionNic32
    {
        // Stored as short half units: a stored 3 reads as 1.5, and null reads as null.
        get => NodeItem.WPresserFootDownCorrectionNic32 / 2.0;
        set
        {
            // Comparing against the current getter value avoids opening a transaction and clearing
            // IsOverwritable for an edit that changes nothing.
            if (WPresserFootDownCorrectionNic32.Equals(value))
            {
                return;
            }

            var newValue = default(short?);
            if (value is {} v)
            {
                // Reverses the getter's halving. For example, 1.25 becomes 2.5, which Math.Round's
                // default to-even rule turns into 2, so the stored value then reads back as 1.0.
                newValue = (short?)Math.Round(v * 2.0);
            }

            // Marking the parent as not overwritable and writing the new value are grouped under
            // one transaction ID specific to this field.
            TransactionManagerHelper.UseTransaction(TransactionId.PresserFootCorrectionDataSetEditWPresserFootDownCorrectionNic32, () =>
            {
                ParentViewModel.IsOverwritable = false;
                NodeItem.WPresserFootDownCorrectionNic32 = newValue;
            });
        }
    }
    
    /// <summary>
    /// Uses the same conversion, no-op check and transaction as WPresserFootDownCorrectionNic32,
    /// with its own transaction ID.
    /// </summary>
    public double? WPresserFootUpCorrectionNic32
    {
        get => NodeItem.WPresserFootUpCorrectionNic32 / 2.0;
        set
        {
            if (WPresserFootUpCorrectionNic32.Equals(value))
            {
                return;
            }

            var newValue = default(short?);
            if (value is {} v)
            {
                newValue = (short?)Math.Round(v * 2.0);
            }

            TransactionManagerHelper.UseTransaction(TransactionId.PresserFootCorrectionDataSetEditWPresserFootUpCorrectionNic32, () =>
            {
                ParentViewModel.IsOverwritable = false;
                NodeItem.WPresserFootUpCorrectionNic32 = newValue;
            });
        }
    }
    
    /// <summary>
    /// Uses the same half-unit conversion and transaction as the W values, applied to the E down
    /// correction.
    /// </summary>
    public double? EPresserFootDownCorrectionNic32
    {
        get => NodeItem.EPresserFootDownCorrectionNic32 / 2.0;
        set
        {
            if (EPresserFootDownCorrectionNic32.Equals(value))
            {
                return;
            }

            var newValue = default(short?);
            if (value is {} v)
            {
                newValue = (short?)Math.Round(v * 2.0);
            }

            TransactionManagerHelper.UseTransaction(TransactionId.PresserFootCorrectionDataSetEditEPresserFootDownCorrectionNic32, () =>
            {
                ParentViewModel.IsOverwritable = false;
                NodeItem.EPresserFootDownCorrectionNic32 = newValue;
            });
        }
    }
    
    /// <summary>
    /// Uses the same half-unit conversion and transaction as the W values, applied to the E up
    /// correction.
    /// </summary>
    public double? EPresserFootUpCorrectionNic32
    {
        get => NodeItem.EPresserFootUpCorrectionNic32 / 2.0;
        set
        {
            if (EPresserFootUpCorrectionNic32.Equals(value))
            {
                return;
            }

            var newValue = default(short?);
            if (value is {} v)
            {
                newValue = (short?)Math.Round(v * 2.0);
            }

            TransactionManagerHelper.UseTransaction(TransactionId.PresserFootCorrectionDataSetEditEPresserFootUpCorrectionNic32, () =>
            {
                ParentViewModel.IsOverwritable = false;
                NodeItem.EPresserFootUpCorrectionNic32 = newValue;
            });
        }
    }

    /// <summary>
    /// Returns the raw short limits from ValueRanges, without the halving applied to the value
    /// properties.
    /// </summary>
    public short ValueRangeMinimumWPresserFootDownCorrectionNic32 => ValueRanges.Table_PresserFootCorrection_WPresserFootDownCorrectionNic32_MinValue;
    public short ValueRangeMaximumWPresserFootDownCorrectionNic32 => ValueRanges.Table_PresserFootCorrection_WPresserFootDownCorrectionNic32_MaxValue;

    public short ValueRangeMinimumWPresserFootUpCorrectionNic32 =>
        ValueRanges.Table_PresserFootCorrection_WPresserFootUpCorrectionNic32_MinValue;
    public short ValueRangeMaximumWPresserFootUpCorrectionNic32 =>
        ValueRanges.Table_PresserFootCorrection_WPresserFootUpCorrectionNic32_MaxValue;
    
    public short ValueRangeMinimumEPresserFootDownCorrectionNic32 =>
        ValueRanges.Table_PresserFootCorrection_EPresserFootDownCorrectionNic32_MinValue;
    public short ValueRangeMaximumEPresserFootDownCorrectionNic32 =>
        ValueRanges.Table_PresserFootCorrection_EPresserFootDownCorrectionNic32_MaxValue;
    public short ValueRangeMinimumEPresserFootUpCorrectionNic32 =>
        ValueRanges.Table_PresserFootCorrection_EPresserFootUpCorrectionNic32_MinValue;
    public short ValueRangeMaximumEPresserFootUpCorrectionNic32 =>
        ValueRanges.Table_PresserFootCorrection_EPresserFootUpCorrectionNic32_MaxValue;

    /// <summary>
    /// Hides the base NodeChanged; subscribers are kept in itemChangedUiWeakEvent rather than on
    /// the node itself.
    /// </summary>
    public new event EventHandler<EventArgs<TableItemRefNodePresserFootCorrectionProperties>> NodeChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Detaches from the node and drops all subscribers. After this, node changes no longer reach
    /// this view model or its listeners.
    /// </summary>
    public override void Cleanup()
    {
        NodeItem.NodeChanged -= OnNodeChanged;
        itemChangedUiWeakEvent.Clear();
    }

    private void OnNodeChanged(object? sender, EventArgs<TableItemRefNodePresserFootCorrectionProperties> e)
    {
        // Unlike the single pattern view model, this one also reacts to SinglePatternKey.
        switch (e.Argument)
        {
            case TableItemRefNodePresserFootCorrectionProperties.Description:
                OnPropertyChanged(() => Description);
                break;
            case TableItemRefNodePresserFootCorrectionProperties.SinglePatternKey:
                OnPropertyChanged(() => SinglePatternKey);
                break;
            case TableItemRefNodePresserFootCorrectionProperties.WPresserFootDownCorrectionNic32:
                OnPropertyChanged(() => WPresserFootDownCorrectionNic32);
                break;
            case TableItemRefNodePresserFootCorrectionProperties.WPresserFootUpCorrectionNic32:
                OnPropertyChanged(() => WPresserFootUpCorrectionNic32);
                break;
            case TableItemRefNodePresserFootCorrectionProperties.EPresserFootDownCorrectionNic32:
                OnPropertyChanged(() => EPresserFootDownCorrectionNic32);
                break;
            case TableItemRefNodePresserFootCorrectionProperties.EPresserFootUpCorrectionNic32:
                OnPropertyChanged(() => EPresserFootUpCorrectionNic32);
                break;
        }

        // Forwards every argument, including ones with no matching case, after this view model's
        // own notification has been raised.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodePresserFootCorrectionProperties>(e.Argument));
    }

    /// <summary>
    /// EsciIndexSortable is computed from the parent's EsciIndex, and nothing here watches that
    /// value, so a caller must invoke this to refresh the sort key.
    /// </summary>
    internal void UpdateIndex()
    {
        OnPropertyChanged(() => EsciIndexSortable);
    }
}
