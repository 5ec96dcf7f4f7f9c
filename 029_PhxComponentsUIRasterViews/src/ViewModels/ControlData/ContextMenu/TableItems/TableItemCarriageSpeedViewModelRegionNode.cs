/*
 * Gives context-menu code the main node of the carriage-speed table item and its node for one
 * region. The region node is the first node whose SinglePatternKey matches the region key, or the
 * main node when none does.
 */
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using System.Linq;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems
{
    internal class TableItemCarriageSpeedViewModelRegionNode(ITableItemCarriageSpeedViewModel tableItemViewModel, Key16 regionKey) : TableItemViewModelRegionNodeBase<ITableItemCarriageSpeedViewModel, ITableItemNodeCarriageSpeedViewModel>(tableItemViewModel, regionKey)
    {
        public override ITableItemNodeCarriageSpeedViewModel MainNodeViewModel => TableItemViewModel.MainNodeViewModel;

        public override ITableItemNodeCarriageSpeedViewModel? RegionNodeViewModel
        {
            get
            {
                // If two nodes share the key, the first in NodeCollection wins.
                return TableItemViewModel.NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionNodeKey.Key) ?? TableItemViewModel.MainNodeViewModel;
            }
        }
    }
}
