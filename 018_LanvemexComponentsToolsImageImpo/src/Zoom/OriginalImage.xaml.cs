/*
 * Code-behind for a control exposing an ImageSource dependency property. Whenever the property
 * changes, the new image goes to the OriginalPreviewViewModel in the DataContext through
 * CreateImage, which stores it for binding.
 */
using Phx.Components.Tools.ImageImport.Zoom.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Phx.Components.Tools.ImageImport.Zoom
{
    public partial class OriginalImage : UserControl
    {
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            nameof(ImageSource), typeof(ImageSource),
            typeof(OriginalImage), new PropertyMetadata(OnCallback));

        public OriginalImage()
        {
            InitializeComponent();
        }

        public ImageSource ImageSource
        {
            get => (ImageSource) GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        private static void OnCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The DataContext is hard-cast, so it must be null or an OriginalPreviewViewModel; a
            // null view model is skipped by the null-conditional call.
            if (d is OriginalImage original)
            {
                var vm = (OriginalPreviewViewModel) original.DataContext;
                vm?.CreateImage(e.NewValue as ImageSource);
            }
        }
    }
}
