/*
 * Keeps the fabric view's pan, rotation, world size and ruler values as bindable properties that
 * mirror state held by FabricViewViewModel.FabricViewCpp. InvalidateAll reads every value from
 * FabricViewCpp and republishes it, with ignoreScrollingChanges set so the values it reads are not
 * written back. Outside that window, setting a scroll or rotation property sends the value to
 * FabricViewCpp and asks DirectXWrapper to redraw; scroll changes also recompute the rulers.
 * Keyboard scrolling, zoom toggling, rotation and the two commands change FabricViewCpp first and
 * then call InvalidateAll so the properties catch up. Stitch density values are scaled by
 * CmInchFactor as they are read, so they follow IsStitchDensityInCm only after the next
 * InvalidateAll.
 */
using System;
using System.Collections.Generic;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.FabricView.Common.Enums;

namespace Phx.Components.UI.FabricView.ViewModels.Modules
{
    public class TransformationHandler : BindingBase
    {
        #region Fields

        /// <summary>
        /// Set only while InvalidateAll copies values out of FabricViewCpp. While it is true, the
        /// scroll and rotation setters store and announce the new value but skip sending it back to
        /// FabricViewCpp and skip the redraw, which avoids echoing state FabricViewCpp already
        /// holds.
        /// </summary>
        private bool ignoreScrollingChanges;
        private double scrollValueX;
        private double scrollValueY;
        private double minScrollRangeY;
        private double minScrollRangeX;
        private double maxScrollRangeX;
        private double maxScrollRangeY;
        private double largeChangeX;
        private double largeChangeY;
        private double smallChangeX;
        private double smallChangeY;
        private double viewportSizeY;
        private double viewportSizeX;
        /// <summary>
        /// Set by UpdateScrollRanges to whether the range on this axis is strictly positive.
        /// ScrollToDirection refuses to move along an axis whose flag is false, so keyboard
        /// scrolling does nothing before the first InvalidateAll.
        /// </summary>
        private bool canScrollY;
        private bool canScrollX;
        private double pitch;
        private double roll;
        private double yaw;
        private float worldSizeY;
        private float worldSizeX;
        private float worldSizeYInStitchDensity;
        private float worldSizeXInStitchDensity;
        private double viewSizeX;
        private double viewSizeY;
        private float viewSizeXInStitchDensity;
        private float viewSizeYInStitchDensity;
        private float scrollRangeX;
        private float scrollRangeY;
        private float viewButtomInStitchDensity;
        private float viewLeftInStitchDensity;
        private float rulerMaximumY;
        private float rulerMaximumX;
        private float maxWorldY;
        private float maxWorldX;
        private float minWorldY;
        private float minWorldX;
        private float minWorldXInStitchDensity;
        private float minWorldYInStitchDensity;
        private float maxWorldXInStitchDensity;
        private float maxWorldYInStitchDensity;
        /// <summary>
        /// Starts true, so CmInchFactor is 1 until the property is switched off.
        /// </summary>
        private bool isStitchDensityInCm = true;
        /// <summary>
        /// Filled when ToggleZoom enters toggle mode. Only Zoom is read back when the mode is left;
        /// the zoom is then reapplied around the last mouse position.
        /// </summary>
        private (float Zoom, float X, float Y) toggleZoomCache;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Stores the view model that every later call goes through and sets up the two commands
        /// and the hotkey. The view model is not checked for null, so every member that uses it
        /// depends on it being valid.
        /// </summary>
        public TransformationHandler(FabricViewViewModelBase fabricViewViewModel)
        {
            FabricViewViewModel = fabricViewViewModel;

            // The fields already default to 0, so these assignments hit the equality guard and
            // raise no change notification.
            MinScrollRangeX = 0f;
            MinScrollRangeY = 0f;

            RotateToRotationStateCommand = new ActionCommand<RotationState>(OnRotateToRotationStateCommandExecute);
            // Reads the hotkey configured for this action from the fabric view hotkey
            // configuration. It is read once here and is not refreshed afterwards.
            ToggleBacksideHotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.WevHandlingDuTool, typeof(IHotkeyConfigurationFabricView));
            SetScaleFactorForOriginalSizeCommand = new ActionCommand(OnSetScaleFactorForOriginalSizeCommandExecute);
        }

        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Plain auto-property with no change notification. ToggleZoom flips it, and setting it
        /// from outside changes which branch the next ToggleZoom takes.
        /// </summary>
        public bool IsInZoomToggleMode { get; set; }
        public Hotkey ToggleBacksideHotKey { get; }
        public ActionCommand SetScaleFactorForOriginalSizeCommand { get; }
        public ActionCommand<RotationState> RotateToRotationStateCommand { get; }

