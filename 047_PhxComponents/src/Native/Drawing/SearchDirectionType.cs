using System;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// The directions in which the line filling searches from its start, as flags: Left | Right is the
/// horizontal search, Up | Down the vertical one, All every direction. The other names are the
/// names other callers give the same directions (the filling line cursors: WestOf, EastOf,
/// VerticalUp, Vertical, HorizontalAll, VerticalAll).
/// </summary>
[Flags]
public enum SearchDirectionType
{
   None = 0,
   Left = 1,
   Right = 2,
   Up = 4,
   Down = 8,
   LeftRight = Left | Right,
   LeftAndRight = Left | Right,
   UpDown = Up | Down,
   All = Left | Right | Up | Down,
   WestOf = Left,
   EastOf = Right,
   VerticalUp = Up,
   Vertical = Down,
   HorizontalAll = Left | Right,
   VerticalAll = Up | Down
}
