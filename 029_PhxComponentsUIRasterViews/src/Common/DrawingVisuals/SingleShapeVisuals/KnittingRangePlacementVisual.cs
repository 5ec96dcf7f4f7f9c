using System.Linq;
using System.Windows;
using System.Windows.Media;

using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;

/// <summary>
/// Defines a visual for displaying <see cref="KnittingRangePlacementModel" />.
/// </summary>
public sealed class KnittingRangePlacementVisual : SingleShapePartVisualBase, IZIndexed
{
    
    #region Constructors and Destructor

    /// <summary>
    /// Initializes a new instance of the <see cref="KnittingRangePlacementVisual" /> class.
    /// </summary>
    /// <param name="singleShapeVisualHost">The single shape visual host.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="knittingRangePlacementModel">The knitting range placement model.</param>
    /// <param name="bodyContourGeometry">The body contour geometry.</param>
    public KnittingRangePlacementVisual(VisualHosts.SingleShapeVisualHost singleShapeVisualHost,
        double zoomValue,
        KnittingRangePlacementModel knittingRangePlacementModel, Geometry bodyContourGeometry)
        : base(singleShapeVisualHost, zoomValue, knittingRangePlacementModel)
    {
        StandardPen = new Pen
        {
            Brush = Brushes.White,
            Thickness = 2,
        };
        
        StandardPenBrush = Brushes.White;
        
        // The dark, 4 px shadow under the 2 px white pen keeps the band visible on both light and
        // dark areas.
        ShadowPen = new Pen(Brushes.DarkBlue, 4);
        BodyContourGeometry = bodyContourGeometry;
        KnittingRangePlacementModel = knittingRangePlacementModel;
        Refresh();
    }
    #endregion
    
    #region Properties

    /// <summary>
    /// Gets or sets the body contour geometry.
    /// </summary>
    /// <value>The body contour geometry.</value>
    public Geometry? BodyContourGeometry { get; set; }

    /// <summary>
    /// Gets the knitting range placement model.
    /// </summary>
    /// <value>The knitting range placement model.</value>
    public KnittingRangePlacementModel KnittingRangePlacementModel { get; }

    private Pen ShadowPen { get; }

    /// <inheritdoc />
    public int ZIndex => KnittingRangePlacementModel.KnittingRangePlacementDataViewModel.ZIndex;
    #endregion

    #region Methods

    /// <summary>
    /// Draws the specified drawing context.
    /// </summary>
    /// <param name="drawingContext">The drawing context.</param>
    /// <param name="fillBrush">The fill brush.</param>
    /// <param name="pen">The pen.</param>
    public override void Draw(DrawingContext drawingContext,
        Brush fillBrush,
        Pen pen)
    {
        base.Draw(drawingContext, null, ShadowPen);
        base.Draw(drawingContext, null, pen);
    }
    
        /// <inheritdoc />
    public override void DrawingVisualStateOnDrawingStateChanged(object? sender,
    DrawingVisualStateKind drawingVisualStateKind)
    {
        base.DrawingVisualStateOnDrawingStateChanged(sender, drawingVisualStateKind);

        if (sender is DrawingVisualState drawingVisualState)
        {
            if (drawingVisualStateKind == DrawingVisualStateKind.MouseOver)
            {
                ((IHighlightMouseOverInformation)KnittingRangePlacementModel.KnittingRangePlacementDataViewModel.KnittingRangeViewModel).SetHighlightMouseOver(drawingVisualState.IsMouseOver);
            }
        }
    }

    /// <inheritdoc />
    public override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        DrawingVisualToolTipHelper.InitScreenTipOfKnittingRangePlacement(screenTip, KnittingRangePlacementModel);
    }

    /// <summary>
    /// The body contour is compared by reference, so passing the same instance again does not
    /// trigger a rebuild.
    /// </summary>
    internal void BodyContourHasChanged(Geometry bodyContourGeometry)
    {
        if (BodyContourGeometry != bodyContourGeometry)
        {
            BodyContourGeometry = bodyContourGeometry;
            Refresh();
        }
    }

    internal override void CreateGeometry()
    {
        var ndAreaCellSize = SingleShapeVisualHost.NdAreaCellSize;
        var pointA = SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(ndAreaCellSize);
        pointA.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - pointA.Y;

        // Defines the vertical starting point (y position in stitches is used as a
        // representation of the center of the calculated geometry).
        double yPositionPx =
            KnittingRangePlacementModel.KnittingRangePlacementDataViewModel
                .KnittingRangePlacementRasterDataViewModel.YPositionInStitches;

        // The raster Y position in stitches is turned into screen pixels measured from the flipped
        // anchor, so larger stitch values sit higher on screen.
        yPositionPx = pointA.Y - yPositionPx * ndAreaCellSize.Height;

        // Define the vertical height of the knitting order (applied to the start tag).
        // In positive direction, upwards from the center described above.
        var yOrderPx =
            KnittingRangePlacementModel.KnittingRangePlacementDataViewModel
                .KnittingRangePlacementRasterDataViewModel.YSteppingsInStitches?.Sum() ?? 1;

        var topBoundary = yPositionPx - yOrderPx * ndAreaCellSize.Height;

        var startPointBottomUp = new Point(0, yPositionPx);

        // The band spans the whole panel width; the intersection below trims it to the body
        // outline.
        var rectangleGeometry = new RectangleGeometry(
            new Rect(startPointBottomUp,
                new Point(VisualHostBase.VirtualPanelSizeOfExecutionArea.Width, topBoundary)));

        rectangleGeometry.Freeze();

        // Without a body contour the unclipped rectangle is used.
        if (BodyContourGeometry is not null)
        {
            var combinedGeometry =
                new CombinedGeometry(GeometryCombineMode.Intersect, BodyContourGeometry, rectangleGeometry);

            combinedGeometry.Freeze();

            Geometry = combinedGeometry;
            return;
        }

        Geometry = rectangleGeometry;
    }
    #endregion
}
