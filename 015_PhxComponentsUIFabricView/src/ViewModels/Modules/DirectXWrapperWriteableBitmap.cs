/*
 * Drives a WPF WriteableBitmap from the native fabric view renderer, once per WPF frame. The
 * constructor hooks OnRendering to CompositionTarget.Rendering, and Cleanup removes that hook.
 * InitView must run first, because it stores the point-to-pixel function that TransformDIUToPixels
 * and all sizing rely on. InitOrResizeDisplay creates a Pbgra32 bitmap at the pixel size, then
 * either starts the native display under the progress bar service or resizes it, and requests a
 * full render. InvalidateAll and InvalidateCursor only set flags; OnRendering reads them on the
 * next frame and chooses a full render or a cursor-only post-processing pass into the locked
 * bitmap.
 */
using System;
using System.Net.Mime;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common.ProgressBar;
using Phx.Components.UI.FabricView.Controls.DirectXImageProviders;
using SharpDX;
using Phx.Components.Native;
using Phx.Components.UI.FabricView.ViewModels.Enums;
using Phx.Components.UI.FabricView.ViewModels.Modules;
using Phx.DependencyInjection;

namespace Phx.Components.UI.FabricView.ViewModels.Modules;

public class DirectXWrapperWriteableBitmap : DirectXWrapperBase
{
    private Func<Point, Point>? pointToScreenFunction;

    /// <summary>
    /// Set by InvalidateAll and InitOrResizeDisplay and consumed by OnRendering, which after a full
    /// render also clears the cursor flag, so a pending cursor pass is dropped.
    /// </summary>
    private bool renderingNecessary;
    private bool cursorRenderingNecessary;

    /// <summary>
    /// Last pixel size applied; InitOrResizeDisplay compares against it so that a repeated call
    /// with an unchanged size returns without recreating the bitmap.
    /// </summary>
    private int widthInPixel;
    private int heightInPixel;

    private WriteableBitmap? writeableBitmap;
    /// <summary>
    /// Size the current bitmap was created with; OnRendering uses it as the dirty rectangle
    /// covering the whole bitmap.
    /// </summary>
    private int bitmapWithInPixel;
    private int bitmapHeightInPixel;

    /// <summary>
    /// Set while OnRendering works on the bitmap so that a further Rendering callback skips instead
    /// of entering a second render.
    /// </summary>
    private bool isInRendering;

    public DirectXWrapperWriteableBitmap(FabricViewViewModelBase fabricViewViewModel)
    {
        FabricViewViewModel = fabricViewViewModel;
        // The subscription stays active until Cleanup removes it.
        CompositionTarget.Rendering += OnRendering!;

        StartupTimingInfos = String.Empty;
        RenderTimingInfos = String.Empty;
    }

    public IFabricViewCppBase FabricViewCpp
    {
        get { return FabricViewViewModel.FabricViewCpp; }
    }

    public FabricViewViewModelBase FabricViewViewModel { get; }

    public WriteableBitmap? WriteableBitmap
    {
        get { return writeableBitmap; }
        set
        {
            writeableBitmap = value;
            OnAutoPropertyChanged();
        }
    }

    public override void Cleanup()
    {
        CompositionTarget.Rendering -= OnRendering!;
        pointToScreenFunction = null;
    }

    public override void InitView(Func<Point, Point> function, double actualWidth, double actualHeight)
    {
        pointToScreenFunction = function;
        ActualViewWidth = actualWidth;
        ActualViewHeight = actualHeight;
        InitOrResizeDisplay(false);
    }

    internal override void ResizeDisplay(double actualWidth, double actualHeight)
    {
        ActualViewWidth = actualWidth;
        ActualViewHeight = actualHeight;
        InitOrResizeDisplay(true);
    }

    internal override void InvalidateAll()
    {
        renderingNecessary = true;
        cursorRenderingNecessary = true;
    }

    internal override void InvalidateCursor()
    {
        cursorRenderingNecessary = true;
    }

