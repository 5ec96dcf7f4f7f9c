/*
 * Direction of knitting, in or out. KnitIn is the zero default.
 */
namespace Phx.Components.Technic
{
	public enum KnitDirection
	{
		KnitIn  = 0,
		KnitOut = 1,
	}
}
