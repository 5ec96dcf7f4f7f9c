/*
 * Background choices for the filling tools' BackgroundMode. The low hex digit picks one kind from
 * 1 to 5, and the 0x10 bit adds the border color; for example, 0x01 | 0x10 = 0x11.
 */
using System;

namespace Phx.Components.Native.Drawing;

[Flags]
public enum DisplayBackgroundType
{
   None = 0x0000,

   YarnColor = 0x0001,

   YarnColorMain = 0x0002,

   StitchLengthNpj = 0x0003,

   KnittingElementColors = 0x0004,

   YarnCarrierColor = 0x0005,

   BorderColor = 0x0010,

   YarnColorWithBorderColor = 0x0011,

   YarnColorMainWithBorderColor = 0x0012,

   StitchLengthNpjWithBorderColor = 0x0013,

   KnittingElementColorsWithBorderColor = 0x0014,

   YarnCarrierColorWithBorderColor = 0x0015
}
