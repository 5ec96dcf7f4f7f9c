/*
 * Exposes one node of an SFO init table item to the UI. Each editable property reads straight from
 * the underlying node and writes back inside a drop-down-selection transaction, skipping the write
 * when the value is unchanged. In this class, property notifications are raised only from
 * OnNodeChanged. A setter therefore does not notify by itself: the model change comes back through
 * the node's NodeChanged event, which raises the matching PropertyChanged and then re-publishes
 * the change to this view model's own subscribers. The owning item view model is kept as
 * ParentViewModel, while the base class receives that item's table, and Cleanup must be called to
 * detach from the node.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;
using Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef;

public class TableItemNodeSfoInitViewModel : TableItemNodeBaseViewModel<TableSfoInitViewModel,
    ITableItemRefNodeSfoInit>,
    ITableItemNodeSfoInitViewModel
{
    /// <summary>
    /// Operation-mode choices, fetched once from the factory in the constructor and exposed as
    /// OperationModeItems; SelectedOperationMode looks up the current mode in this list.
    /// </summary>
    private IList<IOperationModeItemViewModel> operationItems;
    /// <summary>
    /// Backing store for the NodeChanged event; Cleanup empties it.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    public TableItemNodeSfoInitViewModel(TableItemSfoInitViewModel parentViewModel,
        ITableItemRefNodeSfoInit node) : base(parentViewModel.ParentViewModel, node)
    {
        ParentViewModel = parentViewModel;
        // This subscription pairs with the unsubscribe in Cleanup; until then the node's event
        // keeps this view model reachable.
        NodeItem.NodeChanged += OnNodeChanged;
        operationItems = ViewModel.Factory.GetOperationModeViewModel().Items;
    }

    public TableItemSfoInitViewModel ParentViewModel { get; }

    public event EventHandler<EventArgs<TableItemRefNodeSfoInitProperties>> NodeChanged
    {
        add => this.itemChangedUiWeakEvent.Add(value);
        remove => this.itemChangedUiWeakEvent.Remove(value);
    }

    public bool IsNotAtc
    {
        get
        {
            if (SinglePatternDataViewModel is not null)
            {
                return ParentViewModel.FournisseurGroup.Key == 0 || true /* other version: SinglePatternDataViewModel.OrderDataViewModel.TableFournisseurGroupViewModel.Items
                       .First(x => x.Key.Key == ParentViewModel.FournisseurGroup.Key).Model != FournisseurModel.Sintral (FournisseurModel holds no Sintral model) */;
            }
            else
            {
                if (ParentViewModel.FournisseurGroup.Key != 0 &&
                    ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel?.
                        CurrentSinglePatternDataViewModel?.OrderDataViewModel.TableFournisseurGroupViewModel.Items
                        .First(x => x.Key.Key == ParentViewModel.FournisseurGroup.Key) is { } fournisseur)
                {
                    return true /* other version: fournisseur.Model != FournisseurModel.Sintral (FournisseurModel holds no Sintral model) */;
                }
                else
                {
                    return true;
                }
            }
        }
    }

    /// <summary>
    /// The node stores the correction as a short in tenths, so the getter scales it: a stored 25
    /// reads as 2.5, and null stays null.
    /// </summary>
    public double? WorkingCorrection
    {
        get => this.NodeItem.WorkingCorrection.HasValue ? this.NodeItem.WorkingCorrection / 10.0 : null;
        set
        {
            // Comparing against the scaled getter value avoids opening a transaction when the UI
            // writes back the number it already shows.
            if (!WorkingCorrection.Equals(value))
            {
                if (value.HasValue)
                {
                    // Convert.ToInt16 rounds half to even and throws OverflowException outside the
                    // short range, so 0.25 becomes 2.5 and is stored as 2, while values beyond
                    // about ±3276.7 fail.
                    var newValue = Convert.ToInt16(value * 10);
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection,
                        () => NodeItem.WorkingCorrection = newValue);
                }
                else
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection,
                        () => NodeItem.WorkingCorrection = null);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same tenths scaling, equality check and transaction pattern as WorkingCorrection;
    /// CommuteCorrection below does the same.
    /// </summary>
    public double? LoweringCorrection
    {
        get => this.NodeItem.LoweringCorrection.HasValue ? this.NodeItem.LoweringCorrection / 10.0 : null;
        set
        {
            if (!LoweringCorrection.Equals(value))
            {
                if (value.HasValue)
                {
                    var newValue = Convert.ToInt16(value * 10);
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection,
                        () => NodeItem.LoweringCorrection = newValue);
                }
                else
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection,
                        () => NodeItem.LoweringCorrection = null);
                }
            }
        }
    }

    public double? CommuteCorrection
    {
        get => this.NodeItem.CommuteCorrection.HasValue ? this.NodeItem.CommuteCorrection / 10.0 : null;
        set
        {
            if (!CommuteCorrection.Equals(value))
            {
                if (value.HasValue)
                {
                    var newValue = Convert.ToInt16(value * 10);
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection,
                        () => NodeItem.CommuteCorrection = newValue);
                }
                else
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection,
                        () => NodeItem.CommuteCorrection = null);
                }
            }
        }
    }

    public OperationModeSfo? OperationMode
    {
        get => this.NodeItem.OperationMode;
        set
        {
            if (this.OperationMode != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection,
                    () => NodeItem.OperationMode = value);
            }
        }
    }

    /// <summary>
    /// Maps OperationMode to its entry in OperationModeItems; First throws if the current mode has
    /// no matching entry.
    /// </summary>
    public IOperationModeItemViewModel? SelectedOperationMode
    {
        get => this.OperationMode.HasValue ? this.OperationModeItems.First(x => x.Value == this.OperationMode) : null;
        set
        {
            if (SelectedOperationMode != value)
            {
                // Expects a non-null item: its Value is written through OperationMode, and the UI
                // refreshes only when the node reports the OperationMode change back.
                OperationMode = value!.Value;
            }
        }
    }

    public IList<IOperationModeItemViewModel> OperationModeItems => this.operationItems;

    public byte? Windings
    {
        get => NodeItem.Windings ?? null;
        set
        {
            // Both sides are widened to int?, so null equals only null and the transaction runs
            // only on a real change.
            if ((int?)this.Windings != (int?)value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection,
                    () => NodeItem.Windings = value);
            }
        }
    }

    public short? REC
    {
        get => this.NodeItem.REC;
        set
        {
            if (!this.REC.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection,
                    () => NodeItem.REC = value);
            }
        }
    }


    public byte? PREC
    {
        get => this.NodeItem.PREC;
        set
        {
            if ((int?)this.PREC != (int?)value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection,
                    () => NodeItem.PREC = value);
            }
        }
    }

    /// <summary>
    /// Detaches from the node and drops all NodeChanged subscribers; after this the view model no
    /// longer follows node changes.
    /// </summary>
    public override void Cleanup()
    {
        this.NodeItem.NodeChanged -= OnNodeChanged;
        this.itemChangedUiWeakEvent.Clear();
    }

    /// <summary>
    /// Translates a node property change into PropertyChanged for the matching view-model property;
    /// values with no case here still reach the re-publish at the end.
    /// </summary>
    private void OnNodeChanged(object? sender, EventArgs<TableItemRefNodeSfoInitProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefNodeSfoInitProperties.Description:
                OnPropertyChanged(() => Description);
                break;

            case TableItemRefNodeSfoInitProperties.SinglePatternKey:
                OnPropertyChanged(() => SinglePatternKey);
                break;

            case TableItemRefNodeSfoInitProperties.CommuteCorrection:
                OnPropertyChanged(() => CommuteCorrection);
                break;

            case TableItemRefNodeSfoInitProperties.LoweringCorrection:
                OnPropertyChanged(() => LoweringCorrection);
                break;

            case TableItemRefNodeSfoInitProperties.OperationMode:
                // SelectedOperationMode is derived from OperationMode, so both must be refreshed
                // for the bound drop-down to follow.
                OnPropertyChanged(() => OperationMode);
                OnPropertyChanged(() => SelectedOperationMode);
                break;

            case TableItemRefNodeSfoInitProperties.PREC:
                OnPropertyChanged(() => PREC);
                break;

            case TableItemRefNodeSfoInitProperties.REC:
                OnPropertyChanged(() => REC);
                break;

            case TableItemRefNodeSfoInitProperties.WorkingCorrection:
                OnPropertyChanged(() => WorkingCorrection);
                break;

            case TableItemRefNodeSfoInitProperties.Windings:
                OnPropertyChanged(() => Windings);
                break;
        }

        // Re-published after the bindings are refreshed, so subscribers already read the updated
        // view-model values.
        this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeSfoInitProperties>(e.Argument));
    }
}
