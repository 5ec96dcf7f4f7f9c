/*
 * Flags choosing what to refresh after a transaction; values combine bitwise.
 */
using System;

namespace Phx.Components.UI.Views;

[Flags]
public enum UpdateKindAfterTransaction : byte
{
    Ignore = 0,
    ShapeLines = 1 << 0,
    ShapeMarks = 1 << 1
}
