/*
 * Two fixed bitmap sizes for yarn thumbnails: 512 for large and 64 for small.
 */
namespace Phx.Components.Native
{
    public static class YarnThumbnailGeneratorStatics
    {
        public static int BitmapSizeLarge { get; } = 512;

        public static int BitmapSizeSmall { get; } = 64;
    }
}
