/*
 * Draws the outline of the body from its main shape lines as one closed figure with a light stroke
 * and a transparent fill. CreateGeometry joins the lines' rasterized points in collection order.
 * It then stores the frozen result both on this visual and on the host's BodyContourGeometry.
 */
namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Extensions.UI;

/// <summary>
/// 顯示身型輪廓線
/// </summary>
public sealed class BodyContourVisual : SingleShapePartVisualBase
{
    /// <summary>
    /// 顯示身型輪廓線
    /// </summary>
    /// <param name="singleShapeVisualHost">單一圖形Host</param>
    /// <param name="zoomValue">縮放等級</param>
    /// <param name="mainShapeLineModelsOfBody">身型輪廓線集合</param>
    public BodyContourVisual(SingleShapeVisualHost singleShapeVisualHost, double zoomValue, IReadOnlyCollection<MainShapeLineModel> mainShapeLineModelsOfBody)
        : base(singleShapeVisualHost, zoomValue, null)
    {
        this.MainShapeLineModelsOfBody = mainShapeLineModelsOfBody;

        // Only the stroke is visible, and the fill stays transparent in every state.
        this.StandardPenBrush = Brushes.WhiteSmoke;
        this.MouseOverFillBrush = Brushes.Transparent;
        this.StandardFillBrush = Brushes.Transparent;
        this.Refresh();
    }

    /// <summary>
    /// 身型輪廓線
    /// </summary>
    public IReadOnlyCollection<MainShapeLineModel> MainShapeLineModelsOfBody { get; }

    /// <summary>
    /// 滑鼠停駐時的填滿畫刷
    /// </summary>
    private SolidColorBrush MouseOverFillBrush { get; }

    /// <summary>
    /// 設置Drawing。當Drawing的屬性修改時，需要重新設置Drawing。(基本類別必須realize)
    /// </summary>
    internal override void CreateGeometry()
    {
        var shapeLineModels = this.MainShapeLineModelsOfBody.ToArray();
        var wholeGeometry = new StreamGeometry();
        if (shapeLineModels.Any())
        {
            Size cellSize = VisualHostBase.NdAreaCellSize;
            var offsetToUiZero = this.SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(cellSize);
            offsetToUiZero.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - offsetToUiZero.Y;

            using (var u = wholeGeometry.Open())
            {
                // The start is taken from the end that the point list at the loop begins with: the
                // first point of a left-half line, or the last point of a right-half line, whose
                // points get reversed.
                var startPoint = shapeLineModels.First().IsLineLocationLeftHalf ? shapeLineModels.First().RasterizedInfos.First().Position.InvertY() : shapeLineModels.First().RasterizedInfos.Last().Position.InvertY();
                startPoint = startPoint.Multiply(cellSize).Addition(offsetToUiZero);
                u.BeginFigure(startPoint, true, true);
                // The concatenation stays lazy until ToList materializes every point for
                // PolyLineTo.
                var points = Enumerable.Empty<Point>();
                foreach (var item in shapeLineModels)
                {
                    // Right-half lines contribute their points backwards and all other lines
                    // contribute them forwards, so each side is traced in one direction around the
                    // outline.
                    points = points.Concat(item.IsLineLocationRightHalf ? item.RasterizedInfos.Select(d => d.Position.InvertY().Multiply(cellSize).Addition(offsetToUiZero)).Reverse() : item.RasterizedInfos.Select(d => d.Position.InvertY().Multiply(cellSize).Addition(offsetToUiZero)));
                }

                u.PolyLineTo(points.ToList(), true, false);
            }
        }

        // When there are no lines, an empty frozen geometry is still stored here and on the host.
        wholeGeometry.Freeze();
        this.Geometry = wholeGeometry;
        this.SingleShapeVisualHost.BodyContourGeometry = this.Geometry;
    }

    /// <summary>
    /// 依狀態調整畫刷(覆寫時也要呼叫base物件的方法)
    /// </summary>
    /// <param name="fillBrush">填滿畫刷</param>
    internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
    {
        base.RestyleVisualStateBasedFillBrush(ref fillBrush);

        // Hovering replaces whatever brush the base chose with the transparent hover brush.
        if (this.DrawingVisualState.IsMouseOver)
        {
            fillBrush = this.MouseOverFillBrush;
        }
    }
}
