using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Business.Drawing
{
	/// <summary>
	/// Renders drawings in the form of circles or ellipses. 
	/// When a blank line is created with the mouse, an ellipse drawing is created with the respective dimensions.
	/// When a blanking line is created with the mouse in such a way that the y dimension is greater than the x dimension, an ellipse is formed in which the y radius is greater than the x radius. 
	/// With a filled circle, there are also no needle hit points in the ellipse interior.
	/// </summary>
	public sealed class DrawingCircle : DrawingRasterer
	{
		/// <summary>
		/// Holds the two graspers as they were before IsCircle was switched on, so switching it off
		/// again can restore the original ellipse bounds.
		/// </summary>
		private readonly Position<int>[] oldGraspers = new Position<int>[2];
		private bool isCircle;
		private StartpointType startOn;
		/// <summary>
		/// Cleared as soon as a grasper is added or moved in circle mode; restoring the backup
		/// after that would throw away the user's newer positions.
		/// </summary>
		private bool doRestoreEllipse = true;
		private bool isFilled = true;
		private bool isShowCenter = true;

		/// <summary>
		/// Since the EdgingMode is unavailable, the outline always must be rendered.
		/// Useful edging: The same color as the circle => All the hit points will be rendered as hit points (also inside the circle) when the circle is rendered with pen thickness 2 and filled.
		/// Useful edging: White   => There will be no needle hit points inside the circle, when the circle is rendered with pen thickness 2 and filled.
		/// Choose the circle filling color appropriately for your design.
		/// </summary>
		public override EdgingType EdgingMode
		{
			// Always Overlaid, whatever is assigned; the setter deliberately ignores the value so
			// the outline is always rendered.
			get => EdgingType.Overlaid;
			set { }
		}

		/// <summary>
		/// The drawing render result will always have the same number of hit points, because the two graspers are fixed to a unique position.
		/// </summary>
		public override bool HasFixedNumberOfGraspers => true;

		/// <summary>
		/// The grasper which is closest to the temporary grasper is taken as a fixed point for a circle.
		/// </summary>
		[Description("Circle considering the density"), Category("Other")]
		public bool IsCircle
		{
			get => this.isCircle;
			set
			{
				if (this.isCircle != value)
				{
					this.isCircle = value;
					// With fewer than two graspers there is no second corner to square up, so only
					// the flag and the change event are updated.
					if (this.graspers.Count > 1)
					{
						if (this.isCircle)
						{
							this.oldGraspers[0] = this[0]; // Backup the current graspers, to restore them, if isCircle gets set back to false again
							this.oldGraspers[1] = this[1];
							// We need to move the second grasper (half distance from the first grasper to the cursor = based on a center Startpoint)
							Position<int> pos = this.CalculateCounterCornerOfSquare(this[0], this[1]);
							this[1] = pos;
							this.doRestoreEllipse = true;
						}
						else if (this.doRestoreEllipse) // If we have not already created a second grasper
						{
							this[0] = this.oldGraspers[0];
							this[1] = this.oldGraspers[1];
						}
					}
					this.OnChanged(DrawingProperty.DrawingCircleIsCircle);
				}
			}
		}

		/// <summary>
		/// Determines if a filled circle or an outlined circle shall be rendered. 
		/// If there's no halftone set for the circle, and you render the circle with filling, then there will be no needle hit points inside the circle.
		/// While it is possible to draw outlined circles with filling, it is preferred to use different drawings (outline + area fill), because the thickness of an outlined circle 
		/// drawing is restricted to 4 (due to halftone).
		/// </summary>
		[Description("Filled circle/ellipse"), Category("Other")]
		public bool IsFilled
		{
			get => this.isFilled;
			set
			{
				if (this.isFilled != value)
				{
					this.isFilled = value;
					this.OnChanged(DrawingProperty.DrawingCircleIsFilled);
				}
			}
		}

		/// <summary>
		/// Determines if the center point of an ellipse or circle shall be rendered too.
		/// </summary>
		[Description("Shown center"), Category("Other")]
		public bool IsShowCenter
		{
			get => this.isShowCenter;
			set
			{
				if (this.isShowCenter != value)
				{
					this.isShowCenter = value;
					this.OnChanged(DrawingProperty.DrawingCircleShowCenter);
				}
			}
		}

		/// <summary>
		/// Circles need a minimum of two graspers, so the user may create another circle dragging with the mouse at once.
		/// When the circle shall become another shape, then it will be cut off after the movement, but the two graspers are still there and exchangeable (e.g. by using MoveGrasper() in the presenter.
		/// </summary>
		public override int MaxGraspers => 2;

		/// <summary>
		/// The circle start point may be starting on the corner, on the center of the circle boundings, on center and circle periphery as the mouse is moving or on outline of the circle of course.
		/// </summary>
		[Description("Choose Startpoint. (Corner/Center)"), Category("Other")]
		public StartpointType StartOn
		{
			get => this.startOn;
			set
			{
				if (this.startOn != value)
				{
					this.startOn = value;
					this.OnChanged(DrawingProperty.DrawingCircleStartOn);
				}
			}
		}

		/// <summary>
		/// Offers the dictionary for hit point rendering. The first dictionary contains all the pixels for vertical lines.
		/// Ellipses will render symmetric pixel spans, because the quadrant rendering (1st, 2nd, 3rd, 4th quadrant) is more performant, than the pure y/line rendering.
		/// The degrees for circles/ellipses (presented by the two points) has to be in the following range: exactly one degree to 180 degree.
		/// All outlined shapes first turn the graspers into a new coordinate system where x1 &lt; x2, and y1 &lt; y2.
		/// Then the checker, whether we need quadrant 1, 2 or 1 and 2 rendering (or only the vertical line/y rendering) will be used, which rendering method shall be used.
		/// </summary>
		protected override Dictionary<int, List<LanvemexSpan<int>>> RenderDrawing
		{
			get
			{
				Dictionary<int, List<LanvemexSpan<int>>> retValue = new ();
				// In needle raster every hit point covers one cell; in knitting-element raster it
				// covers a whole element.
				ushort hitPointWidth = this.RasterMode == RasterType.Knittingelement ? this.WidthOfDrawingElement : (ushort)1;
				ushort hitPointHeight = this.RasterMode == RasterType.Knittingelement ? this.HeightOfDrawingElement : (ushort)1;
				if (this.UseStartPointAsSingleHitPoint)
				{
					if (this.graspers.Count > 0)
					{
						SpanRenderer spanRenderer = new (this.graspers[0], this.graspers[0], retValue);
						spanRenderer.Render(this.graspers[0].X, this.graspers[0].Y);
					}

					// Even if the hit point may be out of the raster field (e.g. drawing history - zooming), the most left/top values need to be set, because the drawing may cover the hit point again and again.
					this.SetMostLeftTopRightBottomValuesSimple(retValue, hitPointWidth, hitPointHeight);
					return retValue;
				}

				// The ellipse is computed for one quadrant only and mirrored into the other three
				// by the span renderer.
				retValue = this.RenderEllipseSymmetric();
				// Half gauge is applied to the finished spans, after the symmetric rendering has
				// produced them.
				if (this.HalfGaugeColumns == HalfGaugeType.Variable || this.HalfGaugeRows == HalfGaugeType.Variable)
				{
					this.CalculateHalfGauge(ref retValue);
				}

				return retValue;
			}
		}

		/// <summary>
		/// Adds a grasper at the specified location and maybe determines the fixed positions for the forthcomming move points.
		/// There are different flow orientations within the circle drawing. So e.g. if we're using the corner as a start point, 
		/// and we're painting from down left to upper right, then the new grasper's (position) x coordinate will be taken and the y coordinate too, so that both
		/// x and y values will fit exactly in the circle boundings. Which will result in a parallel move of the second grasper in comparison to the first.
		/// In comparison, if the start point is based on the center, then only the mouse movement will be synchronized in the second grasper position.
		/// Else the move points would deviate from ellipse boundings the total distance between Count [== 2 exactly] graspers.
		/// </summary>
		/// <param name="position">Start and end coordinate for the circle. Implicit the start and end point of the ellipse.</param>
		/// <returns>The result of the base implementation.</returns>
		public override bool AddGrasper(ref Position<int> position)
		{
			if (this.Count == 2 && this.startOn == StartpointType.Corner)
			{
				// Parity correction is skipped only for a circle with one axis OnlyEven and the
				// other OnlyOdd; every other combination snaps the corner to the parity.
				if (!this.isCircle || (this.ParityModeX != Parity.OnlyEven || this.ParityModeY != Parity.OnlyOdd)
				    && (this.ParityModeY != Parity.OnlyEven || this.ParityModeX != Parity.OnlyOdd))
				{
					position = this.CalculatePositionWithParity(this[this.Count - 2], position);
				}
			}

			// Only when the second grasper is being placed; the first grasper stays where it is
			// and becomes the fixed corner or centre of the square.
			if (this.Count == 1 && this.isCircle)
			{
				this.doRestoreEllipse = false;
				bool isStartpointCorner = this.StartOn == StartpointType.Corner;
				position = this.CalculateCounterCornerOfSquare(this[0], position, isStartpointCorner);
			}

			return base.AddGrasper(ref position);
		}

		public override bool AddTemporaryGrasper(ref Position<int> position)
		{
			// Uses >= rather than == because the temporary grasper may already occupy the last
			// slot while the cursor moves.
			if (this.Count >= 2 && this.startOn == StartpointType.Corner)
			{
				if (!this.isCircle || (this.ParityModeX != Parity.OnlyEven || this.ParityModeY != Parity.OnlyOdd)
				    && (this.ParityModeY != Parity.OnlyEven || this.ParityModeX != Parity.OnlyOdd))
				{
					position = this.CalculatePositionWithParity(this[this.Count - 2], position);
				}
			}

			if (this.Count >= 1 && this.isCircle)
			{
				this.doRestoreEllipse = false;
				bool isStartpointCorner = this.StartOn == StartpointType.Corner;
				position = this.CalculateCounterCornerOfSquare(this[0], position, isStartpointCorner);
			}

			if (this.HasFixedNumberOfGraspers)
			{
				if (this.Count < this.MaxGraspers)
				{
					this.AddTemporary(position);
				}
				else if (this.Count == this.MaxGraspers && this.IsLastGrasperTheTemporaryGrasper)
				{
					this.AddTemporary(position);
				}

				return this.Count < this.MaxGraspers;
			}

			this.AddTemporary(position);

			return true;
		}

		/// <summary>
		/// Moves the non-temporary grasper at specified by <paramref name="grasperIndex"/> to the given <paramref name="position"/>.
		/// </summary>
		/// <param name="grasperIndex">The index of the non-temporary grasper to move.</param>
		/// <param name="position">The new position for the grasper.</param>
		/// <param name="doSuppressChangeEvent">Determines whether the change event is raised after the move</param>
		/// <returns>Always true.</returns>
		public override bool MoveGrasper(int grasperIndex, ref Position<int> position, bool doSuppressChangeEvent = true)
		{
			if (this.Count >= 2)
			{
				// The partner of the moved grasper: grasper 0 pairs with 1, and grasper n pairs
				// with n - 1.
				int index = grasperIndex == 0 ? 1 : grasperIndex - 1;
				if (this.startOn == StartpointType.Corner)
				{
					if (!this.isCircle || (this.ParityModeX != Parity.OnlyEven || this.ParityModeY != Parity.OnlyOdd)
					    && (this.ParityModeY != Parity.OnlyEven || this.ParityModeX != Parity.OnlyOdd))
					{
						position = this.CalculatePositionWithParity(this[index], position);
					}
				}

				if (this.isCircle)
				{
					this.doRestoreEllipse = false;
					bool isStartpointCorner = this.StartOn == StartpointType.Corner;
					position = this.CalculateCounterCornerOfSquare(this[index], position, isStartpointCorner);
				}
			}

			this[grasperIndex] = position;
			if (!doSuppressChangeEvent)
			{
				this.OnChanged(DrawingProperty.DrawingGraspers);
			}

			return true;
		}

		/// <summary>
		/// As each drawing type provides its own type of settings, there is a defined numbers of settings to load from and save to the configuration Registry.
		/// </summary>
		internal override void LoadDefaultSettings()
		{
			this.StartOn = StartpointType.Corner;
			// Setting IsCircle to false may restore the backed-up graspers if the circle had not
			// yet been edited.
			this.IsCircle = false;
			this.ResetRasterValues();
		}

		private static void CalculateCirclePointsFromOutline(Position<int> centerPoint, Position<int> outlinePoint, out int[] innerEllipsePointOfRows, out int[] outerEllipsePointOfRows)
		{
			Dictionary<int, int> points = new ();
			int dx = outlinePoint.X - centerPoint.X;
			int dy = outlinePoint.Y - centerPoint.Y;
			// The radius is the Euclidean distance from the centre to the outline point, e.g. dx =
			// 3, dy = 4 gives 5, so each array has 6 rows.
			double radius = Math.Sqrt((dx * dx) + (dy * dy));
			innerEllipsePointOfRows = new int[(int)radius + 1];
			outerEllipsePointOfRows = new int[(int)radius + 1];
			for (int i = 0; i < innerEllipsePointOfRows.Length; i++)
			{
				outerEllipsePointOfRows[i] = 0;
				// Inner offsets start above any real column, so the first hit in a row always
				// lowers them; outer offsets start at 0 and are raised.
				innerEllipsePointOfRows[i] = innerEllipsePointOfRows.Length;
			}

			// First pass walks leftward from the outline point to the centre, recording one y per
			// column on the lower-right quarter arc.
			int x = outlinePoint.X - 1;
			for (; x >= centerPoint.X; x--)
			{
				int distanceFromCenterX = x - centerPoint.X;
				int y = centerPoint.Y + (int)Math.Sqrt((radius * radius) - (distanceFromCenterX * distanceFromCenterX));
				points.Add(x, y);
			}

			x = outlinePoint.X;
			int yy = outlinePoint.Y;
			// Second pass walks rightward from the outline point until the arc falls below the
			// centre row; duplicate x keys would throw in Dictionary.Add.
			while (yy >= centerPoint.Y)
			{
				points.Add(x, yy);
				int distanceFromCenterX = x - centerPoint.X;
				yy = centerPoint.Y + (int)Math.Sqrt((radius * radius) - (distanceFromCenterX * distanceFromCenterX));
				x++;
			}

			// Converts the column-to-row map into a per-row inner and outer column offset relative
			// to the centre.
			for (int c = 0; c < (int)radius + 1; c++)
			{
				if (points.TryGetValue(c + centerPoint.X, out int y))
				{
					if (innerEllipsePointOfRows[y - centerPoint.Y] > c)
					{
						innerEllipsePointOfRows[y - centerPoint.Y] = c;
					}

					if (outerEllipsePointOfRows[y - centerPoint.Y] < c)
					{
						outerEllipsePointOfRows[y - centerPoint.Y] = c;
					}
				}
			}

			for (int i = 0; i < innerEllipsePointOfRows.Length; i++)
			{
				// Rows never hit by the arc keep inner above outer; outer is raised so the span
				// width is at least 1 instead of negative.
				if (innerEllipsePointOfRows[i] > outerEllipsePointOfRows[i])
				{
					outerEllipsePointOfRows[i] = innerEllipsePointOfRows[i];
				}
			}
		}

		/// <summary>
		/// Calculates the outline of the ellipsis, based on the x and y dimension.
		/// If the y dimension is greater than the x dimension, the ellipsis will be higher than wide.
		/// </summary>
		/// <param name="x">Width of the ellipsis.</param>
		/// <param name="y">Height of the ellipsis.</param>
		/// <param name="innerEllipsePointOfRows">Array containing the left pixel offset in relation to the center of the ellipsis for each row.</param>
		/// <param name="outerEllipsePointOfRows">Array containing the right pixel offset in relation to the center of the ellipsis for each row.</param>
		private static void CalculateEllipticalPoints(int x, int y, out int[] innerEllipsePointOfRows, out int[] outerEllipsePointOfRows)
		{
			double ySqare = y * y;
			double xSqare = x * x;
			double dxd = 0d;
			double dyd = 0;
			// Region 2 steps along one axis and region 1 along the other, so steep parts of the
			// arc get no gaps between pixels.
			int region = 2;
			innerEllipsePointOfRows = new int[y + 1];
			outerEllipsePointOfRows = new int[y + 1];

			for (int i = 0; i < innerEllipsePointOfRows.Length; i++)
			{
				outerEllipsePointOfRows[i] = 0;
				innerEllipsePointOfRows[i] = x;
			}

			do
			{
				if (y > 0 && x > 0)
				{
					double x0;
					double x1;
					double y0;
					double y1;
					if (region == 2)
					{
						x0 = x1 = dxd;
						x1++;

						// determine pixels depending on the equation
						y0 = y1 = 0d;

						if (!ySqare.Equals(0d))
						{
							y0 = x * Math.Sqrt(1d - (x0 * x0) / ySqare);
							y1 = x * Math.Sqrt(1d - (x1 * x1) / ySqare);
						}
					}
					else
					{
						y0 = y1 = dyd;
						y1++;

						// determine pixels depending on the equation
						x0 = x1 = 0d;
						if (!xSqare.Equals(0d))
						{
							x0 = y * Math.Sqrt(1d - (y0 * y0) / xSqare);
							x1 = y * Math.Sqrt(1d - (y1 * y1) / xSqare);
						}
					}

					// Rounds to the nearest integer; for example 2.5 becomes 3 and 2.49 becomes 2.
					int ix0 = (int)(x0 + 0d + 0.5d);
					int ix1 = (int)(x1 + 0d + 0.5d);
					int iy0 = (int)(y0 + 0d + 0.5d);
					int iy1 = (int)(y1 + 0d + 0.5d);
					// Three cases: a vertical run, a horizontal run, or a diagonal step where both
					// offsets change.
					if (ix0 == ix1)
					{
						for (int xi = Math.Min(iy0, iy1); xi < Math.Max(iy0, iy1); xi++)
						{
							if (outerEllipsePointOfRows[ix0] < xi)
							{
								outerEllipsePointOfRows[ix0] = xi;
							}

							if (innerEllipsePointOfRows[ix0] > xi)
							{
								innerEllipsePointOfRows[ix0] = xi;
							}
						}
					}
					else if (iy0 == iy1)
					{
						for (int xi = Math.Min(ix0, ix1); xi < Math.Max(ix0, ix1); xi++)
						{
							if (outerEllipsePointOfRows[xi] < iy0)
							{
								outerEllipsePointOfRows[xi] = iy0;
							}

							if (innerEllipsePointOfRows[xi] > iy0)
							{
								innerEllipsePointOfRows[xi] = iy0;
							}
						}
					}
					else
					{
						int offsetInY = iy0;
						int xi = ix0;
						int maxDelta = Math.Abs(iy1 - iy0);
						int thickness = Math.Abs(ix1 - ix0);
						if (thickness > maxDelta)
						{
							maxDelta = thickness;
						}

						// The same cell is written maxDelta + 1 times; neither xi nor offsetInY
						// advances inside this loop.
						for (int step = 0; step <= maxDelta; step++)
						{
							if (outerEllipsePointOfRows[xi] < offsetInY)
							{
								outerEllipsePointOfRows[xi] = offsetInY;
							}

							if (innerEllipsePointOfRows[xi] > offsetInY)
							{
								innerEllipsePointOfRows[xi] = offsetInY;
							}
						}
					}
				}
				else // Line Spans
				{
					outerEllipsePointOfRows[0] = x;
					innerEllipsePointOfRows[0] = 0;
				}

				// Could be implemented with overridden comparer for ++ operator (like current region), 
				// that would mean one function call more.
				if (region == 2)
				{
					dxd++;
					if (dxd >= y)
					{
						region--;
					}
				}
				else
				{
					dyd++;
					if (dyd >= x)
					{
						region--;
					}
				}
			}
			while (region > 0);
		}

		private Dictionary<int, List<LanvemexSpan<int>>> RenderEllipseSymmetric()
		{
			Dictionary<int, List<LanvemexSpan<int>>> retValue = new ();
			ushort hitPointWidth = this.RasterMode == RasterType.Knittingelement ? this.WidthOfDrawingElement : (ushort)1;
			ushort hitPointHeight = this.RasterMode == RasterType.Knittingelement ? this.HeightOfDrawingElement : (ushort)1;
			// A zero-sized drawing element cannot hold any hit point, so only the bounds are
			// updated.
			if (hitPointWidth == 0 || hitPointHeight == 0)
			{
				this.SetMostLeftTopRightBottomValuesSimple(retValue, hitPointWidth, hitPointHeight);
				return retValue;
			}

			// One grasper renders a single hit point; no graspers render nothing.
			if (this.Count != 2)
			{
				if (this.Count == 1)
				{
					List<LanvemexSpan<int>> spans = new () { new LanvemexSpan<int>(this.graspers[0].X, 1) };
					retValue.Add(this.graspers[0].Y, spans);
				}

				this.SetMostLeftTopRightBottomValuesSimple(retValue, hitPointWidth, hitPointHeight);
				return retValue;
			}

			if (this.Thickness == 0)
			{
				this.SetMostLeftTopRightBottomValuesSimple(retValue, hitPointWidth, hitPointHeight);
				return retValue;
			}

			// Works on a copy, so the normalisation and centre mirroring below never move the
			// user's graspers.
			Position<int>[] circleGraspers = this.graspers.ToArray();
			int origXoffset = 0;
			int origYoffset = 0;
			bool isElementMode = this.RasterMode == RasterType.Knittingelement;
			if (isElementMode)
			{
				DrawingElementHelper.NormalizeGraspers(circleGraspers, this.SizeOfDrawingElement, out origXoffset, out origYoffset);
			}

			// In center mode the first grasper is the centre, so it is mirrored through the second
			// grasper to give the opposite corner; e.g. centre (10,10) and cursor (14,13) give a
			// corner at (6,7).
			if (this.startOn == StartpointType.Center)
			{
				int dx = circleGraspers[1].X - circleGraspers[0].X;
				int dy = circleGraspers[1].Y - circleGraspers[0].Y;
				circleGraspers[0].X = circleGraspers[0].X - dx;
				circleGraspers[0].Y = circleGraspers[0].Y - dy;
				if (!this.IsCircle || this.ParityModeY == this.ParityModeX)
				{
					if (this.ParityModeX == Parity.OnlyEven)
					{
						// OnlyEven shifts the corner by one toward the cursor, which makes the box
						// width one cell smaller.
						circleGraspers[0].X = circleGraspers[0].X + (dx < 0 ? -1 : 1);
					}

					if (this.ParityModeY == Parity.OnlyEven)
					{
						circleGraspers[0].Y = circleGraspers[0].Y + (dy < 0 ? -1 : 1);
					}
				}
				else if (this.IsCircle)
				{
					if (this.ParityModeX == Parity.Undefined)
					{
						if (this.ParityModeY == Parity.OnlyEven)
						{
							circleGraspers[0].Y = circleGraspers[0].Y + (dy < 0 ? -1 : 1);
							circleGraspers[0].X = circleGraspers[0].X + (dx < 0 ? -1 : 1);
						}
					}
					else if (this.ParityModeY == Parity.Undefined)
					{
						if (this.ParityModeX == Parity.OnlyEven)
						{
							circleGraspers[0].X = circleGraspers[0].X + (dx < 0 ? -1 : 1);
							circleGraspers[0].Y = circleGraspers[0].Y + (dy < 0 ? -1 : 1);
						}
					}
				}
			}

			Position<int> start;
			Position<int> end;
			int xd;
			int yd;

			start = circleGraspers[0];
			end = circleGraspers[1];
			xd = circleGraspers[1].X - circleGraspers[0].X;
			yd = circleGraspers[1].Y - circleGraspers[0].Y;
			if (this.startOn == StartpointType.CircleOutline)
			{
				Position<double> center = new (circleGraspers[0].X + (xd / 2), circleGraspers[0].Y + (yd / 2));
				// The distance between the graspers is the diameter of the circle; the y
				// difference is divided by YFactor so the radius is measured in x units.
				double radius = Math.Sqrt((xd * xd) + ((yd / this.YFactor) * (yd / this.YFactor))) / 2;
				start = new Position<int>((int)(center.X - radius + 0.5), (int)(center.Y - (radius * this.YFactor) + 0.5));
				end = new Position<int>((int)(center.X + radius + 0.5), (int)(center.Y + (radius * this.YFactor) + 0.5));
				if (this.ParityModeX == Parity.OnlyEven && this.ParityModeY == Parity.OnlyEven)
				{
					// An even difference is made odd by one more step, keeping the box symmetric
					// around a centre cell.
					if ((end.Y - start.Y) % 2 == 0)
					{
						end.Y += end.Y - start.Y < 0 ? -1 : 1;
					}

					if ((end.X - start.X) % 2 == 0)
					{
						end.X += end.X - start.X < 0 ? -1 : 1;
					}
				}

				xd = end.X - start.X;
				yd = end.Y - start.Y;
			}

			bool oddXraster = xd % 2 != 0;
			bool oddYraster = yd % 2 != 0;
			// Odd extents are truncated to even, e.g. 7 becomes 6; the odd flag is kept so the
			// mirrored halves are spaced one cell further apart.
			if (oddXraster || oddYraster)
			{
				xd = xd - (xd % 2);
				yd = yd - (yd % 2);
			}

			if (yd < 0)
			{
				yd = -yd;
			}

			if (xd < 0)
			{
				xd = -xd;
			}

			if (this.Thickness > 1)
			{
				if (this.ThicknessAdjustment == Adjustment.Centered)
				{
					// Centered thickness grows the box by the extra pen width so the stroke
					// straddles the outline.
					xd += this.Thickness - 1;
					yd += (int)((this.Thickness - 1) * this.YFactor);
				}
				else if (this.ThicknessAdjustment == Adjustment.Outward)
				{
					// correct the size to compensate the centered thickness in the ellipse.
					xd += 2 * (this.Thickness - 1);
					yd += (int)(2 * (this.Thickness - 1) * this.YFactor);
				}
			}

			// Rounds half of the extent up; after the even truncation above this is exactly half,
			// e.g. 6 gives 3.
			int majorRadius = (xd + 1) / 2;
			int minorRadius = (yd + 1) / 2;
			int[] innerEllipsePointsOfRows;
			int[] outerEllipsePointsOfRows;
			SpanRenderer spanRenderer = new (start, end, retValue, 1, this.ThicknessMode);
			if (this.isShowCenter)
			{
				spanRenderer.RenderSymmetricQuadrant(0, 0, oddXraster || oddYraster);
			}

			if (this.startOn == StartpointType.CenterCircleOutline)
			{
				CalculateCirclePointsFromOutline(circleGraspers[0], circleGraspers[1], out innerEllipsePointsOfRows, out outerEllipsePointsOfRows);
			}
			else
			{
				CalculateEllipticalPoints(majorRadius, minorRadius, out innerEllipsePointsOfRows, out outerEllipsePointsOfRows);
			}

			int[] ignore = null;
			if (this.Thickness > 1)
			{
				// The inner ellipse, shrunk by the pen thickness, supplies the left edge of each
				// outlined row; Max(0, …) keeps a very thick pen from giving a negative radius.
				int altMajorRadius = Math.Max(0, majorRadius - (this.Thickness - 1));
				int altMinorRadius = Math.Max(0, minorRadius - (int)((this.Thickness - 1) * this.YFactor));
				CalculateEllipticalPoints(altMajorRadius, altMinorRadius, out ignore, out _);
			}

			for (int line = 0; line < outerEllipsePointsOfRows.Length; line++)
			{
				int left = 0;
				// Reset on every row and then summed over all spans rendered so far, so after the
				// last row it holds the total element count.
				this.CountOfDrawingElements = 0;
				if (!this.IsFilled)
				{
					if (ignore != null)
					{
						// Rows past the inner ellipse height lie in the band of thickness above
						// it, so they start at the centre column.
						if (line < ignore.Length)
						{
							left = ignore[line];
						}
					}
					else if (line < innerEllipsePointsOfRows.Length)
					{
						left = innerEllipsePointsOfRows[line];
					}
				}

				if (this.startOn == StartpointType.CenterCircleOutline)
				{
					spanRenderer.RenderSymmetricQuadrant(
						left,
						line,
						circleGraspers[0].X,
						circleGraspers[0].Y,
						(outerEllipsePointsOfRows[line] - left) + 1,
						oddXraster || oddYraster);
				}
				else
				{
					spanRenderer.RenderSymmetricQuadrant(left, line, (outerEllipsePointsOfRows[line] - left) + 1, oddXraster || oddYraster);
				}

				foreach (List<LanvemexSpan<int>> pixels in spanRenderer.PixelSpans.Values)
				{
					foreach (LanvemexSpan<int> span in pixels)
					{
						this.CountOfDrawingElements += span.Count;
					}
				}
			}

			// In element mode the bounds are computed below in raster cells, scaled from the
			// element coordinates.
			if (this.RasterMode == RasterType.Needle)
			{
				this.SetMostLeftTopRightBottomValuesSimple(retValue, hitPointWidth, hitPointHeight);
			}

			if (isElementMode)
			{
				this.HitPointsBoundingLeft = (spanRenderer.MostLeft * this.WidthOfDrawingElement) + origXoffset;
				this.HitPointsBoundingRight = (spanRenderer.MostRight * this.WidthOfDrawingElement) + this.WidthOfDrawingElement - 1 + origXoffset;
				this.HitPointsBoundingBottom = (spanRenderer.MostBottom * this.HeightOfDrawingElement) + origYoffset;
				// Top uses the far edge of the element, so top is greater than bottom.
				this.HitPointsBoundingTop = (spanRenderer.MostTop * this.HeightOfDrawingElement) + this.HeightOfDrawingElement - 1 + origYoffset;
				retValue = DrawingElementHelper.StrechingPixelsForElements(retValue, this.SizeOfDrawingElement, origXoffset, origYoffset);
			}

			return retValue;
		}

		public override bool CanResetSettings()
		{
			return this.IsCircle || this.StartOn != StartpointType.Corner || base.CanResetSettings();
		}
	}
}
