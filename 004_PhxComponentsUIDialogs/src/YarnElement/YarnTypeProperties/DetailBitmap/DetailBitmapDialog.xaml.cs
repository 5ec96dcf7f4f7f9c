/*
 * Shows a detail bitmap in a dialog and turns mouse input on it into events. The view model takes
 * its first bitmap from a function the caller supplies and starts a repeating 100 ms timer. On
 * each tick the check is handed to the UI thread, where a frozen current bitmap is replaced by a
 * new call to the function and a change notification is raised. Mouse enter and leave set
 * IsMouseOverViewArea; move, click and drag calls go to subscribers through three UiWeakEvent
 * fields.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.Infrastructure;
using System.Timers;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties.DetailBitmap
{
    /// <summary>
    /// Interaction logic for DetailBitmapDialog.xaml
    /// </summary>
    public partial class DetailBitmapDialog : DialogBase
    {
        #region Constructors

        public DetailBitmapDialog()
        {
            InitializeComponent();
        }

        #endregion Constructors


    }

    public class DetailBitmapDialogViewModel : DialogViewModelBase
    {
        #region Fields

        /// <summary>
        /// Starts at 2.0; the setter stores any value without a range check and raises a change
        /// notification.
        /// </summary>
        private double zoomFactor = 2.0;
        private bool isMouseOverViewArea;
        /// <summary>
        /// Source of the displayed bitmap. Cleanup sets it to null, so a timer tick that arrives
        /// afterwards returns without calling it.
        /// </summary>
        private Func<System.Windows.Media.Imaging.BitmapSource> functionToGetTheBitmap;

        #endregion Fields

        #region Constructors

        public DetailBitmapDialogViewModel(YarnThumbnailBitmapType yarnThumbnailBitmapType, Func<BitmapSource> functionToGetTheBitmap)
        {
            BitmapType = yarnThumbnailBitmapType;
            this.functionToGetTheBitmap = functionToGetTheBitmap;
            // The first bitmap is fetched here. If it is null, the timer handler's null check
            // skips the refresh on every tick, so no later bitmap is ever taken.
            BitmapSource = functionToGetTheBitmap.Invoke();
            // The interval is in milliseconds, and AutoReset makes the timer fire every 100 ms
            // until Cleanup stops it. System.Timers.Timer raises Elapsed on a thread-pool thread,
            // not on the UI thread.
            bitmapChecker = new Timer(100.0);
            bitmapChecker.Elapsed += OnBitmapCheckerElapsed;
            bitmapChecker.AutoReset = true;
            bitmapChecker.Enabled = true;
        }

        #endregion Constructors


        #region Properties

        public YarnThumbnailBitmapType BitmapType { get; }
      

      
        /// <summary>
        /// Handler for the event to move the bitmap.
        /// </summary>
        public event EventHandler<EventArgs<(Point start, int moveX, int moveY)>> MoveBitmapEvent
        {
            add { this.dragDropMoveUiWeakEvent.Add(value); }
            remove { this.dragDropMoveUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// Handler for the event to update the detail information.
        /// </summary>
        public event EventHandler<EventArgs<Point>> MouseMoveEvent
        {
            add { this.moveUiWeakEvent.Add(value); }
            remove { this.moveUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// Handler for the event for getting detail.
        /// </summary>
        public event EventHandler<EventArgs<Point>> MouseClickEvent
        {
            add { this.mouseClickUiWeakEvent.Add(value); }
            remove { this.mouseClickUiWeakEvent.Remove(value); }
        }

        public double ZoomFactor
        {
            get => zoomFactor;
            set
            {
                zoomFactor = value;
                OnAutoPropertyChanged();
            }
        }

        private readonly UiWeakEvent dragDropMoveUiWeakEvent = new();
        private readonly UiWeakEvent moveUiWeakEvent = new();
        private readonly UiWeakEvent mouseClickUiWeakEvent = new();
        private readonly Timer bitmapChecker;

        #endregion Properties

        #region Event handlers

        private void OnBitmapCheckerElapsed(object sender, ElapsedEventArgs e)
        {
            // The bitmap property is read and replaced inside the delegate given to
            // ThreadingHelper.SyncToUiThread, not directly on the timer thread.
            ThreadingHelper.SyncToUiThread(() =>
              {
                  if (BitmapSource == null || functionToGetTheBitmap == null)
                  {
                      return;
                  }

                  // Only a frozen bitmap is replaced. While the function keeps returning frozen
                  // bitmaps, the replacement and notification repeat on every tick; an unfrozen
                  // result is kept.
                  if (BitmapSource.IsFrozen)
                  {
                      BitmapSource = functionToGetTheBitmap.Invoke();
                      OnPropertyChanged(() => BitmapSource);
                  }
              });
        }
        #endregion Event handlers
      

        #region Protected Methods

        protected override bool OnOk()
        {
            return true;
        }

        public void UpdateAfterMouseEnter()
        {
            IsMouseOverViewArea = true;
        }



        public void Translate(Point pos)
        {
        }

        /// <summary>
        /// Plain auto-property with no change notification; the timer handler raises
        /// PropertyChanged itself after it replaces the bitmap.
        /// </summary>
        public BitmapSource BitmapSource { get; set; }

        public void MoveBitmap(Point startPoint, Point pos, BitmapMoveDirection direction)
        {
            // Example: start (10, 10) and pos (13.7, 8.2) give the vector (3.7, -1.8). The int
            // casts truncate toward zero to (3, -1), and direction X then makes it (3, 0).
            Vector move = pos - startPoint;

            int moveX = (int)move.X;
            int moveY = (int)move.Y;

            switch (direction)
            {
                case BitmapMoveDirection.X:
                    moveY = 0;
                    break;
                case BitmapMoveDirection.Y:
                    moveX = 0;
                    break;
                case BitmapMoveDirection.XY:
                default:
                    break;
            }

            // A move that truncates to zero on both axes, such as one under a pixel, raises no
            // event. The unchanged start point is sent along with the offsets.
            if (moveX != 0 || moveY != 0)
            {
                dragDropMoveUiWeakEvent.FireEvent(this, new EventArgs<(Point start, int moveX, int moveY)>((startPoint, moveX, moveY)));
            }
        }

        public void UpdateAfterMouseMove(Point pos)
        {
            moveUiWeakEvent.FireEvent(this, new EventArgs<Point>(pos));
        }

        public void UpdateAfterMouseLeave()
        {
            IsMouseOverViewArea = false;
        }

        /// <summary>
        /// Gets or sets the property 'IsMouseOverViewArea'.
        /// </summary>
        public bool IsMouseOverViewArea
        {
            get => isMouseOverViewArea;
            set
            {
                isMouseOverViewArea = value;
                OnAutoPropertyChanged();
            }
        }
        /// <summary>
        /// The handler is detached before the timer stops, and the bitmap function is nulled, so a
        /// tick already queued to the UI thread finds it null and exits.
        /// </summary>
        public override void Cleanup()
        {
            bitmapChecker.Elapsed -= OnBitmapCheckerElapsed;
            bitmapChecker.Stop();
            functionToGetTheBitmap = null;
            base.Cleanup();
        }

        public void MouseClick(Point pos)
        {
            mouseClickUiWeakEvent.FireEvent(this, new EventArgs<Point>(pos));
        }

        #endregion Public Methods
    }
}
