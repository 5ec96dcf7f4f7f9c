using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of a module arrangement.
/// </summary>
public class OpenRasterViewMaParameter : OpenStateDataViewParameterBase
{
    /// <summary>
    /// The state the view shows.
    /// </summary>
    public new IModuleArrangementStateData StateData
    {
        get => (IModuleArrangementStateData)base.StateData;
        set => base.StateData = value;
    }

    /// <summary>
    /// The module arrangement the view shows.
    /// </summary>
    public IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel { get; set; }
}
