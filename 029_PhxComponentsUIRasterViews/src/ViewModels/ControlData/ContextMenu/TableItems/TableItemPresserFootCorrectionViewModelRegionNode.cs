/*
 * Gives context-menu code the main node of the presser-foot-correction table item and its node for
 * one region key. The region node is the first in NodeCollection whose SinglePatternKey.Key equals
 * the region key.
 */
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using System.Linq;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems
{
    /// <summary>
    /// Wrapper class to have direct access to main pattern and region database element.
    /// </summary>
    internal class TableItemPresserFootCorrectionViewModelRegionNode(ITableItemPresserFootCorrectionViewModel tableItemViewModel, Key16 regionKey) : TableItemViewModelRegionNodeBase<ITableItemPresserFootCorrectionViewModel, ITableItemNodePresserFootCorrectionViewModel>(tableItemViewModel, regionKey)
    {
        public override ITableItemNodePresserFootCorrectionViewModel MainNodeViewModel => TableItemViewModel.MainNodeViewModel;

        public override ITableItemNodePresserFootCorrectionViewModel? RegionNodeViewModel
        {
            get
            {
                // Falls back to the main node when no node matches, so an unknown region key still
                // yields a node.
                return TableItemViewModel.NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionNodeKey.Key) ?? TableItemViewModel.MainNodeViewModel;
            }
        }
    }
}
