/*
 * Contract exposing a base state, a drawing working state, a visual working state and a
 * racking-display flag.
 */
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.VmControls.Common.MouseOverStateData;

public interface IMouseOverStateDataDataSource
{
    IStateDataBase StateData { get; }
    bool GetShowRacking();
    IStateDataBase DrawingWorkingState { get; }
    IStateDataBase VisualWorkingState { get; }
}
