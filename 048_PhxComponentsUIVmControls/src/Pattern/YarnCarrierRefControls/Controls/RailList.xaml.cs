/*
 * Shows a list of rails and, when CanDragDropTracks is true, lets the user drag a track by its
 * slider's Thumb and drop it onto a track. Turning that flag on hooks static mouse and drag
 * handlers. A press records the start point on the control's DragAndDrop helper. A move with the
 * left button held over a Thumb packs the track into a DragDropInformation and hands it to the
 * helper. A drop over a TrackSlider fills in the target track and runs OnDropCommand. The
 * remaining dependency properties hold display options and the rail view models.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls
{
    public partial class RailList : UserControl
    {
        /// <summary>
        /// The boolean display options below are stored with their defaults; this code-behind reads
        /// none of them.
        /// </summary>
        public static readonly DependencyProperty UseSmallVisualizationProperty =
            DependencyProperty.Register("UseSmallVisualization", typeof(bool), typeof(RailList),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty IsTrackPositionFixedProperty =
            DependencyProperty.Register("IsTrackPositionFixed", typeof(bool), typeof(RailList),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty ShowTrackLocksProperty =
            DependencyProperty.Register("ShowTrackLocks", typeof(bool), typeof(RailList),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty ShowYlrGripperProperty =
            DependencyProperty.Register("ShowYlrGripper", typeof(bool), typeof(RailList),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty ShowShortRailsProperty =
            DependencyProperty.Register("ShowShortRails", typeof(bool), typeof(RailList),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty RailsProperty =
            DependencyProperty.Register("Rails", typeof(IEnumerable<YcRailViewModel>), typeof(RailList),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty IsSlotColorVisibleProperty =
            DependencyProperty.Register("IsSlotColorVisible",
                                        typeof(bool), typeof(RailList), new PropertyMetadata(true));

        public static readonly DependencyProperty IsTechnicalColorVisibleProperty =
            DependencyProperty.Register("IsTechnicalColorVisible",
                                        typeof(bool), typeof(RailList), new PropertyMetadata(true));

        public static readonly DependencyProperty IsFournisseurGroupVisibleProperty =
            DependencyProperty.Register("IsFournisseurGroupVisible",
                                        typeof(bool), typeof(RailList), new PropertyMetadata(true));

        public static readonly DependencyProperty IsYarnMeasureWheelVisibleProperty =
            DependencyProperty.Register("IsYarnMeasureWheelVisible",
                                        typeof(bool), typeof(RailList), new PropertyMetadata(true));

        /// <summary>
        /// Its change callback is the only place the drag-and-drop handlers are attached or
        /// detached. With the default of false, none are attached.
        /// </summary>
        public static readonly DependencyProperty CanDragDropTracksProperty =
            DependencyProperty.Register("CanDragDropTracks",
                                        typeof(bool), typeof(RailList),
                                        new PropertyMetadata(false, OnDragDropTracksPropertyChanged));

        /// <summary>
        /// OnDrop executes this with the completed DragDropInformation when a drop lands on a
        /// track.
        /// </summary>
        public static readonly DependencyProperty OnDropCommandProperty =
            DependencyProperty.Register("OnDropCommand", typeof(ICommand), typeof(RailList),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty ShowNavigationButtonsProperty =
            DependencyProperty.Register("ShowNavigationButtons", typeof(bool), typeof(RailList),
                                        new PropertyMetadata(true));

        /// <summary>
        /// There is one helper per control, reached by the static handlers through their sender; it
        /// keeps the press start point and the data for the current drag.
        /// </summary>
        private readonly DragAndDrop dragAndDrop;

        public RailList()
        {
            // Created before InitializeComponent, so the field is set before any handler that
            // reads it can be attached.
            dragAndDrop = new DragAndDrop(this);

            InitializeComponent();
        }

        public bool CanDragDropTracks
        {
            get => (bool)GetValue(CanDragDropTracksProperty);
            set => SetValue(CanDragDropTracksProperty, value);
        }

        public bool IsSlotColorVisible
        {
            get => (bool)GetValue(IsSlotColorVisibleProperty);
            set => SetValue(IsSlotColorVisibleProperty, value);
        }

        public bool IsYarnMeasureWheelVisible
        {
            get => (bool)GetValue(IsYarnMeasureWheelVisibleProperty);
            set => SetValue(IsYarnMeasureWheelVisibleProperty, value);
        }

        public bool IsFournisseurGroupVisible
        {
            get => (bool)GetValue(IsFournisseurGroupVisibleProperty);
            set => SetValue(IsFournisseurGroupVisibleProperty, value);
        }

        public bool IsTechnicalColorVisible
        {
            get => (bool)GetValue(IsTechnicalColorVisibleProperty);
            set => SetValue(IsTechnicalColorVisibleProperty, value);
        }

        public bool IsTrackPositionFixed
        {
            get => (bool)GetValue(IsTrackPositionFixedProperty);
            set => SetValue(IsTrackPositionFixedProperty, value);
        }

        public ICommand OnDropCommand
        {
            get => (ICommand)GetValue(OnDropCommandProperty);
            set => SetValue(OnDropCommandProperty, value);
        }

        public IEnumerable<YcRailViewModel> Rails
        {
            get => (IEnumerable<YcRailViewModel>)GetValue(RailsProperty);
            set => SetValue(RailsProperty, value);
        }

        public bool ShowNavigationButtons
        {
            get => (bool)GetValue(ShowNavigationButtonsProperty);
            set => SetValue(ShowNavigationButtonsProperty, value);
        }

        public bool ShowShortRails
        {
            get => (bool)GetValue(ShowShortRailsProperty);
            set => SetValue(ShowShortRailsProperty, value);
        }

        public bool ShowTrackLocks
        {
            get => (bool)GetValue(ShowTrackLocksProperty);
            set => SetValue(ShowTrackLocksProperty, value);
        }

        public bool ShowYlrGripper
        {
            get => (bool)GetValue(ShowYlrGripperProperty);
            set => SetValue(ShowYlrGripperProperty, value);
        }

        public bool UseSmallVisualization
        {
            get => (bool)GetValue(UseSmallVisualizationProperty);
            set => SetValue(UseSmallVisualizationProperty, value);
        }

        /// <summary>
        /// Stores dragInfo on the helper under the key "LocalData", then lets the helper process
        /// the move with element as the dragged element, allowing copy, move or link.
        /// </summary>
        private void DragItem(DragDropInformation dragInfo, UIElement element, MouseEventArgs e)
        {
            dragAndDrop.DragAndDropData("LocalData", dragInfo);
            dragAndDrop.HandlePreviewMouseMove(element, e, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
        }

        /// <summary>
        /// All four handlers are removed first, so setting true again never attaches a handler
        /// twice and switching to false leaves none attached. AllowDrop is set when enabling but
        /// not reset when disabling.
        /// </summary>
        private static void OnDragDropTracksPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RailList railList)
            {
                railList.Drop -= OnDrop;
                railList.DragOver -= OnDragOver;
                railList.PreviewMouseMove -= OnPreviewMouseMove;
                railList.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;

                if ((bool)e.NewValue)
                {
                    railList.AllowDrop = true;
                    railList.Drop += OnDrop;
                    railList.DragOver += OnDragOver;
                    railList.PreviewMouseMove += OnPreviewMouseMove;
                    railList.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                }
            }
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Acts only when the first data format holds a DragDropInformation and the drop target
        /// lies inside a TrackSlider. Other drops stay unhandled and keep bubbling to outer
        /// elements.
        /// </summary>
        private static void OnDrop(object sender, DragEventArgs e)
        {
            var dragInfo = e.Data.GetData((e.Data.GetFormats())[0]) as DragDropInformation;

            if (dragInfo != null)
            {
                if (e.OriginalSource is FrameworkElement element)
                {
                    // The nearest TrackSlider above the drop target decides which track becomes
                    // the target.
                    var slider = element.FindVisualParent<TrackSlider>();
                    if (slider != null)
                    {
                        // drop to an existing track
                        dragInfo.ToDataItem = slider.YcTrackViewModel;
                        dragInfo.To = DragLocation.Rail;

                        (sender as RailList)?.OnDropCommand?.Execute(dragInfo);

                        e.Handled = true;
                    }
                }
            }
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single click sets the start point, measured with GetPosition(null) against
            // the root element; a double click leaves the earlier point unchanged.
            if (sender is RailList railList && e.ClickCount == 1)
                railList.dragAndDrop.StartPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Preview events tunnel down from the RailList, so this sees moves before the Thumb inside
        /// a track slider handles them. A drag starts only while the left button is held over a
        /// Thumb. The track's CanDragTrack must be true, and so must CanDragDropTracks on its view
        /// model's grandparent.
        /// </summary>
        private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.OriginalSource is Thumb thumb)
            {
                if (sender is RailList railList && e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                {
                    var item = thumb.FindVisualParent<TrackSlider>();
                    // The inner slider, not the Thumb, is passed to DragItem as the element being
                    // dragged.
                    var insideSlider = item.FindChild<InnerTrackSlider>();

                    if (item != null && item.YcTrackViewModel.CanDragTrack &&
                        item.YcTrackViewModel.ParentViewModel.ParentViewModel.CanDragDropTracks)
                    {
                        // Only the source side is filled here; OnDrop adds ToDataItem and To once
                        // the drop lands on a track.
                        var dragInfo = new DragDropInformation
                        {
                            FromDataItem = item.YcTrackViewModel,
                            Unit = DragUnit.Track,
                            From = DragLocation.Rail
                        };

                        railList.DragItem(dragInfo, insideSlider, e);
                    }
                }
            }
        }
    }
}
