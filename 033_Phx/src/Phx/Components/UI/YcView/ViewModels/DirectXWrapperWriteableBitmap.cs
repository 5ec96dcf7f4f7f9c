using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Types;
using Phx.Components.UI.YcView.Common.Behaviors;
using Application = System.Windows.Application;

namespace Phx.Components.UI.YcView.ViewModels
{
    /// <summary>
    /// Main view renderer; it redraws the full frame or only the cursor layer, once per WPF render
    /// pass.
    /// </summary>
    public class DirectXWrapperWriteableBitmap : DirectXWrapperBase
    {
        #region Fields

        private Func<Point, Point> pointToScreenFunction;

        /// <summary>
        /// The render loop uses this to ask the native side about a selection at most about every
        /// 380 ms.
        /// </summary>
        private DateTime lastRendering = DateTime.Now;

        private bool renderingNecessary;
        private bool cursorRenderingNecessary;

        private int widthInPixel;
        private int heightInPixel;

        private WriteableBitmap writeableBitmap;

        private int bitmapWithInPixel;
        private int bitmapHeightInPixel;

        private bool isInRendering;

        #endregion Fields

        #region Constructor

        public DirectXWrapperWriteableBitmap(YcViewViewModel ycViewViewModel)
        {
            YcViewViewModel = ycViewViewModel;
        }

        #endregion Constructor

        public IYcViewCpp YcViewCpp => YcViewViewModel.YcViewCpp;
        public YcViewViewModel YcViewViewModel { get; }

        public WriteableBitmap WriteableBitmap
        {
            get => writeableBitmap;
            set
            {
                writeableBitmap = value;
                OnAutoPropertyChanged();
            }
        }

        #region Implementation of IDirectXWrapper

        /// <summary>
        /// Unhooks from CompositionTarget.Rendering; without this the static event keeps the
        /// instance alive and rendering continues.
        /// </summary>
        public override void Cleanup()
        {
            CompositionTarget.Rendering -= OnRendering;
            pointToScreenFunction = null;
        }

        public override void InitView(Func<Point, Point> function, double actualWidth, double actualHeight)
        {
            pointToScreenFunction = function;
            ActualViewWidth = actualWidth;
            ActualViewHeight = actualHeight;
            InitOrResizeDisplay(false);
        }

        /// <summary>
        /// An exact repeat of the current size does nothing, so repeated layout passes do not
        /// rebuild the bitmap.
        /// </summary>
        internal override void ResizeDisplay(double actualWidth, double actualHeight)
        {
            if (ActualViewWidth.Equals(actualWidth))
            {
                if (ActualViewHeight.Equals(actualHeight))
                {
                    return;
                }
            }

            ActualViewWidth = actualWidth;
            ActualViewHeight = actualHeight;
            InitOrResizeDisplay(true);
        }

        internal override void InvalidateAll()
        {
            renderingNecessary = true;
            cursorRenderingNecessary = true;
        }

        /// <summary>
        /// Requests only the post-processing pass, which is cheaper than a full redraw.
        /// </summary>
        internal override void InvalidateCursor()
        {
            cursorRenderingNecessary = true;
        }

        internal override Point TransformDIUToPixels(Point p)
        {
            if (pointToScreenFunction == null)
            {
                throw new Exception("Transformation before Init");
            }

            return pointToScreenFunction(p);
        }

