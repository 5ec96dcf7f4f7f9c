namespace Phx.Components.Technic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

/// <summary>
/// Container with meta data related to a yarn carrier's distance to fabric borders.
/// </summary>
public class YarnCarrierMetaData
{
    /// <summary>
    /// Distance to shape's left border, calculated for the desired knitting direction (if knit-in is necessary,the
    /// desired direction is just the knit-in direction).
    /// </summary>
    public int distanceToLeftFabricBorderNic32;

    /// <summary>
    /// Distance to shape's right border, calculated for the desired knitting direction (if knit-in is necessary,the
    /// desired direction is just the knit-in direction).
    /// </summary>
    public int distanceToRightFabricBorderNic32;

    /// <summary>
    /// Fabric piece number the yarn carrier is in.
    /// </summary>
    public int fabricPieceNumber;

    /// <summary>
    /// Direction of carriage.
    /// </summary>
    public CarriageDirection currentDirection;
}
