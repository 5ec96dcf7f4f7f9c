// Stand-in for ActiproSoftware.Windows.Media: the image provider (hands back the image it is given;
// no theme adaptation of colours here) and VisualTreeHelperExtended (ancestor search in the visual
// tree).
using System;
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Media
{
    public enum ImageChromaticAdaptationMode
    {
        None,
        DarkThemes,
        Always,
    }

    public class ImageProviderRequest
    {
    }

    public class ImageProvider
    {
        public static readonly DependencyProperty ProviderProperty =
            DependencyProperty.RegisterAttached("Provider", typeof(ImageProvider), typeof(ImageProvider), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static ImageProvider Default { get; set; } = new ImageProvider();

        /// <summary>
        /// The mode is stored but read by nothing in this stub, unlike Actipro, which uses it to
        /// decide when images are colour-adapted for the current theme.
        /// </summary>
        public ImageChromaticAdaptationMode ChromaticAdaptationMode { get; set; } = ImageChromaticAdaptationMode.DarkThemes;

        public static ImageProvider GetProvider(DependencyObject obj) => (ImageProvider)obj.GetValue(ProviderProperty);

        public static void SetProvider(DependencyObject obj, ImageProvider value) => obj.SetValue(ProviderProperty, value);

        public virtual ImageSource GetImageSource(ImageSource imageSource, ImageProviderRequest request) => imageSource;
    }

    public static class VisualTreeHelperExtended
    {
        public static DependencyObject GetAncestor(this DependencyObject obj, Type ancestorType)
        {
            for (var current = GetParent(obj); current != null; current = GetParent(current))
                if (ancestorType.IsInstanceOfType(current)) return current;
            return null;
        }

        public static T GetAncestor<T>(DependencyObject obj) where T : DependencyObject => (T)GetAncestor(obj, typeof(T));

        private static DependencyObject GetParent(DependencyObject obj)
        {
            if (obj == null) return null;
            if (obj is Visual || obj is System.Windows.Media.Media3D.Visual3D) return VisualTreeHelper.GetParent(obj) ?? LogicalTreeHelper.GetParent(obj);
            return LogicalTreeHelper.GetParent(obj);
        }
    }
}
