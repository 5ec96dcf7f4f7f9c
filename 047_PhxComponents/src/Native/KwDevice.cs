/*
 * Declares a raster bar collection with BeginInit, EndInit and GetHeight. It holds four bar kinds,
 * each with a SortIndex and a Height. The color bar adds a fill color, and the row color bar adds
 * a row color kind and a control data kind.
 */
using System.Windows.Media;

using JetBrains.Annotations;


namespace Phx.Components.Native
{
  public interface IRasterBarCollection
  {
    void BeginInit();

    void EndInit();

    int GetHeight();

    IRasterBarColor SolidColor { get; }

    IRasterBarSecondStitchLength SecondStitchLength { get; }

    IRasterBarRowColor RowColor { get; }

    IRasterBarWarpRotation WarpRotation { get; }
  }

  public interface IRasterBarColor
  {
    int SortIndex { get; set; }

    Color FillColor { get; set; }

    int Height { get; set; }
  }

  public interface IRasterBarSecondStitchLength
  {
    int SortIndex { get; set; }

    int Height { get; set; }
  }

  public interface IRasterBarRowColor
  {
    int SortIndex { get; set; }

    int Height { get; set; }

    RowColorKind Kind { get; set; }

    RasterImageControlDataKind ControlDataKind { get; set; }
  }

  public interface IRasterBarWarpRotation
  {
    int SortIndex { get; set; }

    int Height { get; set; }
  }
}
