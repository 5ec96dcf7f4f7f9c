/*
 * Holds the shared state and styling of additional shape elements. The constructor builds the
 * outline geometry from the element's main shape line points and, when the debug option is on,
 * renders a raster image of the pattern element with a matching rectangle. It then sets a zero
 * translation and 0.9 opacity, which subclasses may overwrite afterwards. Fill brushes are
 * restyled from the mouse-over and selected states, and mouse-over changes are passed back to the
 * element's data view model for highlighting.
 */
namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Graphics;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions.UI;
using System.Linq;
using System.Windows;
using System.Windows.Media;

internal abstract class AdditionalShapeElementBase : DrawingVisualViewModeled, IZIndexed
{
	/// <summary>
	/// Raster image brush, set only when the debug raster image option is on; subclasses then draw
	/// it instead of the geometry.
	/// </summary>
	public ImageBrush Image { get; set; }

	/// <summary>
	/// Area the raster image is painted into; it stays null when the element has no main shape line
	/// points.
	/// </summary>
	public RectangleGeometry RectangleGeometry { get; set; }

	public AdditionalShapeElementViewModel AdditionalShapeElementViewModel { get; }

	internal TranslateTransform TranslateTransform { get; set; }

	/// <summary>
	/// Taken from the view model; assigned values are ignored.
	/// </summary>
	public int ZIndex
	{
		get
		{
			return AdditionalShapeElementViewModel.ZIndex;
		}
		set
		{
		}
	}

	internal AdditionalShapeElementBase(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, AdditionalShapeElementViewModel additionalShapeElementViewModel)
		: base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, additionalShapeElementViewModel)
	{
		AdditionalShapeElementViewModel = additionalShapeElementViewModel;
		base.StandardPenBrush = ColorResource.Transparent;
		base.MouseOverSelectedThickness = 2.0;
		// Each point contributes the main shape line it belongs to, and the lines are passed on in
		// point order.
		var mainShapeLineViewModels = from d in AdditionalShapeElementViewModel.MainShapeLinePointViewModels
			select d.MainShapeLineViewModel;
		base.Geometry = GeometryHelpers.CreateShapeElementStreamGeometry(mainShapeLineViewModels);
		if (AdditionalShapeElementViewModel.GksSingleShapeViewModel.GksViewViewModelBase.IsDebugShowPatternElementRasterImage)
		{
			TMPCreatePatternElementRasterImage();
		}
		TranslateTransform = new TranslateTransform(0.0, 0.0);
		base.Opacity = 0.9;
	}

	/// <summary>
	/// Fills the injected pattern element data with the form of this element, after loading the
	/// template for the project's table colour, and turns the result into an image brush. The image
	/// area is the number of needles by the number of rows, scaled with the fabric piece's stitch
	/// density size in the current unit, and is anchored at the first main shape line point.
	/// </summary>
	private void TMPCreatePatternElementRasterImage()
	{
		IPatternElementData instance = DependencyInjectionFactory.GetInstance<IPatternElementData>();
		DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(instance.PatternProject.TableColor);
		DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateFormOfElement(AdditionalShapeElementViewModel.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape, AdditionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementData, instance, false /* other version: isConstructionElement: false; the written method's fourth argument is isx1Technic, false as in the grading ribbon's form of element command */);
		Image = BrushCreationHelper.CreateImage(instance, AdditionalShapeElementViewModel.GksSingleShapeViewModel.GksViewViewModelBase);
		Key16 stitchDensityPatternKey = AdditionalShapeElementViewModel.ShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternKey;
		Size stitchDensitySizeInUnitSize = SingleShapeHelper.GetStitchDensitySizeInUnitSize(AdditionalShapeElementViewModel.GksSingleShapeViewModel, stitchDensityPatternKey);
		Size widthHeight = new Size(instance.StateData.NrOfNeedles, instance.StateData.NrOfRows).Multiply(stitchDensitySizeInUnitSize);
		MainShapeLinePointViewModel mainShapeLinePointViewModel = AdditionalShapeElementViewModel.MainShapeLinePointViewModels.FirstOrDefault();
		if (mainShapeLinePointViewModel != null)
		{
			// The rectangle's location is the first point's position passed through InvertY and
			// then through SubtractY with the image height.
			Rect rect = new Rect(mainShapeLinePointViewModel.AbsolutePositionInCmOrStitches.InvertY().SubtractY(widthHeight.Height), widthHeight);
			RectangleGeometry = new RectangleGeometry(rect);
		}
		// The null check covers elements without points, where no rectangle was created.
		RectangleGeometry?.Freeze();
	}

	internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
	{
		base.Draw(drawingContext, fillBrush, pen);
	}

	internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
	{
		ToolTipHelper.InitScreenTipOfAdditionalShapeElement(screenTip, AdditionalShapeElementViewModel);
	}

	internal override void RestyleVisualStateBasedPen(Pen pen)
	{
		RestyleVisualStateBasedPenSelectable(pen);
	}

	/// <summary>
	/// A null fill stays null. Mouse-over together with selection takes precedence over either
	/// state alone, and with neither state the brush from the base restyling is kept.
	/// </summary>
	internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
	{
		base.RestyleVisualStateBasedFillBrush(ref fillBrush);
		if (fillBrush == null)
		{
			return;
		}
		if (base.DrawingVisualState.IsMouseOver && base.DrawingVisualState.IsSelected)
		{
			fillBrush = ColorResource.ShapeElementSelectedMouseOver;
		}
		else if (base.DrawingVisualState.IsMouseOver)
		{
			fillBrush = ColorResource.MouseOverFillLight;
		}
		else if (base.DrawingVisualState.IsSelected)
		{
			fillBrush = ColorResource.ShapeElementSelected;
		}
	}

	/// <summary>
	/// Only mouse-over changes are forwarded. The cast requires the element's data view model to
	/// implement IHighlightMouseOverInformation and throws otherwise.
	/// </summary>
	public override void DrawingVisualState_DrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
	{
		base.DrawingVisualState_DrawingStateChanged(sender, drawingVisualStateKind);
		if (sender is DrawingVisualState drawingVisualState && drawingVisualStateKind == DrawingVisualStateKind.MouseOver)
		{
			((IHighlightMouseOverInformation)AdditionalShapeElementViewModel.ShapeElementDataViewModel).SetHighlightMouseOver(drawingVisualState.IsMouseOver);
		}
	}
}
