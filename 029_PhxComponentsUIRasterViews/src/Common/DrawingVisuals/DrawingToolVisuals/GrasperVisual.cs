/*
 * Draws a grasper handle as an 8-by-8 square centred on its model's mid-cell position, using a pen
 * of thickness 2 and a WhiteSmoke fill. The constructor picks a resize cursor from the model's
 * bounding position and then calls Refresh. InitScreenTip fills a tooltip with the model's index.
 */
namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System.Text;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.Controls;
using RasterViews.Common.VisualHosts;
using RasterViews.ViewModels.Models;
using ViewModelFactory.Drawing;
using Phx.Extensions.UI;

/// <summary>
/// Class representing the graphical grasper.
/// </summary>
public sealed class GrasperVisual : GrasperVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GrasperVisual"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="grasperModel">The grasper model.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">grasperModel</exception>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    public GrasperVisual(VisualHostBase visualHostBase, double zoomValue, GrasperModel grasperModel, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, grasperModel, drawingBusinessNdAreaViewModel)
    {
        // set default pens
        StandardPenBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF1E90FF");
        PenDefaultThickness = 2.0;

        // set default fill brush
        StandardFillBrush = Brushes.WhiteSmoke;

        // drawing stuff
        InitializeMoveCursor();
        // Refresh runs last, after the brushes, thickness and cursor are set.
        Refresh();
    }

    /// <inheritdoc />
    internal override void CreateGeometry()
    {
        // Offsets the mid-cell point by 4 on each axis so the square is centred on it: a mid
        // position of (100,50) gives a rectangle from (96,46) to (104,54).
        Geometry = new RectangleGeometry(new Rect(GrasperModel.MidCellPosition.Subtract(new Point(4, 4)), new Size(8, 8)));
    }

    /// <inheritdoc />
    public override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        screenTip.Header = "Grasper";

        var description = new StringBuilder();
        // The id is the model's index in its source array, and AppendLine ends the description
        // with a newline.
        description.AppendLine($"Id: {GrasperModel.IndexInSourceArray}");

        screenTip.Description = description.ToString();
    }

    /// <summary>
    /// Called from the constructor, so it depends on the grasper model that the base constructor
    /// stored.
    /// </summary>
    private void InitializeMoveCursor()
    {
        switch (GrasperModel.GrasperBoundingPosition)
        {
            // Opposite corners share one diagonal cursor, and opposite edge midpoints share a
            // vertical or horizontal one.
            case GrasperBoundingPosition.BottomLeft:
            case GrasperBoundingPosition.TopRight:
            {
                Cursor = Resources.Cursors.CursorResources.ResizeDiagonalRightTop;
                break;
            }

            case GrasperBoundingPosition.BottomMiddle:
            case GrasperBoundingPosition.TopMiddle:
            {
                Cursor = Resources.Cursors.CursorResources.ResizeVertical;
                break;
            }

            case GrasperBoundingPosition.BottomRight:
            case GrasperBoundingPosition.TopLeft:
            {
                Cursor = Resources.Cursors.CursorResources.ResizeDiagonalRightBottom;
                break;
            }

            case GrasperBoundingPosition.MiddleLeft:
            case GrasperBoundingPosition.MiddleRight:
            {
                Cursor = Resources.Cursors.CursorResources.ResizeHorizontal;
                break;
            }

            // Any other position value gets the move cursor.
            default:
            {
                Cursor = Resources.Cursors.CursorResources.Move;
                break;
            }
        }
    }
}