        /// <summary>
        /// Every method here reaches FabricViewCpp, DirectXWrapper and MouseHandler through this
        /// reference. Replacing it redirects later calls but does not refresh any stored value
        /// until InvalidateAll runs.
        /// </summary>
        public FabricViewViewModelBase FabricViewViewModel { get; set; }
        /// <summary>
        /// ScaleFactor and Rotation are plain auto-properties and raise no change notification when
        /// set.
        /// </summary>
        public double ScaleFactor { get; set; }
        public int Rotation { get; set; }

        /// <summary>
        /// Fixed at 2 and cannot be changed after construction.
        /// </summary>
        public double ViewportSize { get; } = 2D;

        public double ViewportSizeX
        {
            get => viewportSizeX;

            set
            {
                // The double properties treat a difference no larger than double.Epsilon as no
                // change, so in practice only an exactly equal value is ignored. A NaN never
                // compares equal here, so it is stored and announced each time.
                if (Math.Abs(ViewportSizeX - value) <= double.Epsilon)
                {
                    return;
                }

                viewportSizeX = value;
                OnAutoPropertyChanged();
            }
        }

        public double ViewportSizeY
        {
            get => viewportSizeY;

            set
            {
                if (Math.Abs(ViewportSizeY - value) <= double.Epsilon)
                {
                    return;
                }

                viewportSizeY = value;
                OnAutoPropertyChanged();
            }
        }

        public double SmallChangeY
        {
            get => smallChangeY;

            set
            {
                if (Math.Abs(SmallChangeY - value) <= double.Epsilon)
                {
                    return;
                }

                smallChangeY = value;
                OnAutoPropertyChanged();
            }
        }

        public double SmallChangeX
        {
            get => smallChangeX;

            set
            {
                if (Math.Abs(SmallChangeX - value) <= double.Epsilon)
                {
                    return;
                }

                smallChangeX = value;
                OnAutoPropertyChanged();
            }
        }

        public double LargeChangeY
        {
            get => largeChangeY;

            set
            {
                if (Math.Abs(LargeChangeY - value) <= double.Epsilon)
                {
                    return;
                }

                largeChangeY = value;
                OnAutoPropertyChanged();
            }
        }

