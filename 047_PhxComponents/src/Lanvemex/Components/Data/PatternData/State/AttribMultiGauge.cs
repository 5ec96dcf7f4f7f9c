using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Every stitch contains the used gauge for knitting (coarse, fine or both).
/// </summary>
[Flags]
[UsedImplicitly]
public enum AttribMultiGauge : byte
{
    /// <summary>
    /// Point is for coarse (weak) gauge.
    /// </summary>
    Coarse = 0,

    /// <summary>
    /// Point is for fine (strong) gauge.
    /// </summary>
    Fine = 1,

    /// <summary>
    /// Tile attribute symbol ReducedAttributeMGLeftParallel.
    /// </summary>
    LeftParallel = 1 << 1,

    /// <summary>
    /// Tile attribute symbol ReducedAttributeMGLeftCross.
    /// </summary>
    LeftCross = 1 << 2
}
