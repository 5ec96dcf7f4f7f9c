/*
 * Describes a fabric view that is initialised from an ISinglePatternStateDataBase. It has the same
 * centering, mouse-sync and visibility members as the grading view, with the same argument orders
 * and types.
 */
using System.Runtime.InteropServices;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.Views;

[Guid("BBE88467-4ECF-4F5C-B744-E8EF869D0A55")]
public interface IFabricView : IHotKeyClient, ICleanup
{
    void Init (ISinglePatternStateDataBase singlePatternStateDataBase);
    void CenterView (uint rowId, int needleIndex);
    void SyncMousePosition (int columnIndex, uint rowId);
    bool GetMouseOverStatePosition (out int columnIndex, out uint rowId);
    bool IsPositionVisible (uint rowId, int needleIndex);
}
