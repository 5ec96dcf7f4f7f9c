namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the stitch notation view of the technic state.
/// </summary>
public class OpenStitchNotationViewTechnicStateParameter : OpenStitchNotationViewParameterBase
{
}
