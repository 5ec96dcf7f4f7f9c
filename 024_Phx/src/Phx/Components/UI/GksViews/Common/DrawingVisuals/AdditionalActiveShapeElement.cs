/*
 * Draws an additional shape element that can be selected, hit-tested and moved. The constructor
 * picks the fill brush from the element type and then draws once. MoveAbsoluteTo swaps in a new
 * translation and redraws. Draw applies that translation before painting either the raster image
 * or the base geometry.
 */
namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using System.Windows;
using System.Windows.Media;

internal sealed class AdditionalActiveShapeElement : AdditionalShapeElementBase, IMoveableItem, ISelectable, IHitTest
{
	public Geometry HitTestGeometry => base.Geometry;

	/// <summary>
	/// Read from the view model on every get, and values assigned here are dropped, so the fixed
	/// direction changes only through the view model.
	/// </summary>
	public FixedDirectionType MovingFixedDirectionType
	{
		get
		{
			return base.AdditionalShapeElementViewModel.MovingFixedDirectionType;
		}
		set
		{
		}
	}

	/// <summary>
	/// Only FixedHard counts as fixed; any other direction type leaves the element movable.
	/// </summary>
	public bool IsMovingFixed => this.MovingFixedDirectionType == FixedDirectionType.FixedHard;

	public bool IsSelected { get; set; }

	internal AdditionalActiveShapeElement(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, AdditionalShapeElementViewModel additionalShapeElementViewModel)
		: base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, additionalShapeElementViewModel)
	{
		IShapeElementDataViewModel shapeElementDataViewModel = additionalShapeElementViewModel.ShapeElementDataViewModel;
		switch (shapeElementDataViewModel.ShapeElementType)
		{
		case ShapeElementType.Hole:
		// case ShapeElementType.Eyelet: (other version: ShapeElementType holds no Eyelet)
			base.StandardFillBrush = ColorResource.ShapeElementHoleFill;
			break;
		case ShapeElementType.ImitatedNeck:
			base.StandardFillBrush = ColorResource.DartBrushImitatedNeck;
			break;
		case ShapeElementType.Dart:
			base.StandardFillBrush = ColorResource.DartBrushStandard;
			break;
		case ShapeElementType.Gore:
			base.StandardFillBrush = ColorResource.GoreBrushStandard;
			break;
		default:
			// Any other element type uses its own fill colour: a fill colour key of 0 gives a new
			// beige brush, any other key gives the brush of the fill colour view model.
			base.StandardFillBrush = ((shapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorKey.Key == 0) ? new SolidColorBrush(Colors.Beige) : shapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorViewModel.ItemColor.Brush);
			break;
		}
		InitiateDrawing();
	}

	public void MoveAbsoluteTo(Point newPosition)
	{
		// The new position replaces the previous translation rather than adding to it, so calling
		// twice with (10, 5) leaves the element at (10, 5).
		base.TranslateTransform = new TranslateTransform(newPosition.X, newPosition.Y);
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
			// The pen is null here, so without a raster image the active element is drawn filled
			// but with no outline, unlike the inactive element.
			base.Draw(drawingContext, fillBrush, null);
		}
	}
}
