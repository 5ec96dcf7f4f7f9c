/*
 * Renders the overview fabric into a WPF WriteableBitmap. InitView stores the point-to-screen
 * function and the view size and starts the native bitmap engine; ResizeDisplay and UpdateDisplay
 * rebuild the bitmap, and InvalidateAll only sets a flag. The constructor hooks the per-frame
 * CompositionTarget.Rendering event, and on each frame OnRendering redraws the bitmap if the flag
 * is set, so several invalidations between frames cost one redraw. Cleanup unhooks the event and
 * drops the transform function, after which TransformDIUToPixels throws.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Infrastructure;
using Phx.Components.Manager.DisplayParameter.Enum;

using Phx.Components.Native;
using Phx.Components.UI.FabricView.ViewModels;

namespace Phx.Components.UI.FabricView.ViewModels.Modules
{
    public class DirectXWrapperOverviewWriteableBitmap : DirectXWrapperBase
    {
        private Func<Point, Point> pointToScreenFunction;
        /// <summary>
        /// Set by InvalidateAll and InitOrResizeDisplay, and cleared once the next frame has
        /// rendered.
        /// </summary>
        private bool renderingNecessary;
        private int widthInPixel;
        private int heightInPixel;
        private WriteableBitmap writeableBitmap;

        private int bitmapWithInPixel;
        private int bitmapHeightInPixel;
        /// <summary>
        /// Keeps OnRendering from starting another render while the native render call is still
        /// running.
        /// </summary>
        private bool isInRendering;

        public DirectXWrapperOverviewWriteableBitmap(OverviewFabricViewViewModel fabricViewViewModel)
        {
            this.FabricViewViewModel = fabricViewViewModel;
            CompositionTarget.Rendering += this.OnRendering;
            this.StartupTimingInfos = string.Empty;
            this.RenderTimingInfos = string.Empty;
        }

        public IOverviewSinglePatternFabricViewCpp FabricViewCpp => this.FabricViewViewModel.FabricViewCpp;
        public  OverviewFabricViewViewModel FabricViewViewModel { get; }


        /// <summary>
        /// The setter raises a notification on every assignment, so bindings switch to each newly
        /// created bitmap.
        /// </summary>
        public WriteableBitmap WriteableBitmap
        {
            get => this.writeableBitmap;
            set
            {
                this.writeableBitmap = value;
                this.OnAutoPropertyChanged();
            }
        }
        public override void Cleanup()
        {
            CompositionTarget.Rendering -= this.OnRendering;
            this.pointToScreenFunction = null;
        }

        public  override void InitView(Func<Point, Point> function, double actualWidth, double actualHeight)
        {
            this.pointToScreenFunction = function;
            this.ActualViewWidth = actualWidth;
            this.ActualViewHeight = actualHeight;
            
            // With sizeChange false, InitOrResizeDisplay starts the native engine; with
            // forceUpdate false, it returns early if the pixel size is unchanged.
            this.InitOrResizeDisplay(false,false);
        }

       

        public void UpdateDisplay()
        {
           // Forces a new bitmap and a redraw even when the pixel size has not changed, without
           // restarting the engine once it is initialised.
           this.InitOrResizeDisplay(true,true);
        }

        internal override void ResizeDisplay(double actualWidth, double actualHeight)
        {
            this.ActualViewWidth = actualWidth;
            this.ActualViewHeight = actualHeight;
            this.InitOrResizeDisplay(true,false);
        }

        internal override void InvalidateAll()
        {
             this.renderingNecessary = true;
        }
        internal override void InvalidateCursor()
        {
          
        }
        internal override Point TransformDIUToPixels(Point p)
        {
            // Before InitView, or after Cleanup, there is no function to convert with.
            if (this.pointToScreenFunction == null)
            {
                throw new Exception("Transformation before Init");
            }
            return this.pointToScreenFunction(p);
        }

        private void InitOrResizeDisplay(bool sizeChange, bool forceUpdate)
        {
            // A view that has not been laid out yet (zero or negative size) is skipped silently,
            // and a later resize call retries.
            if (this.ActualViewHeight <= 0 || this.ActualViewWidth <= 0)
            {
                return;
            }

            Point actualSize = this.TransformDIUToPixels(new Point(this.ActualViewWidth, 0));

            if (this.widthInPixel == (int)actualSize.X && this.heightInPixel == (int)actualSize.Y && !forceUpdate)
            {
                return;
            }
            this.widthInPixel = (int)actualSize.X;
            this.heightInPixel = (int)actualSize.Y;
            this.bitmapWithInPixel  = this.widthInPixel;
            this.bitmapHeightInPixel  = this.heightInPixel;

            if (this.widthInPixel <= 0 || this.heightInPixel <= 0)
            {
                throw new ArgumentException("height or width is crap");
            }

            // A resize or update that arrives before the first successful start is treated as the
            // start, so the engine is started even if InitView itself returned early.
            if (this.IsViewInitialized == false && sizeChange)
            {
                sizeChange = false;
            }

            if (sizeChange == false)
            {
                this.FabricViewCpp.StartAsBitmapEngine();
                this.FabricViewViewModel.DirectXIsStarted();
                this.IsViewInitialized = true;
            }

            float height= 0;
            float width = 0;
            
            this.FabricViewCpp.GetWorldSize(ref width, ref height);

            // The bitmap is sized from the native world size, not from the view: the longer side
            // is scaled to 1024 pixels and the other side keeps the proportion. A 2000 by 500
            // world gives 1024 by 256 (500*1024/2000), and 1500 by 3000 gives 512 by 1024. Equal
            // sides take the else branch and give 1024 by 1024. Convert.ToInt32 rounds to the
            // nearest integer first.
            this.bitmapWithInPixel = Convert.ToInt32(width);
            this.bitmapHeightInPixel = Convert.ToInt32(height);
            
            if (this.bitmapHeightInPixel > this.bitmapWithInPixel)
            {
                this.bitmapWithInPixel = this.bitmapWithInPixel *1024 / this.bitmapHeightInPixel;
                this.bitmapHeightInPixel = 1024;
            }
            else
            {
                this.bitmapHeightInPixel = this.bitmapHeightInPixel* 1024 / this.bitmapWithInPixel;
                this.bitmapWithInPixel = 1024;
            }
            this.WriteableBitmap = new WriteableBitmap(this.bitmapWithInPixel,
                this.bitmapHeightInPixel,
                ScreenInformation.RawDpiX, ScreenInformation.RawDpiY,
                PixelFormats.Pbgra32,
                null);

            // After a rebuild, both the transformation handler and the next rendering frame must
            // redraw.
            this.FabricViewViewModel.TransformationHandler.InvalidateAll();
            this.renderingNecessary = true;
        }


        private void OnRendering(object sender, EventArgs e)
        {
            if (this.isInRendering)
            {
                return;
            }

            if (this.renderingNecessary)
            {
                this.isInRendering = true;

                // CompositionTarget.Rendering fires on the UI thread, so the native call fills the
                // bitmap there.
                this.FabricViewCpp.RenderForBitmapEngine(this.WriteableBitmap);
                this.renderingNecessary = false;
                this.isInRendering = false;
            }
        }
        
        
        
        
    }
}
