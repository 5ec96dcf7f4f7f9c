/*
 * Byte flags; CalculationAndRasterize = 3 equals Calculation | Rasterize (1 | 2).
 */
using System;

namespace Phx.Components.Business
{
    [Flags]
    public enum Ignore : byte
    {
        None = 0,
        Calculation = 1,
        Rasterize = 2,
        CalculationAndRasterize = 3
    }
}
