/*
 * Read-only front warp cam element instruction. As the CanBeNull annotation marks for analyzers,
 * it may be null.
 */
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataWarpCamElementFront : IControlDataBase
    {
        [CanBeNull]
        WarpCamElementInstruction? Instruction { get; }

        IControlDataWarpCamElementFrontRw GetWriteable();
    }
}
