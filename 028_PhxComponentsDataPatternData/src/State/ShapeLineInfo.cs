/*
 * Byte flags for top, bottom, right, left edges and anchor; bits combine by OR.
 */
namespace Phx.Components.Data.PatternData.State;

[Flags]
public enum ShapeLineInfo : byte
{
	Empty = 0,
	Top = 1,
	Bottom = 2,
	Right = 4,
	Left = 8,
	Anchor = 16
}
