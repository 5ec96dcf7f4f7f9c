/*
 * Keeps a WriteableBitmap sized to the overview area in pixels and lets the native view paint the
 * overview into it on demand. InitView stores the DIU-to-pixel mapping and builds the first
 * bitmap; ResizeDisplay rebuilds it for a new size, and both request a re-render. InvalidateAll
 * only raises the dirty flag. The drawing itself happens in OnRendering, which
 * DirectXWrapperWriteableBitmap calls at the end of its own per-frame handler. InitView must come
 * first, because sizing goes through TransformDIUToPixels.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Types;

namespace Phx.Components.UI.YcView.ViewModels
{
    public class DirectXWrapperOverviewBitmap : DirectXWrapperBase
    {
        #region Fields

        /// <summary>
        /// Supplied by InitView and cleared by Cleanup; while it is null, every transformation
        /// throws, and so does every init or resize with a positive size.
        /// </summary>
        private Func<Point, Point> pointToScreenFunction;

        /// <summary>
        /// Dirty flag: set by InvalidateAll and by a successful init or resize, cleared only after
        /// a completed render in OnRendering.
        /// </summary>
        private bool renderingNecessary;

        private int widthInPixel;
        private int heightInPixel;

        private WriteableBitmap writeableBitmap;

        /// <summary>
        /// Width and height used both for the bitmap and for the dirty rectangle; they are copied
        /// from widthInPixel and heightInPixel.
        /// </summary>
        private int bitmapWithInPixel;
        private int bitmapHeightInPixel;

        /// <summary>
        /// Re-entrancy guard: it makes OnRendering return while a render is already in progress.
        /// </summary>
        private bool isInRendering;

        #endregion Fields

        #region Constructor

        public DirectXWrapperOverviewBitmap(YcViewViewModel ycViewViewModel)
        {
            YcViewViewModel = ycViewViewModel;
        }

        #endregion Constructor

        public IYcViewCpp YcViewCpp => YcViewViewModel.YcViewCpp;
        public YcViewViewModel YcViewViewModel { get; }

        /// <summary>
        /// The setter raises change notification so that anything bound to the bitmap picks up each
        /// newly created instance.
        /// </summary>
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
        /// Only drops the mapping; after this, TransformDIUToPixels throws until InitView runs
        /// again.
        /// </summary>
        public override void Cleanup()
        {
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
        /// No early return for an unchanged DIU size here; InitOrResizeDisplay still returns early
        /// when the resulting pixel size is unchanged.
        /// </summary>
        internal override void ResizeDisplay(double actualWidth, double actualHeight)
        {
            ActualViewWidth = actualWidth;
            ActualViewHeight = actualHeight;
            InitOrResizeDisplay(true);
        }

        internal override void InvalidateAll()
        {
            renderingNecessary = true;
        }

        internal override void InvalidateCursor()
        {
            // nothing to do here, overview has no cursor
        }

        internal override Point TransformDIUToPixels(Point p)
        {
            if (pointToScreenFunction == null)
            {
                throw new Exception("Transformation before Init");
            }

            return pointToScreenFunction(p);
        }

        private void InitOrResizeDisplay(bool sizeChange)
        {
            // A zero or negative view size, for example from a collapsed control, is ignored
            // without touching the bitmap.
            if ((ActualViewHeight <= 0) || (ActualViewWidth <= 0))
            {
                // make no sense
                return;
            }

            // get the width after transformation (including the scale)

            var examingPoint = new Point(ActualViewWidth, 0);
            // Transforms the point (ActualViewWidth, 0); the X and Y of the result, truncated to
            // int, become the pixel width and height.
            var p = TransformDIUToPixels(examingPoint);

            // With the same pixel size as the current bitmap, there is nothing to rebuild and no
            // re-render is requested.
            if ((widthInPixel == (int)p.X) && (heightInPixel == (int)p.Y))
            {
                return;
            }

            widthInPixel = (int)p.X;
            heightInPixel = (int)p.Y;

            // this must be a power of two - but the writeableBitmap does not like it!
            bitmapWithInPixel = widthInPixel;
            bitmapHeightInPixel = heightInPixel;

            // Throws when a positive DIU size truncates to zero or less, for example a width of
            // 0.4 pixels becomes 0.
            if ((widthInPixel <= 0) || (heightInPixel <= 0))
            {
                throw new ArgumentException("height or width is crap");
            }

            // A resize that arrives before the first bitmap exists is treated as initial setup, so
            // IsViewInitialized gets set.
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
                    PixelFormats.Pbgra32,
                    null);
            }
            else
            {
                WriteableBitmap = new WriteableBitmap(bitmapWithInPixel,
                    bitmapHeightInPixel,
                    ScreenInformation.RawDpiX,
                    ScreenInformation.RawDpiY,
                    PixelFormats.Pbgra32, null);

                IsViewInitialized = true;
            }

            // we need to redraw everything to make sure the overview work as expected
            renderingNecessary = true;
        }

        /// <summary>
        /// Draws only when a bitmap exists, no draw is running and something invalidated it. The
        /// native renderer writes into the locked back buffer, the whole bitmap is marked dirty,
        /// and the flag is then cleared.
        /// </summary>
        internal void OnRendering(object sender, EventArgs e)
        {
            if (WriteableBitmap is null) return;

            if (isInRendering)
            {
                return;
            }

            if (!renderingNecessary)
            {
                return;
            }

            isInRendering = true;

            //// Prepare the WriteableBitmap for writing and add a dirty region to the rendering.
            WriteableBitmap.Lock();

            // Must run between Lock and Unlock, because the back buffer the native call writes
            // into is exposed only while the bitmap is locked.
            YcViewCpp.RenderOverviewBitmap(WriteableBitmap);

            //// Specify the area of the bitmap that changed
            WriteableBitmap.AddDirtyRect(new Int32Rect(0, 0, bitmapWithInPixel, bitmapHeightInPixel));

            //// Release the back buffer and make it available for display.
            WriteableBitmap.Unlock();

            renderingNecessary = false;
            isInRendering = false;
        }

        #endregion Implements of IDirectXWrapper
    }
}
