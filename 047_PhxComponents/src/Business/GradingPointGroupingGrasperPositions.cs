/*
 * One bit per grasper position around a box, eight positions filling the byte.
 */
using System;

namespace Phx.Components.Business
{
    [Flags]
    public enum GradingPointGroupingGrasperPositions : byte
    {
        None        = 0,
        BottomLeft  = 1 << 0,
        BottomMiddle = 1 << 1,
        BottomRight = 1 << 2,
        MiddleLeft  = 1 << 3,
        MiddleRight = 1 << 4,
        TopLeft     = 1 << 5,
        TopMiddle   = 1 << 6,
        TopRight    = 1 << 7,
        /// <summary>
        /// All equals the eight flags ORed together (0xFF); a ninth bit would not fit the byte base
        /// type.
        /// </summary>
        All         = 0b_1111_1111
    }
}
