using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using GongSolutions.Wpf.DragDrop;
using Phx.Components.Data.PatternData.Elements.Generic;
using Phx.Components.Data.PatternData.KnittingData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls.Elements;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Tables.Element;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions;
using Phx.Extensions.UI;
using ActiproSoftware.Shared;
using Phx.Extensions.Collections.Specialized;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.Base;
using Phx.Components.Data.PatternData.Elements;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    /// <summary>Add on to Base layer by image or brush for overlays, power outline overlays.</summary>
    internal class ImageOrBrushAddOn
    {
        /// <summary>Outside brush.</summary>
        private readonly SolidColorBrush outsideBrush = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255));
        /// <summary>Initializes a new instance of the <see cref="ImageOrBrushAddOn" /> class.</summary>
        /// <param name="tableItemShapeMarkViewModel">The table item shape mark view model.</param>
        /// <param name="gksSingleShapeViewModel">The GKS single shape view model.</param>
        /// <param name="isImageVisible">if set to <c>true</c> then image is visible.</param>
        internal ImageOrBrushAddOn(
            ITableItemShapeMarkViewModel tableItemShapeMarkViewModel,
            GksSingleShapeViewModel gksSingleShapeViewModel,
            bool isImageVisible)
        {
            TableItemShapeMarkViewModel = tableItemShapeMarkViewModel;
            IsImageVisible = isImageVisible;
            GksSingleShapeViewModel = gksSingleShapeViewModel;
            // The stitch density size converts stitch counts into view units for every later
            // offset and image size.
            var stitchDensityPatternVariantKey = gksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternKey;
            Size stitchDensitySize = SingleShapeHelper.GetStitchDensitySizeInUnitSize(gksSingleShapeViewModel, stitchDensityPatternVariantKey);
            StitchDensitySize = stitchDensitySize;
            // The image brush is built at once only for pattern elements; other knitting actions
            // get no image here.
            if (tableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel is IPatternElementViewModelBase knittingActionViewModel)
            {
                ImageBrush = BrushCreationHelper.CreateImage(knittingActionViewModel.PatternElementData, GksSingleShapeViewModel.GksViewViewModelBase);
            }
        }

        /// <summary>
        /// Holds the image rectangle intersected with the shape body; it stays null unless
        /// InitializeImage finds a pattern element.
        /// </summary>
        public CombinedGeometry CombinedGeometry { get; set; }

        /// <summary>Gets the GKS single shape view model.</summary>
        public GksSingleShapeViewModel GksSingleShapeViewModel { get; }

        /// <summary>Gets or sets the image brush.</summary>
        public ImageBrush ImageBrush { get; set; }

        /// <summary>Gets or sets a value indicating whether this instance is image visible.</summary>
        public bool IsImageVisible { get; set; }

        /// <summary>Gets or sets a value indicating whether this instance is image visible forced.</summary>
        public bool IsImageVisibleForced { get; set; }

        /// <summary>Gets or sets the symbol brush.</summary>
        public DrawingBrush SymbolBrush { get; set; }

        /// <summary>Gets the table item shape mark view model.</summary>
        public ITableItemShapeMarkViewModel TableItemShapeMarkViewModel { get; }

        /// <summary>Gets or sets the undefined rect.</summary>
        public Rect UndefinedRect { get; set; }

        /// <summary>Gets or sets the size of the bitmap in WPF view.</summary>
        /// <value>The size of the bitmap.</value>
        private Size BitmapSizeInViewUnit { get; set; }

        /// <summary>Gets or sets the size of the stitch density by multiplying the stitch density pattern size by pitch unit size.</summary>
        /// <value>The size of the stitch density.</value>
        private Size StitchDensitySize { get; }

        /// <summary>Calculates the anchor alignment offset for top left alignment state.</summary>
        /// <param name="contenSize">Size of the conten.</param>
        public Point CalculateAnchorAlignmentOffset(Size contenSize)
        {
            // the marks translation property will be interpreted as translation in the opposite direction
            Point topLeftOffset = new Point(
                TableItemShapeMarkViewModel.OffsetXInStitchesAtShapeLine,
                TableItemShapeMarkViewModel.OffsetYInStitchesAtShapeLine.Invert()).Multiply(StitchDensitySize);

            // Without an alignment item the offset is treated as top left.
            var anchor = (ShapeSideAnchor?)TableItemShapeMarkViewModel.SelectedShapeMarkAlignmentItemViewModel?.Value;
            if (anchor != null)
            {
                switch (anchor)
                {
                    case ShapeSideAnchor.LeftTop:
                        // The other anchors shift the content back by its width or height so that
                        // its named corner lands on the offset point.
                        return topLeftOffset;
                    case ShapeSideAnchor.RightTop:
                        return topLeftOffset.SubtractX(contenSize.Width);
                    case ShapeSideAnchor.LeftBottom:
                        return topLeftOffset.SubtractY(contenSize.Height);
                    case ShapeSideAnchor.RightBottom:
                        return topLeftOffset.Subtract(contenSize);
                }
            }

            return topLeftOffset;
        }

        /// <summary>Initializes the image from bas layers or simply adds the icons for overlays and power outlines.</summary>
        /// <param name="uiPoint">The initial position of the table item which might be moved by the offset after creation.</param>
        public void InitializeImage(Point uiPoint, double zoomRescalingFactor)
        {
            // The default icon area is 7 or 10 stitch-density units square depending on the unit
            // mode; a pattern element replaces it with its needle and row counts.
            var patternBasePitchResolution = GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit ? 7 : 10;

            BitmapSizeInViewUnit = new Size(patternBasePitchResolution, patternBasePitchResolution).Multiply(StitchDensitySize);
            if (false /* other version: TableItemShapeMarkViewModel.MarkContentKind.Equals(MarkContentKind.ConstructionElement) (MarkContentKind holds no ConstructionElement) */)
            {
                if (TableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel != null)
                {
                    // Construction elements only show an icon and never get an image or clipping
                    // geometry.
                    SymbolBrush = Phx.ImageLibrary.LoadDrawingBrush("KnittingElement16");
                }
            }
            else
            {
                if (TableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel is IPatternElementViewModelBase knittingActionViewModel)
                {
                    ImageBrush = BrushCreationHelper.CreateImage(knittingActionViewModel.PatternElementData, GksSingleShapeViewModel.GksViewViewModelBase);
                    // The brushes and geometries are frozen so they can be shared across draws
                    // without change tracking.
                    ImageBrush.Freeze();
                    SymbolBrush = Phx.ImageLibrary.LoadDrawingBrush("PatternElement16");
                    // A pattern element of 20 needles by 30 rows at a density size of 2 by 3 gives
                    // a 40 by 90 image area.
                    BitmapSizeInViewUnit = new Size(knittingActionViewModel.PatternElementData.StateData.NrOfNeedles, knittingActionViewModel.PatternElementData.StateData.NrOfRows).Multiply(StitchDensitySize);
                    var rectangle = new RectangleGeometry(new Rect(uiPoint.Addition(CalculateAnchorAlignmentOffset(BitmapSizeInViewUnit)), BitmapSizeInViewUnit));
                    rectangle.Freeze();
                    // Intersecting with the body geometry clips the image to the shape outline.
                    CombinedGeometry = new CombinedGeometry(GeometryCombineMode.Intersect, rectangle, GksSingleShapeViewModel.BodyGeometry);
                    CombinedGeometry.Freeze();
                }
            }

            // The undefined rect uses whichever size was set above, so the symbol icon covers the
            // same area as the image.
            UndefinedRect = new Rect(uiPoint.Addition(CalculateAnchorAlignmentOffset(BitmapSizeInViewUnit)), BitmapSizeInViewUnit);
        }

        /// <summary>Draws the component by overlays or power outlines.</summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="fillBrush">The fill brush.</param>
        /// <param name="pen">The pen.</param>
        internal void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            // Forced visibility shows the add-on even when it is otherwise hidden.
            if (!IsImageVisible && !IsImageVisibleForced) { return; }

            if (ImageBrush != null && CombinedGeometry != null)
            {
                // The full unclipped image is drawn first, then the part outside the shape is covered by the
                // semi-white brush.
                drawingContext.DrawGeometry(ImageBrush, pen, CombinedGeometry.Geometry1);
                drawingContext.DrawGeometry(outsideBrush, pen, new CombinedGeometry(GeometryCombineMode.Exclude, CombinedGeometry.Geometry1, CombinedGeometry.Geometry2));
            }
            else if (SymbolBrush != null)
            {
                // The symbol icon is used only when there is no clipped image.
                drawingContext.DrawRectangle(SymbolBrush, pen, UndefinedRect);
            }
        }
    }
}
