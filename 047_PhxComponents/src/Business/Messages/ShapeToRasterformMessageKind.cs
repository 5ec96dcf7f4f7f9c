using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Offset 0 reports a shape that cannot be converted. Offset 1 reports finishing states found
/// outside the form.
/// </summary>
public enum ShapeToRasterformMessageKind
{
    SRF_ShapeCanNotBeConvertedToRasterform = ActionMessage.SRF_BaseId + 0,

    /// <summary>
    /// 'Shape to raster form: Outside of form: The table {0} has finishing states. These states are currently not supported by the feature KStoKC.'
    /// </summary>
    SRF_FinishingStateWithDataFound = ActionMessage.SRF_BaseId + 1
}
