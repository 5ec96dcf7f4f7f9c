using Phx.Components.Business;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the stitch notation view of the expanded state.
/// </summary>
public class OpenStitchNotationViewExpandedStateParameter : OpenStitchNotationViewParameterBase
{
    /// <summary>
    /// The registration that keeps the expanded state up to date while the view is open.
    /// </summary>
    public IUpdateExpandedStateRegisterToken UpdateExpandedStateRegisterToken { get; set; }
}
