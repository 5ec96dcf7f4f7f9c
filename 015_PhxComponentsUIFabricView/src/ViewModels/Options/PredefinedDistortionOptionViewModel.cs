/*
 * Holds the display switches of a predefined distortion fabric view and pushes them to native
 * rendering. A setter stores the new value, then UpdateDisplayMode builds a complete
 * DisplayParameterCpp from every current property, hands it to FabricViewCpp and invalidates the
 * DirectX wrapper and the transformation handler, and only after that the change notification is
 * raised. The constructor and ApplyOptions write the fields directly, so neither reaches the
 * native side. The three IsDisplayMode flags are radio-style views over the single DisplayMode
 * value, and BackgroundColor is notified but never pushed.
 */
using System.Windows.Media;
using Phx.Components.Native.Types;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;

namespace Phx.Components.UI.FabricView.ViewModels.Options
{
    public class PredefinedDistortionOptionViewModel : OptionViewModelBase
    {
        /// <summary>
        /// Backing fields for the display properties; only the property setters forward them to
        /// native code.
        /// </summary>
        private bool showForcesPoint;
        private bool showForcesTorsion;
        private bool showForcesFloatLeft;
        private bool showForcesFloatRight;
        private bool showForcesLoopLower;
        private bool showForcesLoopUpper;
        private bool showLines;
        private bool showForces;
        private bool showNormals;
        private bool showYarnTexture;
        private bool showMultisampling;
        private bool showStitches;
        private bool showCrosses;
        private StitchDisplayMode displayMode;
        private bool showDroppedStitches;
        private bool showStitchDistortion;
        private Color backgroundColor;

        /// <summary>
        /// Sets the defaults: black background; yarn texture, multisampling, stitches, stitch
        /// distortion and all six force categories on; crosses, lines and the overall force switch
        /// off; Expanded mode. Dropped stitches and normals stay false. Fields are written
        /// directly, so nothing is sent to FabricViewCpp until a setter runs.
        /// </summary>
        public PredefinedDistortionOptionViewModel(PredefinedDistortionFabricViewViewModel predefinedDistortionFabricViewViewModel)
        {
            PredefinedDistortionFabricViewViewModel = predefinedDistortionFabricViewViewModel;
            backgroundColor = Colors.Black;
            showYarnTexture = true;
            showMultisampling = true;
            showStitches = true;
            showCrosses = false;
            showLines = false;
            showForces = false;
            showForcesPoint = true;
            showForcesTorsion = true;
            showForcesFloatLeft = true;
            showForcesFloatRight = true;
            showForcesLoopLower = true;
            showForcesLoopUpper = true;
            displayMode = StitchDisplayMode.Expanded;
            showStitchDistortion = true;
        }

        /// <summary>
        /// Only stores and notifies; UpdateDisplayMode carries no background value, so a change
        /// here does not reach FabricViewCpp through this class.
        /// </summary>
        public override Color BackgroundColor
        {
            get => backgroundColor;
            set
            {
                if (BackgroundColor.Equals(value))
                    return;

                backgroundColor = value;
                OnAutoPropertyChanged();
            }
        }

        internal void FabricViewIsReady()
        {
        }

        public PredefinedDistortionFabricViewViewModel PredefinedDistortionFabricViewViewModel { get; }

        /// <summary>
        /// Copies every switch except the background from the given native parameters straight into
        /// the fields. The setters are bypassed, so no UpdateDisplayMode call and no change
        /// notification happen; any refresh of bindings or of the native view has to come from
        /// elsewhere.
        /// </summary>
        internal void ApplyOptions(DisplayParameterCpp startupDisplayParameterCpp)
        {
            showYarnTexture = startupDisplayParameterCpp.ShowYarnTexture;
            showMultisampling = startupDisplayParameterCpp.ShowMultisampling;
            displayMode = startupDisplayParameterCpp.DisplayMode;
            showStitchDistortion = startupDisplayParameterCpp.ShowStitchDistortion;
            showStitches = startupDisplayParameterCpp.ShowStitches;
            showDroppedStitches = startupDisplayParameterCpp.ShowDroppedStitches;
            showLines = startupDisplayParameterCpp.ShowLines;
            showCrosses = startupDisplayParameterCpp.ShowCrosses;
            showForces = startupDisplayParameterCpp.ShowForces;
            showNormals = startupDisplayParameterCpp.ShowNormals;
            showForcesPoint = startupDisplayParameterCpp.ShowForcesPoint;
            showForcesTorsion = startupDisplayParameterCpp.ShowForcesTorsion;
            showForcesFloatLeft = startupDisplayParameterCpp.ShowForcesFloatLeft;
            showForcesFloatRight = startupDisplayParameterCpp.ShowForcesFloatRight;
            showForcesLoopLower = startupDisplayParameterCpp.ShowForcesLoopLower;
            showForcesLoopUpper = startupDisplayParameterCpp.ShowForcesLoopUpper;
        }

        public StitchDisplayMode DisplayMode
        {
            get => displayMode;
            set
            {
                // Equal values return early, skipping the native push and all notifications.
                if (DisplayMode == value)
                    return;

                displayMode = value;
                // The native update comes first; the three IsDisplayMode flags are then notified
                // as well, because their getters derive from DisplayMode.
                UpdateDisplayMode();
                OnAutoPropertyChanged();
                OnPropertyChanged(() => IsDisplayModeExpandedActive);
                OnPropertyChanged(() => IsDisplayModeCollapsedActive);
                OnPropertyChanged(() => IsDisplayModeRelaxedActive);
            }
        }

