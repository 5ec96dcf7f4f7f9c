/*
 * Shows one YPI table item's values as they apply to a single pattern. Each property asks the
 * parent item's data for that pattern's value on every read and divides it by 10.0 for display.
 * The overrides hook each node view model's NodeChanged event, so a change to one node property
 * refreshes only the matching property. Adding or removing a node refreshes all five properties,
 * because any of them may change.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Translation;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef
{
    public class TableItemSinglePatternYpiValuesViewModel : TableItemSinglePatternValuesViewModelBase<TableItemYpiViewModel, TableYpiViewModel, ITableItemRefYpi, ITableItemNodeYpiViewModel, ITableItemRefNodeYpi>, ITableItemSinglePatternValueYpiViewModel
    {
        public TableItemSinglePatternYpiValuesViewModel(TableItemYpiViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel) : base(parentViewModel, singlePatternDataViewModel)
        {
        }


        /// <summary>
        /// The data item gives a text id for this pattern, which is translated on every read, so
        /// the text follows the current language.
        /// </summary>
        public string Description => TranslationManager.GetTextByGID(ParentViewModel.DataItem.GetDescription(SinglePatternDataViewModel.SinglePattern));

        /// <summary>
        /// Division by 10.0 is lifted over the nullable value: null stays null, and 25 becomes 2.5.
        /// </summary>
        public double? EngagingWidthLeft => ParentViewModel.DataItem.GetEngagingWidthLeft(SinglePatternDataViewModel.SinglePattern) / 10.0;

        public double? EngagingWidthRight => ParentViewModel.DataItem.GetEngagingWidthRight(SinglePatternDataViewModel.SinglePattern) / 10.0;

        public double? HeightOffsetToLeft =>ParentViewModel.DataItem.GetHeightOffsetToLeft(SinglePatternDataViewModel.SinglePattern) / 10.0;

        public double? HeightOffsetToRight => ParentViewModel.DataItem.GetHeightOffsetToRight(SinglePatternDataViewModel.SinglePattern) / 10.0;

        protected override void AddChangeHandler(ITableItemNodeYpiViewModel item)
        {
            // The same method is attached here and detached below, so -= removes exactly this
            // handler.
            item.NodeChanged += NodeChanged;
        }

        protected override void RemoveChangeHandler(ITableItemNodeYpiViewModel item)
        {
            item.NodeChanged -= NodeChanged;
        }

        /// <summary>
        /// A node added or removed can change any per-pattern value, so every property is refreshed
        /// rather than tracking which one moved.
        /// </summary>
        protected override void UpdateAfterNodeAddOrRemove()
        {
            OnPropertyChanged(() => Description);
            OnPropertyChanged(() => EngagingWidthLeft);
            OnPropertyChanged(() => EngagingWidthRight);
            OnPropertyChanged(() => HeightOffsetToLeft);
            OnPropertyChanged(() => HeightOffsetToRight);

        }

        /// <summary>
        /// Enum values without a case are ignored, so no property notification is raised for them.
        /// </summary>
        private void NodeChanged(object? sender, EventArgs<TableItemRefNodeYpiProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefNodeYpiProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
                case TableItemRefNodeYpiProperties.EngagingWidthLeft:
                    OnPropertyChanged(() => EngagingWidthLeft);
                    break;
                case TableItemRefNodeYpiProperties.EngagingWidthRight:
                    OnPropertyChanged(() => EngagingWidthRight);
                    break;
                case TableItemRefNodeYpiProperties.HeightOffsetToLeft:
                    OnPropertyChanged(() => HeightOffsetToLeft);
                    break;
                case TableItemRefNodeYpiProperties.HeightOffsetToRight:
                    OnPropertyChanged(() => HeightOffsetToRight);
                    break;
            }
        }
    }
}
