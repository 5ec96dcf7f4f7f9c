/*
 * Draws one additional shape element as a semi-transparent filled outline, built from the
 * rasterized points of the main shape lines that the element refers to. The constructor picks the
 * fill brush from the element's fill options and then refreshes. CreateGeometry turns the line
 * points into one closed figure placed by the host's anchor point. State changes swap the fill for
 * hover and selection brushes and pass mouse-over to the element's view model, and a drag is shown
 * by replacing the visual's transform with a translation.
 */
namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;

using System.Linq;
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions.UI;
using Phx.Translation;

/// <summary>
/// D+F的顯示
/// </summary>
public sealed class AdditionalShapeElementVisual : SingleShapePartVisualMoveable
{
    /// <summary>
    /// D+F的顯示
    /// </summary>
    /// <param name="singleShapeVisualHost">單一圖形Host</param>
    /// <param name="zoomValue">縮放等級</param>
    /// <param name="additionalShapeElementModel">附加圖形元素模型</param>
    public AdditionalShapeElementVisual(SingleShapeVisualHost singleShapeVisualHost, double zoomValue, AdditionalShapeElementModel additionalShapeElementModel)
        : base(singleShapeVisualHost, zoomValue, additionalShapeElementModel)
    {
        // Both brushes start transparent, so no outline is drawn, and only the fill chosen below
        // is visible.
        this.StandardPenBrush = Brushes.Transparent;
        this.StandardFillBrush = Brushes.Transparent;

        this.AdditionalShapeElementModel = additionalShapeElementModel;
        this.TranslateTransform = new TranslateTransform(0, 0);
        // At 0.6 opacity, whatever lies beneath the element still shows through the fill.
        this.Opacity = 0.6;

        switch (additionalShapeElementModel.ShapeElementDataViewModel.ShapeElementType)
        {
            // case ShapeElementType.PaternPieceHole: (other version)
            // case ShapeElementType.PaternPieceNotch: (other version)
                // this.StandardFillBrush = ColorResources.ShapeElementHoleFill;
                // break;
            // case ShapeElementType.DartNeckObliqueAngle: (other version)
                // this.StandardFillBrush = ColorResources.DartBrushImitatedNeck;
                // break;
            // case ShapeElementType.DartNormal: (other version)
                // this.StandardFillBrush = ColorResources.DartBrushStandard;
                // break;
            // case ShapeElementType.PaternPieceGore: (other version)
                // this.StandardFillBrush = ColorResources.GoreBrushStandard;
                // break;
            // case ShapeElementType.None: (other version)
            // case ShapeElementType.ContourAuxiliaryLine: (other version)
            default:
                // A fill color key of 0 falls back to a beige brush; any other key takes the brush
                // of the selected fill color.
                this.StandardFillBrush = additionalShapeElementModel.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorKey.Key == 0 ? new SolidColorBrush(Colors.Beige) : additionalShapeElementModel.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorViewModel.ItemColor.Brush;
                break;
        }

        // Runs last, so the model and brushes it may depend on are already set.
        this.Refresh();
    }

    /// <summary>
    /// 附加圖形元素模型
    /// </summary>
    public AdditionalShapeElementModel AdditionalShapeElementModel { get; }

    /// <summary>
    /// 移動固定方向
    /// </summary>
    public override FixedDirectionType MovingFixedDirectionType
    {
        // Read from the model on each access, so the direction always follows the element's data.
        get => this.AdditionalShapeElementModel.FixedDirectionType;
        set
        {
        }
    }

    /// <summary>
    /// 移動量(畫面座標)
    /// </summary>
    /// <param name="offset">移動量(畫面座標)</param>
    public override void MoveDeltaTo(Point offset)
    {
        // The translation replaces any earlier transform rather than adding to it, so each offset
        // is applied to the unmoved drawing.
        this.Transform = new TranslateTransform(offset.X, offset.Y);
        base.MoveDeltaTo(offset);
    }

