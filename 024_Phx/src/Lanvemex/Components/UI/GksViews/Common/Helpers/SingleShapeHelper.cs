/*
 * Builds the view models drawn for one single shape (additional shape elements, anchors, control
 * and grading dimensions, knitting range placements, stitch density transitions, the origin
 * symmetry axis and the vertical reference point) and computes the shape's drawing bounds. Each
 * factory reads collections already held by the GksSingleShapeViewModel, so those collections must
 * be filled before a factory runs; several factories resolve grading points through
 * AllGksGradingPoints or GetGradingPointViewModelOfGradingPointKey, whose search order decides
 * which view model wins on a shared key. The bounds methods gather one candidate corner per part
 * and reduce them to a left-top and a right-low point, from which CalculateSizeOfSingleShape
 * derives width and height. The selection getters join the selected-item collections lazily, so
 * their result reflects the collections at the time it is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Extensions;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Extensions;
using Phx.Extensions.Core;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    /// <summary>
    /// Stateless helpers; the only shared value is the margin below, which the bounds methods apply
    /// to both corners.
    /// </summary>
    internal static class SingleShapeHelper
    {
        /// <summary>
        /// Subtracted from the left-top corner and added to the right-low corner, so it widens the
        /// bounds by the same amount on both sides.
        /// </summary>
        internal static readonly Point SingleShapeMargin = new Point(0,0);

        /// <summary>
        /// Reduces the per-part left-top candidates with MinXMaxY, moves the result left for the
        /// knitting range control bars when they are shown, and finally applies the margin. Parts
        /// with no items contribute (0,0), so the origin always takes part in the reduction.
        /// </summary>
        internal static Point CalculateLeftTopmostPointOfSingleShapeParts(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            // ToList is needed because MinXMaxY works on a list; it also forces the lazy candidate
            // sequence to run once.
            var resultPoint = GetAllLeftTopmostPositionsOfSingleShapeParts(gksSingleShapeViewModel).ToList().MinXMaxY();

            // In Hide mode the knitting range bars are not drawn, so they must not claim space on
            // the left.
            if (!gksSingleShapeViewModel.GksViewViewModelBase.ShapeViewOptionViewModel.KnittingRangeShowMode.Equals(ViewModelFactory.Option.ViewOption.Shape.KnittingRangeShowMode.Hide))
            {
                // The offset has only an X part: with 3 placements and a bar width w, X moves by
                // -3w and Y is unchanged.
                resultPoint = resultPoint.Addition(CalculateRangesPointOfKnittingRanges(gksSingleShapeViewModel.KnittingRangePlacementViewModels));
            }
            resultPoint = resultPoint.Subtract(SingleShapeMargin);
            return resultPoint;
        }

        /// <summary>
        /// Converts a UI position of the host into a position relative to the shape's origin point.
        /// </summary>
        internal static Point CalculatePositionRelatedToOriginPoint(SingleShapeVisualHostBase singleShapeVisualHostBase, Point uiPoint)
        {
            // Returns null when the host is null or its DataContext is not a
            // GksSingleShapeViewModel.
            var gksSingleShapeViewModel = GetGksSingleShapeViewModel(singleShapeVisualHostBase);
            if (gksSingleShapeViewModel.IsNull())
            {
                // Without a view model there is no offset to apply, so the origin is returned.
                return new Point();

            }
            // First removes the offset at which the drawing visuals are placed, then flips Y,
            // because WPF UI Y grows downward.
            return uiPoint.Subtract(gksSingleShapeViewModel.VisualOffsetOfDrawingVisuals).InvertY();
        }

        /// <summary>
        /// Mirrors the left-top calculation with MaxXMinY; no knitting range offset applies on this
        /// side.
        /// </summary>
        internal static Point CalculateRightLowestPointOfSingleShapeParts(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            return GetAllRightLowestPositionsOfSingleShapeParts(gksSingleShapeViewModel).ToList().MaxXMinY().Addition(SingleShapeMargin);
        }


        /// <summary>
        /// Both corners are returned through the out parameters so callers can place the drawing as
        /// well as size it.
        /// </summary>
        internal static Size CalculateSizeOfSingleShape(GksSingleShapeViewModel gksSingleShapeViewModel, out Point minPointComplete, out Point maxPointComplete)
        {
            minPointComplete = CalculateLeftTopmostPointOfSingleShapeParts(gksSingleShapeViewModel);
            maxPointComplete = CalculateRightLowestPointOfSingleShapeParts(gksSingleShapeViewModel);
            // Absolute differences keep the size non-negative whatever the corner order: min (-5,
            // 20) and max (15, 0) give a size of 20 by 20.
            return new Size(Math.Abs(maxPointComplete.X - minPointComplete.X), Math.Abs(maxPointComplete.Y - minPointComplete.Y));
        }

        /// <summary>
        /// Produces one view model per non-base shape element that has at least one main line
        /// point; elements without points are skipped. Being an iterator, nothing, including the
        /// ZIndex changes, happens until the result is enumerated.
        /// </summary>
        internal static IEnumerable<AdditionalShapeElementViewModel> CreateAdditionalShapeElementViewModels(
            GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            // For all sub shape elements
            foreach (var shapeElementViewModel in gksSingleShapeViewModel.SingleShapeDataViewModel.ShapeElementCollection.Where(d=>!d.ShapeElementType.Equals(ShapeElementType.Base)))
            {
                // Select all main line points of the current shape element
                var mainShapeLinePointViewModels = gksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Where(item => item.ShapeElementDataViewModel.Equals(shapeElementViewModel)).ToList();

                // An element whose points are all absent would have no outline to draw, so no view
                // model is made for it.
                if (!mainShapeLinePointViewModels.Any())
                {
                    continue;
                }

                // Create a view model for the current shape element
                var additionalShapeElementViewModel = new AdditionalShapeElementViewModel(gksSingleShapeViewModel, mainShapeLinePointViewModels, shapeElementViewModel);

                // Raising the points and their lines one step above the element's own ZIndex draws
                // them over the element.
                additionalShapeElementViewModel.MainShapeLinePointViewModels.ForEach(d => d.ZIndex = d.ShapeElementDataViewModel.ZIndex + 1);
                additionalShapeElementViewModel.MainShapeLinePointViewModels.ForEach(d => d.MainShapeLineViewModel.ZIndex = d.ShapeElementDataViewModel.ZIndex + 1);

                yield return additionalShapeElementViewModel;
            }
        }

        /// <summary>
        /// This method tests first, if the sub shape parts, which have an own anchor, are aligned to each other.
        /// If they are, a combined anchor type will be return.
        /// If they aren't, two viewmodels for two separate anchor will be returned.
        /// </summary>
        internal static IEnumerable<AnchorViewModelBase> CreateAnchorViewModelsOfAdditionalShapeElement(GksSingleShapeViewModel gksSingleShapeViewModel, AdditionalShapeElementViewModel additionalShapeElementViewModel, bool doCombineAutomatic = true)
        {
            // The anchor of the element decides whether one combined anchor or a horizontal and a
            // vertical anchor is produced.
            var anchorViewModel = additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel;

            // Without a horizontal grading point the element has no anchor to show and the
            // sequence is empty.
            if(anchorViewModel.HorizontalGradingPointViewModel.IsNull())
            {
                yield break;
            }

            // anchor points are equal too, because the design size has no own horizontal and vertical anchor setting, or, it is equal to the base element anchor points
            if (anchorViewModel.HorizontalGradingPointViewModel.Equals(anchorViewModel.VerticalGradingPointViewModel) && 
                anchorViewModel.HorizontalGradingPointViewModelOfBaseElement.Equals(anchorViewModel.VerticalGradingPointViewModelOfBaseElement) && 
                doCombineAutomatic)
            {
                // The combined case yields exactly one anchor; the horizontal grading points are
                // enough because they equal the vertical ones here.
                yield return CreateCombinedAnchorViewModelOfAdditionalShapeElement(gksSingleShapeViewModel, additionalShapeElementViewModel);
            }
            else
            {
                // Otherwise exactly two anchors are yielded, horizontal first, then vertical; this
                // also happens whenever doCombineAutomatic is false.
                yield return CreateHorizontalAnchorViewModelOfAdditionalShapeElement(gksSingleShapeViewModel, additionalShapeElementViewModel);
                yield return CreateVerticalAnchorViewModelOfAdditionalShapeElement(gksSingleShapeViewModel, additionalShapeElementViewModel);
            }
        }

        /// <summary>
        /// Flattens the anchors of every given element into one lazy sequence, keeping element
        /// order.
        /// </summary>
        internal static IEnumerable<AnchorViewModelBase> CreateAnchorViewModelsOfAdditionalShapeElements(GksSingleShapeViewModel gksSingleShapeViewModel, IEnumerable<AdditionalShapeElementViewModel> additionalShapeElementViewModels, bool doCombineAutomatic)
        {
            return additionalShapeElementViewModels.SelectMany(additionalShapeElementViewModel => CreateAnchorViewModelsOfAdditionalShapeElement(gksSingleShapeViewModel, additionalShapeElementViewModel, doCombineAutomatic));
        }

        /// <summary>
        /// Uses the horizontal grading points of the element and of its base element;
        /// FirstOrDefault leaves either as null when no grading point view model matches, and that
        /// null is passed on.
        /// </summary>
        internal static AnchorViewModelBase CreateCombinedAnchorViewModelOfAdditionalShapeElement(
            GksSingleShapeViewModel gksSingleShapeViewModel, AdditionalShapeElementViewModel additionalShapeElementViewModel)
        {
            // Search order is main line points, then origin marks, then free marks, so a grading
            // point found in more than one list resolves to the earlier one.
            var allGksGradingPoints = AllGksGradingPoints(gksSingleShapeViewModel);

            var additionalShapeElementAnchorViewModel = additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel;

            var gksGradingPointBaseViewModel = allGksGradingPoints.FirstOrDefault(d => d.TableItemGradingPointViewModel.Equals(additionalShapeElementAnchorViewModel.HorizontalGradingPointViewModelOfBaseElement));

            var gksGradingPointViewModel = allGksGradingPoints.FirstOrDefault(d => d.TableItemGradingPointViewModel.Equals(additionalShapeElementAnchorViewModel.HorizontalGradingPointViewModel));

            return new AnchorViewModelCombined(gksSingleShapeViewModel, additionalShapeElementViewModel, gksGradingPointBaseViewModel, gksGradingPointViewModel);
        }

        /// <summary>
        /// Yields one control dimension per table item whose start and end keys both resolve to a
        /// grading point of this shape; each carries an extra offset in stitches taken from stitch
        /// density transitions that begin right after its endpoints.
        /// </summary>
        internal static IEnumerable<ControlDimensionViewModel> CreateControlDimensionViewModels(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            var tableItemControlDimensioningViewModels = gksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items;

            // With no control dimensioning items there is nothing to compute, so the transition
            // lookups below are skipped.
            if (!tableItemControlDimensioningViewModels.Any())
            {
                yield break;
            }

            // Only main lines that own at least one stitch density transition are considered.
            var mainLines = gksSingleShapeViewModel.StitchDensityTransitionViewModels.Select(d => d.MainShapeLineViewModel).ToList();

            // Keeps the lines whose first sub line by SortIndex is a transition; First throws if
            // such a line has no sub lines.
            var mainLinesWithStitchDensityOffsetsInFirstSubLine = mainLines.Where(mainLinesWithStitchDensityOffset => mainLinesWithStitchDensityOffset.TableItemShapeLineViewModel.SubTableItemShapeLineCollection.OrderBy(d=>d.SortIndex).First().IsStitchDensityTransitionForSubLine).ToList();

            // Starts empty so the offset search below finds nothing when no line qualifies.
            IEnumerable<MainShapeLinePointViewModel> shapeLinePointViewModelsWithNexMainLineHasStitchDensityTransition = Enumerable.Empty<MainShapeLinePointViewModel>();

            if (mainLinesWithStitchDensityOffsetsInFirstSubLine.Any())
            {
                // Points whose next main line starts with a transition; ToList fixes the set
                // before the loop runs.
                shapeLinePointViewModelsWithNexMainLineHasStitchDensityTransition = gksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Where(d => mainLinesWithStitchDensityOffsetsInFirstSubLine.Contains(d.NextMainShapeLineViewModel)).ToList();
            }

            foreach (var tableItemControlDimensioningViewModel in tableItemControlDimensioningViewModels)
            {
                // Reset for every dimension so offsets never carry over between items.
                var totalOffsetInStitches = 0;

                // Keys are resolved through origin marks, main line points and free marks in that
                // order.
                var startGradingPoint = GetGradingPointViewModelOfGradingPointKey(gksSingleShapeViewModel, tableItemControlDimensioningViewModel.StartGradingPointKey);

                var endGradingPoint = GetGradingPointViewModelOfGradingPointKey(gksSingleShapeViewModel, tableItemControlDimensioningViewModel.EndGradingPointKey);

                // A dimension whose start or end key does not resolve is silently left out.
                if (startGradingPoint.IsNotNull() && endGradingPoint.IsNotNull())
                {
                    // Calculate stitch density transition startOffset and endOffset

                    // stitch density transition startOffset

                    if (shapeLinePointViewModelsWithNexMainLineHasStitchDensityTransition.Any())
                    {
                        // The equality compares the line point with the resolved grading point, so
                        // only a start that is itself such a point adds an offset.
                        var shapeLinePointViewModel = shapeLinePointViewModelsWithNexMainLineHasStitchDensityTransition.FirstOrDefault(d => d.Equals(startGradingPoint));

                        if (shapeLinePointViewModel.IsNotNull() && shapeLinePointViewModel.NextMainShapeLineViewModel.IsNotNull())
                        {
                            
                                // The start offset is the width in stitches of the first sub line
                                // of the following main line.
                                totalOffsetInStitches = shapeLinePointViewModel.NextMainShapeLineViewModel.TableItemShapeLineViewModel.SubTableItemShapeLineCollection.OrderBy(d => d.SortIndex).First().LineSizeXInStitches;
                            
                        }

                        // stitch density transition endOffset

                        shapeLinePointViewModel = shapeLinePointViewModelsWithNexMainLineHasStitchDensityTransition.FirstOrDefault(d => d.Equals(endGradingPoint));

                        // The end offset is added to the start offset: a start width of 4 and an
                        // end width of 3 give 7; an end match alone gives 3.
                        if (shapeLinePointViewModel.IsNotNull() && shapeLinePointViewModel.NextMainShapeLineViewModel.IsNotNull())
                        {
                            totalOffsetInStitches +=
                                shapeLinePointViewModel.NextMainShapeLineViewModel.TableItemShapeLineViewModel.SubTableItemShapeLineCollection.OrderBy(d => d.SortIndex).First().LineSizeXInStitches;
                        }

                    }

                    // Matched by this single shape's own size id; the result is null when the size
                    // has no specific entry.
                    var sizeSpecificControlDimensioningViewModel = tableItemControlDimensioningViewModel.SizeSpecificControlDimensioningCollection.FirstOrDefault(d => gksSingleShapeViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel.Id.Equals(d.ShapeSizeId));

                    yield return new ControlDimensionViewModel(gksSingleShapeViewModel, tableItemControlDimensioningViewModel, sizeSpecificControlDimensioningViewModel, startGradingPoint, endGradingPoint, totalOffsetInStitches);
                }
            }
        }

        /// <summary>
        /// Yields one grading dimension per concrete dimensioning whose start and end keys both
        /// resolve to grading points of this shape.
        /// </summary>
        internal static IEnumerable<GradingDimensionViewModel> CreateGradingDimensionViewModels(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            var tableItemDimensioningViewModels = gksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items;

            foreach (var dimensioningViewModel in tableItemDimensioningViewModels)
            {
                foreach (var concreteDimensioningViewModel in dimensioningViewModel.ConcreteDimensioningCollection)
                {
                    var startGradingPoint = GetGradingPointViewModelOfGradingPointKey(gksSingleShapeViewModel, concreteDimensioningViewModel.StartGradingPointKey);

                    var endGradingPoint = GetGradingPointViewModelOfGradingPointKey(gksSingleShapeViewModel, concreteDimensioningViewModel.EndGradingPointKey);

                    // Concrete dimensionings with an unresolved key are skipped, not reported.
                    if (startGradingPoint.IsNotNull() && endGradingPoint.IsNotNull())
                    {
                        // Unlike control dimensions, the size-specific entry is matched to the
                        // size currently selected in the view, not to this shape's own size; null
                        // when no entry exists.
                        var sizeSpecificDimensioningViewModel = dimensioningViewModel.SizeSpecificDimensioningCollection.FirstOrDefault(d => gksSingleShapeViewModel.GksViewViewModelBase.CurrentSelectedShapeSizeDataViewModel.Id.Equals(d.ShapeSizeId));

                        yield return new GradingDimensionViewModel(gksSingleShapeViewModel, concreteDimensioningViewModel, sizeSpecificDimensioningViewModel, startGradingPoint, endGradingPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as the combined anchor, using the horizontal grading points of the element
        /// and its base element.
        /// </summary>
        internal static AnchorViewModelBase CreateHorizontalAnchorViewModelOfAdditionalShapeElement(
            GksSingleShapeViewModel gksSingleShapeViewModel, AdditionalShapeElementViewModel additionalShapeElementViewModel)
        {
            var allGksGradingPoints = AllGksGradingPoints(gksSingleShapeViewModel);

            var additionalShapeElementAnchorViewModel = additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel;

            var gksGradingPointBaseViewModel = allGksGradingPoints.FirstOrDefault(d => d.TableItemGradingPointViewModel.Equals(additionalShapeElementAnchorViewModel.HorizontalGradingPointViewModelOfBaseElement));

            var gksGradingPointViewModel = allGksGradingPoints.FirstOrDefault(d => d.TableItemGradingPointViewModel.Equals(additionalShapeElementAnchorViewModel.HorizontalGradingPointViewModel));

            return new AnchorViewModelHorizontal(gksSingleShapeViewModel, additionalShapeElementViewModel, gksGradingPointBaseViewModel, gksGradingPointViewModel);

        }

        /// <summary>
        /// Yields one placement view model per knitting range placement attached to any grading
        /// point of the shape, pairing each placement with the point it belongs to.
        /// </summary>
        internal static IEnumerable<KnittingRangePlacementViewModel> CreateKnittingRangePlacementViewModels(
            GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            // Order here is main line points, free marks, then origin marks; placements are
            // yielded in that order.
            var allGradingPoints = gksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Cast<IGksGradingPoint>().ToList();

            allGradingPoints.AddRange(gksSingleShapeViewModel.FreeShapeMarkViewModels);
            allGradingPoints.AddRange(gksSingleShapeViewModel.OriginShapeMarkViewModels);

            // No grading points means no placements can exist.
            if (!allGradingPoints.Any())
            {
                yield break;
            }

            foreach (var allGradingPoint in allGradingPoints)
            {
                // Get the knitting range placements of the current grading point or shapepoint
                System.Collections.ObjectModel.ReadOnlyObservableCollection<IKnittingRangePlacementDataViewModel> knittingRangePlacementCollection = null;

                // Main line points take their placements from their table shape line.
                var mainShapeLinePointViewModel = allGradingPoint as MainShapeLinePointViewModel;

                if(mainShapeLinePointViewModel.IsNotNull())
                {
                    knittingRangePlacementCollection = mainShapeLinePointViewModel.TableItemShapeLineViewModel.KnittingRangePlacementCollection;
                }

                // Shape marks take their placements from their table shape mark; if an item were
                // both kinds, this later assignment would win.
                var shapeMarkViewModelBase = allGradingPoint as ShapeMarkViewModelBase;

                if(shapeMarkViewModelBase.IsNotNull())
                {
                    knittingRangePlacementCollection = shapeMarkViewModelBase.TableItemShapeMarkViewModel.KnittingRangePlacementCollection;
                }

                // Only if one or more knittingrange placements available, return new view model for knitting range placements
                if (knittingRangePlacementCollection.IsNotNull() && knittingRangePlacementCollection.Any())
                {
                    foreach (var knittingRangePlacementViewModel in knittingRangePlacementCollection)
                    {
                        yield return new KnittingRangePlacementViewModel(gksSingleShapeViewModel, knittingRangePlacementViewModel, allGradingPoint);
                    } 
                }
            }
        }

        /// <summary>
        /// Builds a vertical axis at X = 0 from the origin up to the highest rotated main line
        /// point; returns null for a null view model.
        /// </summary>
        internal static OriginPointSymmetryAxisViewModel CreateOriginSymmetryAxisViewModel(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            if(gksSingleShapeViewModel.IsNull())
            {
                return null;
            }

            // Point is a value type, so maxPoint below is an independent copy and setting its Y
            // leaves minPoint at (0,0).
            Point minPoint = new Point(0, 0);

            Point maxPoint = minPoint;

            var uiRotatationAngle = gksSingleShapeViewModel.RotationAngle;

            // Points are rotated by the shape's rotation angle first, so the axis height follows
            // the rotated outline.
            var list = gksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Select(d => d.AbsolutePositionInCmOrStitches.Rotate(uiRotatationAngle)).ToList();

            // With no main line points both ends stay at (0,0).
            if (list.Any())
            {
                maxPoint.Y = list.Max(d => d.Y);
            }

            return new OriginPointSymmetryAxisViewModel(gksSingleShapeViewModel, minPoint, maxPoint);
        }

        /// <summary>
        /// Yields one transition view model per sub line flagged as a stitch density transition,
        /// for every main line of every shape element.
        /// </summary>
        internal static IEnumerable<StitchDensityTransitionViewModel> CreateStitchDensityTransitionViewModels(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            foreach (var mainLineViewModel in gksSingleShapeViewModel.MainShapeLineViewModelsOfAllShapeElements)
            {
                foreach (var subTableItemShapeLineViewModel in mainLineViewModel.TableItemShapeLineViewModel.SubTableItemShapeLineCollection.Where(d => d.IsStitchDensityTransitionForSubLine))
                {
                    yield return new StitchDensityTransitionViewModel(gksSingleShapeViewModel, mainLineViewModel, subTableItemShapeLineViewModel);
                }
            }
        }

        internal static AnchorViewModelBase CreateVerticalAnchorViewModelOfAdditionalShapeElement(
            GksSingleShapeViewModel gksSingleShapeViewModel, AdditionalShapeElementViewModel additionalShapeElementViewModel)
        {
            
            var allGksGradingPoints = AllGksGradingPoints(gksSingleShapeViewModel);

            var additionalShapeElementAnchorViewModel = additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel;

            var gksGradingPointViewModelOfBaseElement =
                allGksGradingPoints.FirstOrDefault(d => d.TableItemGradingPointViewModel.Equals(additionalShapeElementAnchorViewModel.VerticalGradingPointViewModelOfBaseElement));

            var gksGradingPointViewModel = allGksGradingPoints.FirstOrDefault(d => d.TableItemGradingPointViewModel.Equals(additionalShapeElementAnchorViewModel.VerticalGradingPointViewModel));

            return new AnchorViewModelVertical(gksSingleShapeViewModel, additionalShapeElementViewModel, gksGradingPointViewModelOfBaseElement, gksGradingPointViewModel);
        }

        /// <summary>
        /// Places the vertical reference point at the fabric piece's vertical reference grading
        /// point, preferring a free shape mark over a main line; returns null when neither matches.
        /// </summary>
        internal static VerticalReferencePointViewModel CreateVerticalReferencePointViewModel(
            GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            var vericalReferenceGradingPoint = gksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel.VerticalReferenceGradingPointViewModel;

            var freeShapeMarkViewModel = gksSingleShapeViewModel.FreeShapeMarkViewModels.FirstOrDefault(item => item.TableItemGradingPointViewModel.Equals(vericalReferenceGradingPoint));

            if (freeShapeMarkViewModel.IsNotNull())
            {
                // A free mark supplies its position in cm or stitches.
                return new VerticalReferencePointViewModel(gksSingleShapeViewModel, freeShapeMarkViewModel.AbsolutePositionInCmOrStitches);
            }

            var mainShapeLineViewModel = gksSingleShapeViewModel.MainShapeLineViewModelsOfAllShapeElements.FirstOrDefault(item => item.TableItemGradingPointViewModel.Equals(vericalReferenceGradingPoint));

            if (mainShapeLineViewModel.IsNull())
            {
                return null;
            }

            // A main line supplies the position in cm stored on its table item.
            return new VerticalReferencePointViewModel(gksSingleShapeViewModel, mainShapeLineViewModel.TableItemShapeLineViewModel.AbsolutePositionInCm);
        }

        /// <summary>
        /// Body lines are base-element lines that are not start geometry; ToList runs the first
        /// filter at once, while the second stays deferred.
        /// </summary>
        internal static IEnumerable<MainShapeLineViewModel> GetBodyMainLineViewModels(IEnumerable<MainShapeLineViewModel> mainLineViewModels)
        {
            return mainLineViewModels
                .Where(d => d.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.Base)).ToList()
                .Where(item => !item.IsStartGeometry);
        }

        /// <summary>
        /// Get the selected graphical object of the visualization host.
        /// </summary>
        /// <param name="gksSingleShapeViewModel"></param>
        /// <returns></returns>
        [NotNull]
        internal static IEnumerable<SingleShapePartViewModel> GetCurrentSelectedAndVisibleSingleShapePartViewModels(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            // Concat is deferred: the selected collections are read when the result is enumerated,
            // not here.
            IEnumerable<SingleShapePartViewModel> selectedViewModels = Enumerable.Empty<SingleShapePartViewModel>();

            var gksViewViewModel = gksSingleShapeViewModel.GksViewViewModelBase;

            selectedViewModels = selectedViewModels.Concat(gksSingleShapeViewModel.SelectedLineDependentShapeMarkViewModels);

            if (gksSingleShapeViewModel.SelectedGradingDimensionViewModels.IsNotNullOrEmpty())
            {
                // Only grading dimensions passing the current visibility flags can be returned, so
                // hidden but selected ones are dropped.
                var visibleGradingDimensionViewModels = GetVisibleGradingDimensionViewModels(gksSingleShapeViewModel);

                // Intersect also removes duplicates among the selected grading dimensions.
                var selectedVisibleGradingDimensionViewModels = gksSingleShapeViewModel.SelectedGradingDimensionViewModels.Intersect(visibleGradingDimensionViewModels);

                selectedViewModels = selectedViewModels.Concat(selectedVisibleGradingDimensionViewModels);
            }

            selectedViewModels = selectedViewModels.Concat(gksSingleShapeViewModel.SelectedShapeLinePointViewModels);

            selectedViewModels = selectedViewModels.Concat(gksSingleShapeViewModel.SelectedOriginOrFreeShapeMarkViewModels);

            selectedViewModels = selectedViewModels.Concat(gksSingleShapeViewModel.SelectedMainLineViewModels);

            // Selected control dimensions are included only while control dimensions are shown.
            if (gksViewViewModel.IsControlDimensionVisible)
            {
                selectedViewModels = selectedViewModels.Concat(gksSingleShapeViewModel.SelectedControlDimensionViewModels);
            }

            selectedViewModels = selectedViewModels.Concat((gksSingleShapeViewModel.SelectedSteppingInfoViewModels));

            selectedViewModels = selectedViewModels.Concat(gksSingleShapeViewModel.SelectedAdditionalShapeElementViewModels);

            selectedViewModels = selectedViewModels.Concat((gksSingleShapeViewModel.SelectedKnittingRangeViewModels));

            selectedViewModels = selectedViewModels.Concat(gksSingleShapeViewModel.SelectedGradingPointsGroupsViewModels);

            return selectedViewModels;
        }

        /// <summary>
        /// Get the selected graphical objects of the visualization host.
        /// </summary>
        /// <param name="singleShapeVisualHostBase"></param>
        /// <returns></returns>
        [NotNull]
        internal static IEnumerable<SingleShapePartViewModel> GetCurrentSelectedSingleShapePartViewModels(SingleShapeVisualHostBase singleShapeVisualHostBase)
        {
            // Collects the host's selections; the two null checks below let hosts without those
            // collections still yield the rest.
            IEnumerable<SingleShapePartViewModel> selectedViewModels = Enumerable.Empty<SingleShapePartViewModel>();

            selectedViewModels = selectedViewModels.Concat(singleShapeVisualHostBase.SelectedOriginOrFreeShapeMarkViewModels);
            selectedViewModels = selectedViewModels.Concat(singleShapeVisualHostBase.SelectedControlDimensionViewModels);

            if (singleShapeVisualHostBase.SelectedShapeLinePointViewModels != null)
            {
                selectedViewModels = selectedViewModels.Concat(singleShapeVisualHostBase.SelectedShapeLinePointViewModels);
            }

            selectedViewModels = selectedViewModels.Concat(singleShapeVisualHostBase.SelectedMainLineViewModels);

            if (singleShapeVisualHostBase.SelectedAdditionalShapeElementViewModels != null)
            {
                selectedViewModels = selectedViewModels.Concat(singleShapeVisualHostBase.SelectedAdditionalShapeElementViewModels);
            }

            // Grading dimensions and grading point groups exist only on a
            // GksSingleShapeVisualHost.
            var gksSingleShapeVisualHost = singleShapeVisualHostBase as GksSingleShapeVisualHost;

            if (gksSingleShapeVisualHost.IsNotNull())
            {
                selectedViewModels = selectedViewModels.Concat(gksSingleShapeVisualHost.SelectedGradingDimensionViewModels);

                selectedViewModels = selectedViewModels.Concat(gksSingleShapeVisualHost.SelectedGradingPointsGroupsViewModels);
            }

            // Anchors are added only for a LineShapeVisualHost that has an anchor selection.
            var lineShapeVisualHost = singleShapeVisualHostBase as LineShapeVisualHost;

            if (lineShapeVisualHost.IsNotNull() && lineShapeVisualHost.SelectedAnchorViewModels.IsNotNull())
            {
                selectedViewModels = selectedViewModels.Concat(lineShapeVisualHost.SelectedAnchorViewModels);
            }

            return selectedViewModels;
        }

        /// <summary>
        /// Get the selected graphical objects of the visualization host.
        /// </summary>
        /// <param name="gksSingleShapeViewModel"></param>
        /// <returns></returns>
        [NotNull]
        internal static IEnumerable<SingleShapePartViewModel> GetCurrentSelectedSingleShapePartViewModels(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            // Unlike the visible-only variant, every selected collection listed here is joined
            // without any visibility filter.
            var selectedViewModels = Enumerable.Empty<SingleShapePartViewModel>()
                                     .Concat(gksSingleShapeViewModel.SelectedOriginOrFreeShapeMarkViewModels)
                                     .Concat(gksSingleShapeViewModel.SelectedLineDependentShapeMarkViewModels)
                                     .Concat(gksSingleShapeViewModel.SelectedControlDimensionViewModels)
                                     .Concat((gksSingleShapeViewModel.SelectedShapeLinePointViewModels))
                                     .Concat((gksSingleShapeViewModel.SelectedMainLineViewModels))
                                     .Concat((gksSingleShapeViewModel.SelectedAdditionalShapeElementViewModels))
                                     .Concat((gksSingleShapeViewModel.SelectedGradingDimensionViewModels))
                                     .Concat((gksSingleShapeViewModel.SelectedAnchorViewModels))
                                     .Concat((gksSingleShapeViewModel.SelectedKnittingRangeViewModels));
            return selectedViewModels;
        }

        /// <summary>
        /// Returns null when the host is null or its DataContext is another type.
        /// </summary>
        internal static GksSingleShapeViewModel GetGksSingleShapeViewModel(SingleShapeVisualHostBase singleShapeVisualHost)
        {
            return singleShapeVisualHost?.DataContext as GksSingleShapeViewModel;
        }

        /// <summary>
        /// Looks in origin marks first, then main line points, then free marks, and returns the
        /// first item whose grading point key matches; null when no list has the key.
        /// </summary>
        internal static IGksGradingPoint GetGradingPointViewModelOfGradingPointKey(GksSingleShapeViewModel gksSingleShapeViewModel, Key16 gradingPointKey)
        {

            var item = gksSingleShapeViewModel.OriginShapeMarkViewModels
              .FirstOrDefault(item => item.TableItemGradingPointViewModel.Key.Equals(gradingPointKey));

            if (item != null)
            {
                return item;
            }

            var singleShapeMarkViewModel = gksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements
              .FirstOrDefault(item => item.TableItemGradingPointViewModel.Key.Equals(gradingPointKey));

            if (singleShapeMarkViewModel != null)
            {
                return singleShapeMarkViewModel;
            }

            var freeShapeMarkViewModel = gksSingleShapeViewModel.FreeShapeMarkViewModels.FirstOrDefault(item => item.TableItemGradingPointViewModel.Key.Equals(gradingPointKey));

            return freeShapeMarkViewModel;

        }

        /// <summary>
        /// Null or empty input yields (0,0), which then pulls the combined bounds to the origin.
        /// </summary>
        internal static Point GetLeftTopmostPosition(IReadOnlyCollection<GksGradingPointViewModel> pointViewModels) 
        {
            if (pointViewModels.IsNull() || !pointViewModels.Any())
            {
                return new Point(0,0);
            }

            return pointViewModels.Select(item => item.AbsolutePositionInCmOrStitches).ToList().MinXMaxY();
        }

        /// <summary>
        /// Both start and end points of every dimension count, so a dimension's full span lies
        /// within the bounds.
        /// </summary>
        internal static Point GetLeftTopmostPositionOfDimensions(IReadOnlyCollection<DimensionViewModelBase> dimensions)
        {
            if (dimensions.IsNull() || !dimensions.Any())
            {
                return new Point(0, 0);
            }

            var positionList = dimensions.Select(d => d.AbsoluteStartDataPointInCm).ToList();

            positionList.AddRange(dimensions.Select(d => d.AbsoluteEndDataPointInCm));

            return positionList.MinXMaxY();

        }

        /// <summary>
        /// Deviation points are added to the positions, so deviation handles widen the bounds too;
        /// empty input yields (0,0).
        /// </summary>
        internal static Point GetLeftTopmostPositionOfMainShapeLinePoint(IReadOnlyCollection<MainShapeLinePointViewModel> shapeLinePointViewModels)
        {
            if (shapeLinePointViewModels.IsNull() || !shapeLinePointViewModels.Any())
            {
                return new Point(0,0);
            }

            var listOfPoints = shapeLinePointViewModels.Select(item => item.AbsolutePositionInCmOrStitches).ToList();

            listOfPoints.AddRange(shapeLinePointViewModels.Select(item => item.DeviationPointInCm).ToList());

            return listOfPoints.MinXMaxY();
        }

        /// <summary>
        /// Right-low counterpart of the dimension bounds; empty input yields (0,0).
        /// </summary>
        internal static Point GetRightLowestPositionOfDimensions(IReadOnlyCollection<DimensionViewModelBase> dimensions)
        {

            if (dimensions.IsNull() || !dimensions.Any())
            {
                return new Point(0, 0);
            }

            var positionList = dimensions.Select(d => d.AbsoluteStartDataPointInCm).ToList();

            positionList.AddRange(dimensions.Select(d => d.AbsoluteEndDataPointInCm));

            return positionList.MaxXMinY();
        }

        /// <summary>
        /// Right-low counterpart including deviation points; empty input yields (0,0).
        /// </summary>
        internal static Point GetRightLowestPositionOfMainShapeLinePoint(IReadOnlyCollection<MainShapeLinePointViewModel> mainShapeLinePointViewModels)
        {
            if (mainShapeLinePointViewModels.IsNull() || !mainShapeLinePointViewModels.Any())
            {
                return new Point(0, 0);
            }

            var listOfPoints = mainShapeLinePointViewModels.Select(item => item.AbsolutePositionInCmOrStitches).ToList();

            listOfPoints.AddRange(mainShapeLinePointViewModels.Select(item => item.DeviationPointInCm).ToList());

            return listOfPoints.MaxXMinY();
        }

        /// <summary>
        /// Right-low counterpart of GetLeftTopmostPosition; empty input yields (0,0).
        /// </summary>
        internal static Point GetRightLowestPositionOfPoint(IReadOnlyCollection<GksGradingPointViewModel> pointViewModels) 
        {
            if (pointViewModels.IsNull() || !pointViewModels.Any())
            {
                return new Point(0,0);
            }

            return pointViewModels.Select(item => item.AbsolutePositionInCmOrStitches).ToList().MaxXMinY();
        }

        /// <summary>
        /// Yields the base-element start geometry lines, all left-half ones first, then all
        /// right-half ones; lines in neither half are left out. The lists are built only when
        /// enumeration starts.
        /// </summary>
        internal static IEnumerable<MainShapeLineViewModel> GetStartupMainLineViewModels(IReadOnlyCollection<MainShapeLineViewModel> mainLineViewModels)
        {
            var mainLines = mainLineViewModels.Where(d => d.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.Base)).ToList();

            var lines = mainLines.Where(item => item.IsLineLocationLeftHalf).ToList();

            var rightLines = mainLines.Where(item => item.IsLineLocationRightHalf).ToList();

            var startupMain = lines.Where(item => item.IsStartGeometry).ToList();

            var startupRight = rightLines.Where(item => item.IsStartGeometry).ToList();

            if(startupMain.Any())
            {
                foreach(var mainShapeLineViewModel in startupMain)
                {
                    yield return mainShapeLineViewModel;
                }
            }

            if(startupRight.Any())
            {
                foreach (var mainShapeLineViewModel in startupRight)
                {
                    yield return mainShapeLineViewModel;
                }
            }
        }

        /// <summary>
        /// Returns the size of one stitch in the view's unit, derived from the stitch density table
        /// entry for the key.
        /// </summary>
        internal static Size GetStitchDensitySizeInUnitSize(GksSingleShapeViewModel gksSingleShapeViewModel, Key16 stitchDensityKey)
        {
            var unitSize = new Size(1, 1);

            // In a stitch-unit view one stitch is one unit in both directions.
            if (gksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit)
            {
                return unitSize;
            }

            // An empty key yields a zero size.
            if (stitchDensityKey.Equals(Key16.Empty))
            {
                return new Size(0, 0);
            }

            // First throws if the key is not in the stitch density table.
            var stitchDensityViewModel = gksSingleShapeViewModel.GksViewViewModelBase.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items.First(itm => itm.Key.Equals(stitchDensityKey));

            double shapeSize = gksSingleShapeViewModel.SingleShapeDataViewModel.StitchDensityTo;

            // Division is in double because of shapeSize, so a zero Needles or Rows count gives an
            // infinite component.
            var width = stitchDensityViewModel.Needles / shapeSize;

            var height = stitchDensityViewModel.Rows / shapeSize;

            // The result is shapeSize divided by Needles: with Needles 50 and StitchDensityTo 10,
            // width is 5 and x is 0.2; with Rows 70, height is 7 and y is about 0.143.
            var x = 1 / width;

            var y = 1 / height;

            return new Size(x, y);
        }

        /// <summary>
        /// A null view model yields an empty sequence. The flags are read once before the loop and
        /// checked in priority order: all dimensions, else master dimensions only, else those with
        /// a correction value; with every flag off nothing is yielded.
        /// </summary>
        internal static IEnumerable<GradingDimensionViewModel> GetVisibleGradingDimensionViewModels(
            GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            if (gksSingleShapeViewModel.IsNotNull())
            {
                var gradingDimensionViewModels = gksSingleShapeViewModel.GradingDimensionViewModels;

                var isGradingDimensionVisible = gksSingleShapeViewModel.GksViewViewModelBase.IsGradingDimensionVisible;

                var isGradingDimensionMastersVisible = gksSingleShapeViewModel.GksViewViewModelBase.IsGradingDimensionMastersVisible;

                var isGradingDimensionCorrectionValueVisible = gksSingleShapeViewModel.GksViewViewModelBase.IsGradingDimensionCorrectionValueVisible;

                foreach (var gradingDimensionViewModel in gradingDimensionViewModels)
                {
                    if (isGradingDimensionVisible)
                    {
                        yield return gradingDimensionViewModel;
                    }
                    else if (isGradingDimensionMastersVisible)
                    {
                        if (gradingDimensionViewModel.IsMasterDimension)
                        {
                            yield return gradingDimensionViewModel;
                        }
                    }
                    else if (isGradingDimensionCorrectionValueVisible)
                    {
                        if (gradingDimensionViewModel.HasDimensionCorrectionValue)
                        {
                            yield return gradingDimensionViewModel;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Render always the 'ActiveShapesize' on top.
        /// </summary>
        internal static void SetActiveSingleShapeToLastEntryInList(IList<GksSingleShapeViewModel> singleShapeViewModels)
        {
            // With zero or one entry there is nothing to reorder.
            if (singleShapeViewModels.Count > 1)
            {
                // First throws if the list holds several shapes but none is for the active size.
                var singleShapeViewModel = singleShapeViewModels.First(d => d.IsSingleShapeForActiveSize);
                singleShapeViewModels.Remove(singleShapeViewModel);
                singleShapeViewModels.Add(singleShapeViewModel);
            }
        }

        /// <summary>
        /// Order is main line points, origin marks, free marks; anchor lookups take the first
        /// match, so this order decides ties.
        /// </summary>
        private static List<IGksGradingPoint> AllGksGradingPoints(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            List<IGksGradingPoint> result = gksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements.Cast<IGksGradingPoint>().ToList();

            result.AddRange(gksSingleShapeViewModel.OriginShapeMarkViewModels);
            result.AddRange(gksSingleShapeViewModel.FreeShapeMarkViewModels);

            return result;
        }

        /// <summary>
        /// Returns the left shift for the knitting range bars: one bar width per placement,
        /// negative X, zero Y; null or empty input gives (0,0).
        /// </summary>
        private static Point CalculateRangesPointOfKnittingRanges(IReadOnlyCollection<KnittingRangePlacementViewModel> knittingRangeViewModels)
        {
            if (knittingRangeViewModels.IsNull() ||
                knittingRangeViewModels.Any() == false)
            {
                return new Point();
            }

            return new Point(-knittingRangeViewModels.Count * UserControls.ShapeShared.Helpers.GeometryHelpers.KnittingRangeControlBarWidth, 0);
        }

        /// <summary>
        /// Yields one left-top candidate per part; parts that are hidden are not yielded, so they
        /// do not widen the bounds.
        /// </summary>
        private static IEnumerable<Point> GetAllLeftTopmostPositionsOfSingleShapeParts(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            yield return GetLeftTopmostPosition(gksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements);

            yield return GetLeftTopmostPosition(gksSingleShapeViewModel.FreeShapeMarkViewModels);


            // Only visible grading dimensions are measured, matching what is drawn.
            var gradingDimensionViewModels = GetVisibleGradingDimensionViewModels(gksSingleShapeViewModel).ToList();

            yield return GetLeftTopmostPositionOfDimensions(gradingDimensionViewModels);

            // Control dimensions count only while they are shown.
            if (gksSingleShapeViewModel.GksViewViewModelBase.IsControlDimensionVisible)
            {
                yield return GetLeftTopmostPositionOfDimensions(gksSingleShapeViewModel.ControlDimensionViewModels);
            }

            var backgroundImageViewModel = gksSingleShapeViewModel.BackgroundImageViewModel;

            if (gksSingleShapeViewModel.GksViewViewModelBase.IsBackgroundImageVisible && backgroundImageViewModel.IsNotNull())
            {
                // The background image is centred on X = 0 and rises from Y = 0, so its left top
                // corner is (-width / 2, height).
                yield return new Point(-backgroundImageViewModel.ImageWidth / 2d, backgroundImageViewModel.ImageHeight);
            }
        }

        /// <summary>
        /// Yields the right-low candidates for main line points, free marks and visible dimensions;
        /// the background image contributes to the left-top corner alone.
        /// </summary>
        private static IEnumerable<Point> GetAllRightLowestPositionsOfSingleShapeParts(GksSingleShapeViewModel gksSingleShapeViewModel)
        {
            yield return GetRightLowestPositionOfPoint(gksSingleShapeViewModel.MainShapeLinePointViewModelsOfAllShapeElements);

            yield return GetRightLowestPositionOfPoint(gksSingleShapeViewModel.FreeShapeMarkViewModels);

            var gradingDimensionViewModels = GetVisibleGradingDimensionViewModels(gksSingleShapeViewModel).ToList();

            yield return GetRightLowestPositionOfDimensions(gradingDimensionViewModels);

            if (gksSingleShapeViewModel.GksViewViewModelBase.IsControlDimensionVisible)
            {
                yield return GetRightLowestPositionOfDimensions(gksSingleShapeViewModel.ControlDimensionViewModels);
            }
        }
    }
}
