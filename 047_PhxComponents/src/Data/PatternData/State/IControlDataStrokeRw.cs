/*
 * Writable stroke instruction. StrokeInstruction may read as null, while SetStrokeInstruction
 * takes a concrete IControlDataEnums.Stroke value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("880F8CB2-A6AF-4E56-852E-C144939E1D2A")]
    public interface IControlDataStrokeRw : IControlDataBaseRw
    {
        IControlDataEnums.Stroke? StrokeInstruction { get; }
        void SetStrokeInstruction(IControlDataEnums.Stroke value);
    }
}