    /// <summary>
    /// 初始化ScreenTip
    /// </summary>
    /// <param name="screenTip">ScreenTip</param>
    public override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        // The header comes from the translation table, and the helper fills in the rest from the
        // element model.
        screenTip.Header = TranslationManager.Translation["ShapeMarkVectorGks_ShapeMarkPoint"].ToString();
        DrawingVisualToolTipHelper.InitScreenTipOfAdditionalShapeElement(screenTip, this.AdditionalShapeElementModel);
    }

    /// <summary>
    /// 依狀態調整畫刷(覆寫時也要呼叫base物件的方法)
    /// </summary>
    /// <param name="fillBrush">填滿畫刷</param>
    internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
    {
        // The base result is applied first; a null brush means nothing is filled, so it is kept as
        // null.
        base.RestyleVisualStateBasedFillBrush(ref fillBrush);
        if (fillBrush == null)
        {
            return;
        }

        // Hovering over a selected element wins over either state alone; with neither state, the
        // base brush stays.
        if (this.DrawingVisualState.IsMouseOver && this.DrawingVisualState.IsSelected)
        {
            fillBrush = ColorResources.ShapeElementSelectedMouseOver;
        }
        else if (this.DrawingVisualState.IsMouseOver)
        {
            fillBrush = ColorResources.MouseOverFillLight;
        }
        else if (this.DrawingVisualState.IsSelected)
        {
            fillBrush = ColorResources.ShapeElementSelected;
        }
    }

    /// <summary>
    /// 設置Drawing。當Drawing的屬性修改時，需要重新設置Drawing。(基本類別必須realize)
    /// </summary>
    internal override void CreateGeometry()
    {
        var shapeLineModels = this.AdditionalShapeElementModel.MainShapeLinePointModels.Select(d => d.MainShapeLineModel).ToList();
        if (!shapeLineModels.Any())
        {
            // With no referenced lines, there is no geometry and nothing is drawn.
            this.Geometry = null;
            return;
        }

        Size cellSize = VisualHostBase.NdAreaCellSize;
        var offsetToUiZero = this.SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(cellSize);
        // The Y offset is measured down from the panel's top edge; for example, a scaled anchor of
        // (20, 30) on a 500-high panel gives an offset of (20, 470).
        offsetToUiZero.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - offsetToUiZero.Y;
        var forwardPoints = shapeLineModels.Where(d => d.IsLineLocationLeftHalf).SelectMany(item => item.RasterizedInfos.Select(d => d.Position.InvertY().Multiply(cellSize).Addition(offsetToUiZero))).ToList();
        // The lines are reversed, flattened and reversed again, so the lines keep their order but
        // each line's points run backwards: lines [a,b] and [c,d] yield b,a,d,c.
        var reverseList = shapeLineModels.Where(d => d.IsLineLocationRightHalf).Reverse().SelectMany(item => item.RasterizedInfos.Select(d => d.Position.InvertY().Multiply(cellSize).Addition(offsetToUiZero))).Reverse();
        forwardPoints.AddRange(reverseList);

        var geometry = new StreamGeometry();
        // The figure is only committed to the geometry once the context is disposed.
        using (var u = geometry.Open())
        {
            // The figure is filled and closed, so the last point joins back to the first.
            u.BeginFigure(forwardPoints.FirstOrDefault(), true, true);
            u.PolyLineTo(forwardPoints, true, false);
        }

        geometry.FillRule = FillRule.Nonzero;
        // Freezing makes the geometry immutable before it is handed to the visual.
        geometry.Freeze();

        this.Geometry = geometry;
    }

    /// <summary>
    /// 繪製狀態改變時
    /// </summary>
    /// <param name="sender">This instance.</param>
    /// <param name="drawingVisualStateKind">繪圖狀態</param>
    public override void DrawingVisualStateOnDrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
    {
        // Only mouse-over changes are passed on; the direct cast throws if the view model lacks
        // the highlight interface.
        base.DrawingVisualStateOnDrawingStateChanged(sender, drawingVisualStateKind);
        if (sender is DrawingVisualState drawingVisualState)
        {
            switch (drawingVisualStateKind)
            {
                case DrawingVisualStateKind.MouseOver:
                    ((IHighlightMouseOverInformation)this.AdditionalShapeElementModel.ShapeElementDataViewModel).SetHighlightMouseOver(drawingVisualState.IsMouseOver);
                    break;
            }
        }
    }
}
