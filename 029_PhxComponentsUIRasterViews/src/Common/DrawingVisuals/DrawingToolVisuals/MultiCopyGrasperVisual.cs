using System.Windows;
using System.Windows.Media;

using Phx.Components.Native.Graphs;
using Phx.Components.Native.Enums;
using Phx.Components.Infrastructure;
using Phx.Components.Native.Drawing;
using Phx.Components.Native.Pictures.Common;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.Utils.PointInPolyService;
using Phx.Components.Native.Shapes.RasterShapes;

using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.DrawingVisualStates;
using Phx.Components.UI.RasterViews.Common.Struct.SelectionStates;
using Phx.Components.UI.RasterViews.Common.Struct.VisualHostEvents.Args;
using Phx.Components.UI.RasterViews.Common.Struct.MouseActions.EnumActions;

using Phx.Components.UI.RasterViews.Common.Extensions;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

/// <summary>
/// Grasper box for one copy in a multi-copy placement, drawn with its one-based copy number at the
/// top-right corner of the box.
/// </summary>
public sealed class MultiCopyGrasperVisual : GrasperVisualBase, IMoveableItem
{
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="MultiCopyGrasperVisual" /> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="grasperModel"></param>
    /// <param name="drawingBusinessNdAreaViewModel"></param>
    public MultiCopyGrasperVisual(
        VisualHostBase visualHostBase,
        double zoomValue,
        GrasperModel grasperModel,
        IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, grasperModel, drawingBusinessNdAreaViewModel)
    {
        // These brushes are set before Refresh so the first geometry and styling pass already uses
        // the multi-copy colours.
        StandardPenBrush = ColorResources.StandardPenMultiCopy;
        StandardFillBrush = ColorResources.StandardFillMultiCopy;

        // GrasperModel must be assigned before Refresh, because CreateGeometry reads its position
        // and index.
        GrasperModel = grasperModel;

        Refresh();
    }
    #endregion

    #region Private Properties
    /// <summary>
    /// Gets the drawing nd area multi copy view model.
    /// </summary>
    private IDrawingNdAreaMultiCopyViewModel DrawingNdAreaMultiCopyViewModel
    {
        get
        {
            // The cast throws if the view model passed in does not implement
            // IDrawingNdAreaMultiCopyViewModel, so this visual only works with a multi-copy view
            // model.
            return (IDrawingNdAreaMultiCopyViewModel)DrawingBusinessNdAreaViewModel;
        }
    }

    /// <summary>
    /// Gets the index formatted text.
    /// </summary>
    private FormattedText IndexFormattedText { get; set; }
    #endregion

    #region Public Methods
    /// <summary>
    /// Used to draw a visual object.
    /// </summary>
    /// <param name="drawingContext">Drawing context.</param>
    /// <param name="fillBrush">
    ///   The brush to fill the geometry.
    /// </param>
    /// <param name="pen">
    ///   The pen to draw the edge of the geometry.
    /// </param>
    public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        base.Draw(drawingContext, fillBrush, pen);
        // The copy number is drawn after the base geometry so it sits on top of the fill and
        // outline.
        drawingContext.DrawText(IndexFormattedText, Geometry.Bounds.TopRight);
    }
    #endregion

    #region Internal Method
    /// <summary>
    /// Creates the geometry.
    /// </summary>
    internal override void CreateGeometry()
    {
        // The width is scaled by the cell width and the height by the cell height, so this box
        // stays proportional for cells of any shape.
        var drawingElementWidth = VisualHostBase.NdAreaCellSize.Width
                                  * DrawingNdAreaMultiCopyViewModel.SizeOfDrawingElement.Width;
        var drawingElementHeight = VisualHostBase.NdAreaCellSize.Height
                                   * DrawingNdAreaMultiCopyViewModel.SizeOfDrawingElement.Height;

        // The model stores the bottom-left corner and Rect needs the top-left, so the height is
        // subtracted from Y. For example, a bottom at 200 with a height of 40 gives a top of 160.
        var point = GrasperModel.BottomLeftCellPosition.SubtractY(drawingElementHeight);
        var size  = new Size(drawingElementWidth, drawingElementHeight);
        var rect  = new Rect(point, size);

        Geometry = new RectangleGeometry(rect);

        // IndexInSourceArray is zero-based and the label is one-based, so index 0 shows "1".
        IndexFormattedText = DrawingToolsHelper.CreateFormattedStandardText(
            (GrasperModel.IndexInSourceArray + 1).ToString(),
            Brushes.Black,
            10);
    }

    /// <summary>
    /// Styles the fill brush based on the Phx.Components.UI.RasterViews.Common.DrawingVisualStates.
    /// </summary>
    /// <param name="fillBrush">Fill brush.</param>
    internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
    {
        // A null brush stays null, so nothing is filled.
        if (fillBrush == null)
        {
            return;
        }

        // The states are checked in priority order: mouse-over wins over echo, selection, related
        // and standard.
        if (DrawingVisualState.IsMouseOver)
        {
            fillBrush = ColorResources.StandardMouseOverFillMultiCopy;
            return;
        }

        // The drawing-echo and related states keep the brush that was passed in.
        if (DrawingVisualState.IsDrawingEcho)
        {
            return;
        }

        if (DrawingVisualState.IsSelected)
        {
            fillBrush = Brushes.Magenta;
            return;
        }

        if (DrawingVisualState.IsRelated)
        {
            return;
        }

        if (DrawingVisualState.IsStandard)
        {
            fillBrush = StandardFillBrush ?? ColorResources.Transparent;
        }
    }
    #endregion
}
