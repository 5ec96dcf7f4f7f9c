/*
 * Wraps a carriage speed table item for the context menu and works out which of its nodes applies
 * to a region. Each read of RegionNodeViewModel searches the item's node collection for the node
 * keyed to RegionKey. If no node matches, it falls back to the item's main node.
 */
using System.Linq;
using Phx.Components.UI.RasterViews.Common;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived
{
    internal class TableItemCarriageSpeedViewModelEx : TableItemViewModelEx<ITableItemCarriageSpeedViewModel,
        ITableItemNodeCarriageSpeedViewModel>
    {
        #region ctor

        public TableItemCarriageSpeedViewModelEx(ITableItemCarriageSpeedViewModel tableItemViewModel,
            Key16 regionKey)
            : base(tableItemViewModel, regionKey)
        {
        }

        #endregion ctor

        #region Properties

        public override ITableItemNodeCarriageSpeedViewModel MainNodeViewModel
        {
            get { return TableItemViewModel.MainNodeViewModel; }
        }


        public override ITableItemNodeCarriageSpeedViewModel RegionNodeViewModel
        {
            get
            {
                // Matches on the inner Key values. If several nodes share the region key, the
                // first in collection order wins.
                var firstOrDefault = TableItemViewModel.NodeCollection.FirstOrDefault(
                    d => d.SinglePatternKey.Key == RegionKey.Key);

                return firstOrDefault ?? TableItemViewModel.MainNodeViewModel;
            }
        }

        #endregion Properties
    }
}
