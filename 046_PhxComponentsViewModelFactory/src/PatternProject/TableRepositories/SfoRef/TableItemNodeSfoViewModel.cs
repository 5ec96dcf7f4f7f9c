/*
 * Wraps one SFO node data item as a bindable view model, with a TableItemSfoViewModel as its
 * parent. The three corrections are stored on the node as shorts in tenths and exposed as doubles.
 * Every setter writes to the node inside an ItemCollectionOperation transaction. Change
 * notifications come back from the node's NodeChanged event, which OnNodeChanged turns into
 * property-change notifications and re-raises through the weak NodeChanged event. IsNotAtc finds
 * the parent item's fournisseur group in order data, taken either from this node's single pattern
 * or from the pattern collection's current one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;
using Phx.Components.ViewModelFactory.StaticRepositories;
using Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef
{
    /// <summary>
    /// pattern SFO ref
    /// </summary>
    public class TableItemNodeSfoViewModel : TableItemNodeBaseViewModel<TableSfoViewModel, ITableItemRefNodeSfo>, ITableItemNodeSfoViewModel
    {
        #region Private fields
        /// <summary>
        /// Operation mode choices taken once in the constructor from the factory's operation mode
        /// view model; SelectedOperationMode searches this list.
        /// </summary>
        private IList<IOperationModeItemViewModel> operationItems;
        /// <summary>
        /// Backs the public NodeChanged event; OnNodeChanged fires it after raising property
        /// notifications, and Cleanup clears its handlers.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemNodeSfoViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="node">The node data item.</param>
        public TableItemNodeSfoViewModel(TableItemSfoViewModel parentViewModel, ITableItemRefNodeSfo node)
            : base(parentViewModel.ParentViewModel, node)
        {
            // The base receives the table view model (the parent's parent), while this property
            // keeps the owning SFO item for group lookups.
            ParentViewModel = parentViewModel;
            // Cleanup removes this subscription again; without Cleanup the node keeps calling
            // OnNodeChanged on this instance.
            NodeItem.NodeChanged += OnNodeChanged;
            operationItems = Phx.Components.ViewModelFactory.ViewModel.Factory.GetOperationModeViewModel().Items;
        }
        #endregion

        #region ITableItemNodeSfoViewModel Members

        /// <summary>
        /// Gets the parent view model.
        /// </summary>
        public ITableItemSfoViewModel TableItemSfoViewModel { get { return ParentViewModel; } }

        /// <summary>
        /// Gets the parent view model.
        /// </summary>
        public TableItemSfoViewModel ParentViewModel { get; }

        /// <summary>
        /// Occurs when the node has changed
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeSfoProperties>> NodeChanged { add { itemChangedUiWeakEvent.Add(value); } remove { itemChangedUiWeakEvent.Remove(value); } }

        /// <summary>
        /// gets the if the current fournisseur is not an atc
        /// </summary>
        public bool IsNotAtc
        {
            get
            {
                // When the base provides a single pattern data view model, the group is looked up
                // in that pattern's order data.
                if (SinglePatternDataViewModel != null)
                {
                    // A group key of 0 returns true at once, without any lookup.
                    if (ParentViewModel.FournisseurGroup.Key == 0)
                        return true;
                    
                    // First throws InvalidOperationException if the order data holds no group with
                    // the parent item's key.
                    var atcGroup = SinglePatternDataViewModel.OrderDataViewModel.TableFournisseurGroupViewModel.Items.First(x => x.Key.Key == TableItemSfoViewModel.FournisseurGroup.Key);
                    return atcGroup.Model != FournisseurModel.MSF_ATC;
                }
                else if (ParentViewModel.FournisseurGroup.Key != 0)
                {
                    // The null-conditional chain makes atcGroup null when the collection or its
                    // current single pattern is missing, but First still throws if the list has no
                    // matching key.
                    var atcGroup = ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.OrderDataViewModel.TableFournisseurGroupViewModel.Items.First(x => x.Key.Key == TableItemSfoViewModel.FournisseurGroup.Key);
                    if (atcGroup == null) return true;
                    return atcGroup.Model != FournisseurModel.MSF_ATC;
                }
                // Reached only when there is no single pattern data view model and the group key
                // is 0.
                return true;
            }
        }

        /// <summary>
        /// gets or sets the working correction
        /// </summary>
        public double? WorkingCorrection
        {
            // The node stores tenths, so a stored 25 reads as 2.5, and null stays null.
            get { return NodeItem.WorkingCorrection != null ? (NodeItem.WorkingCorrection / 10.0) : null; }
            set
            {
                // Nullable Equals treats null and null as equal, so clearing an empty value writes
                // nothing.
                if (WorkingCorrection.Equals(value)) return;
                if (value != null)
                {
                    // Scales to tenths with rounding to the nearest even value: 2.54 gives 25, and
                    // 2.25 gives 22.5, which rounds to 22. Values beyond about ±3276.7 overflow
                    // short and throw OverflowException.
                    short newValue = Convert.ToInt16(value * 10.0);
                    TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () =>
                    {
                        NodeItem.WorkingCorrection = newValue;
                    });
                }
                else TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () => { NodeItem.WorkingCorrection = null; });
            }
        }

        /// <summary>
        /// gets or sets the lowering correction
        /// </summary>
        public double? LoweringCorrection
        {
            // Same tenths scaling as WorkingCorrection: a stored 12 reads as 1.2.
            get { return NodeItem.LoweringCorrection != null ? (NodeItem.LoweringCorrection / 10.0) : null; }
            set
            {
                if (LoweringCorrection.Equals(value)) return;
                if (value != null)
                {
                    // Same conversion as WorkingCorrection, so the same rounding and overflow
                    // range apply.
                    short newValue = Convert.ToInt16(value * 10.0);
                    TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () =>
                    {
                        NodeItem.LoweringCorrection = newValue;
                    });
                }
                else
                    TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () => { NodeItem.LoweringCorrection = null; });
            }
        }

        /// <summary>
        /// gets or sets the commute correction
        /// </summary>
        public double? CommuteCorrection
        {
            // Same tenths scaling: a stored -5 reads as -0.5.
            get { return NodeItem.CommuteCorrection != null ? (NodeItem.CommuteCorrection / 10.0) : null; }
            set
            {
                if (CommuteCorrection.Equals(value)) return;
                if (value != null)
                {
                    // Converted to tenths like the other corrections before the transactional
                    // write.
                    short newValue = Convert.ToInt16(value * 10.0);
                    TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () =>
                    {
                        NodeItem.CommuteCorrection = newValue;
                    });
                }
                else TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () => { NodeItem.CommuteCorrection = null; });
            }
        }

        /// <summary>
        /// Gets or sets the operation mode.
        /// </summary>
        public OperationModeSfo? OperationMode
        {
            get => NodeItem.OperationMode;
            set
            {
                // Lifted comparison on the nullable enum, so null to null writes nothing, and null
                // to a value counts as a change.
                if (OperationMode != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () => { NodeItem.OperationMode = value; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected operation mode.
        /// </summary>
        public IOperationModeItemViewModel SelectedOperationMode
        {
            // Null when no mode is set; First throws if OperationModeItems has no entry whose
            // Value matches the stored mode.
            get => OperationMode.HasValue ? OperationModeItems.First(x => x.Value == OperationMode) : null;
            set
            {
                if (SelectedOperationMode != value)
                {
                    // Goes through OperationMode, so the write gets its change check and
                    // transaction there.
                    OperationMode = value.Value;
                }
            }
        }

        /// <summary>
        /// Gets the operation mode items.
        /// </summary>
        public IList<IOperationModeItemViewModel> OperationModeItems => operationItems;

        /// <summary>
        /// gets or sets the REC
        /// </summary>
        public short? REC
        {
            // REC is passed through unscaled, unlike the corrections.
            get { return NodeItem.REC != null ? NodeItem.REC : null; }
            set
            {
                if (REC.Equals(value)) return;
                // Both branches store the given value in a transaction; they differ only in
                // passing null explicitly.
                if (value != null) TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () => { NodeItem.REC = value; });
                else TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () => { NodeItem.REC = null; });
            }

        }

        /// <summary>
        /// gets or sets the PREC
        /// </summary>
        public byte? PREC
        {
            get => NodeItem.PREC;
            set
            {
                // PREC is not scaled; a lifted comparison skips the write when the value is
                // unchanged.
                if (PREC != value) TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () => { NodeItem.PREC = value; });
            }
        }
        #endregion

        #region IRepositoryItem Member

        /// <summary>
        /// dispose
        /// </summary>
        public override void Cleanup()
        {
            // Detaches from the node first, so no further node changes reach the weak event that
            // is cleared next.
            NodeItem.NodeChanged -= OnNodeChanged;
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Maps each node property argument to the matching view model notification, then forwards
        /// the argument to this view model's own subscribers.
        /// </summary>
        private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeSfoProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefNodeSfoProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;

                case TableItemRefNodeSfoProperties.SinglePatternKey:
                    OnPropertyChanged(() => SinglePatternKey);
                    break;

                case TableItemRefNodeSfoProperties.CommuteCorrection:
                    OnPropertyChanged(() => CommuteCorrection);
                    break;

                case TableItemRefNodeSfoProperties.LoweringCorrection:
                    OnPropertyChanged(() => LoweringCorrection);
                    break;

                case TableItemRefNodeSfoProperties.OperationMode:
                    // A change of operation mode also changes the derived SelectedOperationMode,
                    // so both are raised.
                    OnPropertyChanged(() => OperationMode);
                    OnPropertyChanged(() => SelectedOperationMode);
                    break;

                case TableItemRefNodeSfoProperties.PREC:
                    OnPropertyChanged(() => PREC);
                    break;

                case TableItemRefNodeSfoProperties.REC:
                    OnPropertyChanged(() => REC);
                    break;

                case TableItemRefNodeSfoProperties.WorkingCorrection:
                    OnPropertyChanged(() => WorkingCorrection);
                    break;
            }

            // Fired for every argument, including those the switch does not handle.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeSfoProperties>(e.Argument));
        }
        #endregion
    }
}
