/*
 * First knitting direction: automatic is 0, to the left is 1 and to the right is 2.
 */
namespace Phx.Components.Data.PatternData.Tables;

[M1PlusImport]
public enum FirstKnittingDirection
{
	Automatic = 0,
	ToLeft = 1,
	ToRight = 2,
}
