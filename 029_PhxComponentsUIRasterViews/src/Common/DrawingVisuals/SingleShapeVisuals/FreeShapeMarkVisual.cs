/*
 * Draws a free shape mark as a small dot that can be dragged, and passes its mouse-over state on
 * to the mark's table entry. The constructor stores the model and its position in stitches with Y
 * inverted, then calls Refresh. CreateGeometry scales that position by the cell size and shifts it
 * by the anchor point, whose Y is flipped against the panel height, so a larger Y in stitches
 * lands higher on screen. From that point it builds the dot, a slightly larger contrast circle and
 * a drag crosshair, freezing each.
 */
using System.Windows;
using System.Windows.Media;

using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Translation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions.UI;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeMarking;


namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;

/// <summary>
/// Defines a visual for a Free <see cref="ShapeMarkPointModel" />.
/// </summary>
public sealed class FreeShapeMarkVisual : SingleShapePointVisualMoveable, IZIndexed
{
    #region Constructors and Destructor

    /// <summary>
    /// Initializes a new instance of the <see cref="FreeShapeMarkVisual" /> class.
    /// </summary>
    /// <param name="singleShapeVisualHost">The single shape visual host.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="shapeMarkModelBase">The shape mark point model.</param>
    public FreeShapeMarkVisual(SingleShapeVisualHost singleShapeVisualHost, double zoomValue,
        ShapeMarkModelBase shapeMarkModelBase) : base(singleShapeVisualHost, zoomValue, shapeMarkModelBase)
    {
        StandardPenBrush = Brushes.DimGray;
        StandardFillBrush = Brushes.GreenYellow;
        ShapeMarkModelBase = shapeMarkModelBase;
        // Y is inverted once here because screen Y grows downward while stitch Y grows upward;
        // CreateGeometry uses this already inverted point as it is.
        UiPointInStitches = shapeMarkModelBase.AbsolutePositionInStitches.InvertY();
        Refresh();
    }

    #endregion

    #region Properties


    /// <summary>
    /// Gets or sets the fixed direction type.
    /// </summary>
    /// <value>
    /// The moving fixed direction type.
    /// </value>
    public override FixedDirectionType MovingFixedDirectionType
    {
        // The direction always comes from the model, so values assigned through the setter are
        // dropped.
        get => ShapeMarkModelBase.FixedDirectionTypeOfPoint;
        set { }
    }

    /// <summary>
    /// Gets the shape mark point model.
    /// </summary>
    /// <value>The shape mark point model.</value>
    public ShapeMarkModelBase ShapeMarkModelBase { get; }
    #endregion

    #region Methods

    /// <inheritdoc />
    public override void DrawingVisualStateOnDrawingStateChanged(object? sender,
    DrawingVisualStateKind drawingVisualStateKind)
    {
        base.DrawingVisualStateOnDrawingStateChanged(sender, drawingVisualStateKind);

        if (sender is DrawingVisualState drawingVisualState)
        {
            // Only a MouseOver change is forwarded; the table view model must implement
            // IHighlightMouseOverInformation, or the cast throws.
            if (drawingVisualStateKind == DrawingVisualStateKind.MouseOver)
            {
                ((IHighlightMouseOverInformation)ShapeMarkModelBase.TableItemShapeMarkViewModel).SetHighlightMouseOver(drawingVisualState.IsMouseOver);
            }
        }
    }

    /// <inheritdoc />
    public override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        screenTip.Header = TranslationManager.Translation[@"ShapeMarkVectorGks_ShapeMarkPoint"].ToString();

        DrawingVisualToolTipHelper.InitScreenTipOfShapeMarkPoint(screenTip, ShapeMarkModelBase);
    }


    /// <inheritdoc />
    internal override void CreateGeometry()
    {
        var ndAreaCellSize = VisualHostBase.NdAreaCellSize;
        var pointA = SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(ndAreaCellSize);
        // Flips the anchor's Y against the panel height so the anchor is measured from the bottom
        // edge.
        pointA.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - pointA.Y;

        // Radius steps with zoom: below 4 gives 4, from 4 up to below 12 gives 6, and 12 or more
        // keeps 8; for example, zoom 10 gives radius 6.
        int radius = 8;

        // Adjust radius based on zoom level (ZoomValue)
        if (ZoomValue < 4)
        {
            radius = 4;
        }
        else if (ZoomValue < 12)
        {
            radius = 6;
        }

        var uiPoint = UiPointInStitches.Multiply(ndAreaCellSize).Addition(pointA);

        Geometry = new EllipseGeometry
        {
            Center = uiPoint,
            RadiusX = radius,
            RadiusY = radius
        };

        Geometry.Freeze();

        // The contrast circle's radius is 1.5 larger, e.g. 9.5 for radius 8, leaving a 1.5 margin
        // around the dot.
        ContrastBackgroundGeometry = new EllipseGeometry
        {
            Center = uiPoint,
            RadiusX = radius + 1.5,
            RadiusY = radius + 1.5
        };

        ContrastBackgroundGeometry.Freeze();

        // Each crosshair line reaches one cell to either side of the point, so it is two cells
        // long vertically and horizontally.
        var crosshairDragGeometry = new GeometryGroup();
        crosshairDragGeometry.Children.Add(new LineGeometry(uiPoint.SubtractY(ndAreaCellSize.Height),
            uiPoint.AdditionY(ndAreaCellSize.Height)));

        crosshairDragGeometry.Children.Add(new LineGeometry(uiPoint.SubtractX(ndAreaCellSize.Width),
            uiPoint.AdditionX(ndAreaCellSize.Width)));

        CrossHairDragGeometry = crosshairDragGeometry;

        CrossHairDragGeometry.Freeze();
    }

    #endregion
}
