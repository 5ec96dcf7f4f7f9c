/*
 * Shows a carriage speed item's description and speed for one single pattern. Both values are read
 * from the item's data item for that pattern. The base class decides which node view models
 * receive a handler through `AddChangeHandler` and `RemoveChangeHandler`. A node's `Description`
 * or `Speed` change raises the matching notification here. Adding or removing a node refreshes
 * both values.
 */
using System;
using System.ComponentModel;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef
{
    /// <summary>
    /// Contains the carriage speed values for a single pattern.
    /// </summary>
    /// <seealso cref="TableItemSinglePatternValuesViewModelBase{TableItemCarriageSpeedViewModel, TableCarriageSpeedViewModel, ITableItemRefCarriageSpeed, ITableItemNodeCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed}" />
    /// <seealso cref="ITableItemSinglePatternValueCarriageSpeedViewModel" />
    /// <seealso cref="ITableItemSinglePatternValuesViewModelBase" />
    /// <seealso cref="INotifyPropertyChanged" />
    /// <seealso cref="ICleanup" />
    public class TableItemSinglePatternCarriageSpeedValuesViewModel : TableItemSinglePatternValuesViewModelBase<TableItemCarriageSpeedViewModel, TableCarriageSpeedViewModel, ITableItemRefCarriageSpeed, ITableItemNodeCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed>, ITableItemSinglePatternValueCarriageSpeedViewModel
    {
        #region CTor
        /// <inheritdoc />
        public TableItemSinglePatternCarriageSpeedValuesViewModel(TableItemCarriageSpeedViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel) : base(parentViewModel, singlePatternDataViewModel)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the translated description.
        /// </summary>
        /// <value>The description.</value>
        public string Description => TranslationManager.GetTextByGID(ParentViewModel.DataItem.GetDescription(SinglePatternDataViewModel.SinglePattern));

        /// <summary>
        /// Gets the speed in 100mm per second.
        /// </summary>
        /// <value>The speed.</value>
        public double? Speed { get => (ParentViewModel.DataItem.GetSpeed(SinglePatternDataViewModel.SinglePattern) / 100.0); }
        #endregion

        #region Methods
        /// <inheritdoc />
        protected override void AddChangeHandler(ITableItemNodeCarriageSpeedViewModel item)
        {
            // Detached again by `RemoveChangeHandler` with the same handler.
            item.NodeChanged += NodeChanged;
        }

        /// <inheritdoc />
        protected override void RemoveChangeHandler(ITableItemNodeCarriageSpeedViewModel item)
        {
            item.NodeChanged -= NodeChanged;
        }

        /// <inheritdoc />
        protected override void UpdateAfterNodeAddOrRemove()
        {
            // After a node is added or removed, both values are re-read from the data item.
            OnPropertyChanged(() => Description);
            OnPropertyChanged(() => Speed);
        }

        private void NodeChanged(object sender, EventArgs<TableItemRefNodeCarriageSpeedProperties> e)
        {
            // Only `Description` and `Speed` cause a notification. Other arguments return without
            // effect, and nothing is forwarded further.
            switch (e.Argument)
            {
                case TableItemRefNodeCarriageSpeedProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
                case TableItemRefNodeCarriageSpeedProperties.Speed:
                    OnPropertyChanged(() => Speed);
                    break;
                default:
                    return;
            }
        }
        #endregion
    }
}
