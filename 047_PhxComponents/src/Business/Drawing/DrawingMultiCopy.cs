/*
 * Repeats one drawing element along a straight line: the first grasper is the start point,
 * Direction is the step between copies, and NumberOfCopies limits how many positions become hit
 * spans. Reading RenderDrawing regenerates the graspers from start point and direction unless they
 * are moved manually, then renders one element per copy. A second, lazily cached result covers the
 * canvas area from the copies out to the left and/or right edge. Every change notification
 * discards that cache.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business.Drawing
{
	/// <summary>
	/// Represents a DrawingMultiCopy
	/// </summary>
	public sealed class DrawingMultiCopy : Business.Drawing.Drawing
	{
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingMultiCopy"/> class.
        /// </summary>
        public DrawingMultiCopy()
        {
        }

        #endregion Constructor

        #region Properties

        #region Dimension Direction

        public Dimension<int> Direction
		{
			get { return direction; }
			set
			{
				if (direction != value)
				{
					direction = value;
					OnChanged(DrawingProperty.DrawingMultiCopyDirection);
				}
			}
		}

		#endregion Direction Direction

		public override bool HasFixedNumberOfGraspers => false;

        /// <summary>
        /// The outside-form spans are computed on first read and kept until OnChanged or
        /// ResetAllGraspers clears the field.
        /// </summary>
        public Dictionary<int, List<PhxSpan<int>>> HitSpansOutsideForm => cacheOutsideForm ?? (cacheOutsideForm = RenderDrawingOutsideForm);

        #region bool IsManualGrasperMoving

        public bool IsManualGrasperMoving
		{
			get { return isManualGrasperMoving; }
			set
			{
				if (isManualGrasperMoving != value)
				{
					isManualGrasperMoving = value;
					OnChanged(DrawingProperty.DrawingMultiCopyManualGrasperMoving);
				}
			}
		}

		#endregion bool IsManualGrasperMoving

		#region IsOutsideForm

		public bool IsOutsideFormLeft
		{
			get { return isOutsideFormLeft; }
			set
			{
				if (isOutsideFormLeft != value)
				{
					isOutsideFormLeft = value;
					OnChanged(DrawingProperty.DrawingMultiCopyOutsideFormLeft);
				}
			}
		}

		public bool IsOutsideFormRight
		{
			get { return isOutsideFormRight; }
			set
			{
				if (isOutsideFormRight != value)
				{
					isOutsideFormRight = value;
					OnChanged(DrawingProperty.DrawingMultiCopyOutsideFormRight);
				}
			}
		}

		#endregion IsOutsideForm

		public override int MaxGraspers => int.MaxValue;

		#region int NumberOfCopies

		public int NumberOfCopies
		{
			get { return numberOfCopies; }
			set
			{
				if (numberOfCopies != value)
				{
					numberOfCopies = value;
					OnChanged(DrawingProperty.DrawingMultiCopyNumberOfCopies);
				}
			}
		}

		#endregion int NumberOfCopies

		#region Position<int> Startpoint

		public Position<int> Startpoint
		{
			// (-1,-1) stands for no start point yet; AddGrasper, RenderDrawingOutsideForm and
			// CalculateGraspers test X or Y against -1 for it.
			get { return graspers.Count > 0 ? graspers[0] : new Position<int>(-1, -1); }
			set
			{
				if (graspers.Count > 0)
				{
					if (graspers[0] != value)
					{
						graspers[0] = value;
						this[0] = value;
						OnChanged(DrawingProperty.DrawingMultiCopyStartpoint);
					}
				}
				else
				{
					Add(value);
					OnChanged(DrawingProperty.DrawingMultiCopyStartpoint);
				}
			}
		}

		#endregion Position<int> Startpoint

		protected override Dictionary<int, List<PhxSpan<int>>> RenderDrawing
		{
			get
			{
				if (UseStartPointAsSingleHitPoint)
				{
					var singleGrasperPoint = new Dictionary<int, List<PhxSpan<int>>>();
					if (graspers.Count > 0)
					{
						var renderer = new SpanRenderer(graspers[0], graspers[0], singleGrasperPoint);
						renderer.Render(graspers[0].X, graspers[0].Y);
					}

					return singleGrasperPoint;
				}

				// Regenerates the grasper list before rendering, so each read of this property can
				// replace graspers and raise a DrawingGraspers change, which in turn clears the
				// outside-form cache.
				CalculateGraspers();
				var dictionary = new Dictionary<int, List<PhxSpan<int>>>();

				if (Direction != Dimension<int>.Empty)
				{
					var graspersOrdered = graspers.ToArray();
					var sr = new SpanRenderer(dictionary);
					// Only the first NumberOfCopies graspers are rendered, and never more than
					// exist: with 2 copies and 5 generated positions, graspers 0 and 1 produce
					// hits.
					for (var i = 0; i < NumberOfCopies && i < graspersOrdered.Length; i++)
					{
						if (i < NumberOfCopies)
						{
							sr.Render(graspersOrdered[i].X, graspersOrdered[i].Y);
						}
					}
				}

				return dictionary;
			}
		}

		private Dictionary<int, List<PhxSpan<int>>> RenderDrawingOutsideForm
		{
			get
			{
				var hitSpans = new Dictionary<int, List<PhxSpan<int>>>();
				// Nothing is produced without a positive copy count, a start point, or at least
				// one enabled outside side.
				if (NumberOfCopies <= 0 || Startpoint.X == -1 || Startpoint.Y == -1 || !IsOutsideFormRight && !IsOutsideFormLeft)
				{
					return hitSpans;
				}

				var sr = new SpanRenderer(hitSpans);
				var grasperList = new List<Position<int>>();
				var count = Math.Min(graspers.Count(), NumberOfCopies);
				for (var j = 0; j < count; j++)
				{
					grasperList.Add(graspers[j]);
				}

				// Sorting by row, then column, puts each copy's successor at i + 1, which the row
				// ranges below depend on; the copied list leaves the grasper order itself
				// untouched.
				grasperList.Sort((position, position1) => position.Y != position1.Y ? position.Y.CompareTo(position1.Y) : position.X.CompareTo(position1.X));

				var rightPositions = new Dictionary<int, int>();
				var leftPositons = new Dictionary<int, int>();
				count = grasperList.Count;
				for (var i = 0; i < count; i++)
				{
					if (IsOutsideFormRight)
					{
						var maxX = grasperList[i].X + WidthOfDrawingElement;
						var y = grasperList[i].Y;
						var maxY = grasperList[i].Y + HeightOfDrawingElement;

						// Each copy covers rows from its Y to its Y plus element height, stretched
						// to the next copy's Y so no rows are skipped between copies. With 4x4
						// elements at (10,0) and (20,6), the first covers rows 0 to 5 with right
						// edge 14, the second rows 6 to 9 with right edge 24.
						if (count > i + 1)
						{
							maxY = Math.Max(maxY, grasperList[i + 1].Y);
						}

						for (var j = y; j < maxY; j++)
						{
							if (rightPositions.ContainsKey(j))
							{
								rightPositions[j] = Math.Max(rightPositions[j], maxX);
							}
							else
							{
								rightPositions[j] = maxX;
							}
						}
					}

					if (IsOutsideFormLeft)
					{
						var minX = grasperList[i].X;
						var y = grasperList[i].Y;
						var maxY = grasperList[i].Y + HeightOfDrawingElement;

						if (count > i + 1)
						{
							maxY = Math.Max(maxY, grasperList[i + 1].Y);
						}

						for (var j = y; j < maxY; j++)
						{
							if (leftPositons.ContainsKey(j))
							{
								// On the left side the smallest X per row is kept, so the span
								// ends before every copy in that row; on the right the largest
								// edge wins.
								leftPositons[j] = Math.Min(leftPositons[j], minX);
							}
							else
							{
								leftPositons[j] = minX;
							}
						}
					}
				}

				if (IsOutsideFormRight)
				{
					foreach (var kvp in rightPositions)
					{
						var x = kvp.Value;
						var y = kvp.Key;
						// The right span runs from the copies' right edge to the canvas width; in
						// the example above row 0 gets a span starting at 14 and CanvasSize.Width
						// - 14 wide.
						var width = CanvasSize.Width - x;
						sr.Render(x, y, width);
					}
				}

				if (IsOutsideFormLeft)
				{
					foreach (var kvp in leftPositons)
					{
						var x = 0;
						var y = kvp.Key;
						var width = kvp.Value;
						sr.Render(x, y, width);
					}
				}

				return hitSpans;
			}
		}

		#endregion Properties

		#region Methods

		public override bool MoveHitSpansAndGraspers(int offsetX, int offsetY)
		{
			// A successful move shifts the start point along with the graspers, so it is reported
			// as a start point change.
			if (base.MoveHitSpansAndGraspers(offsetX, offsetY))
			{
				OnChanged(DrawingProperty.DrawingMultiCopyStartpoint);
				return true;
			}

			return false;
		}

		public override bool AddGrasper(ref Position<int> position)
		{
			// The first added grasper becomes the start point and is accepted; any later one only
			// sets Direction to its offset from the start and is rejected, e.g. start (10,10) and
			// position (14,12) give Direction (4,2).
			if (Startpoint.X == -1 || Startpoint.Y == -1)
			{
				Startpoint = position;
				return true;
			}
			else if (Count > 0)
			{
				Direction = new Dimension<int>(position.X - Startpoint.X, position.Y - Startpoint.Y);
			}

			return false;
		}

		public override bool AddTemporaryGrasper(ref Position<int> position)
		{
			if (Count == 0)
			{
				Startpoint = position;
				return true;
			}
			else if (Count > 0)
			{
				Direction = new Dimension<int>(position.X - Startpoint.X, position.Y - Startpoint.Y);
			}

			return false;
		}

		public override bool MoveGrasper(int grasperIndex, ref Position<int> position, bool doSuppressChangeEvent = true)
		{
			// In manual mode the grasper is placed directly and is not rederived, because
			// CalculateGraspers returns early while the flag is set.
			if (IsManualGrasperMoving)
			{
				this[grasperIndex] = position;
				return true;
			}

			if (grasperIndex == 0)
			{
				Startpoint = position;
				return true;
			}

			// Dividing by the index turns the dragged copy's offset into a per-step Direction,
			// truncated toward zero: dragging copy 3 from start (0,0) to (10,7) gives Direction
			// (3,2), so after recalculation that copy sits at (9,6).
			var diffX = (position.X - Startpoint.X) / grasperIndex;
			var diffY = (position.Y - Startpoint.Y) / grasperIndex;

			Direction = new Dimension<int>(diffX, diffY);
			return true;
		}

		public override bool CanResetSettings()
		{
			// Reset is offered whenever any value differs from what LoadDefaultSettings sets.
			return NumberOfCopies != 2 || IsManualGrasperMoving || IsOutsideFormLeft || IsOutsideFormRight;
		}

		public override void ResetAllGraspers(bool suppressChangeEvent)
		{
			cacheOutsideForm?.Clear();
			cacheOutsideForm = null;
			IsManualGrasperMoving = false;
			base.ResetAllGraspers(suppressChangeEvent);
		}

		internal override void LoadDefaultSettings()
		{
			NumberOfCopies = 2;
			IsManualGrasperMoving = false;
			IsOutsideFormLeft = false;
			IsOutsideFormRight = false;
		}

		protected override void OnChanged(DrawingProperty propertyName)
		{
			cacheOutsideForm?.Clear();
			cacheOutsideForm = null;

			base.OnChanged(propertyName);
		}

		private void CalculateGraspers()
		{
			// Nothing is regenerated for a zero step, where every copy would land on the start
			// point, or when graspers are positioned manually.
			if ((Direction.Height == 0 && Direction.Width == 0) || IsManualGrasperMoving)
			{
				return;
			}

			if (Startpoint.X == -1 || Startpoint.Y == -1)
			{
				return;
			}

			var startposition = Startpoint;
			// The start point is saved first because the reset empties the list that Startpoint
			// reads from.
			ResetAllGraspers(true);
			for (var i = 0; i < MaxGraspers; i++)
			{
				var x = startposition.X + i * Direction.Width;
				var y = startposition.Y + i * Direction.Height;

				// Copies are placed at start + i * Direction until one lies fully past a canvas
				// edge: with start (10,4), Direction (5,0) and canvas width 30, copies land at X
				// 10, 15, 20 and 25, and X 30 stops the loop.
				if (y >= CanvasSize.Height || y <= -HeightOfDrawingElement || x >= CanvasSize.Width || x <= -WidthOfDrawingElement)
				{
					break;
				}

				Add(new Position<int>(x, y), true);
			}

			OnChanged(DrawingProperty.DrawingGraspers);
		}

		#endregion Methods

		#region Fields

		private Dictionary<int, List<PhxSpan<int>>> cacheOutsideForm;
		private bool isManualGrasperMoving;
		private bool isOutsideFormLeft;
		private bool isOutsideFormRight;
		/// <summary>
		/// Defaults are a (1,1) step and two copies; LoadDefaultSettings restores the copy count
		/// but not Direction.
		/// </summary>
		private Dimension<int> direction = new Dimension<int>(1, 1);

		private int numberOfCopies = 2;
		#endregion Fields
	}
}