        /// <summary>
        /// True when DisplayMode is Expanded. Setting true switches the mode, which already raises
        /// all three flag notifications. Setting false while active passes the guard but changes
        /// nothing: with Expanded active and false assigned, the getter still returns true and the
        /// notification makes a bound toggle show true again, so a mode can only be left by
        /// choosing another.
        /// </summary>
        public bool IsDisplayModeExpandedActive
        {
            get => DisplayMode == StitchDisplayMode.Expanded;
            set
            {
                if (IsDisplayModeExpandedActive == value)
                    return;

                if (value)
                    DisplayMode = StitchDisplayMode.Expanded;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern as IsDisplayModeExpandedActive, for Collapsed.
        /// </summary>
        public bool IsDisplayModeCollapsedActive
        {
            get => DisplayMode == StitchDisplayMode.Collapsed;
            set
            {
                if (IsDisplayModeCollapsedActive == value)
                    return;

                if (value)
                    DisplayMode = StitchDisplayMode.Collapsed;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern again, for Relaxed.
        /// </summary>
        public bool IsDisplayModeRelaxedActive
        {
            get => DisplayMode == StitchDisplayMode.Relaxed;
            set
            {
                if (IsDisplayModeRelaxedActive == value)
                    return;

                if (value)
                    DisplayMode = StitchDisplayMode.Relaxed;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// This and the other guarded switch setters return early on an equal value; otherwise they
        /// store it, push the full parameter set through UpdateDisplayMode and notify.
        /// </summary>
        public bool ShowDroppedStitches
        {
            get => showDroppedStitches;
            set
            {
                if (ShowDroppedStitches == value)
                    return;

                showDroppedStitches = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowStitchDistortion
        {
            get => showStitchDistortion;
            set
            {
                if (ShowStitchDistortion == value)
                    return;

                showStitchDistortion = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowYarnTexture
        {
            get => showYarnTexture;
            set
            {
                if (ShowYarnTexture == value)
                    return;

                showYarnTexture = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowMultisampling
        {
            get => showMultisampling;
            set
            {
                if (ShowMultisampling == value)
                    return;

                showMultisampling = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowStitches
        {
            get => showStitches;
            set
            {
                if (ShowStitches == value)
                    return;

                showStitches = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowLines
        {
            get => showLines;
            set
            {
                if (ShowLines == value)
                    return;

                showLines = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowForces
        {
            get => showForces;
            set
            {
                if (ShowForces == value)
                    return;

                showForces = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowNormals
        {
            get => showNormals;
            set
            {
                if (ShowNormals == value)
                    return;

                showNormals = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The six force-category setters have no equality guard: assigning the current value still
        /// rebuilds the parameters, calls FabricViewCpp, invalidates both handlers and raises a
        /// notification.
        /// </summary>
        public bool ShowForcesPoint
        {
            get => showForcesPoint;
            set
            {
                showForcesPoint = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowForcesTorsion
        {
            get => showForcesTorsion;
            set
            {
                showForcesTorsion = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowForcesFloatLeft
        {
            get => showForcesFloatLeft;
            set
            {
                showForcesFloatLeft = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowForcesFloatRight
        {
            get => showForcesFloatRight;
            set
            {
                showForcesFloatRight = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowForcesLoopLower
        {
            get => showForcesLoopLower;
            set
            {
                showForcesLoopLower = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        public bool ShowForcesLoopUpper
        {
            get => showForcesLoopUpper;
            set
            {
                showForcesLoopUpper = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Guarded like the earlier switches, unlike the force-category setters just above.
        /// </summary>
        public bool ShowCrosses
        {
            get => showCrosses;
            set
            {
                if (ShowCrosses == value)
                    return;

                showCrosses = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Builds a fresh DisplayParameterCpp from the current property values on each call, so the
        /// native side gets the whole state, including values loaded by ApplyOptions.
        /// ShowYarnCarrierColors, ShowDxfShape, PullDrawThread, ShowProtectionRows, ShowKnitIn and
        /// ShowKnitOut are fixed to false whatever the state.
        /// </summary>
        private void UpdateDisplayMode()
        {
            var displayParameterCpp = new DisplayParameterCpp
            {
                ShowYarnTexture = ShowYarnTexture,
                ShowMultisampling = ShowMultisampling,
                DisplayMode = DisplayMode,
                ShowStitchDistortion = ShowStitchDistortion,
                ShowStitches = ShowStitches,
                ShowDroppedStitches = ShowDroppedStitches,
                ShowYarnCarrierColors = false,
                ShowLines = ShowLines,
                ShowCrosses = ShowCrosses,
                ShowForces = ShowForces,
                ShowNormals = ShowNormals,
                ShowDxfShape = false,
                ShowForcesPoint = ShowForcesPoint,
                ShowForcesTorsion = ShowForcesTorsion,
                ShowForcesFloatLeft = ShowForcesFloatLeft,
                ShowForcesFloatRight = ShowForcesFloatRight,
                ShowForcesLoopLower = ShowForcesLoopLower,
                ShowForcesLoopUpper = ShowForcesLoopUpper,
                PullDrawThread = false,
                ShowProtectionRows = false,
                ShowKnitIn = false,
                ShowKnitOut = false
            };
            // The native parameters change before both invalidations, so a redraw they cause uses
            // the new settings. A null PredefinedDistortionFabricViewViewModel passed to the
            // constructor makes every pushing setter throw here.
            PredefinedDistortionFabricViewViewModel.FabricViewCpp.UpdateDisplayMode(displayParameterCpp);
            PredefinedDistortionFabricViewViewModel.DirectXWrapper.InvalidateAll();
            PredefinedDistortionFabricViewViewModel.TransformationHandler.InvalidateAll();
        }
    }
}
