/*
 * Belt take-down types stored in a signed byte; None is 0, the default.
 */
namespace Phx.Components.Data;

internal enum BeltTakeDownType : sbyte
{
	None,
	B,
	Bc
}
