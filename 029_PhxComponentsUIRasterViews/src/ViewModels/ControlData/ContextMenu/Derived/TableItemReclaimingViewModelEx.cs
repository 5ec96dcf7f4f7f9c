/*
 * Wraps a reclaiming table item and picks the node that applies to a region, using the same key
 * lookup as the other table item wrappers.
 */
using System.Linq;
using Phx.Components.UI.RasterViews.Common;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived
{
    internal class TableItemReclaimingViewModelEx : TableItemViewModelEx<ITableItemReclaimingViewModel,
        ITableItemNodeReclaimingViewModel>
    {
        public TableItemReclaimingViewModelEx(ITableItemReclaimingViewModel tableItemViewModel, Key16 regionKey)
            : base(tableItemViewModel, regionKey)
        {
        }

        public override ITableItemNodeReclaimingViewModel MainNodeViewModel
        {
            get { return TableItemViewModel.MainNodeViewModel; }
        }
        public override ITableItemNodeReclaimingViewModel RegionNodeViewModel
        {
            get
            {
                // The search runs again on every read, so it always reflects the current contents
                // of the node collection rather than a cached result.
                var firstOrDefault = TableItemViewModel.NodeCollection.FirstOrDefault(
                    d => d.SinglePatternKey.Key == RegionKey.Key);

                // When no node carries the region key, including when the collection is empty, the
                // main node stands in for the region.
                return firstOrDefault ?? TableItemViewModel.MainNodeViewModel;
            }
        }
    }
}
