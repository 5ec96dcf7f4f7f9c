/*
 * Presents one node of a YPI table item to the UI, converting its stored tenths of a millimetre to
 * millimetre values and back. Each edit runs in its own named transaction that also marks the
 * parent item as no longer overwritable, then writes the node. The UI learns of the new value when
 * the node's NodeChanged event comes back through OnNodeChanged, which raises the property change
 * and passes the event on to weak listeners. Machine value ranges and a sort key combining the
 * parent's index with the pattern key are also exposed.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

public class TableItemNodeYpiViewModel : TableItemNodeBaseViewModel<TableYpiViewModel, ITableItemRefNodeYpi>,
    ITableItemNodeYpiViewModel, ITableItemNodeBaseViewModel<ITableItemRefNodeYpi>, ITableItemNodeBaseViewModel,
    IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// The base receives the grandparent table view model while the direct parent item is kept
    /// privately; the node subscription is undone only in Cleanup.
    /// </summary>
    public TableItemNodeYpiViewModel(TableItemYpiViewModel parentViewModel,
        ITableItemRefNodeYpi node) : base(parentViewModel.ParentViewModel, node)
    {
        this.ParentViewModel = parentViewModel;
        this.NodeItem.NodeChanged += this.OnNodeChanged;
    }

    //engaging width in mm with one decimal digit
    public double? EngagingWidthLeft
    {
        get
        {
            // The stored value is a short in tenths of a millimetre; it is cast to double before
            // dividing, so 123 gives 12.3 and null stays null.
            return (double?)this.NodeItem.EngagingWidthLeft / 10;
        }

        set
        {
            // Comparing against the getter skips the transaction when the displayed value is
            // unchanged.
            if (!this.EngagingWidthLeft.Equals(value))
            {
                short? newValue = null;
                if (value.HasValue)
                {
                    // Millimetres to tenths with rounding: 12.34 becomes 123.4, which rounds to
                    // 123.
                    newValue = (short)Math.Round(value.Value * 10.0);
                }

                TransactionManagerHelper.UseTransaction(
                    TransactionId
                        .TableItemYpiViewModel_EngagingWidthLeftForceLossSensing, () =>
                        {
                            // Both steps share one transaction, so the overwritable flag and the
                            // new width are committed together.
                            this.ParentViewModel.IsOverwritable = false;
                            this.NodeItem.EngagingWidthLeft = newValue;
                        });
            }
        }
    }

    //node-engaging-width-right in mm with one decimal digit
    public double? EngagingWidthRight
    {
        get
        {
            // Same tenths conversion as the left width.
            return (double?)this.NodeItem.EngagingWidthRight / 10;
        }

        set
        {
            if (!this.EngagingWidthRight.Equals(value))
            {
                short? newValue = null;
                if (value.HasValue)
                {
                    newValue = (short)Math.Round(value.Value * 10.0);
                }

                TransactionManagerHelper.UseTransaction(
                    TransactionId
                        .TableItemYpiViewModel_EngagingWidthRightForceLossSensing, () =>
                        {
                            this.ParentViewModel.IsOverwritable = false;
                            this.NodeItem.EngagingWidthRight = newValue;
                        });
            }
        }
    }

    //Offset to the left height in mm with one decimal digit
    public double? HeightOffsetToLeft
    {
        get
        {
            return (double?)this.NodeItem.HeightOffsetToLeft / 10;
        }

        set
        {
            if (!this.HeightOffsetToLeft.Equals(value))
            {
                // The offsets are signed tenths stored as sbyte, so they can be negative, as in
                // -1.5 mm stored as -15.
                sbyte? newValue = null;
                if (value.HasValue)
                {
                    // -1.54 becomes -15.4, which rounds to -15.
                    newValue = (sbyte)Math.Round(value.Value * 10.0);
                }

                TransactionManagerHelper.UseTransaction(
                    TransactionId
                        .TableItemYpiViewModel_HeightOffsetToLeftForceLossSensing, () =>
                        {
                            this.ParentViewModel.IsOverwritable = false;
                            this.NodeItem.HeightOffsetToLeft = newValue;
                        });
            }
        }
    }

    //Offset to the right height in mm with one decimal digit
    public double? HeightOffsetToRight
    {
        get
        {
            return (double?)this.NodeItem.HeightOffsetToRight / 10;
        }

        set
        {
            if (!this.HeightOffsetToRight.Equals(value))
            {
                sbyte? newValue = null;
                if (value.HasValue)
                {
                    newValue = (sbyte)Math.Round(value.Value * 10.0);
                }

                TransactionManagerHelper.UseTransaction(
                    TransactionId
                        .TableItemYpiViewModel_HeightOffsetToRightForceLossSensing, () =>
                        {
                            this.ParentViewModel.IsOverwritable = false;
                            this.NodeItem.HeightOffsetToRight = newValue;
                        });
            }
        }
    }


    public double AutarcLowestPosition
    {
        get
        {
            // Without a pattern collection view model there is no machine data to read.
            if (this.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                return this.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
                    .MachineDataViewModel.MachineData.Attrib.ValueRanges.AutarcLowestPosition;
            }

            // Falls back to 0 when no machine range is reachable; the highest position does the
            // same.
            return 0;
        }
    }

    public double AutarcHighestPosition
    {
        get
        {
            if (this.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                return this.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
                    .MachineDataViewModel.MachineData.Attrib.ValueRanges.AutarcHighestPosition;
            }

            return 0;
        }
    }

    private TableItemYpiViewModel ParentViewModel { get; }

    /// <summary>
    /// Listeners are held through a weak event, so a subscriber that is never removed does not keep
    /// this view model alive.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefNodeYpiProperties>> NodeChanged
    {
        add => this.itemChangedUiWeakEvent.Add(value);
        remove => this.itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Stops following the node and drops every listener.
    /// </summary>
    public override void Cleanup()
    {
        this.NodeItem.NodeChanged -= this.OnNodeChanged;
        this.itemChangedUiWeakEvent.Clear();
    }

    private readonly Infrastructure.UiWeakEvent itemChangedUiWeakEvent = new Infrastructure.UiWeakEvent();

    /// <summary>
    /// Gives a sort key that groups the nodes of one item by its index.
    /// </summary>
    public uint? YpiIndexSortable
    {
        get
        {
            if (!this.ParentViewModel.YpiIndex.HasValue)
            {
                return null;
            }

            if (this.IsMainNode)
            {
                // The main node takes the base of its block: index 3 gives 3000.
                return (uint?)(this.ParentViewModel.YpiIndex * 1000);
            }

            // A sub node is placed after its main node: index 3 with pattern key 7 gives 3007.
            return (uint?)(this.ParentViewModel.YpiIndex * 1000 + this.NodeItem.SinglePatternKey.Key);
        }
    }

    /// <summary>
    /// Maps the changed data property to the matching UI property; properties not listed raise no
    /// property change here.
    /// </summary>
    private void OnNodeChanged(object? sender,
        EventArgs<TableItemRefNodeYpiProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefNodeYpiProperties.Description:
                this.OnPropertyChanged(() => this.Description);
                break;
            case TableItemRefNodeYpiProperties.EngagingWidthLeft:
                this.OnPropertyChanged(() => this.EngagingWidthLeft);
                break;
            case TableItemRefNodeYpiProperties.EngagingWidthRight:
                this.OnPropertyChanged(() => this.EngagingWidthRight);
                break;
            case TableItemRefNodeYpiProperties.HeightOffsetToLeft:
                this.OnPropertyChanged(() => this.HeightOffsetToLeft);
                break;
            case TableItemRefNodeYpiProperties.HeightOffsetToRight:
                this.OnPropertyChanged(() => this.HeightOffsetToRight);
                break;
        }

        // Forwarded for every argument, including those the switch ignores.
        this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeYpiProperties>(e.Argument));
    }

    /// <summary>
    /// Callers use this after the parent's index changes, since the sort key depends on it and is
    /// not otherwise re-announced.
    /// </summary>
    internal void UpdateIndex()
    {
        this.OnPropertyChanged(() => this.YpiIndexSortable);
    }
}
