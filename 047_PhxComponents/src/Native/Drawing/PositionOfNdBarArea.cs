/*
 * Pairs an integer X with a column-data kind Y.
 */
using System.Diagnostics;

namespace Phx.Components.Native.Drawing
{
    [DebuggerDisplay("{this.X}/{this.Y}")]
    public struct PositionOfNdBarArea
    {
        public int X;
        public RasterImageColumnDataKind Y;

        public override string ToString()
        {
            // Prints Y's name, then X, then Y's numeric value, so X = 5 with a kind valued 2 gives
            // Name:5 / 2.
            return $"{Y}:{X} / {(int)Y}";
        }
    }
}
