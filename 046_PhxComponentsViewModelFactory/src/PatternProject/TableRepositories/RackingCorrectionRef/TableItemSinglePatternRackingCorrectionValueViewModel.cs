/*
 * Shows the racking-correction values that one table entry has for one single pattern. Every value
 * is read on demand from the parent entry's data item, keyed by the pattern, so nothing is cached
 * here. The base class calls AddChangeHandler and RemoveChangeHandler to wire node view models to
 * NodeChanged, which raises notifications for the affected values, and UpdateAfterNodeAddOrRemove
 * refreshes them all when nodes come or go.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef
{
    public class TableItemSinglePatternRackingCorrectionValueViewModel : TableItemSinglePatternValuesViewModelBase<TableItemRackingCorrectionViewModel, TableRackingCorrectionViewModel,
            ITableItemRefRackingCorrection, ITableItemNodeRackingCorrectionViewModel, ITableItemRefNodeRackingCorrection>,
        ITableItemSinglePatternValueRackingCorrectionViewModel
    {
        #region Constructors

        public TableItemSinglePatternRackingCorrectionValueViewModel(TableItemRackingCorrectionViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel) : base(parentViewModel, singlePatternDataViewModel)
        {
        }

        #endregion

        #region Interface ITableItemSinglePatternValueRackingCorrectionViewModel

        /// <summary>
        /// The data item yields a translation GID for this pattern, and the text is resolved
        /// through TranslationManager on each read.
        /// </summary>
        public string Description => TranslationManager.GetTextByGID(ParentViewModel.DataItem.GetDescription(SinglePatternDataViewModel.SinglePattern));
        public DirectionType? DirectionNeedleBedRear => ParentViewModel.DataItem.GetDirectionNeedleBedRear(SinglePatternDataViewModel.SinglePattern);

        /// <summary>
        /// Looks up the direction item whose Value equals DirectionNeedleBedRear; when none
        /// matches, including when no item has a null Value and the direction is null, the result
        /// is null.
        /// </summary>
        public IDirectionTypeItemViewModel DirectionNeedleBedRearViewModel => ViewModel.Factory.GetDirectionTypeViewModel().Items.FirstOrDefault(itm => itm.Value == DirectionNeedleBedRear);
        public sbyte? CorrectionNeedleBedRear => ParentViewModel.DataItem.GetCorrectionNeedleBedRear(SinglePatternDataViewModel.SinglePattern);
        public byte? SpeedNeedleBedRear => ParentViewModel.DataItem.GetSpeedNeedleBedRear(SinglePatternDataViewModel.SinglePattern);
        public sbyte? OverrackingNeedleBedRear => ParentViewModel.DataItem.GetOverrackingNeedleBedRear(SinglePatternDataViewModel.SinglePattern);

        #endregion

        #region Protected Methods

        protected override void AddChangeHandler(ITableItemNodeRackingCorrectionViewModel item) => item.NodeChanged += this.NodeChanged;

        protected override void RemoveChangeHandler(ITableItemNodeRackingCorrectionViewModel item) =>
            item.NodeChanged -= this.NodeChanged;

        /// <summary>
        /// Adding or removing a node can change any per-pattern value, so all six properties are
        /// announced.
        /// </summary>
        protected override void UpdateAfterNodeAddOrRemove()
        {
            OnPropertyChanged(() => Description);
            OnPropertyChanged(() => DirectionNeedleBedRear);
            OnPropertyChanged(() => DirectionNeedleBedRearViewModel);
            OnPropertyChanged(() => CorrectionNeedleBedRear);
            OnPropertyChanged(() => SpeedNeedleBedRear);
            OnPropertyChanged(() => OverrackingNeedleBedRear);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Node changes are mapped to the matching value; the direction change also refreshes the
        /// looked-up view model, since it derives from the direction.
        /// </summary>
        private void NodeChanged(object sender, EventArgs<TableItemRefNodeRackingCorrectionProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefNodeRackingCorrectionProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;

                case TableItemRefNodeRackingCorrectionProperties.CorrectionNeedleBedRear:
                    OnPropertyChanged(() => CorrectionNeedleBedRear);
                    break;

                case TableItemRefNodeRackingCorrectionProperties.DirectionNeedleBedRear:
                    OnPropertyChanged(() => DirectionNeedleBedRear);
                    OnPropertyChanged(() => DirectionNeedleBedRearViewModel);
                    break;

                case TableItemRefNodeRackingCorrectionProperties.SpeedNeedleBedRear:
                    OnPropertyChanged(() => SpeedNeedleBedRear);
                    break;

                case TableItemRefNodeRackingCorrectionProperties.OverrackingNeedleBedRear:
                    OnPropertyChanged(() => OverrackingNeedleBedRear);
                    break;
            }
        }
        #endregion
    }
}
