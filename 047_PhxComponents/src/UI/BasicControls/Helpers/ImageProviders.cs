/*
 * Supplies one shared Actipro ImageProvider with chromatic adaptation turned off. It is created on
 * the first read of NonDefaultImageProvider and reused for every later read.
 */
using ActiproSoftware.Windows.Media;

namespace Phx.Components.UI.BasicControls.Helpers {
    // ReSharper disable once InconsistentNaming
    public static class ImageProviders {
        private static ImageProvider nonDefaultImageProvider;

        public static ImageProvider NonDefaultImageProvider {
            get {
                if (nonDefaultImageProvider == null) {
                    nonDefaultImageProvider = new ImageProvider {
                        ChromaticAdaptationMode = ImageChromaticAdaptationMode.None
                    };
                }

                return nonDefaultImageProvider;
            }
        }
    }
}
