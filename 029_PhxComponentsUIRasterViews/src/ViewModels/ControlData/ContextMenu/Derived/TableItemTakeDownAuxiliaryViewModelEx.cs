/*
 * Pairs a wrapped table item view model with a region key that the base class stores. It exposes
 * the item's main node directly and resolves a per-region node from the item's node collection.
 */
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived;

internal class TableItemTakeDownAuxiliaryViewModelEx : TableItemViewModelEx<ITableItemTakeDownAuxiliaryViewModel, ITableItemNodeTakeDownAuxiliaryViewModel>
{
    public TableItemTakeDownAuxiliaryViewModelEx(ITableItemTakeDownAuxiliaryViewModel tableItemViewModel,
                                            Components.Data.Key16 regionKey) : base(tableItemViewModel, regionKey)
    {
    }

    public override ITableItemNodeTakeDownAuxiliaryViewModel MainNodeViewModel
    {
        get
        {
            return TableItemViewModel.MainNodeViewModel;
        }
    }

    public override ITableItemNodeTakeDownAuxiliaryViewModel RegionNodeViewModel
    {
        get
        {
            // Scans NodeCollection in order and returns the first node whose SinglePatternKey.Key
            // equals RegionKey.Key, so duplicate keys resolve to the earliest. With no match,
            // including an empty collection, it falls back to the main node.
            return
                TableItemViewModel.NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionKey.Key) ??
                TableItemViewModel.MainNodeViewModel;
        }
    }
}
