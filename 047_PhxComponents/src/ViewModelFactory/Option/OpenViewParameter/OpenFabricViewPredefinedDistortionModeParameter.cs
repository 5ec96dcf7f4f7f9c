using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the fabric view to edit a predefined distortion.
/// </summary>
public class OpenFabricViewPredefinedDistortionModeParameter : OpenFabricView2ParameterBase
{
    /// <summary>
    /// The predefined distortion the view edits.
    /// </summary>
    public IPredefinedDistortionData PredefinedDistortionData { get; set; }
}
