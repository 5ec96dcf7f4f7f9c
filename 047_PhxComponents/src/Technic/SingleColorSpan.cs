/*
 * One color over a span, with a flag for its first use.
 */
using Phx.Components.Data;

namespace Phx.Components.Technic
{
	public struct SingleColorSpan
	{
		public ushort singleColor;
		public PhxSpan<int> span;
		public bool isFirstTimeUsed;
	}
}
