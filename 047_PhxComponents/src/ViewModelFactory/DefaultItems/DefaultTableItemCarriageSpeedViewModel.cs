using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Framework;
using System;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    /// <summary>
    /// Base class for an instance of <see cref="ITableItemRefCarriageSpeed" />.
    /// </summary>
    public class DefaultTableItemCarriageSpeedViewModel : DefaultTableItemRefParameterBaseViewModel<ITableItemRefCarriageSpeed, ITableItemNodeCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed>, ITableItemCarriageSpeedViewModel
    {
        #region methods
        /// <summary>
        /// Gets the <see cref="ITableItemSinglePatternValueCarriageSpeedViewModel" /> for <see cref="ITableItemRefCarriageSpeed" /> for defined <see cref="ISinglePatternDataViewModel" />.
        /// </summary>
        /// <param name="singlePatternDataViewModel">Instance of <see cref="ISinglePatternDataViewModel" />.</param>
        /// <returns>The <see cref="ITableItemSinglePatternValueCarriageSpeedViewModel" /> for <see cref="ITableItemRefCarriageSpeed" />.</returns>
        public ITableItemSinglePatternValueCarriageSpeedViewModel GetSinglePatternValueCarriageSpeed(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            // Always null for any single pattern, so callers must handle a missing per-pattern
            // speed value.
            return null;
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public TableItemCarriageSpeedType ItemType
        {
            // Plain auto-properties in this class raise no change notification.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ushort? MsecIndex { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ushort? MsecIndexSortable => MsecIndex;

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string MsecIndexEditable { get; set; }
        #endregion

        #region events
        /// <summary>
        /// Is fired if some property of an item has changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefCarriageSpeedProperties>> ItemChanged;

        /// <summary>
        /// On item changed.
        /// </summary>
        /// <Param name="e">Arguments.</Param>
        protected virtual void OnItemChanged(EventArgs<TableItemRefCarriageSpeedProperties> e)
        {
            // The null-conditional call makes raising the event with no subscribers a no-op.
            // Nothing in this class raises it.
            ItemChanged?.Invoke(this, e);
        }
        #endregion
    }
}
