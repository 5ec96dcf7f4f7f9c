/*
 * Read-only rear warp cam element instruction. As the CanBeNull annotation marks for analyzers, it
 * may be null.
 */
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataWarpCamElementRear : IControlDataBase
    {
        [CanBeNull]
        WarpCamElementInstruction? Instruction { get; }

        IControlDataWarpCamElementRearRw GetWriteable();
    }
}
