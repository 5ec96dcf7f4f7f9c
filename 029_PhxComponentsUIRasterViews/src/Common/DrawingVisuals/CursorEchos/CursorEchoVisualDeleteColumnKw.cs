using System.Windows;
using System.Windows.Media;

using Phx.Components.Data.PatternData.State;

using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.Helpers;

using Phx.Components.Native.Drawing;

using Phx.Components.Infrastructure;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;

/// <summary>
/// The cursor echo visual delete column.
/// </summary>
public sealed class CursorEchoVisualDeleteColumnKw : CursorEchoVisualDeleteColumn
{
    public CursorEchoVisualDeleteColumnKw(VisualHostBase visualHostBase, double zoomValue, IDrawing2 drawing2)
        : base(visualHostBase, zoomValue, drawing2)
    {
    }

    /// <summary>
    /// Knitting-layer variant. When the cursor is on an L1L0 column, the echo moves one column left
    /// so it covers that column and the one before it.
    /// </summary>
    public override void SetCursorAtCurrentColumnIndexPosition()
    {
        var columnPosition = CurrentActionedColumnIndexPosition;
        if (this.VisualHostBase is DrawingViewVisualHostBase drawinViewVisualHost)
        {
            var stateDataBase = drawinViewVisualHost.RasterImage?.State;
            if (stateDataBase != null)
            {
                // (other version: the filter kinds read here are another version's; the test reads false)
                // var filterKind = DesignFilterStateKind.None;
                // if (stateDataBase is IDesignFilterStateData designFilterStateData)
                // {
                //     // The Mask flag is removed so the comparisons below see only the filter kind.
                //     filterKind = designFilterStateData.DesignFilterStateKind & ~DesignFilterStateKind.Mask;
                // }

                // The shift applies only when both layers are shown, which is when the echo is two
                // cells wide.
                if (false /* filterKind is DesignFilterStateKind.None or DesignFilterStateKind.All or DesignFilterStateKind.L1L0 (other version) */)
                {
                    var columnDataKwLayer = stateDataBase.GetColumnByIndex(columnPosition)?.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
                    if (columnDataKwLayer != null && false /* columnDataKwLayer == KwLayer.L1L0 (other version) */)
                    {
                        // At column 0 this gives -1, so the echo is drawn one cell to the left of
                        // the area.
                        columnPosition = columnPosition - 1;
                    }
                }
            }
        }

        var xAxis = columnPosition * VisualHostBase.NdAreaCellSize.Width;
        SetHorizontalOffset(xAxis);
    }

    /// <summary>
    /// Sizes the delete area according to the filter selection, overriding the base.
    /// </summary>
    internal override void CreateGeometry()
    {
        // The default width is two cells, one for each knitting layer. With the L1 or L0 filter
        // only one layer is visible, so the width is one cell.
        var deleteRectWidth = VisualHostBase.NdAreaCellSize.Width * 2;    
        if (this.VisualHostBase is DrawingViewVisualHostBase drawinViewVisualHost)
        {
            var stateDataBase = drawinViewVisualHost.RasterImage?.State;
            if (stateDataBase != null)
            {
                // (other version: the filter kinds read here are another version's; the test reads false)
                // var filterKind = DesignFilterStateKind.None;
                // if (stateDataBase is IDesignFilterStateData designFilterStateData)
                // {
                //     filterKind = designFilterStateData.DesignFilterStateKind & ~DesignFilterStateKind.Mask;
                // }

                if (false /* filterKind is DesignFilterStateKind.L1 or DesignFilterStateKind.L0 (other version) */)
                {
                    deleteRectWidth = VisualHostBase.NdAreaCellSize.Width;
                }
            }
        }

        Geometry = new RectangleGeometry(new Rect(0, 0, deleteRectWidth, VisualHostBase.VirtualPanelSizeOfExecutionArea.Height));
        this.Label = "Delete L1/L0";
    }
}
