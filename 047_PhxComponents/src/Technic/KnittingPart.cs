/*
 * Flags for the left and right part. Left | Right, which is 3, marks both.
 */
namespace Phx.Components.Technic
{
	[System.FlagsAttribute]
	public enum KnittingPart
	{
		Undefined = 0,
		Left      = 1,
		Right     = 2,
	}
}
