/*
 * Adds to a rational line segment from p to q a tag value of any type.
 */
using Phx.Infrastructure.Numbers;

namespace Phx.Infrastructure.Graphics
{
	public class TaggedRatLineSegment2d<T> : RatLineSegment2d
	{
		private T t;

		public TaggedRatLineSegment2d(RatVector2d p, RatVector2d q, T t)
			: base(p, q)
		{
			this.t = t;
		}

		public T Tag
		{
			get { return t; }
			set { t = value; }
		}
	}
}
