/*
 * Contract with a fixed Guid for protecting a state's selection, unprotecting the selection or
 * everything, and checking whether protected ranges exist.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State;

[Guid("A4A730B5-3C1B-47E4-B223-C674F941633F")]
public interface IProtectionFlagHandler
{
    void ProtectSelection(IStateDataBase state);
    void UnprotectAll(IStateDataBase state);
    void UnprotectSelection(IStateDataBase state);
    bool HasProtectedRanges(IStateDataBase state);
}
