namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the fabric view of the technic state.
/// </summary>
public class OpenFabricViewTechnicStateParameter : OpenFabricViewParameterBase
{
}
