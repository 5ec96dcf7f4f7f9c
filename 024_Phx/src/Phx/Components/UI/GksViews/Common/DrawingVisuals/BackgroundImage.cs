/*
 * Shows an image from the view model at 40% opacity, placed so that its bottom middle lands at an
 * offset from the single shape origin. The constructor computes ImageRect once from the image size
 * and that offset. Draw pushes TanslateTransform and draws the image into ImageRect, ignoring the
 * fill brush and pen it receives. The outline brush is transparent, and the allowed moving
 * direction comes from the view model.
 */
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using System.Windows;
using Phx.Extensions;
using System.Windows.Media;
using Phx.Components.UI.GksViews.Common.Helpers;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

internal sealed class BackgroundImage : DrawingVisualMoveable, IZIndexed
{
    internal BackgroundImage(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, BackgroundImageViewModel backgroundImageViewModel)
        : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, backgroundImageViewModel)
    {
        BackgroundImageViewModel = backgroundImageViewModel;

        StandardPenBrush = Resources.ColorResource.Transparent;
        // Starts with no offset; Draw pushes it before drawing the image.
        TanslateTransform = new TranslateTransform(0d, 0d);

        // Position relative to the SingleShape origin <=> bottom middle
        var x = (backgroundImageViewModel.ImageWidth / 2d).Invert().Addition(BackgroundImageViewModel.TableItemBackgroundImageViewModel.MidBottomOffsetToSingleShapeOriginPoint.X);
        // Y places the image's bottom edge, so the full height enters along with the offset, just
        // as X uses half the width to place the middle.
        var y = backgroundImageViewModel.ImageHeight.Invert().Subtract(BackgroundImageViewModel.TableItemBackgroundImageViewModel.MidBottomOffsetToSingleShapeOriginPoint.Y);

        ImageRect = new System.Windows.Rect(new Point(x, y), new System.Windows.Size(backgroundImageViewModel.ImageWidth, backgroundImageViewModel.ImageHeight));

        Opacity = .4;

        InitiateDrawing();
    }

    public BackgroundImageViewModel BackgroundImageViewModel { get; }
    /// <summary>
    /// The setter discards values, so the restriction can change only through the view model.
    /// </summary>
    public override FixedDirectionType MovingFixedDirectionType { get => BackgroundImageViewModel.FixedDirectionType; set { } }
    public Rect ImageRect { get; set; }
    public TranslateTransform TanslateTransform { get; set; }
    public int ZIndex { get; set; }

    internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        ToolTipHelper.InitScreenTipOfBackgroundImage(screenTip, BackgroundImageViewModel);
    }

    internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        drawingContext.PushTransform(TanslateTransform);
        drawingContext.DrawImage(BackgroundImageViewModel.Image, ImageRect);
    }
}
