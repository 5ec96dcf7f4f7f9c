using System;

using Phx.Infrastructure.Numbers;

namespace Phx.Infrastructure.Graphics
{
	/// <summary>
	/// This class expands on the basic IntLineSegment2D class by adding a "tag" that, by default, lies
	/// between 0.0 and 1.0 and records the relative postion of the point along the segment from p to q
	/// </summary>
	public class TaggedIntLineSegment2d<T> : IComparable<TaggedIntLineSegment2d<T>>
	{
		public float StartTag;
		public float EndTag;
		public int ID_Number;
		protected T t;
		IntVector2d startPoint;
		IntVector2d endPoint;
		/// <summary>
		/// Cached so Dx, Dy and Vertical() need no subtraction; the Start and End setters keep it
		/// equal to End - Start.
		/// </summary>
		IntVector2d d;   // precomputed to be (endPoint-startPoint)

		public IntVector2d Start
		{
			get { return startPoint; }
			set
			{
				startPoint = value;
				d = endPoint - startPoint;
			}
		}

		public IntVector2d End
		{
			get { return endPoint; }
			set
			{
				endPoint = value;
				d = endPoint - startPoint;
			}
		}

        public int X1 { get { return startPoint.X; } }
        public int Y1 { get { return startPoint.Y; } }
        public int X2 { get { return endPoint.X; } }
        public int Y2 { get { return endPoint.Y; } }
        public int Dx { get { return d.X; } }
        public int Dy { get { return d.Y; } }
        public bool Vertical() { return Dx == 0; }

		/// <summary>
		/// Constructor: assign the given start and end tags, and take the ID from id_counter, which is then incremented
		/// </summary>
		/// <param name="p"></param>
		/// <param name="q"></param>
		public TaggedIntLineSegment2d(IntVector2d p, IntVector2d q, ref int id_counter, T t, float startTag, float endTag)
		{
			startPoint = p;
			endPoint = q;
			StartTag = startTag;
			EndTag = endTag;
			d = endPoint - startPoint;
			this.t = t;
			ID_Number = id_counter++;
		}


		/// <summary>
		/// Constructor: assign the given start and end tags, and set the ID to -1
		/// </summary>
		/// <param name="p"></param>
		/// <param name="q"></param>
		public TaggedIntLineSegment2d(IntVector2d p, IntVector2d q, T t, float startTag, float endTag)
		{
			startPoint = p;
			endPoint = q;
			StartTag = startTag;
			EndTag = endTag;
			d = endPoint - startPoint;
			this.t = t;
			ID_Number = -1;
		}

		/// <summary>
		/// given two tagged line segments, find the intesection: inter
		/// and the tag values at that intersection along each line: these are stored in t1 and t2 respectively
		/// returns false if the lines are parallel
		/// </summary>
		/// <param name="s1"></param>
		/// <param name="inter"></param>
		/// <param name="t1"></param>
		/// <param name="t2"></param>
		/// <returns></returns>
		public bool Intersection_of_lines(TaggedIntLineSegment2d<T> s1, out RatVector2d inter, out float t1, out float t2)
		{
			bool retval = true;
			try
			{
				long denominator, temp1, temp2;
				Rational xrational, yratioinal;

				// The products are widened to long and checked, so an overflow is raised and
				// caught below instead of wrapping silently.
				temp1 = checked((long)d.X * (long)s1.d.Y);
				temp2 = checked((long)d.Y * (long)s1.d.X);

				// This is the cross product of the two direction vectors; it is zero exactly when
				// they are parallel or either segment has zero length.
				denominator = temp1-temp2;

                if (denominator == 0)
				{
					// lines are parallel
					inter = (RatVector2d)Start;
					t1 = t2 = 0;
					return false;
				}

				// A shared endpoint returns its stored tags exactly, with no float interpolation;
				// this holds only for lines that are not parallel.
				if (Start == s1.Start)
				{
					inter = (RatVector2d)Start;
					t1 = StartTag;
					t2 = s1.StartTag;
					return true;
				}

				if (Start == s1.End)
				{
					inter = (RatVector2d)Start;
					t1 = StartTag;
					t2 = s1.EndTag;
					return true;
				}

				if (End == s1.Start)
				{
					inter = (RatVector2d)End;
					t1 = EndTag;
					t2 = s1.StartTag;
					return true;
				}

				if (End == s1.End)
				{
					inter = (RatVector2d)End;
					t1 = EndTag;
					t2 = s1.EndTag;
					return true;
				}

				// Equal to the denominator computed above; the intersection coordinates are
				// rationals over this value.
				long numerator = checked((long)(d.X) * (long)s1.d.Y - (long)(d.Y) * (long)s1.d.X);

				// compute the actual intersection point
				long a1, a2, a3, b1, b2, b3;

				// a1 and b1 are the cross products of each segment's start and end, i.e. the
				// constant terms of the two line equations.
				a1 = checked(-(long)X1 * (long)Y2 + (long)X2 * (long)Y1);
				b1 = checked(-(long)s1.X1 * (long)s1.Y2 + (long)s1.X2 * (long)s1.Y1);
				// For a vertical line every point has x equal to X1, so x is taken from it
				// directly instead of from the general formula.
				if (Vertical())
					xrational = (Rational)X1;
				else if (s1.Vertical())
					xrational = (Rational)s1.X1;
				else
				{
					a2 = checked(a1 * (long)s1.d.X);
					b2 = checked(b1 * (long)d.X);
					a3 = a2 - b2;
					xrational = new Rational(a3, numerator);
				}
				a2 = checked(a1 * (long)s1.d.Y);
				b2 = checked(b1 * (long)d.Y);
				a3 = a2 - b2;
				yratioinal = new Rational(a3, numerator);

				float relative1, relative2;

				// Interpolate along y when the segment is vertical, because Dx is zero there; Dy
				// is then nonzero since the lines were not parallel.
				if (Vertical())
				{
					relative1 = (float)(yratioinal - (Rational)Y1) / Dy;
				}
				else
					relative1 = (float)(xrational - (Rational)X1) / Dx;
				// relative1 is the fraction of the way from Start to End, e.g. 0.25 gives t1 =
				// 0.75*StartTag + 0.25*EndTag.
				relative2 = 1 - relative1;

				t1 = relative2 * StartTag + relative1 * EndTag;

				if (s1.Vertical())
					relative1 = (float)(yratioinal - (Rational)s1.Y1) / s1.Dy;
				else
					relative1 = (float)(xrational - (Rational)s1.X1) / s1.Dx;
				relative2 = 1 - relative1;

				t2 = relative2 * s1.StartTag + relative1 * s1.EndTag;

				inter = new RatVector2d(xrational, yratioinal);

				return true;
			}
			catch(OverflowException e)
			{
				Console.WriteLine("Method Intersection_of_lines(): CHECKED and CAUGHT:  " + e.ToString());
				retval = false;
			}
			inter = (RatVector2d)Start;
			t1 = 0.0f;
			t2 = 0.0f;
			// retval is cleared in the catch, so the overflow path returns false.
			return retval;
		}


		public int CompareTo(TaggedIntLineSegment2d<T> other)
		{
			throw new NotSupportedException();
		}

		public override string ToString()
		{
			return "(" + Start.ToString() + "->" + End.ToString() + ")";
		}

		public virtual T Tag
		{
			get { return t; }
			set { t = value; }
		}
	}
}
