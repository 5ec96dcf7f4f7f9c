using System.Windows.Media.Imaging;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.Vectors;

/// <summary>
/// Options for the knit vector cache
/// </summary>
public static class KnitVectorCacheOptions
{
   /// <summary>
   /// Defines the minimal zoom value.
   /// </summary>
   public const int MINIMAL_ZOOM_VALUE = 1;

   /// <summary>
   /// Defines the maximal zoom value.
   /// </summary>
   public const int MAXIMAL_ZOOM_VALUE = 100;

   /// <summary>
   /// Defines the supported zoom values
   /// </summary>
   public static readonly int[] SUPPORTED_ZOOM_VALUES =
      [
         1, 2, 3, 4, 5, 6, 7, 9, 12,
         15, 18, 23, 28, 36, 44, 56, 69, 87,
         MAXIMAL_ZOOM_VALUE
      ];

   /// <summary>
   /// holds a test image for the vector
   /// </summary>
   public static readonly RenderTargetBitmap VectorBitmap = new RenderTargetBitmap(1000, 1000,
      ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, System.Windows.Media.PixelFormats.Pbgra32);
}
