namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Names the yarn carrier of the jacquard workflow; Default means none is set in the knitting
/// direction.
/// </summary>
public enum JacWorkFlowYcKind
{
    /// <summary>
    /// JacWorkFlowYc is not defined in the knitting direction.
    /// </summary>
    Default = 0,
    /// <summary>
    /// JacWorkFlowYc = Yc1, defined in knitting direction of stitch drawing.
    /// </summary>
    Yc1,
    /// <summary>
    /// JacWorkFlowYc = Yc2, defined in knitting direction of stitch drawing.
    /// </summary>
    Yc2,
    /// <summary>
    /// JacWorkFlowYc = Yc3, defined in knitting direction of stitch drawing.
    /// </summary>
    Yc3,
}
