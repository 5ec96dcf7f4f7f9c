/*
 * Backs a WPF track slider control. Its configuration and state are exposed as dependency
 * properties for XAML binding, and the control highlights itself while a track is dragged over it.
 * The properties hold no logic of their own: each CLR property only forwards to GetValue or
 * SetValue, and the XAML half of the partial class reads them. Drag feedback runs through
 * ShowDragOver. OnDragEnter turns it on only for track drag data, and OnDragLeave and OnDrop turn
 * it off. Each handler then passes the event on to the DraggableBaseControl base.
 */
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;
using System.Linq;
using System.Windows;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls
{
    // This class is using the limiter with the DP named TrackPosition.
    // The con of this control is that you have to set this DP to watch the limiter position.
    public partial class TrackSlider : DraggableBaseControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML half of the partial class. Until bindings or setters
        /// change them, the dependency properties below keep the defaults given in their
        /// registrations.
        /// </summary>
        public TrackSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every registration names TrackSlider as owner, so each property is per-instance state
        /// with the default from its PropertyMetadata. The view model starts as null and stays null
        /// until it is assigned or bound.
        /// </summary>
        public static readonly DependencyProperty YcTrackViewModelProperty
                                            = DependencyProperty.Register("YcTrackViewModel", typeof(YcTrackViewModel), typeof(TrackSlider), new PropertyMetadata(null));

        /// <summary>
        /// UseSmallVisualization and ShowShortRails both start off, while ShowNavigationButtons
        /// defaults to true.
        /// </summary>
        public static readonly DependencyProperty UseSmallVisualizationProperty
                                             = DependencyProperty.Register("UseSmallVisualization", typeof(bool), typeof(TrackSlider), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowShortRailsProperty
                                             = DependencyProperty.Register("ShowShortRails", typeof(bool), typeof(TrackSlider), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowNavigationButtonsProperty
                                             = DependencyProperty.Register("ShowNavigationButtons", typeof(bool), typeof(TrackSlider), new PropertyMetadata(true));
        /// <summary>
        /// ShowLocks defaults to true, but both lock states start unlocked, so a new control shows
        /// unlocked locks until IsLeftLocked or IsRightLocked is set.
        /// </summary>
        public static readonly DependencyProperty ShowYlrGripperProperty
                                             = DependencyProperty.Register("ShowYlrGripper", typeof(bool), typeof(TrackSlider), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowLocksProperty
                                             = DependencyProperty.Register("ShowLocks", typeof(bool), typeof(TrackSlider), new PropertyMetadata(true));
        public static readonly DependencyProperty IsLeftLockedProperty
                                             = DependencyProperty.Register("IsLeftLocked", typeof(bool), typeof(TrackSlider), new PropertyMetadata(false));
        public static readonly DependencyProperty IsRightLockedProperty
                                             = DependencyProperty.Register("IsRightLocked", typeof(bool), typeof(TrackSlider), new PropertyMetadata(false));

        /// <summary>
        /// TrackIndex defaults to 0 and is not checked against any range here, so negative or
        /// out-of-range values are stored as given.
        /// </summary>
        public static readonly DependencyProperty TrackIndexProperty
                                             = DependencyProperty.Register("TrackIndex", typeof(int), typeof(TrackSlider), new PropertyMetadata(0));

        /// <summary>
        /// TrackPosition starts at 2.0 rather than 0. A control whose position is never set or
        /// bound therefore reports 2.0.
        /// </summary>
        public static readonly DependencyProperty TrackPositionProperty
                                             = DependencyProperty.Register("TrackPosition", typeof(double), typeof(TrackSlider), new PropertyMetadata(2d));


        public static readonly DependencyProperty IsSlotColorVisibleProperty
                                             = DependencyProperty.Register("IsSlotColorVisible", typeof(bool), typeof(TrackSlider), new PropertyMetadata(true));
        public static readonly DependencyProperty IsTechnicalColorVisibleProperty
                                             = DependencyProperty.Register("IsTechnicalColorVisible", typeof(bool), typeof(TrackSlider), new PropertyMetadata(true));
        public static readonly DependencyProperty IsPositionFixedProperty
                                             = DependencyProperty.Register("IsPositionFixed", typeof(bool), typeof(TrackSlider), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowDragOverProperty
                                            = DependencyProperty.Register("ShowDragOver", typeof(bool), typeof(TrackSlider), new PropertyMetadata(false));

        /// <summary>
        /// Snapping to ticks defaults to on, while CanMovePosition defaults to off.
        /// </summary>
        public static readonly DependencyProperty UseSnapedToTickProperty
                                             = DependencyProperty.Register("UseSnapedToTick", typeof(bool), typeof(TrackSlider), new PropertyMetadata(true));
        
       public static readonly DependencyProperty CanMovePositionProperty
                                             = DependencyProperty.Register("CanMovePosition", typeof(bool), typeof(TrackSlider), new PropertyMetadata(false));

        /// <summary>
        /// Bindings, styles and animations write to the dependency property directly and skip these
        /// wrappers. Any logic added to a getter or setter here would therefore not run for bound
        /// values; use property-changed callbacks in the metadata instead.
        /// </summary>
        public YcTrackViewModel YcTrackViewModel { get => (YcTrackViewModel)GetValue(YcTrackViewModelProperty); set => SetValue(YcTrackViewModelProperty,value); }


        public bool IsLeftLocked { get => (bool)GetValue(IsLeftLockedProperty); set => SetValue(IsLeftLockedProperty, value); }
        public bool IsPositionFixed { get => (bool)GetValue(IsPositionFixedProperty); set => SetValue(IsPositionFixedProperty, value); }
        public bool IsRightLocked { get => (bool)GetValue(IsRightLockedProperty); set => SetValue(IsRightLockedProperty, value); }
        public bool IsSlotColorVisible { get => (bool)GetValue(IsSlotColorVisibleProperty); set => SetValue(IsSlotColorVisibleProperty, value); }
        public bool IsTechnicalColorVisible { get => (bool)GetValue(IsTechnicalColorVisibleProperty); set => SetValue(IsTechnicalColorVisibleProperty, value); }
      
      
        public bool ShowDragOver { get => (bool)GetValue(ShowDragOverProperty); set => SetValue(ShowDragOverProperty, value); }
        public bool ShowLocks { get => (bool)GetValue(ShowLocksProperty); set => SetValue(ShowLocksProperty, value); }
        public bool ShowNavigationButtons { get => (bool)GetValue(ShowNavigationButtonsProperty); set => SetValue(ShowNavigationButtonsProperty, value); }
        public bool ShowYlrGripper { get => (bool)GetValue(ShowYlrGripperProperty); set => SetValue(ShowYlrGripperProperty, value); }
        public bool ShowShortRails { get => (bool)GetValue(ShowShortRailsProperty); set => SetValue(ShowShortRailsProperty, value); }
        public int TrackIndex { get => (int)GetValue(TrackIndexProperty); set => SetValue(TrackIndexProperty, value); }
        public double TrackPosition { get => (double)GetValue(TrackPositionProperty); set => SetValue(TrackPositionProperty, value); }
        public bool UseSmallVisualization { get => (bool)GetValue(UseSmallVisualizationProperty); set => SetValue(UseSmallVisualizationProperty, value); }
        public bool UseSnapedToTick { get => (bool)GetValue(UseSnapedToTickProperty); set => SetValue(UseSnapedToTickProperty, value); }

        public bool CanMovePosition { get => (bool)GetValue(CanMovePositionProperty); set => SetValue(CanMovePositionProperty, value); }

        /// <summary>
        /// Turns on the drag-over highlight only when the dragged payload describes a track. Other
        /// payloads are ignored.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            // GetFormats is checked for at least one entry first, because First throws on an empty
            // array. Only the first format's data is inspected, and it must be a
            // DragDropInformation whose Unit is Track. Any other payload, including a
            // DragDropInformation for another unit, leaves ShowDragOver as it already was instead
            // of clearing it.
            if (e.Data.GetFormats().Length > 0 && e.Data.GetData(e.Data.GetFormats().First()) is DragDropInformation dd && dd.Unit == DragUnit.Track)
            {
                ShowDragOver = true;
            }
            // The base handler runs after the flag is set, whether or not the payload matched.
            base.OnDragEnter(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            // The flag is cleared unconditionally, even if the enter check never set it, so
            // leaving always ends the highlight.
            ShowDragOver = false;
            base.OnDragLeave(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // A drop ends the drag over this control without a following DragLeave. The highlight
            // is therefore reset here as well before the base class handles the drop.
            ShowDragOver = false;
            base.OnDrop(e);
        }
    }
}
