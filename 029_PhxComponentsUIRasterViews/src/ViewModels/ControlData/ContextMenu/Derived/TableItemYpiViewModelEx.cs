/*
 * Wraps a table item view model together with a region key held by the base class. The main node
 * is passed straight through, and the region node is looked up by key with the main node as a
 * fallback.
 */
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived;

internal class TableItemYpiViewModelEx : TableItemViewModelEx<ITableItemYpiViewModel, ITableItemNodeYpiViewModel>
{
    public TableItemYpiViewModelEx(ITableItemYpiViewModel tableItemViewModel,
                                            Components.Data.Key16 regionKey) : base(tableItemViewModel, regionKey)
    {
    }

    public override ITableItemNodeYpiViewModel MainNodeViewModel
    {
        get
        {
            return TableItemViewModel.MainNodeViewModel;
        }
    }

    public override ITableItemNodeYpiViewModel RegionNodeViewModel
    {
        get
        {
            // The first node whose key matches wins. If nothing matches, the main node is
            // returned, so callers get a region-specific node only when one exists.
            return
                TableItemViewModel.NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionKey.Key) ??
                TableItemViewModel.MainNodeViewModel;
        }
    }
}
