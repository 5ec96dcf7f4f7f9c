using System.Globalization;
using System.Windows;
using System.Windows.Media;

using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;

/// <summary>
/// Defines visual for displaying the <see cref="ControlDimensionModel" />.
/// </summary>
public sealed class ControlDimensionVisual : SingleShapePartVisualMoveable
{
	
	#region Constructors and Destructor

	/// <summary>
	/// Initializes a new instance of the <see cref="ControlDimensionVisual" /> class with visual properties.
	/// </summary>
	/// <param name="singleShapeVisualHost">The single shape visual host.</param>
	/// <param name="zoomValue">The zoom value.</param>
	/// <param name="controlDimensionModel">The control dimension model.</param>
	public ControlDimensionVisual(VisualHosts.SingleShapeVisualHost singleShapeVisualHost,
		double zoomValue,
		ControlDimensionModel controlDimensionModel)
		: base(singleShapeVisualHost, zoomValue, controlDimensionModel)
	{
		StandardPenBrush = Brushes.Blue;

		ShadowPen = new Pen
		{
			Brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#B0F5F5F5")!,
			Thickness = 3
		};

		TextBackgroundPen = new Pen
		{
			Brush = Brushes.MediumVioletRed,
			Thickness = 1
		};

		TextBackgroundBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#90F0F0F0")!;

		ControlDimensionModel = controlDimensionModel;
		var isHorizontal = ControlDimensionModel.TableItemControlDimensioningViewModel.IsHorizontal;
		var isHandKnittingMethod = controlDimensionModel.SingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod;
		// Touring mode only applies to hand knitting with a vertical dimension; in that mode the
		// label shows half the stitch count with the touring symbol instead of the stitch symbol.
		IsTouringMode = isHandKnittingMethod && !isHorizontal;
		// Dragging is locked to the axis the dimension measures, so a horizontal dimension can
		// only be moved sideways and a vertical one only up and down.
		MovingFixedDirectionType = isHorizontal ? FixedDirectionType.Horizontal : FixedDirectionType.Vertical;

		// Refresh runs last because geometry creation reads ControlDimensionModel and
		// IsTouringMode, which must already be set.
		Refresh();
	}
	#endregion
	
	#region Properties

	/// <summary>
	/// Gets or Sets the fixed direction type as horizontal when is horizontal true,
	/// vertical otherwise.
	/// </summary>
	/// <value>
	/// The moving fixed direction type.
	/// </value>
	public override FixedDirectionType MovingFixedDirectionType { get; set; }

	/// <summary>
	/// Gets the control dimension model.
	/// </summary>
	/// <value>The control dimension model.</value>
	internal ControlDimensionModel ControlDimensionModel { get; }

	/// <summary>
	/// Gets or sets the dimension text.
	/// </summary>
	/// <value>The dimension text.</value>
	internal FormattedText DimensionText { get; set; } = null!;

	/// <summary>
	/// Gets or sets the dimension UI end point.
	/// </summary>
	/// <value>The dimension UI end point.</value>
	internal Point DimensionUiEndPoint { get; set; }

	/// <summary>
	/// Gets or sets the dimension UI start point.
	/// </summary>
	/// <value>The dimension UI start point.</value>
	internal Point DimensionUiStartPoint { get; set; }

	/// <summary>
	/// Gets a value indicating whether this instance is touring mode.
	/// </summary>
	/// <value>
	///   <c>true</c> if this instance is touring mode; otherwise, <c>false</c>.
	/// </value>
	internal bool IsTouringMode { get; }

	/// <summary>
	/// Gets the shadow pen.
	/// </summary>
	/// <value>The shadow pen.</value>
	internal Pen ShadowPen { get; }

	/// <summary>
	/// Gets the text background brush.
	/// </summary>
	/// <value>The text background brush.</value>
	internal SolidColorBrush TextBackgroundBrush { get; }

	/// <summary>
	/// Gets the text background pen.
	/// </summary>
	/// <value>The text background pen.</value>
	internal Pen TextBackgroundPen { get; }

	/// <summary>
	/// Gets or sets the text background rect.
	/// </summary>
	/// <value>The text background rect.</value>
	internal Rect TextBackgroundRect { get; set; }

	/// <summary>
	/// Gets or sets the text position point.
	/// </summary>
	/// <value>The text position point.</value>
	internal Point TextPositionPoint { get; set; }

