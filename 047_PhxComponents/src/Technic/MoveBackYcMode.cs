/*
 * Operation mode of MoveBackYarnCarriers: process all yarn carriers, or only those on the knit
 * border.
 */
namespace Phx.Components.Technic
{
	public enum MoveBackYcMode
	{
		processAll          = 0,
		onlyYcOnKnitBorder  = 1,
	}
}
