/*
 * Provides a transparent, hit-testable region covering a single shape's body. Its geometry is the
 * body geometry of the single shape that owns the first given main line, and that geometry also
 * serves as HitTestGeometry. Mouse-over changes are forwarded to the shape's data view model so
 * the whole shape is highlighted. The screen tip shows the display text of the shape kind captured
 * at construction.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.ViewModelFactory;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

internal sealed class BodyContour : ContourBase, IHitTest
{
    internal BodyContour(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, IEnumerable<MainShapeLineViewModel> contourMainLineViewModels)
        : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle)
    {
        StandardPenBrush = Resources.ColorResource.Transparent;
        Background = System.Windows.Media.Brushes.Transparent;

        // Copied to a list so later reads do not enumerate the caller's sequence again.
        BodyContourMainLineViewModels = contourMainLineViewModels.ToList();

        var mainShapeLine = contourMainLineViewModels.FirstOrDefault();
        Geometry = mainShapeLine.GksSingleShapeViewModel.BodyGeometry;
        SingleShapeKindForTooltip = mainShapeLine.GksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel.ShapeKind;

        InitiateDrawing();
    }

    public IReadOnlyCollection<MainShapeLineViewModel> BodyContourMainLineViewModels { get; set; }
    public SingleShapeKind SingleShapeKindForTooltip { get; }

    public override void DrawingVisualState_DrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
    {
        base.DrawingVisualState_DrawingStateChanged(sender, drawingVisualStateKind);
        // The base handling runs first. Only mouse-over changes are forwarded, and with no stored
        // main line there is no shape to highlight.
        if (sender is DrawingVisualState drawingVisualState && drawingVisualStateKind == DrawingVisualStateKind.MouseOver)
        {
            var bodyContourMainLineViewModel = BodyContourMainLineViewModels.FirstOrDefault();
            if (bodyContourMainLineViewModel == null)
            {
                return;
            }
            bodyContourMainLineViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.SetHighlightMouseOver(drawingVisualState.IsMouseOver);
        }
    }

    internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        // The enum value is used as an index into the kind items, so their order must match the
        // enum values.
        var singleShapeKindItemViewModel = DependencyInjectionFactory.GetInstance<IFactory>().GetSingleShapeKindViewModel().Items[(int)SingleShapeKindForTooltip];
        var displayText = singleShapeKindItemViewModel.DisplayText;
        ToolTipHelper.InitScreenTipOfBodyContour(screenTip, displayText);
    }

    public Geometry HitTestGeometry => Geometry;
}
