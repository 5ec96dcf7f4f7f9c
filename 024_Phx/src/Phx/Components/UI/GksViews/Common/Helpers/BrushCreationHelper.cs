/*
 * Builds brushes for a shape view: a stretched thumbnail of a pattern element, colour bands of a
 * knitting range stacked from bottom to top, a tiled checker or stripe fill, and a tiled grid of
 * stitch cells. The knitting-range fill puts the band gradient in a rectangle inside a visual
 * brush, and on a control bar it can add an error marker. When a range has no steppings, the
 * gradient falls back to the red checker or stripe pattern. Band colours come from table items
 * looked up by key, and the show mode picks which colour of each item is used.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    /// <summary>
    /// Hilfsklasse zum erstellen von Pinseln
    /// </summary>
    public static class BrushCreationHelper
    {
        /// <summary>
        /// Returns null when either argument is null. The thumbnail's pixel size comes from scaling
        /// the larger of the needle and row counts to a target that depends on its range, which
        /// keeps the aspect ratio. The brush stretches the image to fill, so this size sets how
        /// much detail it has rather than how large it is shown.
        /// </summary>
        internal static ImageBrush CreateImage(Data.PatternData.KnittingElements.IPatternElementData patternElementData, Phx.Components.UI.GksViews.Common.ViewModels.GksViewViewModelBase gksViewViewModelBase)
        {
            if (patternElementData == null)
            {
                return null;
            }

            if (gksViewViewModelBase == null)
            {
                return null;
            }

            var zoomFactor = (int)gksViewViewModelBase.Zoom;
            zoomFactor = zoomFactor < 30 ? 30 : zoomFactor;
            zoomFactor = zoomFactor > 90 ? 90 : zoomFactor;
            
            var nrOfNeedles = patternElementData.StateData.NrOfNeedles;
            var nrOfRows = patternElementData.StateData.NrOfRows;
            
            // Example: 40 needles by 20 rows gives a max of 40, which falls in the 50 band with
            // factor 5, so the image is 200 by 100. Convert.ToInt16 rounds to the nearest whole
            // number, with ties going to even.
            var max = Math.Max(nrOfNeedles, nrOfRows);

            // Very large patterns are shrunk to 700 on the long side, so 2000 by 1000 becomes 700
            // by 350.
            if (max >= 1000)
            {
                var factor = (700 / (double)max);
                nrOfNeedles = Convert.ToInt16(nrOfNeedles * factor);
                nrOfRows = Convert.ToInt16(nrOfRows * factor);
            }
            else if (max <= 10)
            {
                // An empty pattern, with both counts zero, keeps factor 0 and gets a 0 by 0 size,
                // which the Math.Max below lifts to 1 by 1.
                var factor = max == 0 ? 0 : (700 / (double)max);
                nrOfNeedles = Convert.ToInt16(nrOfNeedles * factor);
                nrOfRows = Convert.ToInt16(nrOfRows * factor);
            }
            else if (max <= 20)
            {
                var factor = (300 / (double)max);
                nrOfNeedles = Convert.ToInt16(nrOfNeedles * factor);
                nrOfRows = Convert.ToInt16(nrOfRows * factor);
            }
            else if (max <= 50)
            {
                var factor = (200 / (double)max);
                nrOfNeedles = Convert.ToInt16(nrOfNeedles * factor);
                nrOfRows = Convert.ToInt16(nrOfRows * factor);
            }
            else if (max <= 100)
            {
                var factor = (488 / (double)max);
                nrOfNeedles = Convert.ToInt16(nrOfNeedles * factor);
                nrOfRows = Convert.ToInt16(nrOfRows * factor);
            }
            else
            {
                // Counts from 101 to 999 are scaled to 900 on the long side, so they may grow or
                // shrink.
                var factor = (900 / (double) max);
                nrOfNeedles = Convert.ToInt16(nrOfNeedles * factor);
                nrOfRows = Convert.ToInt16(nrOfRows * factor);
            }

            // Each side is kept at least 1, which also catches a short side that rounds to 0: 1 by
            // 2000 gives 0 needles after scaling.
            Dimension<int> imageDimension = new Dimension<int>(Math.Max(1, nrOfNeedles), Math.Max(1, nrOfRows));

            ImageBrush imageBrush = new ImageBrush(patternElementData.StateData.CreateThumbnail(imageDimension));
            

            imageBrush.Stretch = Stretch.Fill;
            imageBrush.AlignmentX = AlignmentX.Center;
            imageBrush.AlignmentY = AlignmentY.Center;
            // Freezing makes the brush read-only, so it can be shared across threads and needs no
            // change tracking.
            imageBrush.Freeze();
            return imageBrush;
        }

        /// <summary>
        /// Colours run upward, with StartPoint at the bottom and EndPoint at the top, so offset 0
        /// is the bottom edge of the range and 1 is its top.
        /// </summary>
        internal static System.Windows.Media.Brush CreateKnittingRangeGradientFillBrush(GksSingleShapeViewModel gksSingleShapeViewModel, KnittingRangeShowMode knittingRangeShowMode, KnittingRangePlacementViewModel knittingRangePlacementViewModel)
        {
            var linearGradientBrush = new LinearGradientBrush
            {
                StartPoint = new Point(0.5, 1),
                EndPoint = new Point(0.5, 0),
            };
            var knittingRangePlacementDataViewModel = knittingRangePlacementViewModel.KnittingRangePlacementDataViewModel;

            double offset = 0;

            // Steppings are read in stitches or cm to match the unit of HeightInCmOrStitches, so
            // each stepping divided by the height is that band's fraction of the range.
            var steppingsValuesInCmOrStitches = knittingRangePlacementViewModel.GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit ? knittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.YSteppingsInStitches.Select(s => (double)s).ToArray() : knittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.YSteppingsInCm;

            if (steppingsValuesInCmOrStitches.Any())
            {
                var heightInCmOrStitches = knittingRangePlacementViewModel.HeightInCmOrStitches;

                // The stepping list is repeated until the bands reach the top. If every stepping
                // is zero, or the height is infinite, offset never grows and the loop stops.
                while (offset < 1)
                {
                    var previousOffset = offset;
                    // Example: height 10 with steppings 2 and 3 gives bands from 0 to 0.2 and from
                    // 0.2 to 0.5 in the first pass, then from 0.5 to 0.7 and from 0.7 to 1.0 in
                    // the second pass, after which offset reaches 1 and the loop ends. The last
                    // band can run past 1.
                    for (int i = 0; i < steppingsValuesInCmOrStitches.Length; i++)
                    {
                        var currentStepping = steppingsValuesInCmOrStitches[i];

                        double rateToComplete = currentStepping/heightInCmOrStitches;

                        // The key list is read at the same index as the stepping, so it needs at
                        // least as many entries as there are steppings. A key not found among the
                        // table items gives a transparent band.
                        var tableItemKnittingRangeViewModel = knittingRangePlacementDataViewModel.KnittingRangeViewModel.TableKnittingRangeViewModel.Items.FirstOrDefault(r => r.Key.Equals(knittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.KnittingRangeTableItemKeys[i]));
                        var colorDataElement = GetKnittingRangeYarnOrItemColor(tableItemKnittingRangeViewModel, knittingRangeShowMode);

                        // Two stops of the same colour at the two ends of a band make a solid band
                        // with hard edges instead of a blend.
                        var gradientStop1 = new GradientStop {Color = colorDataElement, Offset = offset};
                        var gradientStop2 = new GradientStop {Color = colorDataElement, Offset = offset + rateToComplete};

                        linearGradientBrush.GradientStops.Add(gradientStop1);
                        linearGradientBrush.GradientStops.Add(gradientStop2);
                        offset += rateToComplete;
                    }

                    if (!(offset > previousOffset))
                    {
                        break;
                    }
                }

                return linearGradientBrush;
            }
            else
            {
                // With no steppings, the range is drawn with the startup pattern in red.
                return CreateStartupContourBrush(knittingRangePlacementViewModel.GksSingleShapeViewModel, Brushes.Red);
            }
        }

        /// <summary>
        /// Puts the band gradient in a rectangle as tall as the range, in cm or stitches, inside a
        /// visual brush with no stretch and anchored at the top left, so the rectangle keeps its
        /// own size. On a control bar the rectangle uses the bar width, otherwise it is 1000 wide.
        /// </summary>
        internal static System.Windows.Media.Brush CreateKnittingRangeYarnOrItemFillBrush(GksSingleShapeViewModel gksSingleShapeViewModel, KnittingRangePlacementViewModel knittingRangePlacementViewModel, KnittingRangeShowMode knittingRangeShowMode, bool isControlBar = false)
        {
            VisualBrush visualBrush = new VisualBrush();
            visualBrush.Stretch = Stretch.None;
            visualBrush.AlignmentY = AlignmentY.Top;
            visualBrush.AlignmentX = AlignmentX.Left;
            var rectangle = new Rectangle
            {
                Height = knittingRangePlacementViewModel.HeightInCmOrStitches,
                Width = isControlBar ? UserControls.ShapeShared.Helpers.GeometryHelpers.KnittingRangeControlBarWidth : 1000,
            };

            // With a negative-height error the rectangle stays unfilled and no gradient is built
            // for it.
            if (!knittingRangePlacementViewModel.KnittingRangePlacementDataViewModel.IsHeightNegativeError)
            {
                rectangle.Fill = CreateKnittingRangeGradientFillBrush(gksSingleShapeViewModel, knittingRangeShowMode, knittingRangePlacementViewModel);   
            }

            // The canvas is 1 by 1, but a Canvas does not clip its children by default, so the
            // larger rectangle still draws.
            var container = new Canvas
            {
                Width = 1,
                Height = 1,
            };
            container.Children.Add(rectangle);

            // Only a control bar shows the error, as a square the width of the bar. It is added
            // last, so it lies over the unfilled rectangle at the top left.
            if (isControlBar)
            {
                var errorRectSize = UserControls.ShapeShared.Helpers.GeometryHelpers.KnittingRangeControlBarWidth;
                if (knittingRangePlacementViewModel.KnittingRangePlacementDataViewModel.IsHeightNegativeError)
                {
                    var errorMarker = new Rectangle
                    {
                        Height = errorRectSize,
                        Width = errorRectSize,
                        Fill = UserControls.ShapeShared.Helpers.GeometryHelpers.ErrorBrush,
                        Margin = new Thickness(0),
                    };
                    container.Children.Add(errorMarker);
                }
            }
            visualBrush.Visual = container;

            return visualBrush;
        }

        /// <summary>
        /// Tiled pattern drawn in LightGray unless defaultBrush is given. Viewport units are
        /// absolute, so the tile size is in the view's units rather than relative to the area being
        /// filled.
        /// </summary>
        internal static DrawingBrush CreateStartupContourBrush(GksSingleShapeViewModel gksSingleShapeViewModel, SolidColorBrush defaultBrush = null)
        {
            var aDrawingBrush = new DrawingBrush();
            double size = 1;
            var aDrawingGroup = new DrawingGroup();
            var colorBrush = defaultBrush ?? Brushes.LightGray;
            var colorBrush2 = Brushes.Transparent;
            // In stitch units, four 1 by 1 cells make a 2 by 2 checkerboard, filled at the top
            // left and the bottom right.
            if (gksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit)
            {
                aDrawingGroup.Children.Add(new GeometryDrawing(colorBrush, null, new RectangleGeometry(new Rect(0, 0, size, size))));
                aDrawingGroup.Children.Add(new GeometryDrawing(colorBrush2, null, new RectangleGeometry(new Rect(size, 0, size, size))));
                aDrawingGroup.Children.Add(new GeometryDrawing(colorBrush2, null, new RectangleGeometry(new Rect(0, size, size, size))));
                aDrawingGroup.Children.Add(new GeometryDrawing(colorBrush, null, new RectangleGeometry(new Rect(size, size, size, size))));
                aDrawingBrush.Viewport = new Rect(0, 0, size * 2, size * 2);
            }
            else
            {
                // In cm, one filled and one transparent 0.7 cell together span 1.4 by 0.7. The
                // brush's default Fill stretch squeezes that into the 0.7 square tile, so each
                // tile is half colour and half clear, which gives vertical stripes.
                size = 0.7;
                aDrawingGroup.Children.Add(new GeometryDrawing(colorBrush, null, new RectangleGeometry(new Rect(0, 0, size, size))));
                aDrawingGroup.Children.Add(new GeometryDrawing(colorBrush2, null, new RectangleGeometry(new Rect(size, 0, size, size))));
                aDrawingBrush.Viewport = new Rect(0, 0, size, size);
            }

            aDrawingBrush.Drawing = aDrawingGroup;
            aDrawingBrush.ViewportUnits = BrushMappingMode.Absolute;
            aDrawingBrush.TileMode = TileMode.Tile;
            aDrawingBrush.Freeze();
            return aDrawingBrush;
        }

        /// <summary>
        /// Grid that starts at the origin, passing (0, 0) as the offset.
        /// </summary>
        internal static DrawingBrush CreateStitchRasterBrush(GksSingleShapeViewModel gksSingleShapeViewModel, Key16 stitchDensityKey, SolidColorBrush gridBrush = null)
        {
            return CreateStitchRasterBrush(gksSingleShapeViewModel, stitchDensityKey, new Point(), gridBrush);
        }

        /// <summary>
        /// Outlines one stitch-density cell as a tile and repeats it, so lines fall every cell
        /// width across and every cell height down. viewPortOffset moves where the grid starts, and
        /// the far corner of the tile comes from Addition with the cell width and height.
        /// </summary>
        internal static DrawingBrush CreateStitchRasterBrush(GksSingleShapeViewModel gksSingleShapeViewModel, Key16 stitchDensityKey, Point viewPortOffset = default, SolidColorBrush gridBrush = null)
        {
            var stitchDensitySize = SingleShapeHelper.GetStitchDensitySizeInUnitSize(gksSingleShapeViewModel, stitchDensityKey);

            var aDrawingBrush = new DrawingBrush();
            // The pen width is in the same units as the cell size, so the line stays thin compared
            // with one cell.
            var borderWidth = gksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit ? 0.02 : 0.01;

            var pen = new Pen(gridBrush ?? Brushes.CornflowerBlue, borderWidth);
            var geometryDrawing = new GeometryDrawing(Brushes.Transparent, pen, new RectangleGeometry(new Rect(0, 0, stitchDensitySize.Width, stitchDensitySize.Height)));
            
            aDrawingBrush.Drawing = geometryDrawing;
            aDrawingBrush.Viewport = new Rect(viewPortOffset, viewPortOffset.Addition(stitchDensitySize.Width, stitchDensitySize.Height));
            aDrawingBrush.ViewportUnits = BrushMappingMode.Absolute;
            aDrawingBrush.TileMode = TileMode.Tile;
            aDrawingBrush.Freeze();

            return aDrawingBrush;
        }

        /// <summary>
        /// A null item gives transparent. Item mode uses the item's own colour, yarn mode uses the
        /// colour of its yarn, and CA mode uses the colour of the knitting action if that action is
        /// an IModuleViewModelBase. Any other mode, a failed cast or a null colour falls back to
        /// transparent.
        /// </summary>
        private static Color GetKnittingRangeYarnOrItemColor(ITableItemKnittingRangeViewModel tableItemKnittingRangeViewModel, KnittingRangeShowMode knittingRangeShowMode)
        {
            if (tableItemKnittingRangeViewModel == null)
            {
                return Colors.Transparent;
            }

            DataColor dataColor = null;

            switch (knittingRangeShowMode)
            {
                case KnittingRangeShowMode.TableItemColorsVisible:
                    dataColor = tableItemKnittingRangeViewModel.ItemColor;
                    break;
                case KnittingRangeShowMode.YarnColorsVisible:
                    dataColor = tableItemKnittingRangeViewModel.YarnColorViewModel.ItemColor;
                    break;
                case KnittingRangeShowMode.CaColorsVisible:
                    var knitElementRefViewModel = tableItemKnittingRangeViewModel.ColorArrangementKnittingActionIdentifierViewModel.KnittingActionViewModel as IModuleViewModelBase;
                    if (knitElementRefViewModel != null)
                    {
                        dataColor = knitElementRefViewModel.DataColor;
                    }
                    break;
            }

            return dataColor?.Color ?? Colors.Transparent;
        }
    }
}
