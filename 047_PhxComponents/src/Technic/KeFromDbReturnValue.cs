/*
 * Outcome of looking up a KE. Zero, the default, is KeIsFromDB.
 */
namespace Phx.Components.Technic
{
	public enum KeFromDbReturnValue
	{
		KeIsFromDB        = 0,
		KeIsLocalized     = 1,
		KeNotFound        = 2,
		KeFoundButInvalid = 3,
		KeIsFromM1        = 4,
	}
}