	/// <summary>
	/// Gets or sets the text rotate transform.
	/// </summary>
	/// <value>The text rotate transform.</value>
	internal RotateTransform TextRotateTransform { get; set; } = null!;

	#endregion
	
	#region Methods

	/// <summary>
	/// Calculates the <see cref="TextPositionPoint" /> .
	/// </summary>
	/// <param name="dimensionTextWidth">Width of the dimension text.</param>
	/// <param name="dimensionTextHeight">Height of the dimension text.</param>
	/// <param name="startPoint">The start point.</param>
	/// <param name="endPoint">The end point.</param>
	/// <param name="isHorizontal">if set to <c>true</c> [is horizontal].</param>
	/// <returns></returns>
	private static Point CalculateTextPosition(double dimensionTextWidth,
		double dimensionTextHeight,
		Point startPoint,
		Point endPoint,
		bool isHorizontal)
	{
		var start = startPoint;
		var end = endPoint;

		// The label sits 6 px off the dimension line, on the outside of it.
		const int distanceToLine = 6;
		var halfWidth = dimensionTextWidth / 2;
		// Half the span between start and end, used to centre the label along the line.
		var deviationX = (end.X - start.X) / 2;
		// Y is taken as start minus end because screen Y grows downwards while the vertical
		// dimension runs upwards.
		var deviationY = (start.Y - end.Y) / 2;

		if (isHorizontal)
		{
			// Horizontal: the label is lifted above the line by its own height plus the gap, then
			// shifted so its middle is at the midpoint. Example: a span of 100 px and a text width
			// of 40 px gives an X offset of 50 - 20 = 30.
			start.Y -= dimensionTextHeight + distanceToLine;
			return start.AdditionX(deviationX - halfWidth);
		}

		// Vertical: the text is later rotated by -90 degrees around this point, so its height is
		// laid out along X and its width along Y.
		start.X -= dimensionTextHeight + distanceToLine;
		return start.SubtractY(deviationY - halfWidth);
	}

	/// <summary>
	/// Create a formatted text with the given <paramref name="dimensionText" /> .
	/// </summary>
	/// <param name="dimensionText">The dimension text.</param>
	/// <returns></returns>
	private static FormattedText CreateDimensionText(string dimensionText)
	{
		var fontWeight = FontWeights.Normal;
		var fontStyle = FontStyles.Normal;
		FontStretch fontStretch = FontStretches.Expanded;

		// The "P1Symbols" font must be installed, because the stitch and touring characters are
		// glyphs in that font.
		return new FormattedText
			   (dimensionText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(new FontFamily("P1Symbols"), fontStyle, fontWeight, fontStretch),
				10, Brushes.Black, VisualHelperClass.PixelsPerDip);
	}

	/// <summary>
	/// Create a horizontal control dimension.
	/// </summary>
	/// <param name="startPoint">The start point.</param>
	/// <param name="endPoint">The end point.</param>
	/// <returns></returns>
	private Geometry CreateHorizontalControlDimension(Point startPoint,
		Point endPoint)
	{
		// This is integer division, so the end ticks reach 5 px on either side of the line, 10 px
		// in total.
		var aDistance = 10 / 2;

		var streamGeometry = new StreamGeometry();
		using (var context = streamGeometry.Open())
		{
			// Three separate unclosed figures are drawn: a tick across the start, the main line,
			// and a tick across the end.
			context.BeginFigure(startPoint.SubtractY(aDistance), true, false);
			context.LineTo(startPoint.AdditionY(aDistance), true, false);

			context.BeginFigure(startPoint, true, false);
			context.LineTo(endPoint, true, false);

			context.BeginFigure(endPoint.SubtractY(aDistance), true, false);
			context.LineTo(endPoint.AdditionY(aDistance), true, false);
		}

		streamGeometry.Freeze();
		return streamGeometry;
	}

	/// <summary>
	/// Creates a text <see cref="RotateTransform" /> .
	/// </summary>
	/// <param name="rotationPoint">The rotation point.</param>
	/// <returns></returns>
	private RotateTransform CreateTextRotateTransform(Point rotationPoint)
	{
		// Vertical labels are rotated -90 degrees so they read bottom to top along the dimension
		// line.
		var angleRotation = ControlDimensionModel.TableItemControlDimensioningViewModel.IsHorizontal ? 0 : -90;
		return new RotateTransform
			   {

				   Angle = angleRotation,
				   CenterX = rotationPoint.X,
				   CenterY = rotationPoint.Y
			   };
	}

