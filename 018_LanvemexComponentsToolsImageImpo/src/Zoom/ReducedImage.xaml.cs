/*
 * Code-behind for the reduced preview. Two dependency properties forward a new image and a new
 * color-column image to the ReducedPreviewViewModel in the DataContext. The view model's
 * ImageSizeChanged event drives a tiled grid-line brush, so grid cells match the zoom factor and
 * stay aligned with the scroll offset. Hiding the color-column border runs the view model's
 * SizeChangedCommand.
 */
using Phx.Components.Tools.ImageImport.Zoom.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Phx.Components.Tools.ImageImport.Zoom
{
    public partial class ReducedImage : UserControl
    {
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            nameof(ImageSource), typeof(ImageSource),
            typeof(ReducedImage), new PropertyMetadata(OnImageChangedCallback));

        public static readonly DependencyProperty ColorColumnImageProperty =
            DependencyProperty.Register(nameof(ColorColumnImage), typeof(ImageSource),
                                        typeof(ReducedImage), new PropertyMetadata(OnColorColumnChangedCallback));

        public ReducedImage()
        {
            InitializeComponent();
            // The size handler can only be attached once a view model arrives, so it hooks onto
            // DataContext changes.
            DataContextChanged += ReducedImage_DataContextChanged;
            ColorColumnBorder.IsVisibleChanged += ColorColumnBorderVisibleChanged;
        }

        public ImageSource ImageSource
        {
            get => (ImageSource) GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        private static void OnImageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ReducedImage reduced)
            {
                var vm = (ReducedPreviewViewModel) reduced.DataContext;
                // The new value goes through an as-cast, so an image that is not a WriteableBitmap
                // reaches the view model as null. The DataContext must be null or a
                // ReducedPreviewViewModel.
                vm?.CreateReducedImage(e.NewValue as WriteableBitmap);
            }
        }


        public ImageSource ColorColumnImage
        {
            get => (ImageSource) GetValue(ColorColumnImageProperty);
            set => SetValue(ColorColumnImageProperty, value);
        }

        private static void OnColorColumnChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ReducedImage reduced)
            {
                var vm = (ReducedPreviewViewModel) reduced.DataContext;
                vm?.CreateColorColumns(e.NewValue as WriteableBitmap);
            }
        }

        private void ColorColumnBorderVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reacts only to the border becoming hidden, and only when the DataContext is the
            // expected view model.
            if (!(bool) e.NewValue && DataContext is ReducedPreviewViewModel vm)
            {
                vm.SizeChangedCommand.Execute(null);
            }
        }

        private void ReducedImage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ReducedPreviewViewModel viewModel)
            {
                // Detaching first keeps a single subscription when the same view model is assigned
                // again.
                viewModel.ImageSizeChanged -= OnImageSizeChanged;
                viewModel.ImageSizeChanged += OnImageSizeChanged;
            }
        }

        private void OnImageSizeChanged(double horizontalOffset, double verticalOffset, double zoomFactor)
        {
            // Each brush tile and the square outlined in it are zoomFactor units wide, giving one
            // grid cell per tile.
            GridLineBrush.Viewport = new Rect(0, 0, zoomFactor, zoomFactor);
            GridLineGeometry.Geometry = Geometry.Parse(string.Format("M 0,0L {0},0 {0},{0} 0,{0}z", zoomFactor));
            // Shifts the tiles by the part of the offset inside one cell: zoom 8 and offset 21
            // give 21 % 8 = 5, so X = 8 - 5 = 3.
            GridLineTransform.X = zoomFactor - (horizontalOffset % zoomFactor);
            GridLineTransform.Y = zoomFactor - (verticalOffset % zoomFactor);
        }
    }
}
