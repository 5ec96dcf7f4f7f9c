using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of a knitting element (module).
/// </summary>
public class OpenRasterViewKnittingElementParameter : OpenStateDataViewParameterBase
{
    /// <summary>
    /// The state the view shows.
    /// </summary>
    public new IModuleStateData StateData
    {
        get => (IModuleStateData)base.StateData;
        set => base.StateData = value;
    }

    /// <summary>
    /// The module the view shows.
    /// </summary>
    public IModuleViewModelBase ModuleViewModelBase { get; set; }

    /// <summary>
    /// The zoom the view opens with; null keeps the zoom of its options.
    /// </summary>
    public double? ZoomValue { get; set; }

    /// <summary>
    /// Applies FilterOptions to the view when it opens.
    /// </summary>
    public bool DoOpenWithFilterOption { get; set; }

    /// <summary>
    /// The knitting element filter the view opens with.
    /// </summary>
    public KnittingElementFilterOptions FilterOptions { get; set; }
}