	/// <summary>
	/// Create a vertical control dimension.
	/// </summary>
	/// <param name="startPoint">The start point.</param>
	/// <param name="endPoint">The end point.</param>
	/// <returns></returns>
	private Geometry CreateVerticalControlDimension(Point startPoint,
		Point endPoint)
	{
		var aDistance = 10 / 2;

		var streamGeometry = new StreamGeometry();
		using (var context = streamGeometry.Open())
		{
			context.BeginFigure(startPoint.SubtractX(aDistance), true, false);
			context.LineTo(startPoint.AdditionX(aDistance), true, false);

			context.BeginFigure(startPoint, true, false);
			context.LineTo(endPoint, true, false);

			context.BeginFigure(endPoint.SubtractX(aDistance), true, false);
			context.LineTo(endPoint.AdditionX(aDistance), true, false);
		}

		streamGeometry.Freeze();
		return streamGeometry;
	}
	/// <summary>
	/// Draws the relation lines between the dimension and its grading points.
	/// </summary>
	/// <param name="drawingContext">The drawing context.</param>
	/// <param name="pen">The pen.</param>
	private void DrawRelationLines(DrawingContext drawingContext,
		Pen pen)
	{
		// Relation lines are hidden while dragging; they show only when the dimension is hovered,
		// related or selected.
		if (!DrawingVisualState.IsDragging && (DrawingVisualState.IsMouseOver || DrawingVisualState.IsRelated || DrawingVisualState.IsSelected))
		{
			var ndAreaCellSize = SingleShapeVisualHost.NdAreaCellSize;
			var pointA = SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(ndAreaCellSize);
			// Stitch space has Y pointing up, so the anchor is flipped against the height of the
			// execution area before it is added.
			pointA.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - pointA.Y;
			var uiStartPoint = ControlDimensionModel.StartGradingPointModel.AbsolutePositionInStitches.InvertY().Multiply(ndAreaCellSize).Addition(pointA);
			var uiEndPoint = ControlDimensionModel.EndGradingPointModel.AbsolutePositionInStitches.InvertY().Multiply(ndAreaCellSize).Addition(pointA);

			//draw a distance line between the point and the
			//uiStartPoint to uiEndPoint
			drawingContext.DrawLine(ShadowPen, DimensionUiStartPoint, uiStartPoint);
			// The wide, translucent shadow pen is drawn first, so the coloured line sits on a
			// light halo and stays visible over the pattern.
			drawingContext.DrawLine(pen, DimensionUiStartPoint, uiStartPoint);

			drawingContext.DrawLine(ShadowPen, DimensionUiEndPoint, uiEndPoint);
			drawingContext.DrawLine(pen, DimensionUiEndPoint, uiEndPoint);
		}
	}

	#endregion

	#region Overrides

	public override void Draw(DrawingContext drawingContext,
		Brush fillBrush,
		Pen pen)
	{
		// TranslateTransform is set only once MoveDeltaTo has run. The pushes in this method are
		// never popped here, so they stay in effect until the rest of this drawing context is
		// finished.
		if (TranslateTransform is not null)
		{
			drawingContext.PushTransform(TranslateTransform);
		}

		// The shadow is drawn before the real pen so it ends up underneath it.
		base.Draw(drawingContext, null, ShadowPen);

		base.Draw(drawingContext, null, pen);

		DrawRelationLines(drawingContext, pen);

		// The rotation is pushed after the lines are drawn, so only the label background and the
		// text are rotated.
		drawingContext.PushTransform(TextRotateTransform);

		drawingContext.DrawRectangle(TextBackgroundBrush, TextBackgroundPen, TextBackgroundRect);

		drawingContext.DrawText(DimensionText,
			TextPositionPoint);
	}

	public override void InitScreenTip(ScreenTipWithErrorState screenTip)
	{
		DrawingVisualToolTipHelper.InitScreenTipOfControlDimension(screenTip, ControlDimensionModel, DimensionText);
	}

	public override void MoveDeltaTo(Point offset)
	{
		// The drag offset is kept as a transform and applied in Draw, so the geometry is not
		// rebuilt while moving.
		TranslateTransform = new TranslateTransform(offset.X, offset.Y);

		base.MoveDeltaTo(offset);
	}

