using System.Windows.Media;

namespace Phx.Components.Business {
  /// <summary>
  /// Pairs a pixel's byte offset in a Pbgra32 buffer with the colour chosen for it.
  /// </summary>
  public class NoiseReducedPixelInformation {
    public NoiseReducedPixelInformation(int pixel, Color color) {
      this.Pixel = pixel;
      this.PixelColor = color;
    }
    /// <summary>
    /// Pixel Starting position.
    /// </summary>
    public int Pixel { get; }

    /// <summary>
    /// Color at the pixel.
    /// </summary>
    public Color PixelColor { get; set; }
  }
}
