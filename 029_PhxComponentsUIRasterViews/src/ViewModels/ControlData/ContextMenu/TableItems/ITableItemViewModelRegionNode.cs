using phd = Phx.Components.Data;
using pvw = Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems
{
    /// <summary>
    /// helper interface to get access to the RegionNodeKey and the TableItemViewModel
    /// </summary>
    internal interface ITableItemViewModelRegionNode : Phx.Components.ViewModelFactory.Base.IRepositoryItem
    {
        /// <summary>
        /// gets or sets the RegionNodeKey
        /// </summary>
        phd.Key16 RegionNodeKey { get; set; }
        /// <summary>
        /// gets the TableItemViewModel
        /// </summary>
        pvw.TableItem.ITableItemRefBaseViewModel? TableItemViewModel { get; }
    }
}