	/// <inheritdoc />
	internal override void CreateGeometry()
	{
		var ndAreaCellSize = SingleShapeVisualHost.NdAreaCellSize;
		var pointA = SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(ndAreaCellSize);
		// The anchor in screen space is the anchor in stitches times the cell size, with Y flipped
		// against the panel height; each data point is added to it the same way.
		pointA.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - pointA.Y;
		DimensionUiStartPoint = ControlDimensionModel.AbsoluteStartDataPoint.InvertY().Multiply(ndAreaCellSize).Addition(pointA);
		DimensionUiEndPoint = ControlDimensionModel.AbsoluteEndDataPoint.InvertY().Multiply(ndAreaCellSize).Addition(pointA);

		if (ControlDimensionModel.TableItemControlDimensioningViewModel.IsHorizontal)
		{
			Geometry = CreateHorizontalControlDimension(DimensionUiStartPoint, DimensionUiEndPoint);
		}
		else
		{
			Geometry = CreateVerticalControlDimension(DimensionUiStartPoint, DimensionUiEndPoint);
		}

		var unitIsInCm = ControlDimensionModel.SingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm;

		var unitText = (unitIsInCm
			? Translation.TranslationManager.Translation[@"OptionsDlgGradingControl_RadioButton_Cm"]
			: Translation.TranslationManager.Translation[@"OptionsDlgGradingControl_RadioButton_Inch"]).ToString()!;

		var lengthText = string.Empty;
		// The length part is left out when no size-specific model exists or its length is zero or
		// less.
		if (ControlDimensionModel.SizeSpecificControlDimensioningViewModel?.LengthInCm > 0)
		{
			lengthText = unitIsInCm
				? $"({ControlDimensionModel.SizeSpecificControlDimensioningViewModel.LengthInCm:N1} {unitText})"
				: $"({ControlDimensionModel.SizeSpecificControlDimensioningViewModel.LengthInCm / 2.54:N2} {unitText})";
		}

		var dimensionText = IsTouringMode
			? $"{ControlDimensionModel.SizeSpecificControlDimensioningViewModel?.LengthInStitches / 2d:N1} {touringChar} {lengthText}"
			: $"{ControlDimensionModel.SizeSpecificControlDimensioningViewModel?.LengthInStitches} {stitchChar} {lengthText}";
		DimensionText = CreateDimensionText(dimensionText);
		TextPositionPoint = CalculateTextPosition(DimensionText.Width, DimensionText.Height, DimensionUiStartPoint, DimensionUiEndPoint, ControlDimensionModel.TableItemControlDimensioningViewModel.IsHorizontal);
		TextRotateTransform = CreateTextRotateTransform(TextPositionPoint);
		// The background is shifted 2 px left and grows 4 px in each direction, giving a small
		// margin around the text.
		TextBackgroundRect = new Rect(TextPositionPoint.SubtractX(2), new Size(DimensionText.Width + 4, DimensionText.Height + 4));
	}

	/// <inheritdoc />
	internal override void RestyleVisualStateBasedPen(Pen pen)
	{
		base.RestyleVisualStateBasedPen(pen);

		// Mouse-over, selected and both combined return early, so the standard-state reset below
		// never overrides them.
		if (DrawingVisualState.IsMouseOver && DrawingVisualState.IsSelected)
		{
			TextBackgroundPen.Brush = Brushes.MediumVioletRed;
			return;
		}
		else if (DrawingVisualState.IsMouseOver)
		{
			TextBackgroundPen.Brush = Common.Resources.ColorResources.StandardMouseOver;
			return;
		}
		else if (DrawingVisualState.IsSelected)
		{
			TextBackgroundPen.Brush = Brushes.MediumVioletRed;
			return;
		}
		else if (!DrawingVisualState.IsDrawingEcho)
		{
			if (DrawingVisualState.IsTarget)
			{
				pen.Thickness = PenMouseOverOrSelectedThickness;
			}
		}

		if (DrawingVisualState.IsStandard)
		{
			TextBackgroundPen.Brush = Brushes.Transparent;
			pen.DashStyle = null;
		}
	}

	internal static char stitchChar = 'Ǉ';

	internal static char touringChar = 'Ǆ';
	#endregion
}
