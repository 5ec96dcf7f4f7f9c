/*
 * Message codes for collision prevention. Zero means no error, and errors begin at 100, with
 * KeNotInDb at 101 here.
 */
namespace Phx.Components.Technic
{
	public enum ProcessUnitCollisionPreventionMessageEnum
	{
		COP_NoError               = 0,
		COP_NotSolvableCollision  = 100,
		COP_KeNotInDb             = 101,
	}
}
