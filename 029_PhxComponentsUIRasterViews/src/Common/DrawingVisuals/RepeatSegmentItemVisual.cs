/*
 * Visual for a repeat segment: a rectangle over the segment's columns, limited to its virtual row
 * range when both row bounds are known and spanning the full panel height otherwise. The
 * constructor sets a white 2-pixel standard pen, picks a per-kind SegmentKindPen through a switch
 * on RepeatSegmentKind, and calls Refresh. CreateGeometry needs a non-default NdAreaCellSize and a
 * RepeatSegment before CreateSegmentRect turns cell positions into pixels, with rows counted up
 * from the panel bottom. Draw strokes the rectangle twice, first with the state pen and then with
 * SegmentKindPen.
 */
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals
{
    public sealed class RepeatSegmentItemVisual : DrawingVisualBase
    {
        public RepeatSegmentItemVisual (VisualHostBase drawingViewVisualHost,
                                          double zoomValue,
                                          RepeatSegmentItemModel repeatSegmentItemModel) : base (drawingViewVisualHost, zoomValue)
        {
            // PenDefaultThickness 2 is also the value that RestyleVisualStateBasedPen forces onto
            // the pen below.
            StandardPenBrush = Brushes.White;
            PenDefaultThickness = 2;
            StandardFillBrush = Brushes.Transparent;

            RepeatSegmentItemModel = repeatSegmentItemModel;

            // The null-conditional yields null when RepeatSegment is missing, which falls into
            // default. The switch has only the default branch, so SegmentKindPen is null for every
            // kind.
            switch (RepeatSegmentItemModel.RepeatSegment?.RepeatSegmentKind)
            {
                // case RepeatSegmentKind.Repeater: (other version)

                    // SegmentKindPen = new Pen(Brushes.WhiteSmoke, 1)
                    // {
                        // DashStyle = new DashStyle
                        // {
                            // Dashes =
                            // {
                                // 6,
                                // 1
                            // }
                        // }
                    // };

                    // break;

                // case RepeatSegmentKind.Repeater_Dotted: (other version)

                    // SegmentKindPen = new Pen((SolidColorBrush) new BrushConverter().ConvertFrom("#FF51A1A1"), 2)
                    // {
                        // DashStyle = new DashStyle
                        // {
                            // Dashes =
                            // {
                                // 6,
                                // 1
                            // }
                        // }
                    // };

                    // break;

                // case RepeatSegmentKind.Sts: (other version)
                    // // Sts areas are blue once their data is complete and orange otherwise, so the
                    // // status can be seen at a glance.
                    // if (RepeatSegmentItemModel.RepeatSegment.ShapeStatus == ShapeStatus.DataComplete)
                    // {
                        // SegmentKindPen = new Pen(Brushes.DeepSkyBlue, 2)
                        // {
                            // DashStyle = new DashStyle
                            // {
                                // Dashes =
                                // {
                                    // 6,
                                    // 1
                                // }
                            // }
                        // };
                    // }
                    // else
                    // {
                        // SegmentKindPen = new Pen(Brushes.Orange, 2)
                        // {
                            // DashStyle = new DashStyle
                            // {
                                // Dashes =
                                // {
                                    // 6,
                                    // 1
                                // }
                            // }
                        // };
                    // }

                    // break;

                // case RepeatSegmentKind.DigitalUnstackPuller: (other version)

                    // SegmentKindPen = new Pen(Brushes.BlueViolet, 2)
                    // {
                        // DashStyle = new DashStyle
                        // {
                            // Dashes =
                            // {
                                // 6,
                                // 1
                            // }
                        // }
                    // };
                    // break;

                // case RepeatSegmentKind.DigitalUnstackPuller_Dotted: (other version)

                    // SegmentKindPen = new Pen((SolidColorBrush) new BrushConverter().ConvertFrom("#FFF05151"), 2)
                    // {
                        // DashStyle = new DashStyle
                        // {
                            // Dashes =
                            // {
                                // 6,
                                // 1
                            // }
                        // }
                    // };

                    // break;
                
                // case RepeatSegmentKind.Knock_Out_Zone: (other version)

                    // SegmentKindPen = new Pen(Brushes.Red, 3)
                    // {
                        // DashStyle = new DashStyle
                        // {
                            // Dashes =
                            // {
                                // 6,
                                // 1
                            // }
                        // }
                    // };
                    
                    // break;

                default:
                    SegmentKindPen = null;
                    break;
            }

            Refresh();
        }
        public RepeatSegmentItemModel RepeatSegmentItemModel { get; }
        public Brush SegmentKindPenBrush { get; set; }
        public Rect SegmentRect { get; set; }

        private Pen SegmentKindPen { get; }


        public override void Draw (DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            // Neither rectangle is filled: the fillBrush argument is ignored and null is passed as
            // the brush.
            drawingContext.DrawRectangle(null, pen, SegmentRect);

            // A null pen strokes nothing in WPF, so while SegmentKindPen is null only the first
            // outline appears.
            drawingContext.DrawRectangle(null, SegmentKindPen, SegmentRect);
        }
        public override void InitScreenTip (ScreenTipWithErrorState screenTip)
        {
            // Without a RepeatSegment the tooltip is left as it was given.
            if (RepeatSegmentItemModel.RepeatSegment != null)
            {
                screenTip.Header = $"KeTile#  {RepeatSegmentItemModel.RepeatSegment.Number}";
                screenTip.Description = $"StartPositionId: {RepeatSegmentItemModel.RepeatSegment.StartPosition} " +
                                        $"\nEndPosition: {RepeatSegmentItemModel.RepeatSegment.EndPosition}" +
                                        $"\n{SegmentRect}";
            }
        }
        internal override void CreateGeometry ()
        {
            // Returns early until the host knows its cell size; SegmentRect then keeps its
            // previous value.
            if (VisualHostBase.NdAreaCellSize == default)
            {
                return;
            }

            // RepeatSegment is required here because CreateSegmentRect reads its StartPosition and
            // Count without a null check.
            if (RepeatSegmentItemModel.RepeatSegment != null)
            {
                SegmentRect = CreateSegmentRect(RepeatSegmentItemModel, VisualHostBase.NdAreaCellSize);
            }
        }
        internal override void RestyleVisualStateBasedFillBrush (ref Brush fillBrush)
        {
            
        }
        internal override void RestyleVisualStateBasedPen (Pen pen)
        {
            // Whatever thickness the pen arrives with, it is reset to PenDefaultThickness, which
            // the constructor set to 2.
            pen.Thickness = PenDefaultThickness;
        }
        private Rect CreateSegmentRect (RepeatSegmentItemModel repeatSegmentItemModel, Size ndAreaCellSize)
        {
            // Shifting left by 1 and shrinking the width by 2 insets the rectangle by one pixel on
            // each side of its columns.
            double segmentWidthAdjustmentPixel = 1;
            double segmentCountAdjustmentPixel = -2; // Konstante weil 0 sonst Strecke ist

            // These defaults apply when either row bound is null: the rectangle then spans the
            // whole panel height from the top.
            double top = 0;
            double height = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height;

            if (RepeatSegmentItemModel.FirstVirtualRowOfSegment != null)
            {
                if (RepeatSegmentItemModel.LastVirtualRowOfSegment != null)
                {
                    // Rows count up from the panel bottom. With panel height 100, cell height 10,
                    // first row 1 and last row 2: top = 100 - 3*10 + 2 = 72 and height = 2*10 - 2
                    // = 18, which leaves a 2 pixel gap above.
                    top = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - (RepeatSegmentItemModel.LastVirtualRowOfSegment.Value + 1) * ndAreaCellSize.Height + 2;
                    height = (RepeatSegmentItemModel.LastVirtualRowOfSegment.Value - RepeatSegmentItemModel.FirstVirtualRowOfSegment.Value + 1) * ndAreaCellSize.Height - 2;
                }
            }

            // Example: StartPosition 3, Count 2 and cell width 10 give left 31 and width 18.
            double left = repeatSegmentItemModel.RepeatSegment.StartPosition * ndAreaCellSize.Width + segmentWidthAdjustmentPixel;
            double width = repeatSegmentItemModel.RepeatSegment.Count * ndAreaCellSize.Width + segmentCountAdjustmentPixel;

            // Width is clamped at 0 because a WPF Rect rejects negative sizes; Count 0 would give
            // -2 here.
            if (width < 0)
            {
                width = 0;
            }

            return new Rect(left, top, width, height);
        }
    }
}
