/*
 * Kind of presser foot, weave or knit-in. Zero is weave.
 */
namespace Phx.Components.Technic
{
	public enum PresserFootType
	{
		WeavePresserFoot  = 0,
		KnitInPresserFoot = 1,
	}
}
