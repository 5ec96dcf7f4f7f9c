/*
 * Draws one fabric piece as a polyline outline on a WPF canvas and, when measurement and knit
 * specifications are printed, adds five movable text blocks around it; the whole canvas sits
 * inside the TransformInteraction returned by Control. CreatePath must run first, after
 * SingleShapeDataViewModel and IsPrintMeasurementKnitSpecifications are set, because it builds the
 * geometry, GeometrySize, the path offsets and the text items that every sizing and layout member
 * reads. ScalePath and SetInitialSize always rescale a fresh clone of the unscaled figures, so
 * repeated calls do not compound. InitFromData restores saved placements and SetDataFromCurrent
 * writes them back, while the static OutlinesOrderingPanel.IsTrueScaling switch changes sizing and
 * default text positions. Transform changes on inner items are re-raised as InternalChanged,
 * tagged with the item kind.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.GksViews.Views;
using Phx.Components.UI.UserControls;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.UI
{
    /// <summary>
    /// Per-piece drawing state: the five text items are non-null only after CreatePath ran with
    /// IsPrintMeasurementKnitSpecifications true, and vectorInteraction is non-null only after it
    /// ran with the flag false, so the two groups never coexist.
    /// </summary>
    internal class PrintableSingleShape
    {
        /// <summary>
        /// Outer interaction wrapping drawingArea; its identity is a GUID derived from the fabric
        /// piece key, so the same piece always gets the same id.
        /// </summary>
        private readonly TransformInteraction interaction;
        private readonly PrintMode printMode;
        private Path geometricPath;
        private PathFigureCollection geometryFigures;
        /// <summary>
        /// Unscaled baseline figures; every rescale clones this collection and multiplies the
        /// clone, so the baseline itself is never scaled.
        /// </summary>
        private PathFigureCollection geometryFiguresOrginal;
        private TextScalingItem baseContourTextScalingItem;
        private TextScalingItem startTextScalingItem;
        private TextScalingItem summaryTextScalingItem;
        private TextScalingItem marksTextScalingItem;
        private TextScalingItem knittingRangesTextScalingItem;
        private TransformInteraction vectorInteraction;
        /// <summary>
        /// Shift that moves the base element's relative run into non-negative canvas space: X is
        /// added to point coordinates and Y is used as "offsetY minus y" to flip data Y into
        /// downward screen Y. Both are set only when a Base element is met and keep their previous
        /// values otherwise (zero on the first call).
        /// </summary>
        private double offsetXToMiddle;
        private double offsetYToMiddle;

        /// <summary>
        /// Tags which inner interaction raised a change; Vector stands for the path wrapper used
        /// when no specification texts exist.
        /// </summary>
        internal enum InternalItemKind
        {
            BaseContour,
            Start,
            Summary,
            Marks,
            KnittingRanges,
            Vector
        }

        /// <summary>
        /// Carries the item kind plus the TransformMode and the two numbers from the inner
        /// interaction's event, passed through unchanged.
        /// </summary>
        internal event EventHandler<EventArgs<InternalItemKind, TransformMode, double, double>> InternalChanged;

        /// <summary>
        /// Hosts the path and the text interactions; its Width and Height are the piece's layout
        /// size and are set by CreatePath and ScalePath.
        /// </summary>
        private readonly Canvas drawingArea = new Canvas();

        /// <summary>
        /// The outer interaction is built here, so Control can be placed before CreatePath fills
        /// the canvas.
        /// </summary>
        public PrintableSingleShape(ITableItemFabricPieceViewModel fabricPieceItem, PrintMode mode)
        {
            printMode = mode;
            FabricPieceItem = fabricPieceItem;
            interaction = new TransformInteraction(TransformKind.SingleShape,
                PrintViewModelViewBase.CreateGuidFromKey16(fabricPieceItem.Key), printMode) { Content = drawingArea };
            // A transparent brush, unlike a null background, makes the empty parts of the canvas
            // hit-testable, so clicks between lines still reach the interaction.
            drawingArea.Background = Brushes.Transparent;
            drawingArea.Focusable = true;
        }

        public ITableItemFabricPieceViewModel FabricPieceItem { get; }

        /// <summary>
        /// Must be assigned before CreatePath, which dereferences it for grading position, shape
        /// data and text anchors.
        /// </summary>
        public ISingleShapeDataViewModel SingleShapeDataViewModel { get; set; }

        /// <summary>
        /// Read by CreatePath to choose between text items and the vector wrapper; later members
        /// assume it still has the value it had then, since the text items exist only in that case.
        /// </summary>
        public bool IsPrintMeasurementKnitSpecifications { get; set; }

        public TransformInteraction Control => interaction;

        /// <summary>
        /// Width and height of the geometry's bounding box as built by CreatePath, before any
        /// scaling; only the extent, not where the box sits on the canvas.
        /// </summary>
        public Size GeometrySize { get; private set; }

        /// <summary>
        /// Converts GeometrySize from centimetres to 96-per-inch units, e.g. a 10 cm width gives 10
        /// * 96 / 2.54 ≈ 377.95.
        /// </summary>
        public Size RealPathSizeTrueScaling => new Size(CmInDpi(GeometrySize.Width), CmInDpi(GeometrySize.Height));

        public Point SingleShapeLocation { get; set; }

        /// <summary>
        /// Grows GeometrySize until it encloses every specification text placed at scale 1, using
        /// the fixed 100 x 100 Dimension of each item. Example: geometry 40 x 30, a text Location
        /// of (5, 10) maps to (40/2 + 5, 30 - 10) = (25, 20), so the size becomes max(40, 125) by
        /// max(30, 120) = 125 x 120.
        /// </summary>
        public Size RealDesiredSize
        {
            get
            {
                // Nur im PrintPanelview wichtig wenn RealPathSizeTrueScaling verwendet wird.
                var result = GeometrySize;

                if (baseContourTextScalingItem != null && IsPrintMeasurementKnitSpecifications)
                {
                    var newPosition =
                        GetAnyTextPosition(baseContourTextScalingItem.Location, 1, InternalItemKind.BaseContour);
                    result = new Size(Math.Max(result.Width, newPosition.X + baseContourTextScalingItem.Dimension.Width),
                        Math.Max(result.Height, newPosition.Y + baseContourTextScalingItem.Dimension.Height));
                }

                if (startTextScalingItem != null && IsPrintMeasurementKnitSpecifications)
                {
                    var newPosition = GetAnyTextPosition(startTextScalingItem.Location, 1, InternalItemKind.Start);
                    // Only the start text takes the absolute value of its bottom edge, so a
                    // negative bottom still counts by its magnitude.
                    result = new Size(
                        Math.Max(result.Width, newPosition.X + startTextScalingItem.Dimension.Width),
                        Math.Max(result.Height, Math.Abs(newPosition.Y + startTextScalingItem.Dimension.Height)));
                }

                if (summaryTextScalingItem != null && IsPrintMeasurementKnitSpecifications)
                {
                    var newPosition = GetAnyTextPosition(summaryTextScalingItem.Location, 1, InternalItemKind.Summary);
                    result = new Size(
                        Math.Max(result.Width, newPosition.X + summaryTextScalingItem.Dimension.Width),
                        Math.Max(result.Height, newPosition.Y + summaryTextScalingItem.Dimension.Height));
                }

                if (marksTextScalingItem != null && IsPrintMeasurementKnitSpecifications)
                {
                    var newPosition = GetAnyTextPosition(marksTextScalingItem.Location, 1, InternalItemKind.Marks);
                    result = new Size(Math.Max(result.Width, newPosition.X + marksTextScalingItem.Dimension.Width),
                        Math.Max(result.Height, newPosition.Y + marksTextScalingItem.Dimension.Height));
                }

                if (knittingRangesTextScalingItem != null && IsPrintMeasurementKnitSpecifications)
                {
                    var newPosition = GetAnyTextPosition(knittingRangesTextScalingItem.Location, 1,
                        InternalItemKind.KnittingRanges);
                    result = new Size(
                        Math.Max(result.Width, newPosition.X + knittingRangesTextScalingItem.Dimension.Width),
                        Math.Max(result.Height, newPosition.Y + knittingRangesTextScalingItem.Dimension.Height));
                }

                return result;
            }
        }

        /// <summary>
        /// Builds the outline from the shape's elements, wraps or adds it to the canvas according
        /// to IsPrintMeasurementKnitSpecifications, and in specification mode creates the five text
        /// items at their stored anchors; it ends by sizing the canvas to the geometry extent.
        /// </summary>
        public void CreatePath()
        {
            SingleShapeLocation = new Point(SingleShapeDataViewModel.MetaDataViewModel.GradingViewPosition.X, SingleShapeDataViewModel.MetaDataViewModel.GradingViewPosition.Y);
            var path = new Path();
            var geometryGroup = new PathGeometry();
            path.Data = geometryGroup;
            geometryGroup.Figures = new PathFigureCollection();
            var singleShapeData = SingleShapeDataViewModel.SingleShape;
            var shapeLineItems = singleShapeData.TableShapeLine;
            var geometryMaxSize = new Size();

            // Every shape element contributes two figures to the one PathGeometry; each figure
            // starts at the element's anchor and continues with line segments.
            foreach (var shapeMainLine in singleShapeData.AllShapeElements)
            {
                var pathFigure = new PathFigure();
                var additionalPathFigure = new PathFigure();

                var defineStartPoint = true;
                var defineAdditionalStartPoint = true;
                var pathSegmentCollection = new PathSegmentCollection();
                var pathSegmentCollection2 = new PathSegmentCollection();

                // Sub items are left out; only the rasterized data of top-level lines is drawn.
                var shapeMainLineVectors = shapeMainLine.ShapeLinesRef
                    .Where(l => l.IsSubItem == false)
                    .Select(l => l.RasterizeInformation).ToArray();

                // Offsets come from the base element and are computed before any of its points are
                // placed, so the base outline lands in non-negative canvas space.
                if (shapeMainLine.ShapeElementType == ShapeElementType.Base)
                {
                    var size = CalculateLeftOffset(shapeMainLineVectors);
                    offsetXToMiddle = size.Width;
                    offsetYToMiddle = size.Height;
                }

                var newPoint = new Point();

                // Vectors with no steppings or no keys are skipped; otherwise steppings and keys
                // are paired by index, so the key list must be at least as long as the stepping
                // list or indexing throws.
                foreach (var shapeLineVectors in shapeMainLineVectors)
                {
                    if (shapeLineVectors.SteppingsInCm != null)
                        if (shapeLineVectors.ShapeLineKeys != null)
                        {
                            var steppingsListInCm = shapeLineVectors.SteppingsInCm.ToList();
                            var shapeLineKeysList = shapeLineVectors.ShapeLineKeys.ToList();

                            for (var i = 0; i < steppingsListInCm.Count; i++)
                            {
                                var subPosition = steppingsListInCm[i];
                                var currentShapeLineKey = shapeLineKeysList[i];

                                var shapeLineSimple = shapeLineItems[currentShapeLineKey];
                                if (false /* shapeLineSimple.LineLocationForMainLine == LineLocation.OnMainContour: other version */)
                                {
                                    if (defineStartPoint)
                                    {
                                        pathFigure.StartPoint = new Point(
                                            offsetXToMiddle + shapeMainLine.ElementAnchorRef.PositionElement.X,
                                            offsetYToMiddle - shapeMainLine.ElementAnchorRef.PositionElement.Y);

                                        newPoint = pathFigure.StartPoint;
                                        defineStartPoint = false;
                                    }
                                }
                                else
                                {
                                    if (defineAdditionalStartPoint)
                                    {
                                        // The start is the element anchor moved by the shared
                                        // offsets with Y flipped, set once per element. Example:
                                        // anchor (2, 3) with offsets (5, 8) gives a start of (7,
                                        // 5).
                                        additionalPathFigure.StartPoint = new Point(
                                            offsetXToMiddle + shapeMainLine.ElementAnchorRef.PositionElement.X,
                                            offsetYToMiddle - shapeMainLine.ElementAnchorRef.PositionElement.Y);

                                        newPoint = additionalPathFigure.StartPoint;
                                        defineAdditionalStartPoint = false;
                                    }
                                }

                                // Steppings are relative moves: X is added and Y subtracted
                                // because screen Y grows downward. From (7, 5) a stepping of (1,
                                // 2) reaches (8, 3).
                                newPoint.X += subPosition.X;
                                newPoint.Y -= subPosition.Y;

                                var pathSegment = new LineSegment
                                {
                                    Point = new Point(newPoint.X, newPoint.Y)
                                };
                                if (false /* shapeLineSimple.LineLocationForMainLine == LineLocation.OnMainContour: other version */)
                                {
                                    pathSegmentCollection.Add(pathSegment);
                                }
                                else
                                {
                                    pathSegmentCollection2.Add(pathSegment);
                                }

                                geometryMaxSize.Width = Math.Max(geometryMaxSize.Width, pathSegment.Point.X);
                                geometryMaxSize.Height = Math.Max(geometryMaxSize.Height, pathSegment.Point.Y);
                            }
                        }
                }

                // Both figures are added even when their segment collection stays empty.
                pathFigure.Segments = pathSegmentCollection;
                additionalPathFigure.Segments = pathSegmentCollection2;

                geometryGroup.Figures.Add(pathFigure);
                geometryGroup.Figures.Add(additionalPathFigure);
            }

            geometryFigures = geometryGroup.Figures.Clone();

            // This thickness lasts only until UpdateScale sets its own value.
            path.StrokeThickness = 1.01d;
            path.Stroke = Brushes.Black;
            path.Fill = Brushes.Transparent;

            // This copy becomes the baseline for all later scaling.
            geometryFiguresOrginal = geometryFigures.Clone();
            geometricPath = path;

            // Without specification texts the path gets its own interaction so it can be moved and
            // rotated inside the piece; with them it sits on the canvas directly.
            if (!IsPrintMeasurementKnitSpecifications)
            {
                vectorInteraction = new TransformInteraction(TransformKind.SingleShapeInternal, printMode)
                {
                    Content = geometricPath
                };
                vectorInteraction.Changed += OnInsideInteractionChanged;
                drawingArea.Children.Add(vectorInteraction);
            }
            else
            {
                drawingArea.Children.Add(geometricPath);
                vectorInteraction = null;
            }

            // Bounds measures the extent of the drawn geometry, so the empty margin between canvas
            // origin and the outline's left or top edge is not part of GeometrySize.
            GeometrySize = new Size(geometryGroup.Bounds.Width, geometryGroup.Bounds.Height);

            // Text anchors come from the base element's stored positions and go through the same
            // offset and Y flip as the outline.
            var steppingPathInformation = SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef;
            var gradingViewSetting =
                SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.FileOptionViewModel
                    .GetGradingShapeViewOptionViewModel(new OpenGradingViewParameter
                    {
                        ShapeCollection = SingleShapeDataViewModel.ShapeCollectionViewModel.ShapeCollection
                    });

            // Supplies the text controls for the active size of this fabric piece.
            var steppingInfo =
                new GradingViewController(SingleShapeDataViewModel.ShapeCollectionViewModel.ShapeCollection,
                    gradingViewSetting);

            if (IsPrintMeasurementKnitSpecifications)
            {
                // In each initializer Interaction must come before TextControl, because the
                // TextControl setter writes into Interaction.Content.
                baseContourTextScalingItem = new TextScalingItem
                {
                    Location = new Point(steppingPathInformation.GeometryPosition.X + offsetXToMiddle,
                        offsetYToMiddle - steppingPathInformation.GeometryPosition.Y),
                    Interaction = new TransformInteraction(TransformKind.SingleShapeInternal, printMode),
                    TextControl = steppingInfo.GetSteppingInfoActiveSizeContourControl(FabricPieceItem)
                };
                baseContourTextScalingItem.Interaction.Changed += OnInsideInteractionChanged;
                drawingArea.Children.Add(baseContourTextScalingItem.Interaction);

                // The base contour, marks and knitting range texts are placed at their raw
                // location, while the start and summary texts below are clamped to non-negative
                // canvas coordinates.
                Canvas.SetLeft(baseContourTextScalingItem.Interaction, baseContourTextScalingItem.Location.X);
                Canvas.SetTop(baseContourTextScalingItem.Interaction, baseContourTextScalingItem.Location.Y);

                // The measure pass gives the control a desired size, but the Dimension used by
                // every fit check is then set to a fixed 100 x 100.
                baseContourTextScalingItem.TextControl.Measure(new Size(1000.0, 1000.0));
                baseContourTextScalingItem.Dimension = new Size(100.0, 100.0);

                startTextScalingItem = new TextScalingItem
                {
                    Location = new Point(steppingPathInformation.StartPosition.X + offsetXToMiddle,
                        offsetYToMiddle - steppingPathInformation.StartPosition.Y),
                    Interaction = new TransformInteraction(TransformKind.SingleShapeInternal, printMode),
                    TextControl = steppingInfo.GetSteppingInfoActiveSizeStartControl(FabricPieceItem)
                };
                startTextScalingItem.Interaction.Changed += OnInsideInteractionChanged;
                drawingArea.Children.Add(startTextScalingItem.Interaction);

                Canvas.SetLeft(startTextScalingItem.Interaction, Math.Max(0d, startTextScalingItem.Location.X));
                Canvas.SetTop(startTextScalingItem.Interaction, Math.Max(0d, startTextScalingItem.Location.Y));

                startTextScalingItem.TextControl.Measure(new Size(1000.0, 1000.0));
                startTextScalingItem.Dimension = new Size(100.0, 100.0);

                summaryTextScalingItem = new TextScalingItem
                {
                    Location = new Point(steppingPathInformation.EndPosition.X + offsetXToMiddle,
                        offsetYToMiddle - steppingPathInformation.EndPosition.Y),
                    Interaction = new TransformInteraction(TransformKind.SingleShapeInternal, printMode),
                    TextControl = steppingInfo.GetSteppingInfoActiveSizeSummaryControl(FabricPieceItem)
                };
                summaryTextScalingItem.Interaction.Changed += OnInsideInteractionChanged;
                drawingArea.Children.Add(summaryTextScalingItem.Interaction);

                Canvas.SetLeft(summaryTextScalingItem.Interaction, Math.Max(0d, summaryTextScalingItem.Location.X));
                Canvas.SetTop(summaryTextScalingItem.Interaction, Math.Max(0d, summaryTextScalingItem.Location.Y));

                summaryTextScalingItem.TextControl.Measure(new Size(1000.0, 1000.0));
                summaryTextScalingItem.Dimension = new Size(100.0, 100.0);

                marksTextScalingItem = new TextScalingItem
                {
                    Location = new Point(steppingPathInformation.ShapeMarkPosition.X + offsetXToMiddle,
                        offsetYToMiddle - steppingPathInformation.ShapeMarkPosition.Y),
                    Interaction = new TransformInteraction(TransformKind.SingleShapeInternal, printMode),
                    TextControl = steppingInfo.GetSteppingInfoActiveSizeFreeShapeMarksControl(FabricPieceItem)
                };
                marksTextScalingItem.Interaction.Changed += OnInsideInteractionChanged;
                drawingArea.Children.Add(marksTextScalingItem.Interaction);

                Canvas.SetLeft(marksTextScalingItem.Interaction, marksTextScalingItem.Location.X);
                Canvas.SetTop(marksTextScalingItem.Interaction, marksTextScalingItem.Location.Y);

                marksTextScalingItem.TextControl.Measure(new Size(1000.0, 1000.0));
                marksTextScalingItem.Dimension = new Size(100.0, 100.0);

                knittingRangesTextScalingItem = new TextScalingItem
                {
                    Location = new Point(steppingPathInformation.KnittingRangePosition.X + offsetXToMiddle,
                        offsetYToMiddle - steppingPathInformation.KnittingRangePosition.Y),
                    Interaction = new TransformInteraction(TransformKind.SingleShapeInternal, printMode),
                    TextControl = steppingInfo.GetSteppingInfoActiveSizeKnittingRangeControl(FabricPieceItem)
                };
                knittingRangesTextScalingItem.Interaction.Changed += OnInsideInteractionChanged;
                drawingArea.Children.Add(knittingRangesTextScalingItem.Interaction);

                Canvas.SetLeft(knittingRangesTextScalingItem.Interaction, knittingRangesTextScalingItem.Location.X);
                Canvas.SetTop(knittingRangesTextScalingItem.Interaction, knittingRangesTextScalingItem.Location.Y);

                knittingRangesTextScalingItem.TextControl.Measure(new Size(1000.0, 1000.0));
                knittingRangesTextScalingItem.Dimension =
                    new Size(100.0, 100.0);
            }

            // The canvas size covers only the geometry extent; texts placed outside it still
            // render because a Canvas does not clip its children by default.
            drawingArea.Width = GeometrySize.Width;
            drawingArea.Height = GeometrySize.Height;
        }

        /// <summary>
        /// Fits the outline uniformly into newSize using the smaller of the two ratios. Example:
        /// GeometrySize 200 x 100 into 100 x 100 gives ratios 0.5 and 1, so every coordinate is
        /// multiplied by 0.5 and the canvas becomes 100 x 50.
        /// </summary>
        public void ScalePath(Size newSize)
        {
            var verticalRatio = newSize.Width / GeometrySize.Width;
            var horizontalRatio = newSize.Height / GeometrySize.Height;

            var scaleRatio = Math.Min(verticalRatio, horizontalRatio);

            // A new geometry is built from the unscaled baseline and then assigned, rather than
            // changing the displayed geometry, so earlier scaling never compounds.
            var geometryGroup = (PathGeometry) geometricPath.Data.Clone();
            geometryGroup.Figures = geometryFiguresOrginal.Clone();

            foreach (PathFigure pathFigure in geometryGroup.Figures)
            {
                // Scaling is about the canvas origin, so the offset margin before the outline
                // scales together with the points.
                pathFigure.StartPoint = new Point(pathFigure.StartPoint.X * scaleRatio,
                    pathFigure.StartPoint.Y * scaleRatio);
                foreach (var pathSegment in pathFigure.Segments.Cast<LineSegment>())
                {
                    pathSegment.Point = new Point(pathSegment.Point.X * scaleRatio, pathSegment.Point.Y * scaleRatio);
                }
            }

            geometricPath.Data = geometryGroup;

            drawingArea.Width = GeometrySize.Width * scaleRatio;
            drawingArea.Height = GeometrySize.Height * scaleRatio;


            // Text items move by their unscaled Location times the ratio; this needs the items
            // created by CreatePath in specification mode.
            if (IsPrintMeasurementKnitSpecifications)
            {
                Canvas.SetLeft(baseContourTextScalingItem.Interaction,
                    ((baseContourTextScalingItem.Location.X)) * scaleRatio);
                Canvas.SetTop(baseContourTextScalingItem.Interaction,
                    ((baseContourTextScalingItem.Location.Y)) * scaleRatio);

                Canvas.SetLeft(startTextScalingItem.Interaction, (startTextScalingItem.Location.X) * scaleRatio);
                Canvas.SetTop(startTextScalingItem.Interaction, (startTextScalingItem.Location.Y) * scaleRatio);

                Canvas.SetLeft(summaryTextScalingItem.Interaction, (summaryTextScalingItem.Location.X) * scaleRatio);
                Canvas.SetTop(summaryTextScalingItem.Interaction, (summaryTextScalingItem.Location.Y) * scaleRatio);

                Canvas.SetLeft(marksTextScalingItem.Interaction, (marksTextScalingItem.Location.X) * scaleRatio);
                Canvas.SetTop(marksTextScalingItem.Interaction, (marksTextScalingItem.Location.Y) * scaleRatio);

                Canvas.SetLeft(knittingRangesTextScalingItem.Interaction,
                    (knittingRangesTextScalingItem.Location.X) * scaleRatio);
                Canvas.SetTop(knittingRangesTextScalingItem.Interaction,
                    (knittingRangesTextScalingItem.Location.Y) * scaleRatio);
            }
        }

        /// <summary>
        /// Sizes the piece for its first layout. Without specification texts it simply calls
        /// ScalePath. With them it picks a ratio, scales the outline in place, places each text
        /// through GetAnyTextPosition and records the lowest text edge. The control then gets
        /// newSize plus 2 in width and the smaller of newSize height plus 2 and that lowest edge in
        /// height.
        /// </summary>
        public void SetInitialSize(Size newSize)
        {
            var bottom = 0d;
            // Im PIS gibt es nur eine PrintPanelView wo die Pfade eingeschrankt sind durch die "PositionRestrictedPanel".
            // Dort gibt es RealPathSizeTrueScaling um die vermutliche Gr??e zu verwenden. Dieser Teil wird nach den Lineals aufgerufen, dadurch entsteht eine pr Kalkulation der Gr??e.
            if (baseContourTextScalingItem == null || IsPrintMeasurementKnitSpecifications == false)
            {
                ScalePath(newSize);
                bottom = newSize.Height + 2;
            }
            else
            {
                var textBaseSize = baseContourTextScalingItem.Dimension;
                var textStartSize = startTextScalingItem.Dimension;
                var textSummarySize = summaryTextScalingItem.Dimension;
                var textMarksSize = marksTextScalingItem.Dimension;
                var textKnittingSize = knittingRangesTextScalingItem.Dimension;

                var verticalRatio = newSize.Width / GeometrySize.Width;
                var horizontalRatio = newSize.Height / GeometrySize.Height;

                // Starting ratio is the same uniform fit ScalePath uses.
                var scaleRatio = Math.Min(verticalRatio, horizontalRatio);

                var scaleRatioRealSize = 1d;

                // Hier darf die Skalierung der Pr den aktuellen Tab nicht verkleinert werden. (Cps 33885)
                if (OutlinesOrderingPanel.IsTrueScaling == false)
                {
                    // Steps the ratio down by 0.1 while any text block at that ratio would stick
                    // out past newSize, and never leaves it below 1. Example: starting at 1.35,
                    // overflow at 1.35 and 1.25 but not at 1.15 ends at 1.15; a starting ratio of
                    // 0.8 that overflows drops to 0.7 and is then set to 1.
                    var tryAgain = false;
                    do
                    {
                        tryAgain = false;
                        var newPosition =
                            GetAnyTextPosition(baseContourTextScalingItem.Location, scaleRatio,
                                InternalItemKind.BaseContour);
                        if (newPosition.X + textBaseSize.Width > newSize.Width)
                        {
                            tryAgain = true;
                        }

                        if (newPosition.Y + textBaseSize.Height > newSize.Height)
                        {
                            tryAgain = true;
                        }

                        newPosition =
                            GetAnyTextPosition(startTextScalingItem.Location, scaleRatio, InternalItemKind.Start);
                        if (newPosition.X + textStartSize.Width > newSize.Width)
                        {
                            tryAgain = true;
                        }

                        if (newPosition.Y + textStartSize.Height > newSize.Height)
                        {
                            tryAgain = true;
                        }

                        newPosition = GetAnyTextPosition(summaryTextScalingItem.Location, scaleRatio,
                            InternalItemKind.Summary);
                        if (newPosition.X + textSummarySize.Width > newSize.Width)
                        {
                            tryAgain = true;
                        }

                        if (newPosition.Y + textSummarySize.Height > newSize.Height)
                        {
                            tryAgain = true;
                        }

                        newPosition = GetAnyTextPosition(marksTextScalingItem.Location, scaleRatio,
                            InternalItemKind.Marks);
                        if (newPosition.X + textMarksSize.Width > newSize.Width)
                        {
                            tryAgain = true;
                        }

                        if (newPosition.Y + textMarksSize.Height > newSize.Height)
                        {
                            tryAgain = true;
                        }

                        newPosition = GetAnyTextPosition(knittingRangesTextScalingItem.Location, scaleRatio,
                            InternalItemKind.KnittingRanges);
                        if (newPosition.X + textKnittingSize.Width > newSize.Width)
                        {
                            tryAgain = true;
                        }

                        if (newPosition.Y + textKnittingSize.Height > newSize.Height)
                        {
                            tryAgain = true;
                        }

                        if (tryAgain)
                        {
                            scaleRatio -= 0.1;
                            if (scaleRatio <= 1)
                            {
                                scaleRatio = 1;
                                tryAgain = false;
                            }
                        }
                    } while (tryAgain);
                }

                scaleRatioRealSize = scaleRatio;

                // Unlike ScalePath, the displayed geometry object is reused and only its figures
                // are replaced with scaled copies of the baseline.
                var geometryGroup = (PathGeometry) geometricPath.Data;
                geometryGroup.Figures = geometryFiguresOrginal.Clone();

                foreach (PathFigure pathFigure in geometryGroup.Figures)
                {
                    pathFigure.StartPoint = new Point(pathFigure.StartPoint.X * scaleRatioRealSize,
                        pathFigure.StartPoint.Y * scaleRatioRealSize);
                    foreach (var pathSegment in pathFigure.Segments.Cast<LineSegment>())
                    {
                        pathSegment.Point = new Point(pathSegment.Point.X * scaleRatioRealSize,
                            pathSegment.Point.Y * scaleRatioRealSize);
                    }
                }

                if (baseContourTextScalingItem != null && IsPrintMeasurementKnitSpecifications)
                {
                    var newPosition = GetAnyTextPosition(baseContourTextScalingItem.Location, scaleRatioRealSize,
                        InternalItemKind.BaseContour);
                    Canvas.SetLeft(baseContourTextScalingItem.Interaction, newPosition.X);
                    Canvas.SetTop(baseContourTextScalingItem.Interaction, newPosition.Y);
                    // bottom starts at 0 in this branch and follows the text blocks only, so the
                    // outline itself does not affect the control height here.
                    bottom = Math.Max(bottom, newPosition.Y + textBaseSize.Height);
                }

                if (startTextScalingItem != null && IsPrintMeasurementKnitSpecifications)
                {
                    var newPosition =
                        GetAnyTextPosition(startTextScalingItem.Location, scaleRatioRealSize, InternalItemKind.Start);
                    Canvas.SetLeft(startTextScalingItem.Interaction, newPosition.X);
                    Canvas.SetTop(startTextScalingItem.Interaction, newPosition.Y);
                    bottom = Math.Max(bottom, newPosition.Y + textStartSize.Height);
                }

                if (summaryTextScalingItem != null && IsPrintMeasurementKnitSpecifications)
                {
                    var newPosition = GetAnyTextPosition(summaryTextScalingItem.Location, scaleRatioRealSize,
                        InternalItemKind.Summary);
                    Canvas.SetLeft(summaryTextScalingItem.Interaction, newPosition.X);
                    Canvas.SetTop(summaryTextScalingItem.Interaction, newPosition.Y);
                    bottom = Math.Max(bottom, newPosition.Y + textSummarySize.Height);
                }

                if (marksTextScalingItem != null && IsPrintMeasurementKnitSpecifications)
                {
                    var newPosition =
                        GetAnyTextPosition(marksTextScalingItem.Location, scaleRatioRealSize, InternalItemKind.Marks);
                    Canvas.SetLeft(marksTextScalingItem.Interaction, newPosition.X);
                    Canvas.SetTop(marksTextScalingItem.Interaction, newPosition.Y);
                    bottom = Math.Max(bottom, newPosition.Y + textMarksSize.Height);
                }

                if (knittingRangesTextScalingItem != null && IsPrintMeasurementKnitSpecifications)
                {
                    var newPosition = GetAnyTextPosition(knittingRangesTextScalingItem.Location, scaleRatioRealSize,
                        InternalItemKind.KnittingRanges);
                    Canvas.SetLeft(knittingRangesTextScalingItem.Interaction, newPosition.X);
                    Canvas.SetTop(knittingRangesTextScalingItem.Interaction, newPosition.Y);
                    bottom = Math.Max(bottom, newPosition.Y + textKnittingSize.Height);
                }
            }

            // Example: newSize 300 x 200 with the lowest text edge at 150 gives a control of 302 x
            // 150; with the lowest edge at 260 it gives 302 x 202.
            Control.Width = newSize.Width + 2;
            Control.Height = Math.Min(newSize.Height + 2, bottom);
        }

        /// <summary>
        /// Restores a saved layout onto the control and its inner items; when true scaling is
        /// active nothing is restored. A saved scaling of exactly 0 is treated as no stored value
        /// for that item, which then keeps the placement from CreatePath or SetInitialSize.
        /// </summary>
        public void InitFromData(IPrintItemSingleShape singleShapeDataItem)
        {
            if (OutlinesOrderingPanel.IsTrueScaling)
            {
                return;
            }

            Canvas.SetLeft(Control, singleShapeDataItem.Position.X);
            Canvas.SetTop(Control, singleShapeDataItem.Position.Y);
            interaction.Rotation = singleShapeDataItem.Rotation;
            interaction.Scale = singleShapeDataItem.Scaling;
            ((UIElement) interaction).Visibility =
                !singleShapeDataItem.IsHidden ? Visibility.Visible : Visibility.Hidden;

            if (baseContourTextScalingItem != null)
            {
                if (!singleShapeDataItem.BaseContourText.Scaling.Equals(0.0))
                {
                    Canvas.SetLeft(baseContourTextScalingItem.Interaction,
                        singleShapeDataItem.BaseContourText.Position.X);
                    Canvas.SetTop(baseContourTextScalingItem.Interaction,
                        singleShapeDataItem.BaseContourText.Position.Y);
                    baseContourTextScalingItem.Interaction.Rotation = singleShapeDataItem.BaseContourText.Rotation;
                    baseContourTextScalingItem.Interaction.Scale = singleShapeDataItem.BaseContourText.Scaling;
                }
            }

            if (startTextScalingItem != null)
            {
                if (!singleShapeDataItem.StartText.Scaling.Equals(0.0))
                {
                    Canvas.SetLeft(startTextScalingItem.Interaction, singleShapeDataItem.StartText.Position.X);
                    Canvas.SetTop(startTextScalingItem.Interaction, singleShapeDataItem.StartText.Position.Y);
                    startTextScalingItem.Interaction.Rotation = singleShapeDataItem.StartText.Rotation;
                    startTextScalingItem.Interaction.Scale = singleShapeDataItem.StartText.Scaling;
                }
            }

            if (summaryTextScalingItem != null)
            {
                if (!singleShapeDataItem.SummaryText.Scaling.Equals(0.0))
                {
                    Canvas.SetLeft(summaryTextScalingItem.Interaction, singleShapeDataItem.SummaryText.Position.X);
                    Canvas.SetTop(summaryTextScalingItem.Interaction, singleShapeDataItem.SummaryText.Position.Y);
                    summaryTextScalingItem.Interaction.Rotation = singleShapeDataItem.SummaryText.Rotation;
                    summaryTextScalingItem.Interaction.Scale = singleShapeDataItem.SummaryText.Scaling;
                }
            }

            if (marksTextScalingItem != null)
            {
                if (!singleShapeDataItem.MarksText.Scaling.Equals(0.0))
                {
                    Canvas.SetLeft(marksTextScalingItem.Interaction, singleShapeDataItem.MarksText.Position.X);
                    Canvas.SetTop(marksTextScalingItem.Interaction, singleShapeDataItem.MarksText.Position.Y);
                    marksTextScalingItem.Interaction.Rotation = singleShapeDataItem.MarksText.Rotation;
                    marksTextScalingItem.Interaction.Scale = singleShapeDataItem.MarksText.Scaling;
                }
            }

            if (knittingRangesTextScalingItem != null)
            {
                if (!singleShapeDataItem.KnittingRangesText.Scaling.Equals(0.0))
                {
                    Canvas.SetLeft(knittingRangesTextScalingItem.Interaction,
                        singleShapeDataItem.KnittingRangesText.Position.X);
                    Canvas.SetTop(knittingRangesTextScalingItem.Interaction,
                        singleShapeDataItem.KnittingRangesText.Position.Y);
                    knittingRangesTextScalingItem.Interaction.Rotation =
                        singleShapeDataItem.KnittingRangesText.Rotation;
                    knittingRangesTextScalingItem.Interaction.Scale = singleShapeDataItem.KnittingRangesText.Scaling;
                }
            }

            if (vectorInteraction != null)
            {
                if (!singleShapeDataItem.Vector.Scaling.Equals(0.0))
                {
                    Canvas.SetLeft(vectorInteraction, singleShapeDataItem.Vector.Position.X);
                    Canvas.SetTop(vectorInteraction, singleShapeDataItem.Vector.Position.Y);
                    vectorInteraction.Rotation = singleShapeDataItem.Vector.Rotation;
                    vectorInteraction.Scale = singleShapeDataItem.Vector.Scaling;
                }
            }

            // Stroke thickness follows the outer scaling so it matches the restored zoom.
            UpdateScale(singleShapeDataItem.Scaling);
        }

        /// <summary>
        /// Mirrors InitFromData by copying rotation, scale and canvas position of each existing
        /// inner item into the writable print item. Canvas.GetLeft and GetTop give NaN for an
        /// element never positioned, e.g. vectorInteraction before InitFromData placed it.
        /// </summary>
        public void SetDataFromCurrent(IPrintItemSingleShapeRw printItemSingleShapeRw)
        {
            if (baseContourTextScalingItem != null)
            {
                printItemSingleShapeRw.BaseContourText.Rotation = baseContourTextScalingItem.Interaction.Rotation;
                printItemSingleShapeRw.BaseContourText.Scaling = baseContourTextScalingItem.Interaction.Scale;
                printItemSingleShapeRw.BaseContourText.Position = new Position<double>(
                    Canvas.GetLeft(baseContourTextScalingItem.Interaction),
                    Canvas.GetTop(baseContourTextScalingItem.Interaction));
            }

            if (startTextScalingItem != null)
            {
                printItemSingleShapeRw.StartText.Rotation = startTextScalingItem.Interaction.Rotation;
                printItemSingleShapeRw.StartText.Scaling = startTextScalingItem.Interaction.Scale;
                printItemSingleShapeRw.StartText.Position =
                    new Position<double>(Canvas.GetLeft(startTextScalingItem.Interaction),
                        Canvas.GetTop(startTextScalingItem.Interaction));
            }

            if (summaryTextScalingItem != null)
            {
                printItemSingleShapeRw.SummaryText.Rotation = summaryTextScalingItem.Interaction.Rotation;
                printItemSingleShapeRw.SummaryText.Scaling = summaryTextScalingItem.Interaction.Scale;
                printItemSingleShapeRw.SummaryText.Position =
                    new Position<double>(Canvas.GetLeft(summaryTextScalingItem.Interaction),
                        Canvas.GetTop(summaryTextScalingItem.Interaction));
            }

            if (marksTextScalingItem != null)
            {
                printItemSingleShapeRw.MarksText.Rotation = marksTextScalingItem.Interaction.Rotation;
                printItemSingleShapeRw.MarksText.Scaling = marksTextScalingItem.Interaction.Scale;
                printItemSingleShapeRw.MarksText.Position = new Position<double>(
                    Canvas.GetLeft(marksTextScalingItem.Interaction),
                    Canvas.GetTop(marksTextScalingItem.Interaction));
            }

            if (knittingRangesTextScalingItem != null)
            {
                printItemSingleShapeRw.KnittingRangesText.Rotation = knittingRangesTextScalingItem.Interaction.Rotation;
                printItemSingleShapeRw.KnittingRangesText.Scaling = knittingRangesTextScalingItem.Interaction.Scale;
                printItemSingleShapeRw.KnittingRangesText.Position = new Position<double>(
                    Canvas.GetLeft(knittingRangesTextScalingItem.Interaction),
                    Canvas.GetTop(knittingRangesTextScalingItem.Interaction));
            }

            if (vectorInteraction != null)
            {
                printItemSingleShapeRw.Vector.Rotation = vectorInteraction.Rotation;
                printItemSingleShapeRw.Vector.Scaling = vectorInteraction.Scale;
                printItemSingleShapeRw.Vector.Position =
                    new Position<double>(Canvas.GetLeft(vectorInteraction), Canvas.GetTop(vectorInteraction));
            }
        }

        /// <summary>
        /// Thins the outline stroke as the scale grows: 1 - scale / 5 with a floor of 0.2. Example:
        /// scale 2 gives 0.6, scale 4 and above give 0.2; any scale up to 1 gives 1, so just above
        /// 1 the stroke drops to about 0.8.
        /// </summary>
        public void UpdateScale(double scale)
        {
            if (scale > 1)
            {
                var divider = 1 - scale / 5;
                if (divider < 0.2)
                {
                    divider = 0.2;
                }

                geometricPath.StrokeThickness = divider;
            }
            else
            {
                geometricPath.StrokeThickness = 1;
            }
        }

        /// <summary>
        /// Maps a stored text location to canvas coordinates at the given scale. A location of
        /// exactly (0, 0) counts as absent and gets a default per kind, e.g. geometry 40 x 30 at
        /// scale 2 puts the base text at (40, 30), start at (0, 60), summary at (80, 0), marks at
        /// (1, 1) and knitting ranges at (80, 60).
        /// </summary>
        private Point GetAnyTextPosition(Point location, double scale, InternalItemKind internalItemKind)
        {
            Point newPosition;

            if (location.X.Equals(0) && location.Y.Equals(0))
            {
                // With true scaling the defaults use RealPathSizeTrueScaling and ignore the scale
                // argument; the Vector kind has no default and throws in both switches.
                if (OutlinesOrderingPanel.IsTrueScaling == false)
                {
                    switch (internalItemKind)
                    {
                        case InternalItemKind.BaseContour:
                            newPosition = new Point(GeometrySize.Width * scale / 2, GeometrySize.Height * scale / 2);
                            break;
                        case InternalItemKind.Start:
                            newPosition = new Point(0, GeometrySize.Height * scale);
                            break;
                        case InternalItemKind.Summary:
                            newPosition = new Point(GeometrySize.Width * scale, 0);
                            break;
                        case InternalItemKind.Marks:
                            newPosition = new Point(1, 1);
                            break;
                        case InternalItemKind.KnittingRanges:
                            newPosition = new Point(GeometrySize.Width * scale, GeometrySize.Height * scale);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                else
                {
                    switch (internalItemKind)
                    {
                        case InternalItemKind.BaseContour:
                            newPosition = new Point(RealPathSizeTrueScaling.Width / 2,
                                RealPathSizeTrueScaling.Height / 2);
                            break;
                        case InternalItemKind.Start:
                            newPosition = new Point(0, RealPathSizeTrueScaling.Height);
                            break;
                        case InternalItemKind.Summary:
                            newPosition = new Point(RealPathSizeTrueScaling.Width, 0);
                            break;
                        case InternalItemKind.Marks:
                            newPosition = new Point(1, 1);
                            break;
                        case InternalItemKind.KnittingRanges:
                            newPosition = new Point(RealPathSizeTrueScaling.Width, RealPathSizeTrueScaling.Height);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }
            else
            {
                // Any other location is scaled and measured from the horizontal middle and the
                // bottom of the scaled geometry, ignoring the kind. Example: geometry 40 x 30,
                // scale 2, location (5, 10) gives (40 + 10, 60 - 20) = (50, 40).
                newPosition = new Point(GeometrySize.Width * scale / 2 + location.X * scale,
                    GeometrySize.Height * scale - location.Y * scale);
            }

            return newPosition;
        }

        /// <summary>
        /// Finds which inner interaction raised the change by comparing the sender with each one
        /// and re-raises it as InternalChanged with the matching kind; null items are skipped, so a
        /// sender matching none of them raises nothing.
        /// </summary>
        private void OnInsideInteractionChanged(object sender, EventArgs<TransformMode, double, double> e)
        {
            if (baseContourTextScalingItem != null && sender.Equals(baseContourTextScalingItem.Interaction))
            {
                InternalChanged?.Invoke(this,
                    new EventArgs<InternalItemKind, TransformMode, double, double>(InternalItemKind.BaseContour,
                        e.FirstArgument, e.SecondArgument, e.ThirdArgument));
            }

            if (startTextScalingItem != null && sender.Equals(startTextScalingItem.Interaction))
            {
                InternalChanged?.Invoke(this,
                    new EventArgs<InternalItemKind, TransformMode, double, double>(InternalItemKind.Start,
                        e.FirstArgument, e.SecondArgument, e.ThirdArgument));
            }

            if (summaryTextScalingItem != null && sender.Equals(summaryTextScalingItem.Interaction))
            {
                InternalChanged?.Invoke(this,
                    new EventArgs<InternalItemKind, TransformMode, double, double>(InternalItemKind.Summary,
                        e.FirstArgument, e.SecondArgument, e.ThirdArgument));
            }

            if (marksTextScalingItem != null && sender.Equals(marksTextScalingItem.Interaction))
            {
                InternalChanged?.Invoke(this,
                    new EventArgs<InternalItemKind, TransformMode, double, double>(InternalItemKind.Marks,
                        e.FirstArgument, e.SecondArgument, e.ThirdArgument));
            }

            if (knittingRangesTextScalingItem != null && sender.Equals(knittingRangesTextScalingItem.Interaction))
            {
                InternalChanged?.Invoke(this,
                    new EventArgs<InternalItemKind, TransformMode, double, double>(InternalItemKind.KnittingRanges,
                        e.FirstArgument, e.SecondArgument, e.ThirdArgument));
            }

            if (vectorInteraction != null && sender.Equals(vectorInteraction))
            {
                InternalChanged?.Invoke(this,
                    new EventArgs<InternalItemKind, TransformMode, double, double>(InternalItemKind.Vector,
                        e.FirstArgument, e.SecondArgument, e.ThirdArgument));
            }
        }

        /// <summary>
        /// 96 units per inch over 2.54 cm per inch, so 2.54 cm becomes 96.
        /// </summary>
        private double CmInDpi(double cm)
        {
            return cm * 96.0 / 2.54;
        }

        /// <summary>
        /// Walks the base element's steppings from the origin, accumulating X and Y, and returns
        /// the largest leftward X distance and the largest upward Y reached. Example: running
        /// points (-3, 1), (2, 4), (-1, -2) give offsets (3, 4), which move the leftmost point to X
        /// 0 and the highest point to screen Y 0.
        /// </summary>
        private Size CalculateLeftOffset(IRasterizeInformation[] shapeMainLineVectors)
        {
            var lastPoint = new Point(0, 0);
            var offsetX = 0.0;
            var offsetY = 0.0;

            var shapeLineItems = SingleShapeDataViewModel.SingleShape.TableShapeLine;

            var setStartPoint = true;
            var setStartPointAdditional = true;

            // Same pairing of steppings with keys as in CreatePath, so the accumulated points
            // follow the same run as the drawn figure.
            foreach (var shapeLineVectors in shapeMainLineVectors)
            {
                if (shapeLineVectors.SteppingsInCm != null)
                    if (shapeLineVectors.ShapeLineKeys != null)
                    {
                        var steppingsListInCm = shapeLineVectors.SteppingsInCm.ToList();
                        var shapeLineKeysList = shapeLineVectors.ShapeLineKeys.ToList();

                        for (var i = 0; i < steppingsListInCm.Count; i++)
                        {
                            var subPosition = steppingsListInCm[i];
                            var currentShapeLineKey = shapeLineKeysList[i];

                            var shapeLineSimple = shapeLineItems[currentShapeLineKey];
                            if (false /* shapeLineSimple.LineLocationForMainLine == LineLocation.OnMainContour: other version */)
                            {
                                if (setStartPoint)
                                {
                                    lastPoint = new Point(0,0);
                                    setStartPoint = false;
                                }
                            }
                            else
                            {
                                if (setStartPointAdditional)
                                {
                                    lastPoint = new Point(0, 0);
                                    setStartPointAdditional = false;
                                }
                            }

                            lastPoint.X += subPosition.X;
                            lastPoint.Y += subPosition.Y;

                            if (lastPoint.X < 0)
                            {
                                offsetX = Math.Max(offsetX, Math.Abs(lastPoint.X));
                            }

                            if (lastPoint.Y > 0)
                            {
                                offsetY = Math.Max(offsetY, lastPoint.Y);
                            }
                        }
                    }
            }

            return new Size(offsetX, offsetY);
        }

        /// <summary>
        /// One specification text: Location is its unscaled canvas anchor, Dimension the size every
        /// fit check uses, and Interaction the movable wrapper that shows TextControl.
        /// </summary>
        public class TextScalingItem
        {
            private FrameworkElement textControl;

            public TransformInteraction Interaction { get; set; }

            /// <summary>
            /// Setting the control also makes it the interaction's content, so Interaction must
            /// already be assigned or the setter throws.
            /// </summary>
            public FrameworkElement TextControl
            {
                get => textControl;
                set
                {
                    textControl = value;
                    Interaction.Content = textControl;
                }
            }

            public Point Location { get; set; }

            public Size Dimension { get; set; }
        }
    }
}
