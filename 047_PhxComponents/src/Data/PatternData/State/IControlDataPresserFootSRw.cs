/*
 * Editable form of the single presser-foot instruction. The getter can return null, but
 * SetPresserFootInstruction accepts only a concrete PresserFootS.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("E54CBADF-A4DE-4141-8C17-4E0E172D8634")]
    public interface IControlDataPresserFootSRw : IControlDataBaseRw
    {
        PresserFootS? PresserFootInstruction { get; }
        void SetPresserFootInstruction(PresserFootS value);
    }
}
