/*
 * Region-node wrapper for Ypi table items. MainNodeViewModel passes through the wrapped item's
 * main node. RegionNodeViewModel searches the node collection for the node keyed to RegionNodeKey
 * and falls back to the main node.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems
{
    internal class TableItemYpiViewModelRegionNode : TableItemViewModelRegionNodeBase<ITableItemYpiViewModel, ITableItemNodeYpiViewModel>
    {
        public TableItemYpiViewModelRegionNode(ITableItemYpiViewModel tableItemViewModel, Key16 regionNodeKey)
            : base(tableItemViewModel, regionNodeKey)
        {
        }

        public override ITableItemNodeYpiViewModel MainNodeViewModel
        {
            get { return base.TableItemViewModel.MainNodeViewModel; }
        }

        public override ITableItemNodeYpiViewModel RegionNodeViewModel
        {
            get
            {
                var firstOrDefault = base.TableItemViewModel.NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == this.RegionNodeKey.Key);

                // This is the same fallback as the null-coalescing form: when nothing matches, for
                // example in an empty collection, the main node is returned instead of null.
                return (firstOrDefault != null) ? firstOrDefault : base.TableItemViewModel.MainNodeViewModel;
            }
        }
    }
}