        public double LargeChangeX
        {
            get => largeChangeX;

            set
            {
                if (Math.Abs(LargeChangeX - value) <= double.Epsilon)
                {
                    return;
                }

                largeChangeX = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Together with MinScrollRangeY, bounds the value ScrollToDirection can move ScrollValueY
        /// to. Both are written only by UpdateScrollRanges.
        /// </summary>
        public double MaxScrollRangeY
        {
            get => maxScrollRangeY;

            set
            {
                if (Math.Abs(MaxScrollRangeY - value) <= double.Epsilon)
                {
                    return;
                }

                maxScrollRangeY = value;
                OnAutoPropertyChanged();
            }
        }

        public double MaxScrollRangeX
        {
            get => maxScrollRangeX;

            set
            {
                if (Math.Abs(MaxScrollRangeX - value) <= double.Epsilon)
                {
                    return;
                }

                maxScrollRangeX = value;
                OnAutoPropertyChanged();
            }
        }

        public double MinScrollRangeX
        {
            get => minScrollRangeX;

            set
            {
                if (Math.Abs(MinScrollRangeX - value) <= double.Epsilon)
                {
                    return;
                }

                minScrollRangeX = value;
                OnAutoPropertyChanged();
            }
        }

        public double MinScrollRangeY
        {
            get => minScrollRangeY;

            set
            {
                if (Math.Abs(MinScrollRangeY - value) <= double.Epsilon)
                {
                    return;
                }

                minScrollRangeY = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Bound to the horizontal scroll position. A real change is stored first, then
        /// UpdateScrollingX sends it to FabricViewCpp and updates the rulers, and only after that
        /// is the change announced, so listeners see rulers that already match the new position.
        /// </summary>
        public double ScrollValueX
        {
            get => scrollValueX;

            set
            {
                if (Math.Abs(value - scrollValueX) <= double.Epsilon)
                {
                    return;
                }

                scrollValueX = value;
                UpdateScrollingX();
                OnAutoPropertyChanged();
            }
        }

        public double ScrollValueY
        {
            get => scrollValueY;

            set
            {
                if (Math.Abs(value - scrollValueY) <= double.Epsilon)
                {
                    return;
                }

                scrollValueY = value;
                UpdateScrollingY();
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The float properties compare with Equals, which counts NaN as equal to NaN, so repeating
        /// NaN raises no notification.
        /// </summary>
        public float MaxWorldYInStitchDensity
        {
            get => maxWorldYInStitchDensity;

            set
            {
                if (value.Equals(maxWorldYInStitchDensity))
                {
                    return;
                }

                maxWorldYInStitchDensity = value;
                OnPropertyChanged(() => MaxWorldYInStitchDensity);
            }
        }

        public float MaxWorldXInStitchDensity
        {
            get => maxWorldXInStitchDensity;

            set
            {
                if (value.Equals(maxWorldXInStitchDensity))
                {
                    return;
                }

                maxWorldXInStitchDensity = value;
                OnPropertyChanged(() => MaxWorldXInStitchDensity);
            }
        }

        public float MinWorldYInStitchDensity
        {
            get => minWorldYInStitchDensity;

            set
            {
                if (value.Equals(minWorldYInStitchDensity))
                {
                    return;
                }

                minWorldYInStitchDensity = value;
                OnPropertyChanged(() => MinWorldYInStitchDensity);
            }
        }

        public float MinWorldXInStitchDensity
        {
            get => minWorldXInStitchDensity;

            set
            {
                if (value.Equals(minWorldXInStitchDensity))
                {
                    return;
                }

                minWorldXInStitchDensity = value;
                OnPropertyChanged(() => MinWorldXInStitchDensity);
            }
        }

        public float MaxWorldY
        {
            get => maxWorldY;

            set
            {
                if (value.Equals(maxWorldY))
                {
                    return;
                }

                maxWorldY = value;
                OnPropertyChanged(() => MaxWorldY);
            }
        }

        public float MaxWorldX
        {
            get => maxWorldX;

            set
            {
                if (value.Equals(maxWorldX))
                {
                    return;
                }

                maxWorldX = value;
                OnPropertyChanged(() => MaxWorldX);
            }
        }

        public float MinWorldY
        {
            get => minWorldY;

            set
            {
                if (value.Equals(minWorldY))
                {
                    return;
                }

                minWorldY = value;
                OnPropertyChanged(() => MinWorldY);
            }
        }

        public float MinWorldX
        {
            get => minWorldX;

            set
            {
                if (value.Equals(minWorldX))
                {
                    return;
                }

                minWorldX = value;
                OnPropertyChanged(() => MinWorldX);
            }
        }

        public float RulerMaximumX
        {
            get => rulerMaximumX;

            set
            {
                if (value.Equals(rulerMaximumX))
                {
                    return;
                }

                rulerMaximumX = value;
                OnPropertyChanged(() => RulerMaximumX);
            }
        }

        public float RulerMaximumY
        {
            get => rulerMaximumY;

            set
            {
                if (value.Equals(rulerMaximumY))
                {
                    return;
                }

                rulerMaximumY = value;
                OnPropertyChanged(() => RulerMaximumY);
            }
        }

        /// <summary>
        /// Bottom edge of the visible region on the vertical ruler, in stitch density units.
        /// UpdateRulers makes it negative when the world is shorter than the view.
        /// </summary>
        public float ViewButtomInStitchDensity
        {
            get => viewButtomInStitchDensity;

            set
            {
                if (value.Equals(viewButtomInStitchDensity))
                {
                    return;
                }

                viewButtomInStitchDensity = value;
                OnPropertyChanged(() => ViewButtomInStitchDensity);
            }
        }

        public float ViewLeftInStitchDensity
        {
            get => viewLeftInStitchDensity;

            set
            {
                if (value.Equals(viewLeftInStitchDensity))
                {
                    return;
                }

                viewLeftInStitchDensity = value;
                OnPropertyChanged(() => ViewLeftInStitchDensity);
            }
        }

        public float ViewSizeXInStitchDensity
        {
            get => viewSizeXInStitchDensity;

            set
            {
                if (value.Equals(viewSizeXInStitchDensity))
                {
                    return;
                }

                viewSizeXInStitchDensity = value;
                OnPropertyChanged(() => ViewSizeXInStitchDensity);
            }
        }

        public float ViewSizeYInStitchDensity
        {
            get => viewSizeYInStitchDensity;

            set
            {
                if (value.Equals(viewSizeYInStitchDensity))
                {
                    return;
                }

                viewSizeYInStitchDensity = value;
                OnPropertyChanged(() => ViewSizeYInStitchDensity);
            }
        }

        public double ViewSizeX
        {
            get => viewSizeX;

            set
            {
                if (value.Equals(viewSizeX))
                {
                    return;
                }

                viewSizeX = value;
                OnPropertyChanged(() => ViewSizeX);
            }
        }

        public double ViewSizeY
        {
            get => viewSizeY;

            set
            {
                if (value.Equals(viewSizeY))
                {
                    return;
                }

                viewSizeY = value;
                OnPropertyChanged(() => ViewSizeY);
            }
        }

        public float WorldSizeYInStitchDensity
        {
            get => worldSizeYInStitchDensity;

            set
            {
                if (value.Equals(worldSizeYInStitchDensity))
                {
                    return;
                }

                worldSizeYInStitchDensity = value;
                OnPropertyChanged(() => WorldSizeYInStitchDensity);
            }
        }

        public float WorldSizeXInStitchDensity
        {
            get => worldSizeXInStitchDensity;

            set
            {
                if (value.Equals(worldSizeXInStitchDensity))
                {
                    return;
                }

                worldSizeXInStitchDensity = value;
                OnPropertyChanged(() => WorldSizeXInStitchDensity);
            }
        }

        public float WorldSizeY
        {
            get => worldSizeY;

            set
            {
                if (value.Equals(worldSizeY))
                {
                    return;
                }

                worldSizeY = value;
                OnPropertyChanged(() => WorldSizeY);
            }
        }

        public float WorldSizeX
        {
            get => worldSizeX;

            set
            {
                if (value.Equals(worldSizeX))
                {
                    return;
                }

                worldSizeX = value;
                OnPropertyChanged(() => WorldSizeX);
            }
        }

        /// <summary>
        /// Yaw, Pitch and Roll each send all three fields to FabricViewCpp on a real change.
        /// Setting all three in a row therefore makes three calls, each carrying the values set so
        /// far.
        /// </summary>
        public double Yaw
        {
            get => yaw;

            set
            {
                if (Math.Abs(value - yaw) <= double.Epsilon)
                {
                    return;
                }

                yaw = value;
                UpdateRotationValues();
                OnAutoPropertyChanged();
            }
        }

        public double Pitch
        {
            get => pitch;

            set
            {
                if (Math.Abs(value - pitch) <= double.Epsilon)
                {
                    return;
                }

                pitch = value;
                UpdateRotationValues();
                OnAutoPropertyChanged();
            }
        }

        public double Roll
        {
            get => roll;

            set
            {
                if (Math.Abs(value - roll) <= double.Epsilon)
                {
                    return;
                }

                roll = value;
                UpdateRotationValues();
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Width of the horizontal scroll range, maximum minus minimum, as computed by
        /// UpdateScrollRanges.
        /// </summary>
        public float ScrollRangeX
        {
            get => scrollRangeX;

            set
            {
                if (value.Equals(scrollRangeX))
                {
                    return;
                }

                scrollRangeX = value;
                OnPropertyChanged(() => ScrollRangeX);
            }
        }

        public float ScrollRangeY
        {
            get => scrollRangeY;

            set
            {
                if (value.Equals(scrollRangeY))
                {
                    return;
                }

                scrollRangeY = value;
                OnPropertyChanged(() => ScrollRangeY);
            }
        }

        /// <summary>
        /// Fixed set of major step values exposed for the rulers.
        /// </summary>
        public IEnumerable<int> RulerMajorStepValues { get; } = new[] { 1, 3, 5, 10 };

        /// <summary>
        /// Changing this value only raises a notification. The stitch density properties keep their
        /// old scale until InvalidateAll reads them again through CmInchFactor.
        /// </summary>
        public bool IsStitchDensityInCm
        {
            get => isStitchDensityInCm;

            set
            {
                if (value == isStitchDensityInCm)
                {
                    return;
                }

                isStitchDensityInCm = value;
                OnPropertyChanged(() => IsStitchDensityInCm);
            }
        }

        #endregion Public Properties

        /// <summary>
        /// Multiplier applied to every stitch density value read from FabricViewCpp. It is 1 in
        /// centimetre mode and 1/2.54 otherwise; for example, 100 per centimetre becomes about
        /// 39.37 per inch.
        /// </summary>
        private float CmInchFactor
        {
            get
            {
                var result = 1f;
                if (!IsStitchDensityInCm)
                {
                    result = 1f / 2.54f;
                }

                return result;
            }
        }

        #region Public Methods

        /// <summary>
        /// Refreshes every bound value from FabricViewCpp. Scroll ranges are read first, then world
        /// bounds, translation and rotation, world size and view size. UpdateRulers runs last
        /// because it reads the view and world sizes and the world bounds set earlier in this
        /// method.
        /// </summary>
        public void InvalidateAll()
        {
            // Raised before the scroll and rotation setters run below, so the values read from
            // FabricViewCpp are not sent back to it and trigger no redraw.
            ignoreScrollingChanges = true;

            UpdateScrollRanges();

            // world coordinates
            float minX = 0f, minY = 0f, maxX = 0f, maxY = 0f;
            FabricViewViewModel.FabricViewCpp.GetSurroundingRectangleInWorldCoordinates(ref minX, ref minY, ref maxX, ref maxY);
            MinWorldX = minX;
            MinWorldY = minY;
            MaxWorldX = maxX;
            MaxWorldY = maxY;
            float minXstitchDensity = 0f, minYStitchDensity = 0f, maxXstitchDensity = 0f, maxYStitchDensity = 0f;
            FabricViewViewModel.FabricViewCpp.GetSurroundingRectangleInWorldCoordinatesInStitchDensity(ref minXstitchDensity, ref minYStitchDensity, ref maxXstitchDensity, ref maxYStitchDensity);
            // FabricViewCpp's values are converted to the current unit here. UpdateRulers
            // subtracts these converted values from the view position it converts itself, so both
            // sides must use the same factor.
            MinWorldXInStitchDensity = minXstitchDensity * CmInchFactor;
            MinWorldYInStitchDensity = minYStitchDensity * CmInchFactor;
            MaxWorldXInStitchDensity = maxXstitchDensity * CmInchFactor;
            MaxWorldYInStitchDensity = maxYStitchDensity * CmInchFactor;

            // Scrolling
            float xScroll = 0f, yScroll = 0f, roll = 0f, pitch = 0f, yaw = 0f;
            FabricViewViewModel.FabricViewCpp.GetTranslationValues(ref xScroll, ref yScroll, ref roll, ref pitch, ref yaw);
            // These setters still raise change notifications, but UpdateScrollingX,
            // UpdateScrollingY and UpdateRotationValues return early while the flag is set.
            ScrollValueX = xScroll;
            ScrollValueY = yScroll;
            Roll = roll;
            Pitch = pitch;
            Yaw = yaw;
            float xWorldSize = 0f, yWorldSize = 0f;
            FabricViewViewModel.FabricViewCpp.GetWorldSize(ref xWorldSize, ref yWorldSize);
            WorldSizeX = xWorldSize;

            WorldSizeY = yWorldSize;
            float xWorldSizeInStitchDensity = 0f, yWorldSizeInStitchDensity = 0f;
            FabricViewViewModel.FabricViewCpp.GetWorldSizeInStitchDensity(ref xWorldSizeInStitchDensity, ref yWorldSizeInStitchDensity);
            WorldSizeXInStitchDensity = xWorldSizeInStitchDensity * CmInchFactor;
            WorldSizeYInStitchDensity = yWorldSizeInStitchDensity * CmInchFactor;
            float xViewWorldSize = 0f, yViewWorldSize = 0f;
            FabricViewViewModel.FabricViewCpp.GetViewWorldSize(ref xViewWorldSize, ref yViewWorldSize);
            ViewSizeX = xViewWorldSize;
            ViewSizeY = yViewWorldSize;
            float xViewworldSizeInStitchDensity = 0f, yViewworldSizeInStitchDensity = 0f;
            FabricViewViewModel.FabricViewCpp.GetViewWorldSizeInStitchDensity(ref xViewworldSizeInStitchDensity, ref yViewworldSizeInStitchDensity);
            ViewSizeXInStitchDensity = xViewworldSizeInStitchDensity * CmInchFactor;
            ViewSizeYInStitchDensity = yViewworldSizeInStitchDensity * CmInchFactor;

            // Called explicitly because UpdateScrollingX and UpdateScrollingY skip their own ruler
            // update while ignoreScrollingChanges is true.
            UpdateRulers();
            // Cleared only after every value is in place, so user changes made after this point
            // reach FabricViewCpp again.
            ignoreScrollingChanges = false;
        }

        /// <summary>
        /// Only forwards to FabricViewCpp. No redraw is requested and no property is refreshed
        /// here; ToggleZoom follows the same call with InvalidateAll.
        /// </summary>
        public void ShowCompletePattern() => FabricViewViewModel.FabricViewCpp.ShowCompletePattern();
        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Only resizes the DirectXWrapper display. Scroll ranges, view sizes and rulers keep their
        /// old values until InvalidateAll is called.
        /// </summary>
        internal void HandleViewResize(double actualWidth, double actualHeight)
        {
            FabricViewViewModel.DirectXWrapper.ResizeDisplay(actualWidth, actualHeight);
        }

        /// <summary>
        /// Steps by SmallChangeX or SmallChangeY; the large variant below steps by LargeChangeX or
        /// LargeChangeY.
        /// </summary>
        internal void SmallScrollToDirection(Direction direction)
        {
            ScrollToDirection(direction, true);
        }

        internal void LargeScrollToDirection(Direction direction)
        {
            ScrollToDirection(direction, false);
        }

        /// <summary>
        /// Alternates between two states on each call. Entering toggle mode remembers the current
        /// zoom and scroll values and shows the whole pattern. Leaving it zooms back to the
        /// remembered zoom, centred on the last mouse position reported by MouseHandler. Both paths
        /// then refresh the properties and redraw.
        /// </summary>
        internal void ToggleZoom()
        {
            if (IsInZoomToggleMode)
            {
                IsInZoomToggleMode = false;
                (int X, int Y) = FabricViewViewModel.MouseHandler.GetLastMousePosition();

                FabricViewViewModel.FabricViewCpp.ZoomToMousePosition(toggleZoomCache.Zoom, X, Y);
            }
            else
            {
                IsInZoomToggleMode = true;
                // Captured before ShowCompletePattern changes the zoom; reading it afterwards
                // would cache the overview zoom instead.
                toggleZoomCache.Zoom = FabricViewViewModel.FabricViewCpp.GetZoomValue();
                toggleZoomCache.X = (float)ScrollValueX;
                toggleZoomCache.Y = (float)ScrollValueY;

                FabricViewViewModel.FabricViewCpp.ShowCompletePattern();
            }

            // Goes through the view model's TransformationHandler, which refreshes this instance
            // only if the view model holds this same object.
            FabricViewViewModel.TransformationHandler.InvalidateAll();
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
        }

        /// <summary>
        /// Passes dx and dy to FabricViewCpp.Rotate with 0, 0 as the position, then redraws and
        /// reads the resulting rotation back through InvalidateAll.
        /// </summary>
        public void Rotate(double mousePositionX, double mousePositionY, int dx, int dy)
        {
            FabricViewViewModel.FabricViewCpp.Rotate(0, 0, dx, dy);
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
            FabricViewViewModel.TransformationHandler.InvalidateAll();
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Reads the scroll bounds from FabricViewCpp and derives the range widths and the
        /// canScroll flags from them. For example, bounds of -1 and 1 give a range of 2 and allow
        /// scrolling; equal bounds give 0 and block keyboard scrolling on that axis. The change
        /// steps are reset to fixed values on every call, with the small step about a tenth of the
        /// large one.
        /// </summary>
        private void UpdateScrollRanges()
        {
            float minScrollRangeX = 0f, minScrollRangeY = 0f, maxScrollRangeX = 0f, maxScrollRangeY = 0f;
            FabricViewViewModel.FabricViewCpp.GetScrollRanges(ref minScrollRangeX, ref minScrollRangeY, ref maxScrollRangeX, ref maxScrollRangeY);
            var scrollRangeX = maxScrollRangeX - minScrollRangeX;
            var scrollRangeY = maxScrollRangeY - minScrollRangeY;
            ScrollRangeX = scrollRangeX;
            ScrollRangeY = scrollRangeY;
            canScrollX = scrollRangeX > 0;
            canScrollY = scrollRangeY > 0;
            MinScrollRangeX = minScrollRangeX;
            MaxScrollRangeX = maxScrollRangeX;
            MinScrollRangeY = minScrollRangeY;
            MaxScrollRangeY = maxScrollRangeY;
            LargeChangeX = 0.25;
            LargeChangeY = 0.25;
            SmallChangeX = 0.02500000037252903;
            SmallChangeY = 0.02500000037252903;
        }

        private void UpdateRulers()
        {
            // view coordinates in 42mm - Pixel
            float minX = 0f, maxY = 0f;
            // Only the left edge on X and the top edge on Y come back, both in stitch density
            // units before CmInchFactor is applied.
            FabricViewViewModel.FabricViewCpp.GetViewRectangleInStitchDensity(ref minX, ref maxY);

            // Here is the problem - WorldSizeXInStitchDensity is set with much accuracy as a float (for example 1645.2213454)
            // and ViewSizeX has no accuracy (163 for example), so no compare, because of no remainder between
            // the float value and the integer value.
            // CmInchFactor may influence the accuracy with one step (1-1/25.4)
            // Only 0.2x were fixed, but this is not solvable!
            const float acc = 0.4f;
            // The centred branch is taken when the view is wider than the world by more than acc.
            // For example, a view of 200 and a world of 150 give an offset of 25, so the ruler
            // runs from -25 to 175 and the world fills 0 to 150.
            if (ViewSizeXInStitchDensity > WorldSizeXInStitchDensity + acc)
            {
                var rulerStartOffset = (ViewSizeXInStitchDensity - WorldSizeXInStitchDensity) / 2f;
                RulerMaximumX = ViewSizeXInStitchDensity - rulerStartOffset;
                ViewLeftInStitchDensity = -rulerStartOffset;
            }
            else
            {
                // When the world fills the view, the ruler shows the view's left edge relative to
                // the world's left edge. For example, minX 30, factor 1 and
                // MinWorldXInStitchDensity 10 give 20, so the ruler runs from 20 to 20 plus the
                // view width.
                var visibleMinX = minX * CmInchFactor - MinWorldXInStitchDensity;
                var visibleMaxX = visibleMinX + ViewSizeXInStitchDensity;
                ViewLeftInStitchDensity = visibleMinX;
                RulerMaximumX = visibleMaxX;
            }

            if (ViewSizeYInStitchDensity > WorldSizeYInStitchDensity + acc)
            {
                var rulerStartOffset = (ViewSizeYInStitchDensity - WorldSizeYInStitchDensity) / 2f;
                RulerMaximumY = ViewSizeYInStitchDensity - rulerStartOffset;
                ViewButtomInStitchDensity = -rulerStartOffset;
            }
            else
            {
                // The vertical edge is measured from the world's maximum Y, using the top edge
                // returned above, so the result is the view's distance from the world's top, not
                // its bottom.
                var visibleMinY = maxY * CmInchFactor - MaxWorldYInStitchDensity;
                var visibleMaxY = visibleMinY + ViewSizeYInStitchDensity;
                ViewButtomInStitchDensity = visibleMinY;
                RulerMaximumY = visibleMaxY;
            }
        }

        /// <summary>
        /// Moves one step in the given direction, clamped to the scroll range, and returns early on
        /// an axis that cannot scroll. The new value goes through the ScrollValueX or ScrollValueY
        /// setter, so it reaches FabricViewCpp and the rulers from there. If the position is
        /// already at the limit, the clamped value equals the current one and nothing happens.
        /// </summary>
        private void ScrollToDirection(Direction direction, bool smallChange)
        {
            if (!canScrollX && direction is (Direction.Left or Direction.Right))
            {
                return;
            }

            if (!canScrollY && direction is (Direction.Up or Direction.Down))
            {
                return;
            }

            // The local names say view size, but they hold the chosen step: the large changes by
            // default and the small ones when smallChange is true.
            var viewSizeY = LargeChangeY;
            var viewSizeX = LargeChangeX;
            if (smallChange)
            {
                viewSizeY = SmallChangeY;
                viewSizeX = SmallChangeX;
            }

            switch (direction)
            {
                // Any direction other than the four handled below is ignored.
                default:
                    return;

                case Direction.Up:
                {
                    // Up increases Y and Down decreases it. For example, with ScrollValueY 0.9, a
                    // maximum of 1 and a step of 0.25, the result 1.15 is clamped to 1.
                    var newY = ScrollValueY + viewSizeY;
                    if (newY > MaxScrollRangeY)
                    {
                        newY = MaxScrollRangeY;
                    }

                    ScrollValueY = newY;
                    break;
                }

                case Direction.Down:
                {
                    var newY = ScrollValueY - viewSizeY;
                    if (newY < MinScrollRangeY)
                    {
                        newY = MinScrollRangeY;
                    }

                    ScrollValueY = newY;
                    break;
                }

                case Direction.Left:
                {
                    var newX = ScrollValueX - viewSizeX;
                    if (newX < MinScrollRangeX)
                    {
                        newX = MinScrollRangeX;
                    }

                    ScrollValueX = newX;
                    break;
                }

                case Direction.Right:
                {
                    var newX = ScrollValueX + viewSizeX;
                    if (newX > MaxScrollRangeX)
                    {
                        newX = MaxScrollRangeX;
                    }

                    ScrollValueX = newX;
                    break;
                }
            }
        }

        private void UpdateRotationValues()
        {
            if (ignoreScrollingChanges)
            {
                return;
            }
            // The arguments go in pitch, yaw, roll order. RotateToRotationState relies on the same
            // order for its LeftSide case.
            FabricViewViewModel.FabricViewCpp.SetRotationValues((float)pitch, (float)yaw, (float)roll);
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
        }

        /// <summary>
        /// Sends the new vertical offset to FabricViewCpp and redraws. It then recomputes the
        /// rulers because the visible region has moved; scroll ranges and view sizes are left as
        /// they are.
        /// </summary>
        private void UpdateScrollingY()
        {
            if (ignoreScrollingChanges)
            {
                return;
            }

            FabricViewViewModel.FabricViewCpp.SetYTranslation((float)ScrollValueY);
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
            UpdateRulers();
        }

        private void UpdateScrollingX()
        {
            if (ignoreScrollingChanges)
            {
                return;
            }
            FabricViewViewModel.FabricViewCpp.SetXTranslation((float)ScrollValueX);
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
            UpdateRulers();
        }
        #endregion Private Methods

        #region Command Methods


        private void OnRotateToRotationStateCommandExecute(RotationState rotationState)
        {
            RotateToRotationState(rotationState);
        }
        /// <summary>
        /// Sets one of the preset orientations in FabricViewCpp, then redraws and refreshes the
        /// properties. A RotationState not listed in the switch changes nothing in FabricViewCpp
        /// but still triggers the redraw and the refresh.
        /// </summary>
        public void RotateToRotationState(RotationState rotationState)
        {
            switch (rotationState)
            {
                case RotationState.Front:
                    FabricViewViewModel.FabricViewCpp.RotateToFrontSide();
                    break;
                case RotationState.Back:
                    FabricViewViewModel.FabricViewCpp.RotateToBackSide();
                    break;
                case RotationState.LeftSide:
                    // Sets pitch 0, yaw 0.5 and roll 0 directly instead of going through the Yaw
                    // property. The refresh below then reads the values back into Pitch, Yaw and
                    // Roll.
                    FabricViewViewModel.FabricViewCpp.SetRotationValues(0f, 0.5f, 0f);
                    break;
            }
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
            FabricViewViewModel.TransformationHandler.InvalidateAll();
        }
        #endregion Command Methods

        private void OnSetScaleFactorForOriginalSizeCommandExecute()
        {
            // FabricViewCpp computes the scale itself. The refresh below then updates the world
            // and view sizes, the scroll ranges and the rulers that depend on it.
            FabricViewViewModel.FabricViewCpp.SetScaleFactorForOriginalSize();
            FabricViewViewModel.TransformationHandler.InvalidateAll();
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
        }
    }
}
