/*
 * Resolves the stitch-length node view model for one region key, builds two column headers from
 * the main node's current gauge, and holds a tri-state display flag that notifies bindings when it
 * changes.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;

internal class TableItemStitchLengthViewModelRegionNode(
    ITableItemStitchLengthViewModel tableItemViewModel, Key16 regionKey)
    : TableItemViewModelRegionNodeBase<ITableItemStitchLengthViewModel, ITableItemNodeStitchLengthViewModel>(
        tableItemViewModel, regionKey)
{
    private bool? showNpInMm;

    public override ITableItemNodeStitchLengthViewModel MainNodeViewModel =>
        ((ITableItemStitchLengthViewModel)TableItemViewModel).MainNodeViewModel;

    public string MmValueHeader
    {
        get
        {
            // Built from the main node, not the region node: a gauge of 12 gives "E 12 mm", and a
            // missing current value view model or a null gauge leaves the gauge blank, giving "E
            // mm".
            return $"E {MainNodeViewModel.CurrentNpMmValueViewModel?.GaugeElement.Gauge??string. Empty} mm";
        }
    }
    public string NpValueHeader
    {
        get
        {
            // Same source and null handling as MmValueHeader, without the unit suffix.
            return $"E {MainNodeViewModel.CurrentNpMmValueViewModel?.GaugeElement.Gauge??string. Empty}";
        }
    }
    public override ITableItemNodeStitchLengthViewModel RegionNodeViewModel =>
        ((ITableItemStitchLengthViewModel)TableItemViewModel).NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionNodeKey.Key) ??
        ((ITableItemStitchLengthViewModel)TableItemViewModel).MainNodeViewModel;

    public bool? ShowNpInMm
    {
        get => showNpInMm;
        set
        {
            // Null is a distinct value, so each move among null, true and false raises one
            // notification; setting the current value again raises none.
            if (showNpInMm != value)
            {
                showNpInMm = value;
                OnAutoPropertyChanged();
            }
        }
    }
}
