/*
 * Renders the native debug view into a WPF WriteableBitmap, paced by the per-frame
 * CompositionTarget.Rendering event. InitView stores the point-to-pixel function and the view
 * size, and InitOrResizeDisplay creates a bitmap at the pixel size and either starts or resizes
 * the native display. The invalidate methods only set flags. OnRendering reads those flags on the
 * next frame and does either a full render or a cursor-only post-processing pass, then refreshes
 * the render timing text. Cleanup detaches from the static Rendering event, which otherwise keeps
 * a reference to this instance.
 */
namespace Phx.Components.UI.YcDebugView.ViewModels;

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Abstractions.UI.Commands;
using Phx.Components.Native;

public class DirectXWrapperWriteableBitmap : DirectXWrapperBase
{
    private Func<Point, Point> pointToScreenFunction;

    private bool renderingNecessary;
    private bool cursorRenderingNecessary;

    private int widthInPixel;
    private int heightInPixel;
    private WriteableBitmap writeableBitmap;

    private int bitmapWithInPixel;
    private int bitmapHeightInPixel;

    private bool isInRendering;

    public DirectXWrapperWriteableBitmap(YcDebugViewViewModel fabricViewViewModel)
    {
        this.FabricViewViewModel = fabricViewViewModel;

        // The handler is on a static event, so it stays attached until Cleanup removes it.
        CompositionTarget.Rendering += this.OnRendering;

        this.StartupTimingInfos = string.Empty;
        this.RenderTimingInfos = string.Empty;
    }

    public IYcDebugViewCpp YcDebugViewCpp
    {
        get
        {
            return this.FabricViewViewModel.YcDebugViewCpp;
        }
    }

    public WriteableBitmap WriteableBitmap
    {
        get
        {
            return this.writeableBitmap;
        }

        set
        {
            this.writeableBitmap = value;
            this.OnAutoPropertyChanged();
        }
    }

    public YcDebugViewViewModel FabricViewViewModel { get; }

    public override void Cleanup()
    {
        CompositionTarget.Rendering -= this.OnRendering;
        this.pointToScreenFunction = null;
    }

    /// <summary>
    /// The function must be stored before InitOrResizeDisplay, because that method transforms the
    /// view size through it.
    /// </summary>
    public override void InitView(Func<Point, Point> function, double actualWidth, double actualHeight)
    {
        this.pointToScreenFunction = function;
        this.ActualViewWidth = actualWidth;
        this.ActualViewHeight = actualHeight;
        this.InitOrResizeDisplay(false);
    }

    internal override void ResizeDisplay(double actualWidth, double actualHeight)
    {
        this.ActualViewWidth = actualWidth;
        this.ActualViewHeight = actualHeight;
        // Passing true means resize; InitOrResizeDisplay turns it into a first start if the view
        // has not been initialised yet.
        this.InitOrResizeDisplay(true);
    }

    /// <summary>
    /// Sets flags only; the work happens on the next Rendering tick, so several invalidations
    /// within one frame cost a single render.
    /// </summary>
    internal override void InvalidateAll()
    {
        this.renderingNecessary = true;
        this.cursorRenderingNecessary = true;
    }

    internal override void InvalidateCursor()
    {
        this.cursorRenderingNecessary = true;
    }

    internal override Point TransformDIUToPixels(Point p)
    {
        // The function is null before InitView and again after Cleanup, so calls in either state
        // throw.
        if (this.pointToScreenFunction == null)
        {
            throw new Exception("Transformation before Init");
        }

        return this.pointToScreenFunction(p);
    }

