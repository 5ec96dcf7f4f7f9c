/*
 * Writable rear warp cam element instruction. The getter is annotated as possibly null, while
 * SetInstruction takes a concrete WarpCamElementInstruction.
 */
using System.Runtime.InteropServices;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("F4DDB458-EB8D-4363-A50D-C9E615083AA6")]
    public interface IControlDataWarpCamElementRearRw : IControlDataBaseRw
    {
        [CanBeNull]
        WarpCamElementInstruction? Instruction { get; }

        void SetInstruction(WarpCamElementInstruction value);
    }
}
