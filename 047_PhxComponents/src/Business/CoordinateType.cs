/*
 * Flag set of coordinate axes; Line and Stitch each combine their X and Y bits.
 */
using System;

namespace Phx.Components.Business
{
    [Flags]
    public enum CoordinateType
    {
        LineX = 1,
        LineY = 2,
        Line = LineX | LineY,
        StitchX = 4,
        StitchY = 8,
        Stitch = StitchX | StitchY,
        Step = 16,
        HandKnitting = 32,
        /// <summary>
        /// Geometry and the LinearMeasure names below are aliases sharing the values of existing
        /// members, not new bits.
        /// </summary>
        Geometry = Step,
        LinearMeasureXInCm = LineX,
        LinearMeasureYInCm = LineY,
        LinearMeasureXInStitches = StitchX,
        LinearMeasureYInStitches = StitchY,
    }
}