        /// <summary>
        /// The first successful call starts the native display and subscribes to rendering; later
        /// size changes only resize it.
        /// </summary>
        private void InitOrResizeDisplay(bool sizeChange)
        {
            if ((ActualViewHeight <= 0) || (ActualViewWidth <= 0))
            {
                // make no sense
                return;
            }

            // get the width after transformation (including the scale)
            var p = TransformDIUToPixels(new Point(ActualViewWidth, 0));

            // An unchanged pixel size returns before any native call or invalidation.
            if ((widthInPixel == (int)p.X) && (heightInPixel == (int)p.Y))
            {
                return;
            }

            widthInPixel = (int)p.X;
            heightInPixel = (int)p.Y;

            // this must be a power of two - but the writeableBitmap does not like it!
            bitmapWithInPixel = widthInPixel;
            bitmapHeightInPixel = heightInPixel;

            if ((widthInPixel <= 0) || (heightInPixel <= 0))
            {
                throw new ArgumentException("height or width is crap");
            }

            // A resize before init is turned into an init; otherwise StartDisplay would never run.
            if (!IsViewInitialized & sizeChange)
            {
                sizeChange = false;
            }

            if (sizeChange)
            {
                WriteableBitmap = new WriteableBitmap(bitmapWithInPixel,
                    bitmapHeightInPixel,
                    ScreenInformation.RawDpiX,
                    ScreenInformation.RawDpiY,
                    PixelFormats.Pbgra32, null);
                // The native side must get the new size to match the new bitmap before the next
                // render writes into it.
                YcViewCpp.Resize(bitmapWithInPixel, bitmapHeightInPixel);
            }
            else
            {
                WriteableBitmap = new WriteableBitmap(bitmapWithInPixel,
                    bitmapHeightInPixel,
                    ScreenInformation.RawDpiX,
                    ScreenInformation.RawDpiY,
                    PixelFormats.Pbgra32, null);

                // only once
                YcViewCpp.StartDisplay(bitmapWithInPixel, bitmapHeightInPixel);

                // this is only to avoid major startup time - if it feels slog this out.
                // avoid to put it in a separate thread - the Directx must still work in the UI thread.
                YcViewViewModel.DirectXIsStarted();

                // Set before subscribing, so a later size change takes the resize branch and the
                // handler is never added twice.
                IsViewInitialized = true;

                // Observe the render event.
                CompositionTarget.Rendering += OnRendering;
            }

            // Any real size change also invalidates the transformation handler and forces a full
            // redraw.
            YcViewViewModel.TransformationHandler.InvalidateAll();
            // we need to redraw everything to make sure the overview work as expected
            renderingNecessary = true;
        }

        /// <summary>
        /// Runs once per WPF frame; a full render also clears the cursor flag, because it includes
        /// the cursor pass.
        /// </summary>
        private void OnRendering(object sender, EventArgs e)
        {
            var limit = DateTime.Now;
            // Frames with no full render for over 380 ms force one while the native side reports a
            // selection.
            limit = limit.AddMilliseconds(-380);

            if (lastRendering < limit)
            {
                // Update version is enough in most cases - just to display request of different display processes in case someone else request a rendering
                var hasSelection = YcViewCpp.HasSelection();

                renderingNecessary |= hasSelection;
            }

            // Guards against re-entry while the native call is still running.
            if (isInRendering)
            {
                return;
            }

            if (renderingNecessary)
            {
                isInRendering = true;

                //// Prepare the WriteableBitmap for writing and add a dirty region to the rendering.
                WriteableBitmap.Lock();

                YcViewCpp.RenderToBitmap(WriteableBitmap);

                //// Specify the area of the bitmap that changed
                WriteableBitmap.AddDirtyRect(new Int32Rect(0, 0, bitmapWithInPixel, bitmapHeightInPixel));

                //// Release the back buffer and make it available for display.
                WriteableBitmap.Unlock();

                renderingNecessary = false;
                cursorRenderingNecessary = false;
                isInRendering = false;
                lastRendering = DateTime.Now;
            }
            else if (cursorRenderingNecessary)
            {
                isInRendering = true;

                //// Prepare the WriteableBitmap for writing and add a dirty region to the rendering.
                WriteableBitmap.Lock();

                YcViewCpp.RenderPostProcessingToBitmap(WriteableBitmap);

                //// Specify the area of the bitmap that changed
                WriteableBitmap.AddDirtyRect(new Int32Rect(0, 0, bitmapWithInPixel, bitmapHeightInPixel));

                //// Release the back buffer and make it available for display.
                WriteableBitmap.Unlock();


                cursorRenderingNecessary = false;
                isInRendering = false;
            }

            // The overview is driven from here and has no render subscription of its own; the GPU
            // info is polled every frame.
            YcViewViewModel.DirectXWrapperOverviewBitmap.OnRendering(sender, e);
            YcViewViewModel.GpuInformation = YcViewViewModel.YcViewCpp.GetGpuInformation();
        }

        #endregion Implements of IDirectXWrapper
    }
}
