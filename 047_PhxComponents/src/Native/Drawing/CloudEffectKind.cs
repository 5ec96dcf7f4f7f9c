/*
 * Bit flags returned by IDrawing2CdAreaBase.CloudKind. Undefined has no bit set, and Both is the
 * two single bits combined: 0x01 | 0x02 = 0x03.
 */
using System;

namespace Phx.Components.Native.Drawing;

[Flags]
public enum CloudEffectKind
{
   Undefined                                             = 0x00,
   NeedleAreaCompleteRowOrColumn                         = 0x01,
   CdAreaOrNdBarArea                                     = 0x02,

   Both                                                  = 0x03
}
