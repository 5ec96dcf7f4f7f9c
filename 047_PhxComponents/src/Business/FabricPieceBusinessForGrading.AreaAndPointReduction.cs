/*
 * Turns pixel and outline data into reduced geometry for grading. DetectArea builds a byte mask of
 * one colored region inside a one-cell border. GetInitialEndPointList converts a chain of unit
 * direction steps into the points where the direction changes. DouglasPeuckerReduction thins a
 * point list so that only points deviating more than a tolerance from their chords remain. The
 * recursive overload and PerpendicularDistance support it, sharing a list of kept indices that
 * grows during recursion and is sorted only at the end.
 */
using Phx.Components.Business.Grading;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using System.Collections.Generic; 
using System.Drawing; 
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging; 
using System;
using Phx.Components.Business.Base;
using Newtonsoft.Json.Linq;

namespace Phx.Components.Business
{
  internal partial class FabricPieceBusinessForGrading : FabricPieceBusinessBase, IFabricPieceBusinessForGrading
  {
    #region Private Methods

    private byte[] DetectArea(
      int enlargedWidth,
      int enlargedHeight,
      WriteableBitmap bitmap,
      List<System.Windows.Media.Color> colors,
      Position<int> position,
      byte targetIndex)
    {
      // The buffer is one cell larger on every side than the bitmap, so bitmap pixel (x-1, y-1)
      // lands in cell (x, y) and the outer ring is never written by this loop.
      byte[] pixels = new byte[enlargedWidth * enlargedHeight];
      byte matchedMark = 2;
      byte outsideMark = 3;
      for (int y = 1; y < enlargedHeight - 1; ++y)
      {
        for (int x = 1; x < enlargedWidth - 1; ++x)
        {
          if (colors.Contains(bitmap.GetPixel(x - 1, y - 1)))
            pixels[y * enlargedWidth + x] = matchedMark;
        }
      }
      // position is in bitmap coordinates, so it is shifted by one into the bordered buffer.
      Fill4Stack(position.X + 1, position.Y + 1, matchedMark, targetIndex, pixels, enlargedWidth, enlargedHeight);

      // Only cells holding targetIndex survive; everything else, including matched cells of other
      // regions, is reset to zero before the outside fill.
      for (int i = 0; i < pixels.Length; ++i)
      {
        if (pixels[i] != targetIndex)
          pixels[i] = 0;
      }
      // Starting in the border ring, which no region cell occupies, lets this fill reach around
      // the region on every side.
      Fill4Stack(0, 0, 0, outsideMark, pixels, enlargedWidth, enlargedHeight);

      // Whatever the corner fill did not mark becomes targetIndex, so areas enclosed by the region
      // count as part of it.
      for (int i = 0; i < pixels.Length; ++i)
      {
        if (pixels[i] != outsideMark)
          pixels[i] = targetIndex;
      }

      return pixels;
    }

    private List<System.Windows.Point> GetInitialEndPointList(
      List<IFabricPieceBusinessBase.Direction> directions,
      System.Windows.Point offset)
    {
      // The start point is always emitted first; directions must hold at least one step, since
      // directions[0] is read before the loop.
      List<System.Windows.Point> pointList = new List<System.Windows.Point>() { offset };
      double x = offset.X;
      double y = offset.Y;
      IFabricPieceBusinessBase.Direction previousDirection = directions[0];
      for (int index = 0; index < directions.Count; ++index)
      {
        IFabricPieceBusinessBase.Direction direction = directions[index];
        // A point is recorded before moving whenever the direction changes, that is, at each
        // corner. For offset (0,0) and Right, Right, Top the result is (0,0), (2,0), (2,1).
        if (direction != previousDirection)
          pointList.Add(new System.Windows.Point(x, y));
        switch (direction)
        {
          case IFabricPieceBusinessBase.Direction.Bottom:
            // Bottom lowers y and Top raises it.
            --y;
            break;
          case IFabricPieceBusinessBase.Direction.Left:
            --x;
            break;
          case IFabricPieceBusinessBase.Direction.Right:
            ++x;
            break;
          case IFabricPieceBusinessBase.Direction.Top:
            ++y;
            break;
        }
        previousDirection = direction;
      }
      pointList.Add(new System.Windows.Point(x, y));
      return pointList;
    }

    private List<System.Windows.Point> DouglasPeuckerReduction(
      List<System.Windows.Point> points,
      double tolerance)
    {
      // Short or null input comes back as the same instance, not a copy.
      if (points == null || points.Count < 3)
        return points;
      int firstPoint = 0;
      int lastPoint = points.Count - 1;
      List<int> pointIndexsToKeep = new List<int>();
      pointIndexsToKeep.Add(firstPoint);
      pointIndexsToKeep.Add(lastPoint);
      // For a closed outline the end repeats the start, so the search end moves back and
      // PerpendicularDistance never gets a zero-length base, while the original last index stays
      // kept.
      while (points[firstPoint].Equals(points[lastPoint]))
        --lastPoint;
      FabricPieceBusinessForGrading.DouglasPeuckerReduction(points, firstPoint, lastPoint, tolerance, ref pointIndexsToKeep);
      List<System.Windows.Point> pointList = new List<System.Windows.Point>();
      // Recursion adds indices depth-first and out of order, so sorting restores the original
      // point sequence.
      pointIndexsToKeep.Sort();
      foreach (int index in pointIndexsToKeep)
        pointList.Add(points[index]);
      return pointList;
    }

    private static void DouglasPeuckerReduction(
      List<System.Windows.Point> points,
      int firstPoint,
      int lastPoint,
      double tolerance,
      ref List<int> pointIndexsToKeep)
    {
      double maxDistance = 0.0;
      int farthestIndex = 0;
      // The distance at firstPoint is zero and the strict comparison never picks it, so each split
      // index lies strictly inside the range and is added only once.
      for (int index = firstPoint; index < lastPoint; ++index)
      {
        double distance = FabricPieceBusinessForGrading.PerpendicularDistance(points[firstPoint], points[lastPoint], points[index]);
        if (distance > maxDistance)
        {
          maxDistance = distance;
          farthestIndex = index;
        }
      }
      // farthestIndex stays 0 when no point is farther than 0, so there is nothing to split on.
      if (maxDistance <= tolerance || farthestIndex == 0)
        return;
      pointIndexsToKeep.Add(farthestIndex);
      FabricPieceBusinessForGrading.DouglasPeuckerReduction(points, firstPoint, farthestIndex, tolerance, ref pointIndexsToKeep);
      FabricPieceBusinessForGrading.DouglasPeuckerReduction(points, farthestIndex, lastPoint, tolerance, ref pointIndexsToKeep);
    }

    private static double PerpendicularDistance(
      System.Windows.Point point1,
      System.Windows.Point point2,
      System.Windows.Point point)
    {
      // Twice the triangle area divided by the base gives the height. For (0,0), (4,0) and (1,3)
      // the area is 6 and the base is 4, so the distance is 3.
      double triangleArea = Math.Abs(0.5 * (point1.X * point2.Y + point2.X * point.Y + point.X * point1.Y - point2.X * point1.Y - point.X * point2.Y - point1.X * point.Y));
      double baseLength = Math.Sqrt(Math.Pow(point1.X - point2.X, 2.0) + Math.Pow(point1.Y - point2.Y, 2.0));
      return triangleArea / baseLength * 2.0;
    }

    #endregion

    #region Nested Classes

    private enum YStepsInLine : byte
    {
      OnEvenNumberedRows,
      OnOddNumberedRows,
      OnEvenAndOddNumberedRows,
      Undefined,
    }

    #endregion
  }
}
