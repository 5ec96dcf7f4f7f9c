/*
 * Wraps a column-cycle table item together with a region key so context-menu code can reach the
 * main node, the node of the region and a short indicator text. IndicatorText shows the text a
 * mask item supplies itself and formats counters, with two counter values mapped to fixed strings.
 * RegionNodeViewModel falls back to the main node when no node carries the region key.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using System.Linq;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems
{
    /// <summary>
    /// Wrapper class to have direct access to main pattern and region database element.
    /// </summary>
    internal class TableItemColumnCycleViewModelRegionNode(ITableItemColumnCycleViewModel tableItemViewModel, Key16 regionKey)
        : TableItemViewModelRegionNodeBase<ITableItemColumnCycleViewModel, ITableItemNodeColumnCycleViewModel>(tableItemViewModel, regionKey)
    {
        /// <summary>
        /// Returns the empty string when there is no specific item or when its type is neither Mask
        /// nor Counter.
        /// </summary>
        public string IndicatorText
        {
            get
            {
                if (SpecificTableItemViewModel != null)
                {
                    switch (SpecificTableItemViewModel.ItemType)
                    {
                        case TableItemColumnCycleType.Mask:
                            // For masks the text comes from the item itself through
                            // IIndicatorViewModel, not from the counter.
                            return ((IIndicatorViewModel)SpecificTableItemViewModel).IndicatorText;

                        case TableItemColumnCycleType.Counter:
                            switch (SpecificTableItemViewModel.Counter)
                            {
                                case 137:
                                    return "E";

                                case 140:
                                    return "=^=";

                                default:
                                    // Example: counter 12 gives "#12"; 137 and 140 take the fixed
                                    // strings above instead.
                                    return string.Concat('#', SpecificTableItemViewModel.Counter.ToString());
                            }
                    }
                }
                return string.Empty;
            }
        }

        public override ITableItemNodeColumnCycleViewModel MainNodeViewModel => SpecificTableItemViewModel.MainNodeViewModel;

        public override ITableItemNodeColumnCycleViewModel? RegionNodeViewModel
        {
            get
            {
                // Null when TableItemViewModel is null; otherwise the first matching region node
                // or, failing that, the main node.
                if (TableItemViewModel == null)
                    return null;
                return SpecificTableItemViewModel.NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionNodeKey.Key) ?? SpecificTableItemViewModel.MainNodeViewModel;
            }
        }
    }
}
