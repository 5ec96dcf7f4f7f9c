/*
 * Holds the bindable state of one track slider in the tech preset view: its view model, index and
 * position, size and color display flags, lock markers, and the rules for moving it. Its own logic
 * is a drag-over highlight: ShowDragOver turns on when a drag carrying a DragDropInformation for a
 * whole track enters, and turns off when the drag leaves or is dropped. Each override sets the
 * flag before calling the DraggableBaseControl handler, so the base still receives every drag
 * event.
 */
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ControlsTechPreset
{
    /// <summary>
    /// Interaktionslogik für TrackSliderTechPreset.xaml
    /// </summary>
    public partial class TrackSliderTechPreset : DraggableBaseControl
    {
        /// <summary>
        /// Typed to the tech preset track view model and null until bound.
        /// </summary>
        public static readonly DependencyProperty YcTrackPresetViewModelProperty =
            DependencyProperty.Register(nameof(YcTrackPresetViewModel), typeof(YcTrackTechPresetViewModel), typeof(TrackSliderTechPreset), new PropertyMetadata(null));

        public YcTrackTechPresetViewModel YcTrackPresetViewModel
        {
            get => (YcTrackTechPresetViewModel)GetValue(YcTrackPresetViewModelProperty);
            set => SetValue(YcTrackPresetViewModelProperty, value);
        }

        /// <summary>
        /// False by default, so normal sizes apply; a bool of this kind is what
        /// SlotControlSizeConverter takes as its value.
        /// </summary>
        public static readonly DependencyProperty UseSmallVisualizationProperty =
            DependencyProperty.Register(nameof(UseSmallVisualization), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(false));

        public bool UseSmallVisualization
        {
            get => (bool)GetValue(UseSmallVisualizationProperty);
            set => SetValue(UseSmallVisualizationProperty, value);
        }

        public static readonly DependencyProperty ShowNavigationButtonsProperty =
            DependencyProperty.Register(nameof(ShowNavigationButtons), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(true));

        public bool ShowNavigationButtons
        {
            get => (bool)GetValue(ShowNavigationButtonsProperty);
            set => SetValue(ShowNavigationButtonsProperty, value);
        }

        /// <summary>
        /// Lock markers are shown by default, while both sides start unlocked.
        /// </summary>
        public static readonly DependencyProperty ShowLocksProperty =
          DependencyProperty.Register(nameof(ShowLocks), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(true));

        public bool ShowLocks
        {
            get => (bool)GetValue(ShowLocksProperty);
            set => SetValue(ShowLocksProperty, value);
        }

        public static readonly DependencyProperty IsLeftLockedProperty =
          DependencyProperty.Register(nameof(IsLeftLocked), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(false));

        public bool IsLeftLocked
        {
            get => (bool)GetValue(IsLeftLockedProperty);
            set => SetValue(IsLeftLockedProperty, value);
        }

        public static readonly DependencyProperty IsRightLockedProperty =
          DependencyProperty.Register(nameof(IsRightLocked), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(false));

        public bool IsRightLocked
        {
            get => (bool)GetValue(IsRightLockedProperty);
            set => SetValue(IsRightLockedProperty, value);
        }

        public static readonly DependencyProperty TrackIndexProperty =
            DependencyProperty.Register(nameof(TrackIndex), typeof(int), typeof(TrackSliderTechPreset), new PropertyMetadata(0));

        public int TrackIndex
        {
            get => (int)GetValue(TrackIndexProperty);
            set => SetValue(TrackIndexProperty, value);
        }

        /// <summary>
        /// Defaults to 2; fed to TrackPositionMarginConverter, a position of 2 falls in its 1.5 to
        /// 2.5 band and gives slot 2 the 22-unit left gap.
        /// </summary>
        public static readonly DependencyProperty TrackPositionProperty =
            DependencyProperty.Register(nameof(TrackPosition), typeof(double), typeof(TrackSliderTechPreset), new PropertyMetadata(2d));

        public double TrackPosition
        {
            get => (double)GetValue(TrackPositionProperty);
            set => SetValue(TrackPositionProperty, value);
        }

        /// <summary>
        /// Both color flags default to true, matching the same flags on RailListTechPreset.
        /// </summary>
        public static readonly DependencyProperty IsSlotColorVisibleProperty = DependencyProperty.Register(
          nameof(IsSlotColorVisible), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(true));
        public bool IsSlotColorVisible
        {
            get { return (bool)GetValue(IsSlotColorVisibleProperty); }
            set { SetValue(IsSlotColorVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsTechnicalColorVisibleProperty = DependencyProperty.Register(
              nameof(IsTechnicalColorVisible), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(true));
        public bool IsTechnicalColorVisible
        {
            get { return (bool)GetValue(IsTechnicalColorVisibleProperty); }
            set { SetValue(IsTechnicalColorVisibleProperty, value); }
        }

        /// <summary>
        /// Saftey flag to indicate that the track slider is in "read-only" mode and should only show its current position
        /// </summary>
        public static readonly DependencyProperty IsPositionFixedProperty = DependencyProperty.Register(
            nameof(IsPositionFixed), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(default(bool)));
        /// <summary>
        /// False by default, so the slider is not in the read-only mode unless a binding sets it.
        /// </summary>
        public bool IsPositionFixed
        {
            get { return (bool)GetValue(IsPositionFixedProperty); }
            set { SetValue(IsPositionFixedProperty, value); }
        }

        /// <summary>
        /// Drives the drag-over highlight; it is false by default and set only by the three drag
        /// overrides below.
        /// </summary>
        public static readonly DependencyProperty ShowDragOverProperty = DependencyProperty.Register(
            nameof(ShowDragOver), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(default(bool)));
        public bool ShowDragOver
        {
            get { return (bool)GetValue(ShowDragOverProperty); }
            set { SetValue(ShowDragOverProperty, value); }
        }

        /// <summary>
        /// Snapping to ticks is on by default, while CanMovePosition starts false.
        /// </summary>
        public static readonly DependencyProperty UseSnapedToTickProperty = DependencyProperty.Register(
            nameof(UseSnapedToTick), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(true));
        public bool UseSnapedToTick
        {
            get => (bool)GetValue(UseSnapedToTickProperty);
            set => SetValue(UseSnapedToTickProperty, value);
        }

        public static readonly DependencyProperty CanMovePositionProperty = DependencyProperty.Register(
            nameof(CanMovePosition), typeof(bool), typeof(TrackSliderTechPreset), new PropertyMetadata(false));
        public bool CanMovePosition
        {
            get => (bool)GetValue(CanMovePositionProperty);
            set => SetValue(CanMovePositionProperty, value);
        }

        #region Constructor
        public TrackSliderTechPreset()
        {
            InitializeComponent();
        }
        #endregion

        protected override void OnDragEnter(DragEventArgs e)
        {
            // Guards the index into GetFormats, so a drag with no formats leaves the highlight as
            // it was.
            if (e.Data.GetFormats().Length > 0)
            {
                // Only the first format is checked, and only a DragDropInformation whose Unit is
                // Track turns the highlight on; any other drag keeps the current value.
                if ((e.Data.GetData(e.Data.GetFormats()[0]) is DragDropInformation dragInformation) &&
                    (dragInformation.Unit == DragUnit.Track))
                {
                    ShowDragOver = true;
                }
            }
            base.OnDragEnter(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            // Cleared without looking at the data, since any leave ends the hover.
            ShowDragOver = false;
            base.OnDragLeave(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // Cleared before the base runs, so the highlight is gone whatever the base handler
            // does with the drop.
            ShowDragOver = false;
            base.OnDrop(e);
        }
    }
}
