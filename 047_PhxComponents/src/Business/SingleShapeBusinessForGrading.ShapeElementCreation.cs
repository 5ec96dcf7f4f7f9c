/*
 * Builds the shape elements of one shape for grading: the base element and additional elements,
 * either from grading points or from vectorized point lists with stepping heights. Each builder
 * sets the element's name, z-order, mirror settings and border behaviour, creates its shape lines,
 * and for additional elements attaches an origin through the element's view model. A private step
 * marks base-element lines lying below the highest start line as start geometry. A further method
 * derives the turning direction of an element's main lines from a polygon built from their target
 * positions. Additional elements are looked up by key in ShapeElementCollection right after
 * creation, so the view-model collection must already hold them by then.
 */
using Microsoft.Win32;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions.UI;
using Dalranix.Cps.Algorithms;
using Dalranix.Cps.Algorithms.GeometryConsulting;
using Dalranix.Cps.DataBasics;
using Dalranix.Cps.DataBasics.Utility.Logging;
using Dalranix.Cps.DataBasics.Utility.Logging.Base;
using Dalranix.Cps.DataBasics.Utility.Threading;
using Dalranix.Cps.Framework.Commands;
using Dalranix.Cps.Framework.Common;
using Dalranix.Cps.Framework.Commands.Returns;
using Dalranix.Cps.Framework.Common.Definitions;
using Dalranix.Cps.Framework.Common.Provider;
using Dalranix.Cps.Framework.Common.Provider.Caching;
using Dalranix.Cps.System.Customer.OrganizationProfile.Common.BusinessData;
using Dalranix.Cps.System.Customer.OrganizationProfile.Common.Enums;
using Dalranix.Cps.System.Customer.OrganizationProfile.OrganizationProfileDataSource.Model;
using Dalranix.Cps.System.VersionControl.VersionAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.Business
{
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        #region Properties
        #endregion

        #region Methods

        #region private
        /// <summary>
        /// Works on the class's SingleShapeDataViewModel rather than on a passed view model. When
        /// no start lines are given, or startDataOk is false, every existing IsStartGeometry flag
        /// stays as it is.
        /// </summary>
        private void ProcessIsStartGeometry(IList<ITableItemShapeLineViewModel> shapeLinesStart, bool startDataOk)
        {
            // Both operands of & are evaluated, and both must be true before any flag is cleared.
            if (shapeLinesStart.Count > 0 & startDataOk)
            {
                // The flagged items are copied into an array first, so the set of lines to clear
                // is fixed before any flag changes.
                ITableItemShapeLineViewModel[] array = [.. SingleShapeDataViewModel.TableShapeLineViewModel.Items.Where(x => x.IsStartGeometry)];
                foreach (var item in array)
                {
                    item.IsStartGeometry = false;
                }

                // The start height is that of the highest start line. Concat([0]) keeps Max at 0
                // or above, and a start height of 0 or less flags nothing.
                var startHeight = shapeLinesStart.Select(x => x.AbsolutePositionYInStitches).Concat([0]).Max();
                // Lines whose Y equals the start height are not flagged, because the comparison is
                // strict. For example, start lines at Y 40 and 25 give a start height of 40, so
                // base lines at 10 and 39 are flagged and a line at 40 is not.
                if (startHeight > 0)
                {
                    // Only lines of the base element are flagged, while the clearing above ran
                    // over the whole shape-line table.
                    foreach (var item in SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(x => x.AbsolutePositionYInStitches < startHeight).ToList())
                    {
                        item.IsStartGeometry = true;
                    }
                }
            }
        }
        #endregion

        #region internal
        /// <summary>
        /// For a Base element the method reuses the shape's existing base element, and
        /// elementPosition, symmetric and newZIndex are not used. Any other type gets a new
        /// additional element, which receives lines, an anchor position, an origin and border
        /// settings.
        /// </summary>
        internal void CreateShapeElement(ISingleShapeDataViewModel singleShapeDataViewModel, Phx.Components.Data.PatternData.Shape.ShapeElementType shapeElementType, bool withStart, int newZIndex, List<ITableItemRefGradingPoint> gradingPoints = null, Phx.Components.Data.Position<double> elementPosition = new Data.Position<double>(), bool symmetric = false)
        {
            Phx.Components.Data.PatternData.Shape.IShapeElementData shapeElement = shapeElementType == Phx.Components.Data.PatternData.Shape.ShapeElementType.Base ? singleShapeDataViewModel.SingleShape.BaseShapeElement : singleShapeDataViewModel.SingleShape.CreateAdditionalShapeElement(shapeElementType);
            // Returns before anything is named when the base element is missing or no additional
            // element could be created.
            if (shapeElement == null) return;

            shapeElement.Name = GetShapeElementName(singleShapeDataViewModel.SingleShape, shapeElementType);
            shapeElement.ShapeElementType = shapeElementType;

            // The base path keeps the element's current ZIndex, derives only the fade-out z-index
            // and hands line creation to CreateShapeLine, which also honours withStart.
            if (shapeElementType == Phx.Components.Data.PatternData.Shape.ShapeElementType.Base)
            {
                shapeElement.ZIndexFadeOut = Shaping.RearrangeBusinessInternal.GetZIndexForShapeElementFadeOut(shapeElement);
                CreateShapeLine(singleShapeDataViewModel, withStart, gradingPoints);
                return;
            }

            // ZIndex is assigned before the fade-out z-index is derived from the element, so that
            // derivation already sees newZIndex.
            shapeElement.ZIndex = newZIndex;
            shapeElement.ZIndexFadeOut = Shaping.RearrangeBusinessInternal.GetZIndexForShapeElementFadeOut(shapeElement);
            // Lines are created before the anchor position is set, and symmetric and
            // elementPosition are handed on to the line builder.
            CreateShapeLinesForAdditionalShapeElement(singleShapeDataViewModel, gradingPoints, shapeElement, symmetric, elementPosition);
            shapeElement.ElementAnchorRef.PositionElement = elementPosition;
            shapeElement.GeometryMirrorType = MirrorKind.None;
            if (true /* shapeElement.ShapeElementType != Phx.Components.Data.PatternData.Shape.ShapeElementType.FadeOut (other version) */)
            {
                shapeElement.FillOptionsRef.BorderBehaviour = Phx.Components.Data.PatternData.Shape.BorderBehaviour.BorderOutside;
            }

            if (false /* shapeElementType == Phx.Components.Data.PatternData.Shape.ShapeElementType.Punch (other version) */)
            {
                // Punch lines for GNL are different - width 0 in main lines and width 1 in all other lines
                foreach (ITableItemRefShapeLine shapeLine in shapeElement.ShapeLinesRef)
                {
                    shapeLine.FadeOut.Width = 0;
                    shapeLine.Narrowing.Width = 1;
                    // shapeLine.Widening.FillingUnionKeyOrId = new UnionKeKeyOrId(new Guid("03164d71-d96d-4fde-91c4-7497713a542f"), KnittingTechnology.Knit, MirrorKind.None);  //"Fehlkarten aus EASC-Engine 'new' Fehlkarten" (other version: KnittingTechnology holds no Knit; the punch branch never runs here)
                }
            }

            // The origin key starts as Key16.Empty and is passed by reference to the origin
            // creation below, which may replace it.
            Key16 originGpKeyOfShapeElement = Key16.Empty;
            if (gradingPoints != null)
            {
                originGpKeyOfShapeElement = gradingPoints.First(gp => false /* gp.OriginKind == OriginKind.GradingPoint (other version) */).Key;
            }
            // Throws if the shape's view-model collection holds no element with the new element's
            // key.
            IShapeElementDataViewModel targetShapeElement = singleShapeDataViewModel.ShapeElementCollection.First(se => se.Key.Key == shapeElement.Key.Key);
            CreateOriginForAdditionalShapeElement(targetShapeElement, ref originGpKeyOfShapeElement);


            if (false /* shapeElement.ShapeElementType == Phx.Components.Data.PatternData.Shape.ShapeElementType.ForegroundLayer (other version) */ && symmetric)
            {
                ITableItemShapeMarkViewModel vStartModule = singleShapeDataViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(a => a.Key.Key == targetShapeElement.OriginShapeMarkPointViewModel.Key.Key);
                if (vStartModule != null)
                {
                    Shaping.FabricPieceBusinessBaseInternal.GetVStartModule(singleShapeDataViewModel, vStartModule, SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth);
                }
            }
        }

        /// <summary>
        /// Fills the existing base element from two point lists: left points become LeftHalf lines
        /// and right points become RightHalf lines. Unlike CreateShapeElement, it sets no name and
        /// creates no origin.
        /// </summary>
        internal void CreateVectorizedBaseShapeElement(ISingleShapeDataViewModel singleShape, int newZIndex, List<Tuple<ITableItemRefGradingPoint, Phx.Components.Data.Position<double>, Phx.Components.Data.PatternData.Shape.SteppingHeight>> leftGradingPoints, List<Tuple<ITableItemRefGradingPoint, Phx.Components.Data.Position<double>, Phx.Components.Data.PatternData.Shape.SteppingHeight>> rightGradingPoints)
        {
            Phx.Components.Data.PatternData.Shape.IShapeElementData shapeElement = singleShape.SingleShape.BaseShapeElement;
            if (shapeElement == null) return;

            // Both the z-index and the fade-out z-index take newZIndex directly, instead of the
            // derived fade-out value used in CreateShapeElement.
            shapeElement.ZIndex = newZIndex;
            shapeElement.ZIndexFadeOut = newZIndex;
            CreateShapeLinesForVectorizedShapeElement(singleShape, leftGradingPoints, shapeElement, Phx.Components.Data.PatternData.Shape.LineLocation.LeftHalf);
            CreateShapeLinesForVectorizedShapeElement(singleShape, rightGradingPoints, shapeElement, Phx.Components.Data.PatternData.Shape.LineLocation.RightHalf);
            shapeElement.GeometryMirrorType = MirrorKind.None;
            shapeElement.AttributesMirrorType = MirrorKind.None;
            // The base element keeps its border inside, whereas additional elements built in this
            // file get BorderOutside.
            shapeElement.FillOptionsRef.BorderBehaviour = Phx.Components.Data.PatternData.Shape.BorderBehaviour.BorderInside;
        }

        /// <summary>
        /// Creates an additional element whose lines are all tagged LeftHalf. The origin key is
        /// passed by reference, so a key set here reaches the caller.
        /// </summary>
        internal void CreateVectorizedShapeElement(ISingleShapeDataViewModel singleShape, Phx.Components.Data.PatternData.Shape.ShapeElementType shapeElementType, int newZIndex, List<Tuple<ITableItemRefGradingPoint, Phx.Components.Data.Position<double>, Phx.Components.Data.PatternData.Shape.SteppingHeight>> gradingPoints, Phx.Components.Data.Position<double> elementPosition, Key16 fillColorKey, ref Key16 originGpKeyOfShapeElement)
        {
            // Unlike CreateShapeElement, there is no null check here, so a failed creation throws
            // on the next line.
            Phx.Components.Data.PatternData.Shape.IShapeElementData shapeElement = singleShape.SingleShape.CreateAdditionalShapeElement(shapeElementType);
            shapeElement.Name = GetShapeElementName(singleShape.SingleShape, shapeElementType);
            shapeElement.ZIndex = newZIndex;
            shapeElement.ZIndexFadeOut = newZIndex;
            CreateShapeLinesForVectorizedShapeElement(singleShape, gradingPoints, shapeElement, Phx.Components.Data.PatternData.Shape.LineLocation.LeftHalf);
            shapeElement.ElementAnchorRef.PositionElement = elementPosition;
            shapeElement.GeometryMirrorType = MirrorKind.None;
            shapeElement.AttributesMirrorType = MirrorKind.None;
            // Sets the start row height factor to 1, which CreateShapeElement leaves unchanged.
            shapeElement.StartRowHeightFactor = 1;
            // shapeElement.StartHeightSteppingCalculation = Phx.Components.Data.PatternData.Shape.ShapeElementReferencePosition.Top; (other version: ShapeElementReferencePosition holds no Top)

            IShapeElementDataViewModel targetShapeElement = singleShape.ShapeElementCollection.First(se => se.Key.Key == shapeElement.Key.Key);
            // Requires the new element to be present in ShapeElementCollection, since First throws
            // otherwise.
            CreateOriginForAdditionalShapeElement(targetShapeElement, ref originGpKeyOfShapeElement);

            if (true /* shapeElement.ShapeElementType != Phx.Components.Data.PatternData.Shape.ShapeElementType.FadeOut (other version) */)
            {
                shapeElement.FillOptionsRef.BorderBehaviour = Phx.Components.Data.PatternData.Shape.BorderBehaviour.BorderOutside;
            }
            // The fill colour is only overwritten when a key other than Key16.Empty is given, so
            // an empty key keeps the element's current fill colour.
            if (fillColorKey.Key != Key16.Empty.Key)
            {
                shapeElement.FillOptionsRef.FillColorKey = fillColorKey;
            }

            if (false /* shapeElementType == Phx.Components.Data.PatternData.Shape.ShapeElementType.Punch (other version) */)
            {
                // Punch lines for GNL are different - width 0 in main lines and width 1 in all other lines
                foreach (ITableItemRefShapeLine shapeLine in shapeElement.ShapeLinesRef)
                {
                    shapeLine.FadeOut.Width = 0;
                    shapeLine.Narrowing.Width = 1;
                    // shapeLine.Widening.FillingUnionKeyOrId = new UnionKeKeyOrId(new Guid("03164d71-d96d-4fde-91c4-7497713a542f"), KnittingTechnology.Knit, MirrorKind.None);  //"Fehlkarten aus EASC-Engine 'new' Fehlkarten" (other version: KnittingTechnology holds no Knit; the punch branch never runs here)
                }
            }
        }

        /// <summary>
        /// Despite the Get prefix, writes the clockwise flags into the element's data. Only main
        /// lines are used, split by their LineLocationForMainLine and ordered by SortIndex.
        /// </summary>
        internal void GetClockwiseTurningDirectionOfShapeElementForGrading(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            List<Phx.Components.Data.Position<double>> shapePointList = new List<Phx.Components.Data.Position<double>>();
            List<ITableItemShapeLineViewModel> leftShapeLines = [.. shapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == Phx.Components.Data.PatternData.Shape.LineLocation.LeftHalf).OrderBy(itm => itm.SortIndex)];
            List<ITableItemShapeLineViewModel> rightShapeLines = [.. shapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == Phx.Components.Data.PatternData.Shape.LineLocation.RightHalf).OrderBy(itm => itm.SortIndex)];

            // With both halves present, one closed polygon is built: origin, left lines in order,
            // then right lines in reverse order. For origin O, left L1, L2 and right R1, R2, the
            // points are O, L1, L2, R2, R1.
            if (leftShapeLines.Any() && rightShapeLines.Any())
            {
                // Without an origin mark point the polygon starts at a default-constructed
                // position.
                Phx.Components.Data.Position<double> originPosition = new();
                if (shapeElementDataViewModel.OriginShapeMarkPointViewModel != null)
                {
                    originPosition = shapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.ToPosition();
                }

                shapePointList.Add(originPosition);
                for (int i = 0; i < leftShapeLines.Count; i++)
                {
                    shapePointList.Add(leftShapeLines[i].DataItem.TargetPositionInCm); // add line with x down and constant
                }

                for (int i = rightShapeLines.Count - 1; i >= 0; i--) // invers order -> clockwise turning
                {
                    shapePointList.Add(rightShapeLines[i].DataItem.TargetPositionInCm); // add line with x down and constant
                }

                if (leftShapeLines.Any())
                {
                    shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForLeftLines = HelpingMethods.IsClockwisePolygon(shapePointList);
                }

                // The right half is always given the opposite turning of the left half, since the
                // two halves run in opposite directions around the shared polygon.
                shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForRightLines = !shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForLeftLines;
            }
            else if (leftShapeLines.Any())
            {
                // With only left lines, the last left point is added first, so the point list
                // starts and ends at that point and closes the polygon.
                shapePointList.Add(leftShapeLines.Last().DataItem.TargetPositionInCm);
                for (int i = 0; i < leftShapeLines.Count; i++)
                {
                    shapePointList.Add(leftShapeLines[i].DataItem.TargetPositionInCm); // add line with x down and constant
                }

                // In this case only the left flag is written, and the right flag keeps its earlier
                // value.
                shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForLeftLines = HelpingMethods.IsClockwisePolygon(shapePointList);
            }
            else if (rightShapeLines.Any())
            {
                // With only right lines, the same closing is done with the last right point. When
                // neither half has main lines, neither flag is touched.
                shapePointList.Add(rightShapeLines.Last().DataItem.TargetPositionInCm);
                for (int i = 0; i < rightShapeLines.Count; i++)
                {
                    shapePointList.Add(rightShapeLines[i].DataItem.TargetPositionInCm); // add line with x down and constant
                }

                // In this case only the right flag is written, and the left flag keeps its earlier
                // value.
                shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForRightLines = HelpingMethods.IsClockwisePolygon(shapePointList);
            }
        }
        #endregion

        #endregion
    }
}
