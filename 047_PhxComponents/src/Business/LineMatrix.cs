/*
 * Grid cell holding its left, top, right and bottom line keys and an inside flag.
 */
using System.Text;

namespace Phx.Components.Business
{
	internal struct LineMatrix
	{
		public ushort leftKey;
		public ushort rightKey;
		public ushort topKey;
		public ushort bottomKey;
		public bool isInside;

		/// <summary>
		/// Four characters in order left, top, right, bottom: a letter for a non-zero key, else •
		/// inside or · outside, e.g. "L•••".
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.Append(this.leftKey > 0 ? "L" : (this.isInside ? "•" : "·"));
			builder.Append(this.topKey > 0 ? "T" : (this.isInside ? "•" : "·"));
			builder.Append(this.rightKey > 0 ? "R" : (this.isInside ? "•" : "·"));
			builder.Append(this.bottomKey > 0 ? "B" : (this.isInside ? "•" : "·"));
			return builder.ToString();
		}
	}
}
