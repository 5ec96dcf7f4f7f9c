/*
 * Builds frozen WPF geometries for dimension annotations: a measurement line between two points,
 * moved sideways by an offset, kept parallel to one axis and finished with arrowheads, end strokes
 * or ticks. Every fixed size is divided by zoom, so its size in geometry units shrinks as zoom
 * grows. One path writes point lists into StreamGeometry figures, with a separate branch for each
 * drawing direction. The other path, CreateDimensionGeometry, builds each piece as if the
 * dimension were horizontal, rotates it by the angle between the endpoints and collects the pieces
 * in a GeometryGroup. Both paths switch to an inverted layout when the span is too short for inner
 * arrows; that layout puts the arrows outside, pointing inward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
	/// <summary>
	/// Has no state; every member works only from its arguments and the constants below, so calls
	/// may come in any order.
	/// </summary>
	internal static class DimensionGeometryHelper
	{
		/// <summary>
		/// Unscaled length of the outward leader line that the rotated inverted layout draws from
		/// each arrow tip; at zoom 2 it becomes 10 units.
		/// </summary>
		private const double HorizontalEndlineLength = 20.0;

		/// <summary>
		/// 180/π, which turns the radians from Math.Atan2 into the degrees that RotateTransform
		/// takes.
		/// </summary>
		private const double Rad2Deg = 57.29577951308232;

		/// <summary>
		/// Unscaled full length of the stroke drawn across the line at each endpoint; at zero, both
		/// ends of each stroke fall on the endpoint itself.
		/// </summary>
		private const double VerticalEndlineLength = 0.0;

		/// <summary>
		/// Width is the arrowhead's length along the line and Height its spread across it; every
		/// user divides the size by zoom first.
		/// </summary>
		private static readonly Size ArrowHeadSize = new Size(7.0, 5.0);

		private const double CorrectionDimensionEndLineLength = 10.0;

		/// <summary>
		/// A horizontal dimension moves along Y and a vertical one along X; for example offset 8
		/// with isHorizontal true gives (0, 8).
		/// </summary>
		internal static Point CalculateDirectionBasedOffsetPoint(double offset, bool isHorizontal)
		{
			if (!isHorizontal)
			{
				return new Point(offset, 0.0);
			}
			return new Point(0.0, offset);
		}

		/// <summary>
		/// Draws a plain dimension with no arrows: the offset line plus a tick 10/zoom long across
		/// each end, built by the builder for the chosen direction.
		/// </summary>
		internal static StreamGeometry CreateControlDimension(Point startPoint, Point endPoint, bool isHorizontal, double currentDimensionOffset, double zoom)
		{
			CalculateDimensionPointsOfGradingPoints(startPoint, endPoint, isHorizontal, currentDimensionOffset, out var startPointWithOffset, out var endPointWithOffset);
			if (!isHorizontal)
			{
				return CreateVerticalControlDimension(startPointWithOffset, endPointWithOffset, zoom);
			}
			return CreateHorizontalControlDimension(startPointWithOffset, endPointWithOffset, zoom);
		}

		internal static StreamGeometry CreateDimension(Point startPoint, Point endPoint, bool isHorizontal, double currentDimensionOffset, double zoom)
		{
			CalculateDimensionPointsOfGradingPoints(startPoint, endPoint, isHorizontal, currentDimensionOffset, out var startPointWithOffset, out var endPointWithOffset);
			// The span is taken from the original points along the measured axis; its sign is
			// dropped by Math.Abs below.
			double measuredSpan = ((!isHorizontal) ? (endPoint.Y - startPoint.Y) : (endPoint.X - startPoint.X));
			Size size = ArrowHeadSize.Divide(zoom);
			// Spans up to 2.5 arrowhead widths use the inverted layout; at zoom 2 the width is 3.5
			// and the limit 8.75, so a span of −8 is inverted and a span of 20 is standard.
			// Because the test is a negated "≤", a NaN span, which fails every comparison, takes
			// the standard layout.
			if (!(Math.Abs(measuredSpan) <= 2.5 * size.Width))
			{
				return CreateDimension(startPointWithOffset, endPointWithOffset, isHorizontal, zoom);
			}
			return CreateInvertedDimension(startPointWithOffset, endPointWithOffset, isHorizontal, zoom);
		}

		/// <summary>
		/// Both public StreamGeometry builders use this. The end point is then pinned to the
		/// start's cross-axis coordinate, which makes the line exactly axis-parallel: horizontal,
		/// start (0,10), end (50,30), offset 5 gives (0,15) and (50,15).
		/// </summary>
		internal static void CalculateDimensionPointsOfGradingPoints(Point startGradingPoint, Point endGradingPoint, bool isHorizontal, double currentDimensionOffset, out Point startPointWithOffset, out Point endPointWithOffset)
		{
			Point offsetPoint = CalculateDirectionBasedOffsetPoint(currentDimensionOffset, isHorizontal);
			startPointWithOffset = startGradingPoint.Addition(offsetPoint);
			endPointWithOffset = endGradingPoint.Addition(offsetPoint);
			if (isHorizontal)
			{
				endPointWithOffset.Y = startPointWithOffset.Y;
			}
			else
			{
				endPointWithOffset.X = startPointWithOffset.X;
			}
		}

		/// <summary>
		/// The steps run in order: offset the points, align them, take the angle, then build pieces
		/// that are rotated about each endpoint. The angle is only valid after alignment.
		/// </summary>
		internal static Geometry CreateDimensionGeometry(Point startPoint, Point endPoint, double offset, double zoom, bool isHorizontal)
		{
			IEnumerable<Geometry> geometries;
			Size size = ArrowHeadSize.Divide(zoom);
			double currentVerticalEndlineLength = VerticalEndlineLength / zoom;
			double currentHorizontalEndLineLength = HorizontalEndlineLength / zoom;
			Point offsetPoint = CalculateDirectionBasedOffsetPoint(offset, isHorizontal);
			CalculateNewStartEndPointsByOffset(ref startPoint, ref endPoint, offsetPoint);
			// Unlike CalculateDimensionPointsOfGradingPoints, this aligns both points to the
			// smaller cross-axis coordinate, not to the start's.
			CorrectStartEndPointyByDimensionMode(ref startPoint, ref endPoint, isHorizontal);
			double spanX = Math.Abs(startPoint.X - endPoint.X);
			double spanY = Math.Abs(startPoint.Y - endPoint.Y);
			// After alignment the angle is 0 or 180 for a horizontal dimension and ±90 for a
			// vertical one.
			double angleBetweenStartEnd = CalculateAngeBetween2Points(startPoint, endPoint);
			double invertThreshold = size.Width * 2.2;
			// Alignment makes one span zero, so this in effect compares the measured span with 2.2
			// arrowhead widths; at zoom 1 the limit is 15.4.
			if (spanX < invertThreshold && spanY < invertThreshold)
			{
				geometries = GetInvertedDimensionGeometry(startPoint, endPoint, size, angleBetweenStartEnd, currentVerticalEndlineLength, currentHorizontalEndLineLength);
			}
			else
			{
				geometries = GetStandardDimensionGeometry(startPoint, endPoint, size, angleBetweenStartEnd, currentVerticalEndlineLength);
			}
			GeometryGroup geometryGroup = new GeometryGroup();
			// The geometries are yielded lazily, so each piece is created here, during this one
			// enumeration.
			geometries.ForEach(delegate(Geometry item)
			{
				geometryGroup.Children.Add(item);
			});
			// After freezing, the group and its children are read-only, so their rotate transforms
			// can no longer be replaced.
			geometryGroup.Freeze();
			return geometryGroup;
		}

		/// <summary>
		/// Returns one filled, closed outline of a left-pointing arrow with a tail, with its tip at
		/// the adjusted start point and the whole shape shifted along Y by offset.
		/// </summary>
		internal static StreamGeometry CreateSimpleHorizontalDimensionStreamGeometry(Point startPoint, Point endPoint, double offset, double zoom)
		{
			StreamGeometry streamGeometry = new StreamGeometry();
			// startPoint is replaced by the MinY result with endPoint; endPoint is not read after
			// this.
			startPoint = startPoint.MinY(endPoint);
			List<Point> points = CalculateContourPointsForStandardHorizontalDimension(startPoint, zoom).ToList();
			// The offset moves only Y, so this shape always acts as a horizontal dimension.
			points = points.Select((Point item) => item.AdditionY(offset)).ToList();
			using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
			{
				// The figure starts at the first contour point and PolyLineTo draws through all
				// nine points, that first one included; isClosed then joins the last point back to
				// the start.
				streamGeometryContext.BeginFigure(points[0], isFilled: true, isClosed: true);
				streamGeometryContext.PolyLineTo(points, isStroked: true, isSmoothJoin: false);
			}
			streamGeometry.Freeze();
			return streamGeometry;
		}

		/// <summary>
		/// The Y difference is reversed because screen Y grows downward, so the result is
		/// counterclockwise-positive. For example, start (0,0) and end (0,10) give atan2(−10, 0) =
		/// −90. Callers negate it because RotateTransform turns clockwise on screen for positive
		/// angles.
		/// </summary>
		private static double CalculateAngeBetween2Points(Point start, Point end)
		{
			return Math.Atan2(start.Y - end.Y, end.X - start.X) * Rad2Deg;
		}

		/// <summary>
		/// Traces, in order: the top of a bar across the tip, the tip, the upper barb, the shaft
		/// base, the tail end and back, the lower barb, the tip again, and the bottom of the bar.
		/// At zoom 1 the barbs sit 12 units right of the tip and the tail reaches 22.
		/// </summary>
		private static IEnumerable<Point> CalculateContourPointsForStandardHorizontalDimension(Point startPoint, double zoom)
		{
			double lenghtVerticalLines = 9.0 / zoom;
			double arrowHeadWidth = 12.0 / zoom;
			double arrowHeadHeight = 5.0 / zoom;
			double lengthEndLine = 10.0 / zoom;
			yield return startPoint.AdditionY(-(lenghtVerticalLines / 2.0));
			yield return startPoint;
			yield return startPoint.Addition(arrowHeadWidth, -(arrowHeadHeight / 2.0));
			yield return startPoint.AdditionX(arrowHeadWidth);
			yield return startPoint.AdditionX(arrowHeadWidth + lengthEndLine);
			yield return startPoint.AdditionX(arrowHeadWidth);
			yield return startPoint.Addition(arrowHeadWidth, arrowHeadHeight / 2.0);
			yield return startPoint;
			yield return startPoint.AdditionY(lenghtVerticalLines / 2.0);
		}

		/// <summary>
		/// The same offset is added to both points, so their distance and direction are unchanged.
		/// </summary>
		private static void CalculateNewStartEndPointsByOffset(ref Point startPoint, ref Point endPoint, Point offset)
		{
			startPoint = new Point(startPoint.X + offset.X, startPoint.Y + offset.Y);
			endPoint = new Point(endPoint.X + offset.X, endPoint.Y + offset.Y);
		}

		/// <summary>
		/// The aligned coordinate is the smaller of the two, so horizontal (0,30) and (50,10) both
		/// end up at Y 10.
		/// </summary>
		private static void CorrectStartEndPointyByDimensionMode(ref Point startPoint, ref Point endPoint, bool isHorizontal)
		{
			double x = Math.Min(startPoint.X, endPoint.X);
			double y = Math.Min(startPoint.Y, endPoint.Y);
			if (isHorizontal)
			{
				startPoint.Y = y;
				endPoint.Y = y;
			}
			else
			{
				startPoint.X = x;
				endPoint.X = x;
			}
		}

		/// <summary>
		/// Builds the standard layout as three open figures: first head, shaft, second head. Head
		/// types are chosen so each tip sits on its endpoint and its barbs point into the span,
		/// which makes the arrows point outward. Equal coordinates on the measured axis fall into
		/// the else branches.
		/// </summary>
		private static StreamGeometry CreateDimension(Point startPoint, Point endPoint, bool isHorizontal, double zoom)
		{
			Size size = ArrowHeadSize.Divide(zoom);
			double verticalEndLineLength = VerticalEndlineLength / zoom;
			List<Point> firstHead;
			List<Point> secondHead;
			if (isHorizontal)
			{
				if (startPoint.X < endPoint.X)
				{
					firstHead = CreateLeftArrowDimensionHeadPoints(startPoint, verticalEndLineLength, size).ToList();
					secondHead = CreateRightArrowDimensionHeadPoints(endPoint, verticalEndLineLength, size).ToList();
				}
				else
				{
					firstHead = CreateRightArrowDimensionHeadPoints(startPoint, verticalEndLineLength, size).ToList();
					secondHead = CreateLeftArrowDimensionHeadPoints(endPoint, verticalEndLineLength, size).ToList();
				}
			}
			else if (startPoint.Y < endPoint.Y)
			{
				firstHead = CreateUpArrowDimensionHeadPoints(startPoint, verticalEndLineLength, size).ToList();
				secondHead = CreateDownArrowDimensionHeadPoints(endPoint, verticalEndLineLength, size).ToList();
			}
			else
			{
				firstHead = CreateDownArrowDimensionHeadPoints(startPoint, verticalEndLineLength, size).ToList();
				secondHead = CreateUpArrowDimensionHeadPoints(endPoint, verticalEndLineLength, size).ToList();
			}
			StreamGeometry streamGeometry = new StreamGeometry();
			using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
			{
				streamGeometryContext.BeginFigure(firstHead[0], isFilled: true, isClosed: false);
				streamGeometryContext.PolyLineTo(firstHead, isStroked: true, isSmoothJoin: false);
				streamGeometryContext.BeginFigure(startPoint, isFilled: true, isClosed: false);
				streamGeometryContext.LineTo(endPoint, isStroked: true, isSmoothJoin: false);
				streamGeometryContext.BeginFigure(secondHead[0], isFilled: true, isClosed: false);
				streamGeometryContext.PolyLineTo(secondHead, isStroked: true, isSmoothJoin: false);
			}
			// Each head's tip, barb, barb, tip run encloses a triangle, which is filled because
			// every figure is started with isFilled true. The shaft and end strokes enclose no
			// area.
			streamGeometry.FillRule = FillRule.Nonzero;
			streamGeometry.Freeze();
			return streamGeometry;
		}

		/// <summary>
		/// The tip is at position and the barbs lie Width above it, half the Height to each side,
		/// so the arrow points down. The first and last points are the end-stroke ends on either
		/// side along X.
		/// </summary>
		private static IEnumerable<Point> CreateDownArrowDimensionHeadPoints(Point position, double halfVerticalEndLineLength, Size arrowHeadSize)
		{
			double halfArrowHeadHeight = arrowHeadSize.Height / 2.0;
			yield return position.SubtractX(halfVerticalEndLineLength);
			yield return position;
			yield return position.Subtract(halfArrowHeadHeight, arrowHeadSize.Width);
			yield return position.Subtract(0.0 - halfArrowHeadHeight, arrowHeadSize.Width);
			yield return position;
			yield return position.AdditionX(halfVerticalEndLineLength);
		}

		/// <summary>
		/// Draws the line plus a vertical tick 10/zoom long centred on each endpoint; no arrows.
		/// </summary>
		private static StreamGeometry CreateHorizontalControlDimension(Point startPoint, Point endPoint, double zoom)
		{
			double halfTickLength = 5.0 / zoom;
			StreamGeometry streamGeometry = new StreamGeometry();
			using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
			{
				streamGeometryContext.BeginFigure(startPoint.SubtractY(halfTickLength), isFilled: true, isClosed: false);
				streamGeometryContext.LineTo(startPoint.AdditionY(halfTickLength), isStroked: true, isSmoothJoin: false);
				streamGeometryContext.BeginFigure(startPoint, isFilled: true, isClosed: false);
				streamGeometryContext.LineTo(endPoint, isStroked: true, isSmoothJoin: false);
				streamGeometryContext.BeginFigure(endPoint.SubtractY(halfTickLength), isFilled: true, isClosed: false);
				streamGeometryContext.LineTo(endPoint.AdditionY(halfTickLength), isStroked: true, isSmoothJoin: false);
			}
			streamGeometry.Freeze();
			return streamGeometry;
		}

		/// <summary>
		/// Same as the horizontal form with the ticks turned to lie along X.
		/// </summary>
		private static StreamGeometry CreateVerticalControlDimension(Point startPoint, Point endPoint, double zoom)
		{
			double halfTickLength = 5.0 / zoom;
			StreamGeometry streamGeometry = new StreamGeometry();
			using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
			{
				streamGeometryContext.BeginFigure(startPoint.SubtractX(halfTickLength), isFilled: true, isClosed: false);
				streamGeometryContext.LineTo(startPoint.AdditionX(halfTickLength), isStroked: true, isSmoothJoin: false);
				streamGeometryContext.BeginFigure(startPoint, isFilled: true, isClosed: false);
				streamGeometryContext.LineTo(endPoint, isStroked: true, isSmoothJoin: false);
				streamGeometryContext.BeginFigure(endPoint.SubtractX(halfTickLength), isFilled: true, isClosed: false);
				streamGeometryContext.LineTo(endPoint.AdditionX(halfTickLength), isStroked: true, isSmoothJoin: false);
			}
			streamGeometry.Freeze();
			return streamGeometry;
		}

		private static StreamGeometry CreateInvertedDimension(Point startPoint, Point endPoint, bool isHorizontal, double zoom)
		{
			Size size = ArrowHeadSize.Divide(zoom);
			// Here the stroke length is halved before it is passed as a half length.
			double halfVerticalEndLineLength = VerticalEndlineLength / zoom / 2.0;
			double secondExtensionLength = size.Width * 2.0;
			double firstExtensionLength = size.Width * 2.0;
			List<Point> firstHead;
			List<Point> secondHead;
			Point firstExtensionEnd;
			Point secondExtensionEnd;
			if (isHorizontal)
			{
				if (startPoint.X < endPoint.X)
				{
					firstHead = CreateRightArrowDimensionHeadPoints(startPoint, halfVerticalEndLineLength, size).ToList();
					secondHead = CreateLeftArrowDimensionHeadPoints(endPoint, halfVerticalEndLineLength, size).ToList();
					firstExtensionEnd = startPoint.SubtractX(firstExtensionLength);
					secondExtensionEnd = endPoint.AdditionX(secondExtensionLength);
				}
				else
				{
					firstHead = CreateRightArrowDimensionHeadPoints(endPoint, halfVerticalEndLineLength, size).ToList();
					secondHead = CreateLeftArrowDimensionHeadPoints(startPoint, halfVerticalEndLineLength, size).ToList();
					firstExtensionEnd = endPoint.SubtractX(firstExtensionLength);
					secondExtensionEnd = startPoint.AdditionX(secondExtensionLength);
				}
			}
			else if (startPoint.Y < endPoint.Y)
			{
				firstHead = CreateDownArrowDimensionHeadPoints(startPoint, halfVerticalEndLineLength, size).ToList();
				secondHead = CreateUpArrowDimensionHeadPoints(endPoint, halfVerticalEndLineLength, size).ToList();
				firstExtensionEnd = startPoint.SubtractY(firstExtensionLength);
				secondExtensionEnd = endPoint.AdditionY(secondExtensionLength);
			}
			else
			{
				firstHead = CreateDownArrowDimensionHeadPoints(endPoint, halfVerticalEndLineLength, size).ToList();
				secondHead = CreateUpArrowDimensionHeadPoints(startPoint, halfVerticalEndLineLength, size).ToList();
				firstExtensionEnd = endPoint.SubtractY(firstExtensionLength);
				secondExtensionEnd = startPoint.AdditionY(secondExtensionLength);
			}
			StreamGeometry streamGeometry = new StreamGeometry();
			using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
			{
				streamGeometryContext.BeginFigure(firstHead[0], isFilled: true, isClosed: false);
				streamGeometryContext.PolyLineTo(firstHead, isStroked: true, isSmoothJoin: false);
				// Each leader starts at its head's first point and is its own figure, so the
				// head's filled triangle is not joined to it.
				streamGeometryContext.BeginFigure(firstHead[0], isFilled: true, isClosed: false);
				streamGeometryContext.LineTo(firstExtensionEnd, isStroked: true, isSmoothJoin: false);
				streamGeometryContext.BeginFigure(secondHead[0], isFilled: true, isClosed: false);
				streamGeometryContext.PolyLineTo(secondHead, isStroked: true, isSmoothJoin: false);
				streamGeometryContext.BeginFigure(secondHead[0], isFilled: true, isClosed: false);
				streamGeometryContext.LineTo(secondExtensionEnd, isStroked: true, isSmoothJoin: false);
			}
			streamGeometry.Freeze();
			return streamGeometry;
		}

		/// <summary>
		/// The tip is at position and the barbs lie Width to the right, so the arrow points left.
		/// The first and last points are the end-stroke ends above and below.
		/// </summary>
		private static IEnumerable<Point> CreateLeftArrowDimensionHeadPoints(Point position, double halfVerticalEndLineLength, Size arrowHeadSize)
		{
			double halfArrowHeadHeight = arrowHeadSize.Height / 2.0;
			yield return position.SubtractY(halfVerticalEndLineLength);
			yield return position;
			yield return position.Addition(arrowHeadSize.Width, 0.0 - halfArrowHeadHeight);
			yield return position.Addition(arrowHeadSize.Width, halfArrowHeadHeight);
			yield return position;
			yield return position.AdditionY(halfVerticalEndLineLength);
		}

		/// <summary>
		/// The line is built unrotated and then turned about rotatePoint, usually one of its own
		/// ends.
		/// </summary>
		private static Geometry CreateLineGeometry(Point startPoint, Point endPoint, double angle, Point rotatePoint)
		{
			return RotateGeometry(new LineGeometry(startPoint, endPoint), angle, rotatePoint);
		}

		/// <summary>
		/// Mirror of the left head: the barbs lie Width to the left, so the arrow points right.
		/// </summary>
		private static IEnumerable<Point> CreateRightArrowDimensionHeadPoints(Point position, double halfVerticalEndLineLength, Size arrowHeadSize)
		{
			double halfArrowHeadHeight = arrowHeadSize.Height / 2.0;
			yield return position.SubtractY(halfVerticalEndLineLength);
			yield return position;
			yield return position.Subtract(arrowHeadSize.Width, halfArrowHeadHeight);
			yield return position.Subtract(arrowHeadSize.Width, 0.0 - halfArrowHeadHeight);
			yield return position;
			yield return position.AdditionY(halfVerticalEndLineLength);
		}

		/// <summary>
		/// The unrotated triangle points toward −X, so an angle of 0 points it left and 180 points
		/// it right. It is turned about its tip, which stays on startPoint.
		/// </summary>
		private static Geometry CreateTriangle(Point startPoint, double angle, Size arrowHeadSize)
		{
			Geometry geometry = CreateTriangleGeometry(startPoint, arrowHeadSize);
			geometry.Transform = new RotateTransform(angle, startPoint.X, startPoint.Y);
			return geometry;
		}

		/// <summary>
		/// The base corners are Width along +X and a full Height above and below, so the base spans
		/// twice the Height. That is wider than the stream-built heads, which use half the Height
		/// on each side. The last segment returns to the tip to close the outline.
		/// </summary>
		private static Geometry CreateTriangleGeometry(Point startPoint, Size arrowHeadSize)
		{
			PathGeometry pathGeometry = new PathGeometry();
			PathFigure pathFigure = new PathFigure
			{
				IsFilled = true,
				StartPoint = startPoint
			};
			pathFigure.Segments.Add(new LineSegment
			{
				Point = new Point(startPoint.X + arrowHeadSize.Width, startPoint.Y + arrowHeadSize.Height)
			});
			pathFigure.Segments.Add(new LineSegment
			{
				Point = new Point(startPoint.X + arrowHeadSize.Width, startPoint.Y - arrowHeadSize.Height)
			});
			pathFigure.Segments.Add(new LineSegment
			{
				Point = new Point(startPoint.X, startPoint.Y)
			});
			pathGeometry.Figures.Add(pathFigure);
			return pathGeometry;
		}

		/// <summary>
		/// The tip is at position and the barbs lie Width below it, so the arrow points up on
		/// screen.
		/// </summary>
		private static IEnumerable<Point> CreateUpArrowDimensionHeadPoints(Point position, double halfVerticalEndLineLength, Size arrowHeadSize)
		{
			double halfArrowHeadHeight = arrowHeadSize.Height / 2.0;
			yield return position.SubtractX(halfVerticalEndLineLength);
			yield return position;
			yield return position.Addition(-halfArrowHeadHeight, arrowHeadSize.Width);
			yield return position.Addition(halfArrowHeadHeight, arrowHeadSize.Width);
			yield return position;
			yield return position.AdditionX(halfVerticalEndLineLength);
		}

		/// <summary>
		/// Builds the inverted layout with no shaft. The start triangle is turned 180 so it points
		/// toward the end, and a leader runs from the start away from the end; the end side is the
		/// mirror image. Each piece is drawn horizontal and rotated by −angle about its endpoint,
		/// so the layout follows any direction.
		/// </summary>
		private static IEnumerable<Geometry> GetInvertedDimensionGeometry(Point startPoint, Point endPoint, Size arrowHeadSize, double angleBetweenStartEnd, double currentVerticalEndlineLentgh, double currentHorizontalEndLineLength)
		{
			yield return CreateLineGeometry(new Point(startPoint.X, startPoint.Y - currentVerticalEndlineLentgh / 2.0), new Point(startPoint.X, startPoint.Y + currentVerticalEndlineLentgh / 2.0), 0.0 - angleBetweenStartEnd, startPoint);
			yield return CreateLineGeometry(new Point(endPoint.X, endPoint.Y - currentVerticalEndlineLentgh / 2.0), new Point(endPoint.X, endPoint.Y + currentVerticalEndlineLentgh / 2.0), 0.0 - angleBetweenStartEnd, endPoint);
			yield return CreateTriangle(startPoint, 180.0 - angleBetweenStartEnd, arrowHeadSize);
			yield return CreateLineGeometry(startPoint, new Point(startPoint.X - currentHorizontalEndLineLength, startPoint.Y), 0.0 - angleBetweenStartEnd, startPoint);
			yield return CreateTriangle(endPoint, 0.0 - angleBetweenStartEnd, arrowHeadSize);
			yield return CreateLineGeometry(endPoint, new Point(endPoint.X + currentHorizontalEndLineLength, endPoint.Y), 0.0 - angleBetweenStartEnd, endPoint);
		}

		/// <summary>
		/// Same as the standard set but without arrowheads.
		/// </summary>
		private static IEnumerable<Geometry> GetStandardControlDimensionGeometry(Point startPoint, Point endPoint, double angleBetweenStartEnd, double currentVerticalEndlineLentgh)
		{
			double halfVerticalEndlineLentgh = currentVerticalEndlineLentgh / 2.0;
			yield return new LineGeometry(startPoint, endPoint);
			yield return CreateLineGeometry(startPoint.SubtractY(halfVerticalEndlineLentgh), startPoint.AdditionY(halfVerticalEndlineLentgh), 0.0 - angleBetweenStartEnd, startPoint);
			yield return CreateLineGeometry(endPoint.SubtractY(halfVerticalEndlineLentgh), endPoint.AdditionY(halfVerticalEndlineLentgh), 0.0 - angleBetweenStartEnd, endPoint);
		}

		/// <summary>
		/// With start (0,0) and end (50,0) the angle is 0, so the start triangle keeps its base at
		/// +7 and points left, away from the end. The end triangle, turned 180, points right, away
		/// from the start.
		/// </summary>
		private static IEnumerable<Geometry> GetStandardDimensionGeometry(Point startPoint, Point endPoint, Size arrowHeadSize, double angleBetweenStartEnd, double currentVerticalEndlineLentgh)
		{
			double halfVerticalEndlineLentgh = currentVerticalEndlineLentgh / 2.0;
			yield return new LineGeometry(startPoint, endPoint);
			yield return CreateLineGeometry(startPoint.SubtractY(halfVerticalEndlineLentgh), startPoint.AdditionY(halfVerticalEndlineLentgh), 0.0 - angleBetweenStartEnd, startPoint);
			yield return CreateLineGeometry(endPoint.SubtractY(halfVerticalEndlineLentgh), endPoint.AdditionY(halfVerticalEndlineLentgh), 0.0 - angleBetweenStartEnd, endPoint);
			yield return CreateTriangle(startPoint, 0.0 - angleBetweenStartEnd, arrowHeadSize);
			yield return CreateTriangle(endPoint, 180.0 - angleBetweenStartEnd, arrowHeadSize);
		}

		/// <summary>
		/// This replaces any Transform already set. The geometry must not be frozen, since setting
		/// a property on a frozen Freezable throws.
		/// </summary>
		private static Geometry RotateGeometry(Geometry geometry, double angle, Point rotatePoint)
		{
			geometry.Transform = new RotateTransform(angle, rotatePoint.X, rotatePoint.Y);
			return geometry;
		}
	}
}
