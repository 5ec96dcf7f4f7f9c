/*
 * Holds integer fix and origin points, the height of the start and the left excess width of the
 * start.
 */
#region Using Shortcuts

using Position = Phx.Components.Data.Position<int>;

#endregion

namespace Phx.Components.Data.PatternData.KnittingElements;

public interface IFormInfoCenter
{
    Position FixPoint { get; set; }

    /// <summary>Gets the origin point.</summary>
    Position OriginPoint { get; set; }
    int HeightOfStart { get; set; }

    /// <summary>
    /// A byte, so limited to 0 through 255.
    /// </summary>
    byte LeftExcessWidthOfStart { get; set; }
}
