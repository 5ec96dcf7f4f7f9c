
/*
 * Border fixation states: unlocked, locked, or locked on one side.
 */
namespace Phx.Components.Data.PatternData.State;

[M1PlusImport]
[EnumNativeExport]
public enum LockBorderFixationKind
{
    NotLocked,
    Locked,
    LockedLeft,
    LockedRight
}
