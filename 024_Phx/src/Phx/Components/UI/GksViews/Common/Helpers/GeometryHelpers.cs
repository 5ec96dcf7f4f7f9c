/*
 * Turns shape line view models into frozen WPF StreamGeometry objects for drawing. Each method
 * reads rasterized positions (passed through InvertY) or point view models, writes them into a
 * figure through a StreamGeometryContext, and freezes the result before returning it. One method
 * splits a main line into separately coloured runs by their table item key. The others join one or
 * more lines into either a single open polyline or a closed, filled outline, walking right-half
 * lines backwards so the outline runs around the shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    internal static class GeometryHelpers
    {
        /// <summary>
        /// Splits the main line's rasterized points into runs of consecutive equal
        /// TableItemShapeLineKey and returns one brush and open polyline per run. The brush comes
        /// from the matching sub line or, failing that, from the main line itself. Example: keys A,
        /// A, B at p0, p1, p2 give run A = p0, p1, p2 and run B = p2, p2.
        /// </summary>
        internal static List<Tuple<Brush, Geometry>> CreateColoredPolylinesOfMainLineViewModel(
            MainShapeLineViewModel mainShapeLineViewModel)
        {
            var colorCoordinatesPairs = new List<Tuple<Brush, Point[]>>();
            var returnValue = new List<Tuple<Brush, Geometry>>();

            // A null list of rasterized infos yields an empty result rather than an exception.
            if (mainShapeLineViewModel.RasterizedInfos == null)
            {
                return returnValue;
            }

            var subLineRasterizedInfos = mainShapeLineViewModel.RasterizedInfos.ToArray();
            var currentPointList = new List<Point>();
            // Starting with the first item's key means the first item never closes a run.
            var currentColor =
                subLineRasterizedInfos.FirstOrDefault()
                    ?.TableItemShapeLineKey;

            foreach (var sublineRasterizedInfo in subLineRasterizedInfos)
            {
                if (!sublineRasterizedInfo.TableItemShapeLineKey.Equals(currentColor))
                {
                    // The first point of the new run is also added to the run being closed, so
                    // adjacent coloured segments meet without a gap.
                    currentPointList.Add(
                        sublineRasterizedInfo.Position.InvertY());
                    var itemShapeLine =
                        mainShapeLineViewModel.TableItemShapeLineViewModel.SubTableItemShapeLineCollection
                            .FirstOrDefault(d => d.Key.Equals(currentColor));
                    // Keys are looked up among the sub lines first; the main line's own colour is
                    // used only when no sub line has that key.
                    if (itemShapeLine == null &&
                        mainShapeLineViewModel.TableItemShapeLineViewModel.Key.Equals(currentColor))
                    {
                        itemShapeLine = mainShapeLineViewModel.TableItemShapeLineViewModel;
                    }

                    // Runs whose key matches neither a sub line nor the main line are dropped, so
                    // that stretch of the line is not drawn.
                    if (itemShapeLine != null)
                    {
                        colorCoordinatesPairs.Add(new Tuple<Brush, Point[]>(
                            new SolidColorBrush(itemShapeLine.Color),
                            currentPointList.ToArray()));
                    }

                    // Resetting after the flush lets the current item become the first point of
                    // the next run.
                    currentColor = sublineRasterizedInfo.TableItemShapeLineKey;
                    currentPointList.Clear();
                }

                currentPointList.Add(
                    sublineRasterizedInfo.Position.InvertY());
            }

            // After the loop the last position is appended a second time, so a final run of one
            // item still holds two points.
            currentPointList.Add(
                subLineRasterizedInfos.Last()
                    .Position.InvertY());
            var currentItemShapeLine =
                mainShapeLineViewModel.TableItemShapeLineViewModel.SubTableItemShapeLineCollection
                    .FirstOrDefault(d => d.Key.Equals(currentColor));
            if (currentItemShapeLine == null)
            {
                if (mainShapeLineViewModel.TableItemShapeLineViewModel.Key.Equals(currentColor))
                {
                    currentItemShapeLine = mainShapeLineViewModel.TableItemShapeLineViewModel;
                }
            }

            if (currentItemShapeLine != null)
            {
                colorCoordinatesPairs.Add(new Tuple<Brush, Point[]>(new SolidColorBrush(currentItemShapeLine.Color),
                    currentPointList.ToArray()));
            }

            // Each run becomes its own open figure so it can be stroked with its own brush.
            foreach (var brushAndListPoints in colorCoordinatesPairs)
            {
                var streamGeometry = new StreamGeometry();
                using (var context = streamGeometry.Open())
                {
                    context.BeginFigure(brushAndListPoints.Item2[0], true /* is filled */, false /* is closed */);
                    for (var i = 1; i < brushAndListPoints.Item2.Length; i++)
                    {
                        context.LineTo(brushAndListPoints.Item2[i], true /* is stroked */, false /* is smooth join */);
                    }
                }

                // Frozen once the context is disposed; frozen geometries can be shared across
                // threads.
                streamGeometry.Freeze();
                returnValue.Add(new Tuple<Brush, Geometry>(brushAndListPoints.Item1, streamGeometry));
            }

            return returnValue;
        }

        /// <summary>
        /// Builds one open polyline through the absolute positions of the given end points, in
        /// their order, with no InvertY applied; First() needs at least one end point.
        /// </summary>
        internal static StreamGeometry CreatePolyLineFromPoints(IEnumerable<MainShapeLinePointViewModel> endPoints)
        {
            var points = endPoints.Select(item => item.AbsolutePositionInCmOrStitches).ToList();

            var streamGeometry = new StreamGeometry();

            using (var context = streamGeometry.Open())
            {
                context.BeginFigure(points.First(), true /* is filled */, false /* is closed */);
                // The point list still contains the start point, so the first segment has zero
                // length.
                context.PolyLineTo(points, true /* is stroked */, false /* is smooth join */);
            }

            streamGeometry.Freeze();
            return streamGeometry;
        }

        internal static StreamGeometry CreatePolyLineGeometryFromMainLine(
            MainShapeLineViewModel mainShapeLineViewModel)
        {
            var streamGeometry = new StreamGeometry();
            using (StreamGeometryContext context = streamGeometry.Open())
            {
                context.BeginFigure(mainShapeLineViewModel.RasterizedInfos.First().Position.InvertY(),
                    true /* is filled */,
                    false /* is closed */);
                context.PolyLineTo(
                    mainShapeLineViewModel.RasterizedInfos.Select(d => d.Position.InvertY()).ToList(),
                    true /* is stroked */,
                    false /* is smooth join */);
            }

            streamGeometry.Freeze();
            return streamGeometry;
        }

        /// <summary>
        /// Joins all given lines into one closed, filled figure: left-half lines are walked in
        /// stored order and right-half lines backwards, so the outline runs down one side and back
        /// up the other.
        /// </summary>
        internal static StreamGeometry CreatePolyLineGeometryOfMainLines(
            IEnumerable<MainShapeLineViewModel> mainLineViewModels)
        {
            var lines = mainLineViewModels.ToArray();
            var streamGeometry = new StreamGeometry();
            if (lines.Any())
            {
                using (StreamGeometryContext context = streamGeometry.Open())
                {
                    // The start point is the first line's first point when it lies in the left
                    // half, otherwise its last point, matching the direction that line is walked
                    // in below.
                    Point firstPoint = lines.First().IsLineLocationLeftHalf
                        ? lines.First().RasterizedInfos.First().Position.InvertY()
                        : lines.First().RasterizedInfos.Last().Position.InvertY();

                    context.BeginFigure(firstPoint,
                        true /* is filled */,
                        true /* is closed */);

                    var points = Enumerable.Empty<Point>();

                    foreach (var item in lines)
                    {
                        // Concat is deferred; the combined sequence is only built when ToList runs
                        // in the PolyLineTo call.
                        points = points.Concat(item.IsLineLocationRightHalf
                            ? item.RasterizedInfos.Select(d => d.Position.InvertY()).Reverse()
                            : item.RasterizedInfos.Select(d => d.Position.InvertY()));
                    }

                    context.PolyLineTo(
                        points.ToList(),
                        true /* is stroked */,
                        false /* is smooth join */);
                }
            }

            // With no lines the geometry stays empty but is still frozen and returned.
            streamGeometry.Freeze();
            return streamGeometry;
        }

        /// <summary>
        /// Builds a closed outline from the left-half lines walked forward, followed by the
        /// right-half lines with their points reversed; lines flagged as neither half are left out.
        /// </summary>
        internal static StreamGeometry CreateShapeElementStreamGeometry(
            IEnumerable<MainShapeLineViewModel> shapeLineViewModels)
        {
            List<MainShapeLineViewModel> lines = shapeLineViewModels.ToList();
            if (!lines.Any())
            {
                // No lines gives null, unlike the method above, which returns an empty geometry.
                return null;
            }

            List<Point> points = lines.Where(d => d.IsLineLocationLeftHalf)
                .SelectMany(item => item.RasterizedInfos
                    .Select(d => d.Position.InvertY())).ToList();

            // Reversing the lines, flattening, then reversing the whole list keeps the lines in
            // stored order but reverses each line's points: right lines R1(a, b) and R2(c, d) give
            // b, a, d, c.
            List<Point> backPoints = lines
                .Where(d => d.IsLineLocationRightHalf)
                .Reverse().SelectMany(item => item.RasterizedInfos
                    .Select(d => d.Position.InvertY()))
                .Reverse().ToList();

            points.AddRange(backPoints);
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext context = streamGeometry.Open())
            {
                // If no line lies in either half the list is empty, so the figure starts at the
                // default point (0, 0) and has no segments.
                context.BeginFigure(
                    points.FirstOrDefault() /* start point */,
                    true /* is filled */,
                    true /* is closed */);
                context.PolyLineTo(
                    points,
                    true /* is stroked */,
                    false /* is smooth join */);
            }

            // Nonzero fill counts any region the outline encircles as filled, even where the
            // outline crosses itself.
            streamGeometry.FillRule = FillRule.Nonzero;
            streamGeometry.Freeze();
            return streamGeometry;
        }
    }
}
