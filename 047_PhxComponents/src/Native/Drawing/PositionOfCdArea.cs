/*
 * Pairs a control-data kind X with an integer Y; ToString prints the kind's name, its numeric
 * value, then Y.
 */
using System.Diagnostics;

namespace Phx.Components.Native.Drawing
{
    [DebuggerDisplay("{this.X}/{this.Y}")]
    public struct PositionOfCdArea
    {
        public RasterImageControlDataKind X;
        public int Y;

        public override string ToString()
        {
            // For example, a kind whose value is 3 with Y = 7 prints as Name:3 / 7.
            return $"{X}:{(int)X} / {Y}";
        }
    }
}
