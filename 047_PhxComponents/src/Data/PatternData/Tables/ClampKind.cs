/*
 * Clamp behavior, with automatic at zero. Clamp (1) is marked obsolete, so using it raises a
 * compiler warning.
 */
using System;

namespace Phx.Components.Data.PatternData.Tables;

[M1PlusImport]
public enum ClampKind
{
    Automatic = 0,
    [Obsolete("wird entfernt -> zu Automatisch")]
    Clamp = 1,
    NotClamp = 2,

    ClampEndPattern = 3,
    ClampOnStartEnd = 4,
    ClampImmediately = 5,
}
