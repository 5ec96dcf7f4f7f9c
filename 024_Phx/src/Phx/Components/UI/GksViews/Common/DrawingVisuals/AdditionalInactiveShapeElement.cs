/*
 * Draws an additional shape element that cannot be selected or moved: a transparent fill with a
 * brown outline at full opacity, kept at a zero translation.
 */
namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using System.Windows;
using System.Windows.Media;

internal sealed class AdditionalInactiveShapeElement : AdditionalShapeElementBase
{
	internal AdditionalInactiveShapeElement(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, AdditionalShapeElementViewModel additionalShapeElementViewModel)
		: base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, additionalShapeElementViewModel)
	{
		base.StandardFillBrush = Brushes.Transparent;
		base.StandardPenBrush = Brushes.Brown;
		base.TranslateTransform = new TranslateTransform(0.0, 0.0);
		// Overrides the 0.9 opacity that the base constructor sets.
		base.Opacity = 1.0;
		InitiateDrawing();
	}

	internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
	{
		drawingContext.PushTransform(base.TranslateTransform);
		if (base.Image != null)
		{
			drawingContext.DrawGeometry(base.Image, pen, base.RectangleGeometry);
		}
		else
		{
			// Unlike the active element, this passes the pen through, so the brown outline shows
			// when there is no raster image.
			base.Draw(drawingContext, fillBrush, pen);
		}
	}
}
