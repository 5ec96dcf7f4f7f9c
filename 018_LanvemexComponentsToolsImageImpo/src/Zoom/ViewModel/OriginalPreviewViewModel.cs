/*
 * View model for the full-size preview, driving one ScrollViewer captured through the
 * CanImageScroll attached property. User scrolling is published as a SetScrollMessage. The main
 * view model answers with a PaintMessage, which this class turns back into scroll offsets and a
 * ZoomFactor refresh. Zoom requests from its commands raise ZoomLevelChanged and may publish a
 * scroll computed from the new factor. Scroll maximums come from image size, zoom factor and
 * viewport.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Tools.ImageImport.Zoom.Commands;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Phx.Components.Tools.ImageImport.Zoom.ViewModel
{
    public class OriginalPreviewViewModel : BindingBase, IImageZoomViewModel, IEventAggregatorConsumer<PaintMessage>
    {
        public static readonly DependencyProperty CanImageScrollProperty = DependencyProperty.RegisterAttached(
            "CanImageScroll", typeof(bool), typeof(OriginalPreviewViewModel), new PropertyMetadata(OnCallback));

        /// <summary>
        /// Static, so every instance shares the last ScrollViewer given CanImageScroll; the
        /// constructor subscribes to it and needs it set.
        /// </summary>
        private static ScrollViewer scrollViewer;

        private ImageSource imageSource;

        public OriginalPreviewViewModel(ImagePreviewMainViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;            
            scrollViewer.ScrollChanged += OnScrollChanged;
            InitCommands();
            EventAggregator.Subscribe(this);
        }

        public ImagePreviewMainViewModel ParentViewModel { get; }

        public static bool GetCanImageScroll(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanImageScrollProperty);
        }

        public static void SetCanImageScroll(DependencyObject obj, bool value)
        {
            obj.SetValue(CanImageScrollProperty, value);
        }

        public ImageSource ImageSource
        {
            get => imageSource;
            set
            {
                imageSource = value;
                OnPropertyChanged(() => ImageSource);
            }
        }

        public double ZoomFactor => ParentViewModel.ZoomFactor;

        public event EventHandler<ZoomChangedEventArgs> ZoomLevelChanged;

        public void Handle(PaintMessage message)
        {
            // Scrolls to the offsets chosen by the main view model, then notifies ZoomFactor so
            // bindings read the current zoom.
            scrollViewer.ScrollToHorizontalOffset(message.X);
            scrollViewer.ScrollToVerticalOffset(message.Y);
            OnPropertyChanged(() => ZoomFactor);
        }
        private static void OnCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Captures any ScrollViewer on any change; the new value is not read, so setting false
            // also captures it.
            if (d is ScrollViewer sc)
            {
                scrollViewer = sc;
            }
        }
         
        public MouseDownCommand MouseDownCommand { get; private set; }
        public KeyDownCommand KeyDownCommand { get; private set; }
        public MouseWheelOriginalImageCommand MouseWheelCommand { get; private set; }
        public KeyUpCommand KeyUpCommand { get; private set; }
        public MouseLeftButtonUpCommand MouseLeftButtonUpCommand { get; private set; }

        public void UpdateZoom(double x, double y, double x1, double y1, int zoomOffset)
        {
            // The event runs first, so the main view model updates the slider synchronously and
            // the scroll below uses the new factor. With factor 4, x 100 and x1 50, X is 100 * 4 -
            // 50 = 350.
            ZoomLevelChanged?.Invoke(this, new ZoomChangedEventArgs(zoomOffset));
            EventAggregator.Publish(new SetScrollMessage
            {
                X = x * ParentViewModel.ZoomFactor - x1,
                Y = y * ParentViewModel.ZoomFactor - y1
            });
        }

        public void UpdateZoom(int zoomOffset)
        {
            ZoomLevelChanged?.Invoke(this, new ZoomChangedEventArgs(zoomOffset));
        }

        public void UpdateScroll(double x, double y)
        {
            EventAggregator.Publish(new SetScrollMessage
            {
                X = x,
                Y = y
            });
        }

        public double GetHorizontalMaximum()
        {
            if(imageSource == null) {
                return 0;
            }
            // Scrollable width at the current zoom, at least 1: width 800 at factor 2 in a 600
            // viewport gives 1000, and width 200 at factor 1 gives 1.
            return Math.Max(1, imageSource.Width * ParentViewModel.ZoomFactor - scrollViewer.ViewportWidth);
        }

        public double GetVerticalMaximum()
        {
            if (imageSource == null) {
                return 0;
            }
            return Math.Max(1,  imageSource.Height * ParentViewModel.ZoomFactor - scrollViewer.ViewportHeight);
        }

        public void SetSelectedColor(object obj)
        {
            ParentViewModel.SetSelectedColor(obj);
        }

        public void CreateImage(ImageSource newImageSource)
        {
            ImageSource = newImageSource;
        }

        private void InitCommands()
        {
            MouseWheelCommand = new MouseWheelOriginalImageCommand(this);
            KeyDownCommand = new KeyDownCommand(this);
            // Only the mouse-wheel, key-down and left-button-up commands receive this view model.
            MouseDownCommand = new MouseDownCommand();
            KeyUpCommand = new KeyUpCommand();
            MouseLeftButtonUpCommand = new MouseLeftButtonUpCommand(this);
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Skips events where only extent or viewport changed, so only offset moves are
            // republished.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                UpdateScroll(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset);
            }
        }

    }
}
