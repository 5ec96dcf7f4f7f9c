namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the second fabric view of the technic state.
/// </summary>
public class OpenFabricView2TechnicStateParameter : OpenFabricView2ParameterBase
{
}
