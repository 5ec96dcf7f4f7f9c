/*
 * Bit flags for the insert tools' CopyMode. None is implicitly 0, and NeedleData | ControlData
 * gives 3.
 */
using System;

namespace Phx.Components.Native.Drawing;

[Flags]
public enum CopyModeKind
{
   None,

   NeedleData                                            = 0x01,
   ControlData                                           = 0x02
}
