using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business
{
    /// <summary>
    /// Members of the grading single shape business that its callers use and no piece held, written
    /// from the callers.
    /// </summary>
    internal partial class SingleShapeBusinessForGrading
    {
        /// <summary>
        /// Adds a grading point on the middle axis (the X of the base element's origin) with a main
        /// line of the base element on the given half in every size, next to the main line of the
        /// connected point (after it, or before it when inserted towards the start), at the height
        /// of that line; returns the new grading point.
        /// </summary>
        internal ITableItemGradingPointViewModel CreateGradingPointForMiddleLine(ITableItemFabricPieceViewModel fabricPiece, ITableItemGradingPointViewModel connectedPoint, LineLocation lineLocation, bool insertToStart = false)
        {
            var gradingPoint = CreateGpInTable(fabricPiece);
            foreach (var singleShape in fabricPiece.GetSingleShapeViewModels())
            {
                var table = singleShape.TableShapeLineViewModel.DataTable;
                var connectedLine = table.FirstOrDefault(line => !line.IsSubItem && line.GradingPointKey.Key == connectedPoint.Key.Key);
                if (connectedLine == null)
                {
                    continue;
                }

                var key = singleShape.BaseShapeElementDataViewModel.ShapeElementData.InsertMainLineCom(table, connectedLine.Key, !insertToStart, lineLocation, false);
                if (key.Key == Key16.Empty.Key)
                {
                    continue;
                }

                var newLine = table[key];
                newLine.GradingPointKey = gradingPoint.Key;
                var x = singleShape.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X;
                var y = connectedLine.TargetPositionInCm.Y;
                newLine.SetAndMoveTargetX(x);
                newLine.SetAndMoveTargetY(y);
                newLine.AbsolutePositionInCm = new Position<double>(x, y);
            }

            return gradingPoint;
        }

        /// <summary>
        /// The main line a new main line for a point on the given line is inserted at, and whether
        /// after it: the given line's main line (its sub and bezier lines belong to it), before it,
        /// since the new point splits that line. The mirrored half gets its own line by the caller.
        /// </summary>
        internal Tuple<ITableItemShapeLineViewModel, bool> GetShapeLineAndPositon(ITableItemShapeLineViewModel shapeLine, bool insertMirrored, bool withBeziers)
        {
            return Tuple.Create(shapeLine.IsSubLine ? shapeLine.GetMainLine() : shapeLine, false);
        }

        /// <summary>
        /// The main line of the given shape line in the single shape and whether a new line goes
        /// after it (see GetShapeLineAndPositon); marks are no lines, so ignoring them changes nothing.
        /// </summary>
        internal Tuple<ITableItemShapeLineViewModel, bool> GetShapeLineVmAndPositon(ISingleShapeDataViewModel singleShape, ITableItemShapeLineViewModel shapeLine, bool withBeziers, bool ignoreMarks)
        {
            return GetShapeLineAndPositon(singleShape.GetShapeLineItemViewModel(shapeLine.DataItem), false, withBeziers);
        }

        /// <summary>
        /// The share of the line being split that a new point's offset takes, per axis (offsets in
        /// the current size, X in the knitting direction), by which the other sizes split their own
        /// line; an axis the line has no extent on gives 0. Null when the line has no extent at all.
        /// </summary>
        internal Tuple<double, double> GetOffsetFactorsForShapePoints(ITableItemShapeLineViewModel shapeLine, double offsetLinearX, double offsetLinearY)
        {
            if (shapeLine.LineSizeXInCm == 0d && shapeLine.LineSizeYInCm == 0d)
            {
                return null;
            }

            var offsetX = shapeLine.LineLocationForMainLine == LineLocation.LeftHalf ? -offsetLinearX : offsetLinearX;
            var factorX = shapeLine.LineSizeXInCm == 0d ? 0d : offsetX / shapeLine.LineSizeXInCm;
            var factorY = shapeLine.LineSizeYInCm == 0d ? 0d : offsetLinearY / shapeLine.LineSizeYInCm;
            return Tuple.Create(factorX, factorY);
        }

        /// <summary>
        /// The mirror axes (other than the origin) that both points are mirrored on, with their
        /// orientation: a new point between them is mirrored on the same axes. None without a
        /// preceding point.
        /// </summary>
        internal IEnumerable<Tuple<ITableItemGradingPointViewModel, GradingPointDependencyOrientation>> GetAllCommonMirroringAxises(ITableItemGradingPointViewModel precedingGradingPoint, ITableItemGradingPointViewModel gradingPoint)
        {
            if (precedingGradingPoint == null || gradingPoint == null)
            {
                yield break;
            }

            foreach (var dependency in gradingPoint.GradingPointDependenciesCollection.Where(dp => dp.Kind == GradingPointDependendyKind.Mirror && dp.KindMirrorGradingPointAxisViewModel != null).ToList())
            {
                if (precedingGradingPoint.GradingPointDependenciesCollection.Any(dp => dp.Kind == GradingPointDependendyKind.Mirror
                        && dp.Orientation == dependency.Orientation
                        && dp.KindMirrorGradingPointAxis?.Key == dependency.KindMirrorGradingPointAxis?.Key))
                {
                    yield return Tuple.Create(dependency.KindMirrorGradingPointAxisViewModel, dependency.Orientation);
                }
            }
        }

        /// <summary>
        /// Whether the main line after (or before) the given one in its element is mirrored over the
        /// origin; false at the end of the element.
        /// </summary>
        internal bool IsPreviousOrNextShapeLineMirroredOverOrigin(ITableItemShapeLineViewModel shapeLine, bool isNextShape)
        {
            var singleShape = shapeLine.SingleShapeDataViewModel;
            var table = singleShape.TableShapeLineViewModel.DataTable;
            var shapeElement = shapeLine.ShapeElementDataViewModel.ShapeElementData;
            var key = isNextShape
                ? BasicShapeLineFcts.GetNextLineCom(table, shapeElement, shapeLine.Key, true)
                : BasicShapeLineFcts.GetPreviousLineCom(table, shapeElement, shapeLine.Key, true);
            return key.Key != Key16.Empty.Key && IsShapeLineMirroredOverOrigin(singleShape.GetShapeLineItemViewModel(table[key]));
        }

        /// <summary>
        /// Copies the behaviour of one shape line to another, where the source has one defined.
        /// </summary>
        internal void CopyShapeLineBehaviourToOtherShapeLine(ITableItemShapeLineViewModel sourceShapeLine, ITableItemShapeLineViewModel targetShapeLine)
        {
            if (sourceShapeLine.DataItem.IsBehaviourDefined)
            {
                sourceShapeLine.DataItem.CopyBehaviourTo(targetShapeLine.DataItem);
            }
        }
    }
}
