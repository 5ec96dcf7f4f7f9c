/*
 * Wraps a stitch length second table item and adds an indicator icon name that depends on the
 * item's key. It resolves the region node by key, using the main node as the fallback.
 */
using System.Linq;
using Phx.Components.UI.RasterViews.Common;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived
{
    internal class TableItemStitchLengthSecondViewModelEx : TableItemViewModelEx<ITableItemStitchLengthSecondViewModel,
        ITableItemNodeStitchLengthSecondViewModel>
    {
        public TableItemStitchLengthSecondViewModelEx(ITableItemStitchLengthSecondViewModel tableItemViewModel,
            Key16 regionKey)
            : base(tableItemViewModel, regionKey)
        {
        }

        #region Properties

        public string IndicatorIconResource
        {
            // Only an item whose key is 1 gets the named resource. Every other key, for example 0
            // or 2, yields an empty string.
            get { return TableItemViewModel.Key.Key != 1 ? string.Empty : "NeedleActionTuck"; }
        }

        public override ITableItemNodeStitchLengthSecondViewModel MainNodeViewModel
        {
            get { return TableItemViewModel.MainNodeViewModel; }
        }

        public override ITableItemNodeStitchLengthSecondViewModel RegionNodeViewModel
        {
            get
            {
                // This is a linear scan on each read. The first node whose single pattern key
                // matches the region key is returned.
                var firstOrDefault = TableItemViewModel.NodeCollection.FirstOrDefault(
                    d => d.SinglePatternKey.Key == RegionKey.Key);

                return firstOrDefault ?? TableItemViewModel.MainNodeViewModel;
            }
        }

        #endregion Properties
    }
}