    private void InitOrResizeDisplay(bool sizeChange)
    {
        // A zero or negative size in DIU skips everything, and so does a pixel size equal to the
        // current one.
        if (this.ActualViewHeight > 0 &&
            this.ActualViewWidth > 0
           )
        {
            // Width comes from X and height from Y of the transformed point, truncated to int; for
            // example, (800.6, 600.2) gives a 800 by 600 bitmap.
            var bottomRightPixel = this.TransformDIUToPixels(new Point(this.ActualViewWidth, 0));

            if (this.widthInPixel != (int)bottomRightPixel.X ||
                this.heightInPixel != (int)bottomRightPixel.Y)
            {
                this.widthInPixel = (int)bottomRightPixel.X;
                this.heightInPixel = (int)bottomRightPixel.Y;

                this.bitmapWithInPixel = this.widthInPixel;
                this.bitmapHeightInPixel = this.heightInPixel;

                // This check runs after the size fields have already been assigned the new values.
                if (this.widthInPixel <= 0 || this.heightInPixel <= 0)
                {
                    throw new ArgumentException("height or width is crap");
                }

                // A resize that arrives before the first start is turned into a start, so the
                // native Resize is only reached once StartDisplay has run.
                if (!this.IsViewInitialized && sizeChange)
                {
                    sizeChange = false;
                }

                // Both branches replace the bitmap. Only the start branch also notifies the view
                // model, reads the startup timings and sets IsViewInitialized.
                if (sizeChange)
                {
                    this.WriteableBitmap = new WriteableBitmap(
                        this.bitmapWithInPixel,
                        this.bitmapHeightInPixel,
                        ScreenInformation.RawDpiX,
                        ScreenInformation.RawDpiY,
                        PixelFormats.Pbgra32,
                        null);

                    this.YcDebugViewCpp.Resize(this.bitmapWithInPixel, this.bitmapHeightInPixel);
                }
                else
                {
                    this.WriteableBitmap = new WriteableBitmap(
                        this.bitmapWithInPixel,
                        this.bitmapHeightInPixel,
                        ScreenInformation.RawDpiX,
                        ScreenInformation.RawDpiY,
                        PixelFormats.Pbgra32,
                        null);
                    this.YcDebugViewCpp.StartDisplay(this.bitmapWithInPixel, this.bitmapHeightInPixel);

                    this.FabricViewViewModel.DirectXIsStarted();

                    this.StartupTimingInfos = this.YcDebugViewCpp.GetStartupTimingInformation();

                    this.IsViewInitialized = true;
                }

                // Resyncs scroll ranges and transform values from the native side, then requests a
                // full render for the new bitmap.
                this.FabricViewViewModel.TransformationHandler.InvalidateAll();

                this.renderingNecessary = true;
            }
        }
    }

    private void OnRendering(object sender, EventArgs e)
    {
        // Skips the frame while an earlier render is still marked as in progress.
        if (this.isInRendering)
        {
            return;
        }


        // A full render also covers the cursor, so it clears both flags.
        if (this.renderingNecessary)
        {
            this.isInRendering = true;

            // The back buffer may only be written between Lock and Unlock. The dirty rect covers
            // the whole bitmap, so WPF presents the entire image.
            this.WriteableBitmap.Lock();

            this.YcDebugViewCpp.RenderToBitmap(this.WriteableBitmap);

            this.WriteableBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, this.bitmapWithInPixel, this.bitmapHeightInPixel));
            this.WriteableBitmap.Unlock();

            this.RenderTimingInfos = this.YcDebugViewCpp.GetRenderTimingInformation();

            this.renderingNecessary = false;
            this.cursorRenderingNecessary = false;

            this.isInRendering = false;
        }
        else if (this.cursorRenderingNecessary)
        {
            this.isInRendering = true;

            this.WriteableBitmap.Lock();

            this.YcDebugViewCpp.RenderPostProcessingToBitmap(this.WriteableBitmap);

            this.WriteableBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, this.bitmapWithInPixel, this.bitmapHeightInPixel));
            this.WriteableBitmap.Unlock();

            this.RenderTimingInfos = this.YcDebugViewCpp.GetRenderTimingInformation();

            this.cursorRenderingNecessary = false;

            this.isInRendering = false;
        }
    }
}
