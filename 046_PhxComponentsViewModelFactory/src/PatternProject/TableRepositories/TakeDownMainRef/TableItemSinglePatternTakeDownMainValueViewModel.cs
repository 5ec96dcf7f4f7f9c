/*
 * Exposes the take-down-main parameter values of one table item for a single pattern, so that one
 * table row can show per-pattern columns. Each getter reads from the parent item's DataItem, keyed
 * by SinglePatternDataViewModel.SinglePattern, so nothing is cached and every read reflects
 * current data. The base class attaches NodeChanged to each node view model through
 * AddChangeHandler and detaches it through RemoveChangeHandler. Node property changes raise
 * notifications for the matching property, and adding or removing a node re-raises all of them.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System.Linq;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;
using static Phx.Translation.TranslationManager;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef
{
    public class TableItemSinglePatternTakeDownMainValueViewModel
        : TableItemSinglePatternValuesViewModelBase
            <TableItemTakeDownMainViewModel, TableTakeDownMainViewModel, ITableItemRefTakeDownMain,
                ITableItemNodeTakeDownMainViewModel, ITableItemRefNodeTakeDownMain>,
            ITableItemSinglePatternValueTakeDownMainViewModel
    {
        #region Constructor

        public TableItemSinglePatternTakeDownMainValueViewModel(
            TableItemTakeDownMainViewModel parentViewModel,
            ISinglePatternDataViewModel singlePatternDataViewModel)
            : base(parentViewModel, singlePatternDataViewModel)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The data item yields a text identifier that GetTextByGID resolves to display text, so
        /// the string can change without the stored value changing.
        /// </summary>
        public string Description => GetTextByGID(ParentViewModel.DataItem.GetDescription(SinglePatternDataViewModel.SinglePattern));

        public WMNType Type => ParentViewModel.DataItem.GetType(SinglePatternDataViewModel.SinglePattern);

        public double? Value
        {
            get
            {
                // Stored values are tenths: a stored 125 is shown as 12.5, and a missing value
                // stays null rather than becoming 0.
                var value = ParentViewModel.DataItem.GetValue(SinglePatternDataViewModel.SinglePattern);

                return value == null
                    ? null
                    : value.Value / 10.0;
            }
        }

        public double? MinValue
        {
            get
            {
                // Same tenths scaling as Value: a stored 30 becomes 3.0.
                var value = ParentViewModel.DataItem.GetMinValue(SinglePatternDataViewModel.SinglePattern);

                return value == null
                    ? null
                    : value.Value / 10.0;
            }
        }

        public double? MaxValue
        {
            get
            {
                // Same tenths scaling as Value, so MinValue and MaxValue stay comparable with it.
                var value = ParentViewModel.DataItem.GetMaxValue(SinglePatternDataViewModel.SinglePattern);

                return value == null
                    ? null
                    : value.Value / 10.0;
            }
        }

        public ushort? MinNeedles => ParentViewModel.DataItem.GetMinNeedles(SinglePatternDataViewModel.SinglePattern);

        public ushort? MaxNeedles => ParentViewModel.DataItem.GetMaxNeedles(SinglePatternDataViewModel.SinglePattern);

        public byte? Impulse => ParentViewModel.DataItem.GetImpulse(SinglePatternDataViewModel.SinglePattern);

        public ushort? TurnBack => ParentViewModel.DataItem.GetTurnBack(SinglePatternDataViewModel.SinglePattern);

        public byte? StopMotionControl => ParentViewModel.DataItem.GetStopMotionControl(SinglePatternDataViewModel.SinglePattern);

        public byte? BlockingControl => ParentViewModel.DataItem.GetBlockingControl(SinglePatternDataViewModel.SinglePattern);

        public byte? CombControl => ParentViewModel.DataItem.GetCombControl(SinglePatternDataViewModel.SinglePattern);

        public BeltActionType? BeltAction => ParentViewModel.DataItem.GetBeltAction(SinglePatternDataViewModel.SinglePattern);

        /// <summary>
        /// Looks up the display item whose Value equals BeltAction in the factory's belt action
        /// list; yields null when no item matches, so bindings must tolerate null.
        /// </summary>
        public IBeltActionTypeItemViewModel BeltActionTypeItemViewModel =>
            ViewModel.Factory.GetBeltActionTypeViewModel().Items.FirstOrDefault(m => m.Value == BeltAction);

        public double? BeltWbValue
        {
            get
            {
                // Also scaled by ten, unlike BeltRelieveValue below, which is passed through raw.
                var value = ParentViewModel.DataItem.GetBeltWbValue(SinglePatternDataViewModel.SinglePattern);

                return value == null
                    ? null
                    : value.Value / 10.0;
            }
        }

        public byte? BeltRelieveValue => ParentViewModel.DataItem.GetBeltRelieveValue(SinglePatternDataViewModel.SinglePattern);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Must stay paired with RemoveChangeHandler; a node left subscribed would keep raising
        /// notifications on this instance after removal.
        /// </summary>
        protected override void AddChangeHandler(ITableItemNodeTakeDownMainViewModel item)
        {
            item.NodeChanged += NodeChanged;
        }

        protected override void RemoveChangeHandler(ITableItemNodeTakeDownMainViewModel item)
        {
            item.NodeChanged -= NodeChanged;
        }

        /// <summary>
        /// Adding or removing a node can change what any getter reads for this pattern, so all
        /// sixteen properties are re-announced rather than guessing which changed.
        /// </summary>
        protected override void UpdateAfterNodeAddOrRemove()
        {
            OnPropertyChanged(() => Description);
            OnPropertyChanged(() => Type);
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => MinValue);
            OnPropertyChanged(() => MaxValue);
            OnPropertyChanged(() => MinNeedles);
            OnPropertyChanged(() => MaxNeedles);
            OnPropertyChanged(() => Impulse);
            OnPropertyChanged(() => TurnBack);
            OnPropertyChanged(() => StopMotionControl);
            OnPropertyChanged(() => BlockingControl);
            OnPropertyChanged(() => CombControl);
            OnPropertyChanged(() => BeltAction);
            OnPropertyChanged(() => BeltActionTypeItemViewModel);
            OnPropertyChanged(() => BeltWbValue);
            OnPropertyChanged(() => BeltRelieveValue);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps one node property change to the matching notification; property names are passed as
        /// lambdas so a rename stays compile-checked.
        /// </summary>
        private void NodeChanged(object sender, EventArgs<TableItemRefNodeTakeDownMainProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefNodeTakeDownMainProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
                case TableItemRefNodeTakeDownMainProperties.Type:
                    OnPropertyChanged(() => Type);
                    break;
                case TableItemRefNodeTakeDownMainProperties.Value:
                    OnPropertyChanged(() => Value);
                    break;
                case TableItemRefNodeTakeDownMainProperties.MinValue:
                    OnPropertyChanged(() => MinValue);
                    break;
                case TableItemRefNodeTakeDownMainProperties.MaxValue:
                    OnPropertyChanged(() => MaxValue);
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
                // BeltActionTypeItemViewModel is derived from BeltAction, so both must be raised
                // or the bound display item would go stale.
                case TableItemRefNodeTakeDownMainProperties.BeltAction:
                    OnPropertyChanged(() => BeltAction);
                    OnPropertyChanged(() => BeltActionTypeItemViewModel);
                    break;
                case TableItemRefNodeTakeDownMainProperties.BeltWbValue:
                    OnPropertyChanged(() => BeltWbValue);
                    break;
                case TableItemRefNodeTakeDownMainProperties.BeltRelieveValue:
                    OnPropertyChanged(() => BeltRelieveValue);
                    break;
                // Node properties without a counterpart here are ignored.
                default:
                    return;
            }
        }

        #endregion
    }
}