    internal override Point TransformDIUToPixels(Point p)
    {
        // Throws when called before InitView has supplied the conversion function.
        if (pointToScreenFunction == null)
        {
            throw new Exception("Transformation before Init");
        }
        return pointToScreenFunction(p);
    }

    private void InitOrResizeDisplay(bool sizeChange)
    {
        // A zero or negative layout size is ignored, leaving the current bitmap and pixel size
        // unchanged.
        if ((ActualViewHeight <= 0) || (ActualViewWidth <= 0))
        {
            return;
        }

        // The given point is converted to device pixels, and its X and Y become the new bitmap
        // width and height.
        var size = TransformDIUToPixels(new Point(ActualViewWidth, 0));
        if ((widthInPixel == (int)size.X) && (heightInPixel == (int)size.Y))
        {
            return;
        }

        widthInPixel = (int)size.X;
        heightInPixel = (int)size.Y;

        bitmapWithInPixel = widthInPixel;
        bitmapHeightInPixel = heightInPixel;

        // Throws when the conversion yields a non-positive pixel size.
        if ((widthInPixel <= 0) || (heightInPixel <= 0))
        {
            throw new ArgumentException("height or width is crap");
        }

        // A resize before the view was initialized is handled as the first initialization, so the
        // native display is started rather than resized.
        if (!IsViewInitialized & sizeChange) // Call ResizeDisplay before InitView?
        {
            sizeChange = false;
        }
        if (sizeChange)
        {
            // A resize replaces the bitmap, which raises change notification so bindings pick up
            // the new object, and then gives the native side the new size.
            WriteableBitmap = new WriteableBitmap(bitmapWithInPixel, bitmapHeightInPixel, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, PixelFormats.Pbgra32, null);
            FabricViewCpp.Resize(bitmapWithInPixel, bitmapHeightInPixel);
        }
        else
        {

            WriteableBitmap = new WriteableBitmap(bitmapWithInPixel, bitmapHeightInPixel, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, PixelFormats.Pbgra32, null);
            // First start: the native display is started with the bitmap size through the progress
            // bar service; the view model is then told DirectX has started, and the view is marked
            // initialized so later calls take the resize path.
            var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
            Action startFabricView = () =>
                                     {
                                         FabricViewCpp.StartDisplay(bitmapWithInPixel, bitmapHeightInPixel);
                                     };
            applicationService.ProcessProgressBarService.StartProgress(ProcessName.Unknown, 
                                                                       SubProcesses_OpenFabricView.Unknown,
                                                                       startFabricView,null);
            FabricViewViewModel.DirectXIsStarted();
            IsViewInitialized = true;
        }

        // Both paths invalidate the transformation state and request a full render on the next
        // frame.
        FabricViewViewModel.TransformationHandler.InvalidateAll();
        renderingNecessary = true;
    }

    private void OnRendering(object sender, EventArgs e)
    {
        if (isInRendering)
        {
            return; // last rendering not finished, do it next time
        }

        if (renderingNecessary)
        {
            isInRendering = true;

            // The native render writes into the locked back buffer; the dirty rectangle is added
            // before Unlock so that WPF presents the whole new frame.
            WriteableBitmap.Lock();

            FabricViewCpp.RenderToBitmap(WriteableBitmap);

            WriteableBitmap.AddDirtyRect(new Int32Rect(0, 0, bitmapWithInPixel, bitmapHeightInPixel));

            WriteableBitmap.Unlock();

            renderingNecessary = false;
            cursorRenderingNecessary = false;
            isInRendering = false;
        }
        else if (cursorRenderingNecessary)
        {
            // Cursor-only pass: the native side applies only post-processing to the bitmap, and
            // the full-render flag is left unchanged.
            isInRendering = true;

            WriteableBitmap.Lock();

            FabricViewCpp.RenderPostProcessingToBitmap(WriteableBitmap);

            WriteableBitmap.AddDirtyRect(new Int32Rect(0, 0, bitmapWithInPixel, bitmapHeightInPixel));

            WriteableBitmap.Unlock();
            
            cursorRenderingNecessary = false;
            isInRendering = false;
        }
    }
}
