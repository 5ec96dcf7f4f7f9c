/*
 * Writable front warp cam element instruction. The getter is annotated as possibly null, while
 * SetInstruction takes a concrete WarpCamElementInstruction.
 */
using System.Runtime.InteropServices;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("2959DA22-88DD-4174-B8F1-0048C5FFA39A")]
    public interface IControlDataWarpCamElementFrontRw : IControlDataBaseRw
    {
        [CanBeNull]
        WarpCamElementInstruction? Instruction { get; }
        void SetInstruction(WarpCamElementInstruction value);
    }
}
