/*
 * Draws pin markers on the raster view as bitmaps. A static constructor loads every pin image once
 * from the shared image resources and freezes it, so all instances reuse the same immutable
 * bitmaps. At construction each instance picks a large and a small image from its model's
 * classification and highlight state, and InitImages can be called again to pick them anew. Draw
 * paints CurrentImage into ImageContainerRect, which this class only declares, so both must be set
 * before drawing. The screen tip text comes from the same classification and the model's comment.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
using Phx.Images.Resources;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.PinVisuals;

public abstract class PinVisualBase : DrawingVisualBase
{
    #region static

    #region Fields

    /// <summary>
    /// Static images shared by every pin, one large and one small per classification, each with a
    /// highlighted variant.
    /// </summary>
    public static readonly BitmapImage PinCommentLarge;
    public static readonly BitmapImage PinCommentLargeHighlighted;

    public static readonly BitmapImage PinCommentSmall;
    public static readonly BitmapImage PinCommentSmallHighlighted;

    public static readonly BitmapImage PinErrorLarge;
    public static readonly BitmapImage PinErrorLargeHighlighted;

    public static readonly BitmapImage PinErrorSmall;
    public static readonly BitmapImage PinErrorSmallHighlighted;

    public static readonly BitmapImage PinReferenceLarge;
    public static readonly BitmapImage PinReferenceLargeHighlighted;

    public static readonly BitmapImage PinReferenceSmall;
    public static readonly BitmapImage PinReferenceSmallHighlighted;

    public static readonly BitmapImage PinWarningLarge;
    public static readonly BitmapImage PinWarningLargeHighlighted;

    public static readonly BitmapImage PinWarningSmall;
    public static readonly BitmapImage PinWarningSmallHighlighted;

    #endregion

    #region consts

    public const int switchToLargeImageLevel = 28;

    #endregion

    #region ctor

    /// <summary>
    /// Runs once before the type is first used, so the resource lookups and freezes happen a single
    /// time per app domain.
    /// </summary>
    static PinVisualBase()
    {
        #region pin error images

        PinErrorLarge = ImageResources.PinErrorLarge;
        PinErrorSmall = ImageResources.PinError;
        PinErrorLargeHighlighted = ImageResources.PinErrorLargeHighlighted;
        PinErrorSmallHighlighted = ImageResources.PinErrorHighlighted;

        // Frozen bitmaps are read-only, skip change tracking and can be used from any thread,
        // which matters because every pin shares these instances.
        PinErrorLarge.Freeze();
        PinErrorSmall.Freeze();
        PinErrorLargeHighlighted.Freeze();
        PinErrorSmallHighlighted.Freeze();

        #endregion

        #region pin warning images

        PinWarningLarge = ImageResources.PinWarningLarge;
        PinWarningSmall = ImageResources.PinWarning;
        PinWarningLargeHighlighted = ImageResources.PinWarningLargeHighlighted;
        PinWarningSmallHighlighted = ImageResources.PinWarningHighlighted;

        PinWarningLarge.Freeze();
        PinWarningSmall.Freeze();
        PinWarningLargeHighlighted.Freeze();
        PinWarningSmallHighlighted.Freeze();

        #endregion

        #region pin reference images

        PinReferenceLarge = ImageResources.PinReferenceLarge;
        PinReferenceSmall = ImageResources.PinReference;
        PinReferenceLargeHighlighted = ImageResources.PinReferenceLargeHighlighted;
        PinReferenceSmallHighlighted = ImageResources.PinReferenceHighlighted;

        PinReferenceLarge.Freeze();
        PinReferenceSmall.Freeze();
        PinReferenceLargeHighlighted.Freeze();
        PinReferenceSmallHighlighted.Freeze();

        #endregion

        #region pin comment images

        PinCommentLarge = ImageResources.PinCommentLarge;
        PinCommentSmall = ImageResources.PinComment;
        PinCommentLargeHighlighted = ImageResources.PinCommentLarge;
        PinCommentSmallHighlighted = ImageResources.PinComment;

        PinCommentLarge.Freeze();
        PinCommentSmall.Freeze();
        PinCommentLargeHighlighted.Freeze();
        PinCommentSmallHighlighted.Freeze();

        #endregion
    }

    protected PinVisualBase(VisualHostBase drawingViewVisualHost, double zoomValue, PinModelBase pinModelBase)
        : base(drawingViewVisualHost, zoomValue)
    {
        // PinModelBase is assigned before InitImages runs, since InitImages reads its
        // classification and highlight flag.
        PinModelBase = pinModelBase;
        StandardPenBrush = Brushes.WhiteSmoke;
        PenDefaultThickness = 1;
        VisualEdgeMode = EdgeMode.Aliased;

        InitImages();
    }

    #endregion

    #region Properties

    public BitmapImage ImageLarge { get; set; }
    public BitmapImage ImageSmall { get; set; }

    protected BitmapImage CurrentImage { get; set; }
    protected Rect ImageContainerRect { get; set; }

    protected PinModelBase PinModelBase { get; }

    #endregion

    #endregion

    #region Methods

    /// <summary>
    /// Draws only the chosen image; fillBrush and pen are not used.
    /// </summary>
    public override void Draw(DrawingContext drawingContext, Brush? fillBrush, Pen? pen)
    {
        drawingContext.DrawImage(CurrentImage, ImageContainerRect);
    }

    /// <summary>
    /// Reads the highlight flag at call time, so it must be called again after IsHighlighted or
    /// PinClassification changes. A classification outside the four cases leaves ImageLarge and
    /// ImageSmall as they were.
    /// </summary>
    public void InitImages()
    {
        switch (PinModelBase.PinClassification)
        {
            case PinModelBase.PinClassificationKind.Comment:
                if (PinModelBase.IsHighlighted)
                {
                    ImageLarge = PinCommentLargeHighlighted;
                    ImageSmall = PinCommentSmallHighlighted;
                }
                else
                {
                    ImageLarge = PinCommentLarge;
                    ImageSmall = PinCommentSmall;
                }

                break;
            case PinModelBase.PinClassificationKind.Warning:
                if (PinModelBase.IsHighlighted)
                {
                    ImageLarge = PinWarningLargeHighlighted;
                    ImageSmall = PinWarningSmallHighlighted;
                }
                else
                {
                    ImageLarge = PinWarningLarge;
                    ImageSmall = PinWarningSmall;
                }

                break;
            case PinModelBase.PinClassificationKind.Error:
                if (PinModelBase.IsHighlighted)
                {
                    ImageLarge = PinErrorLargeHighlighted;
                    ImageSmall = PinErrorSmallHighlighted;
                }
                else
                {
                    ImageLarge = PinErrorLarge;
                    ImageSmall = PinErrorSmall;
                }

                break;
            case PinModelBase.PinClassificationKind.Reference:
                if (PinModelBase.IsHighlighted)
                {
                    ImageLarge = PinReferenceLargeHighlighted;
                    ImageSmall = PinReferenceSmallHighlighted;
                }
                else
                {
                    ImageLarge = PinReferenceLarge;
                    ImageSmall = PinReferenceSmall;
                }

                break;
        }
    }

    /// <summary>
    /// Sets the header from the classification and the description from the model's comment. An
    /// unmatched classification leaves the header as it was, and a null comment becomes an empty
    /// description.
    /// </summary>
    public override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        switch (PinModelBase.PinClassification)
        {
            case PinModelBase.PinClassificationKind.Comment:
                screenTip.Header = "Comment";
                break;
            case PinModelBase.PinClassificationKind.Warning:
                screenTip.Header = "Warning";
                break;
            case PinModelBase.PinClassificationKind.Error:
                screenTip.Header = "Error";
                break;
            case PinModelBase.PinClassificationKind.Reference:
                screenTip.Header = "Reference";
                break;
        }

        screenTip.Description = PinModelBase.Comment ?? "";
    }

    /// <summary>
    /// Pins have no vector geometry; their look comes entirely from the bitmap drawn in Draw.
    /// </summary>
    internal override void CreateGeometry()
    {
    }

    #endregion
}
