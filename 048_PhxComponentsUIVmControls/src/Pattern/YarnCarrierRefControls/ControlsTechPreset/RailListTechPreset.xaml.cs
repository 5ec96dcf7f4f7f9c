/*
 * Hosts a list of rail view models and lets the user drag a track onto a TrackSlider, handing the
 * result to a bound command. A left press records the start point in the per-instance DragAndDrop
 * helper. A later mouse move over a thumb inside a draggable TrackSlider's DragIndicator packs the
 * track into a DragDropInformation and passes it to that helper. On drop, the handler finds the
 * TrackSlider under the pointer, fills in the target and runs OnDropCommand. The static handlers
 * are attached and detached as a set by OnDragDropTracksPropertyChanged and reach instance state
 * through the sender.
 */
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ControlsTechPreset
{
    /// <summary>
    /// Interaktionslogik für RailListTechPreset.xaml
    /// </summary>
    public partial class RailListTechPreset : UserControl
    {
        public static readonly DependencyProperty IsTrackPositionFixedProperty = DependencyProperty.Register(
            nameof(IsTrackPositionFixed), typeof(bool), typeof(RailListTechPreset), new PropertyMetadata(default(bool)));
        public bool IsTrackPositionFixed
        {
            get { return (bool)GetValue(IsTrackPositionFixedProperty); }
            set { SetValue(IsTrackPositionFixedProperty, value); }
        }
        public static readonly DependencyProperty ShowTrackLocksProperty = DependencyProperty.Register(
          nameof(ShowTrackLocks), typeof(bool), typeof(RailListTechPreset), new PropertyMetadata(default(bool)));
        public bool ShowTrackLocks
        {
            get { return (bool)GetValue(ShowTrackLocksProperty); }
            set { SetValue(ShowTrackLocksProperty, value); }
        }


        public static readonly DependencyProperty RailsProperty = DependencyProperty.Register(
            nameof(Rails),
            typeof(IEnumerable<YcRailTechPresetViewModel>),
            typeof(RailListTechPreset),
            new PropertyMetadata(default(IEnumerable<YcRailTechPresetViewModel>)));

        public IEnumerable<YcRailTechPresetViewModel> Rails
        {
            get { return (IEnumerable<YcRailTechPresetViewModel>)GetValue(RailsProperty); }
            set { SetValue(RailsProperty, value); }
        }

        /// <summary>
        /// Both color-visibility flags default to true, so slot and technical colors show unless a
        /// binding turns them off.
        /// </summary>
        public static readonly DependencyProperty IsSlotColorVisibleProperty = DependencyProperty.Register(
            nameof(IsSlotColorVisible), typeof(bool), typeof(RailListTechPreset), new PropertyMetadata(true));
        public bool IsSlotColorVisible
        {
            get { return (bool)GetValue(IsSlotColorVisibleProperty); }
            set { SetValue(IsSlotColorVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsTechnicalColorVisibleProperty = DependencyProperty.Register(
            nameof(IsTechnicalColorVisible), typeof(bool), typeof(RailListTechPreset), new PropertyMetadata(true));
        public bool IsTechnicalColorVisible
        {
            get { return (bool)GetValue(IsTechnicalColorVisibleProperty); }
            set { SetValue(IsTechnicalColorVisibleProperty, value); }
        }


        /// <summary>
        /// OnDrop runs this with the completed DragDropInformation as parameter; when it is unbound
        /// the drop is still marked handled but nothing runs.
        /// </summary>
        public static readonly DependencyProperty OnDropCommandProperty = DependencyProperty.Register(
            nameof(OnDropCommand), typeof(ICommand), typeof(RailListTechPreset), new PropertyMetadata(default(ICommand)));
        public ICommand OnDropCommand
        {
            get { return (ICommand)GetValue(OnDropCommandProperty); }
            set { SetValue(OnDropCommandProperty, value); }
        }

        /// <summary>
        /// Defaults to true like the color flags, whereas the track-position and track-lock flags
        /// above default to false.
        /// </summary>
        public static readonly DependencyProperty ShowNavigationButtonsProperty = DependencyProperty.Register(
            nameof(ShowNavigationButtons), typeof(bool), typeof(RailListTechPreset), new PropertyMetadata(true));

        public bool ShowNavigationButtons
        {
            get { return (bool)GetValue(ShowNavigationButtonsProperty); }
            set { SetValue(ShowNavigationButtonsProperty, value); }
        }

        /// <summary>
        /// One helper per control; the static handlers reach it through the sender, and it carries
        /// the start point from the press handler to the move handler.
        /// </summary>
        private readonly DragAndDrop dragAndDrop;
        public RailListTechPreset()
        {
            dragAndDrop = new DragAndDrop(this);
            InitializeComponent();
        }
        /// <summary>
        /// Stores dragInfo in the helper under the LocalData key first, then gives it the move
        /// event with copy, move and link all offered as allowed effects; only the move handler
        /// calls this, after checking the drag source.
        /// </summary>
        private void DragItem(DragDropInformation dragInfo, UIElement element, MouseEventArgs e)
        {
            this.dragAndDrop.DragAndDropData("LocalData", dragInfo);
            this.dragAndDrop.HandlePreviewMouseMove(element, e, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
        }

        /// <summary>
        /// All four handlers are removed before the new value is looked at, so setting the flag to
        /// true twice never subscribes them twice; they are added back only for true, and the cast
        /// expects a bool value.
        /// </summary>
        private static void OnDragDropTracksPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RailListTechPreset rail)
            {
                rail.Drop -= OnDrop;
                rail.DragOver -= OnDragOver;
                rail.PreviewMouseMove -= OnPreviewMouseMove;
                rail.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;

                if ((bool)e.NewValue)
                {
                    rail.AllowDrop = true;
                    rail.Drop += OnDrop;
                    rail.DragOver += OnDragOver;
                    rail.PreviewMouseMove += OnPreviewMouseMove;
                    rail.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                }
            }
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            // Only the first data format is read, and data of any other type turns into null
            // through the as-cast, so such drops are ignored.
            DragDropInformation dragInfo = e.Data.GetData(e.Data.GetFormats()[0]) as DragDropInformation;

            // check if sender is rail element, to identify target placeholder
            if (dragInfo != null)
            {
                if (e.OriginalSource is FrameworkElement element)
                {
                    // The original source can be any element inside a slider, so the visual tree
                    // is walked upward to the TrackSlider; drops outside every slider stay
                    // unhandled.
                    TrackSlider? targetContainingElement = element.FindVisualParent<TrackSlider>();
                    if (targetContainingElement != null)
                    {
                        // Only the target side is filled in here; the source fields were set by
                        // the move handler that started the drag.
                        dragInfo.ToDataItem = targetContainingElement.YcTrackViewModel;
                        dragInfo.To = DragLocation.Rail;
                        (sender as RailListTechPreset)?.OnDropCommand?.Execute(dragInfo);
                        e.Handled = true;
                    }
                }
            }
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RailListTechPreset rail = sender as RailListTechPreset;
            // Double clicks do not move the start point; GetPosition(null) measures the press
            // relative to the window's root element.
            if (rail != null && e.ClickCount == 1)
            {
                rail.dragAndDrop.StartPoint = e.GetPosition(null);
            }
        }

        private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Drags start only from a Thumb; moves over any other element are ignored.
            var thumb = e.OriginalSource as Thumb;
            if (thumb != null)
            {
                RailListTechPreset rail = sender as RailListTechPreset;
                if (rail != null)
                {
                    if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                    {

                        TrackSlider? slider = thumb.FindVisualParent<TrackSlider>();
                        var slide = slider.FindChild<InnerTrackSlider>("");

                        // A track whose view model reports CanDragTrack false is never dragged,
                        // and no data is built for it.
                        if (slider != null && slider.YcTrackViewModel.CanDragTrack)
                        {
                            // The thumb must sit inside a Track named DragIndicator, so other
                            // thumbs in the slider do not start a drag.
                            Track? dragIndicator = thumb.FindVisualParent<Track>("DragIndicator");
                            if (dragIndicator != null)
                            {
                                // Describes a whole track leaving a rail; OnDrop later sets the
                                // target track and location.
                                DragDropInformation dragInfo = new DragDropInformation()
                                {
                                    FromDataItem = slider.YcTrackViewModel,
                                    Unit = DragUnit.Track,
                                    From = DragLocation.Rail
                                };
                                // The drag is started on the inner slider found inside the outer
                                // one, not on the thumb itself.
                                rail.DragItem(dragInfo, slide, e);
                            }
                        }
                    }
                }
            }
        }


    }
}
