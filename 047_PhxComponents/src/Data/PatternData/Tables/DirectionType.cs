/*
 * Direction where Left is 1, Right is 2 and Undefined is 3; zero names no member.
 */
namespace Phx.Components.Data.PatternData.Tables;

[M1PlusImport]
public enum DirectionType
{
	Left = 1,
	Right = 2,
	Undefined = 3,
}
