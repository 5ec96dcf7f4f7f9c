using phd = Phx.Components.Data;
using pvw = Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived
{
    /// <summary>
    /// interface for derived parameter table item viewmodel
    /// </summary>
    internal interface IParameterTableItemViewModelEx
    {
        /// <summary>
        /// the region key
        /// </summary>
        phd.Key16 RegionKey { get; set; }
        /// <summary>
        /// the viewmodelfactory system viewmodel of the corresponding table item
        /// </summary>
        pvw.TableItem.ITableItemRefBaseViewModel? TableItemViewModel { get; }
    }
}
