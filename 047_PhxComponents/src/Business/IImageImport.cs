namespace Phx.Components.Business;

using Phx.Components.Business.Type;
using Phx.Components.Business.TypeDefinition;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Tools.ImageImport.Type;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// Image import methods.
/// </summary>
[Guid( "64C82432-87EA-4245-B522-9B4B8516BE1B" )]
public interface IImageImport
{
    #region Automatic reduction feature

    /// <summary>
    /// Gets the automatic create bitmap source from file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="targetColorsCount">The target colors count.</param>
    /// <param name="reductionTechnique">The reduction technique.</param>
    /// <param name="colorTable">The pattern color code table</param>
    /// <returns>
    /// Bitmap source.
    /// </returns>
    BitmapSource GetAutoCreateBitmapSourceFromFile( string fileName, int targetColorsCount, ReductionTechnique reductionTechnique, ITableRefColor colorTable = null );

    /// <summary>
    /// Gets the automatic create pattern element from file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="targetColorsCount">The target colors count.</param>
    /// <param name="reductionTechnique">The reduction technique.</param>
    /// <param name="is1X1Technic">if set to <c>true</c> [is1 x1 technic].</param>
    /// <param name="colorTable">The pattern color code table</param>
    /// <returns>The pattern element.</returns>
    IPatternElementData GetAutoCreatePatternElementFromFile( string fileName, int targetColorsCount, ReductionTechnique reductionTechnique, bool is1X1Technic, ITableRefColor colorTable = null );

    /// <summary>
    /// Export the create image to IPatternElementData.
    /// </summary>
    /// <param name="sourceImage">The source image.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <param name="is1X1Checked">if set to <c>true</c> [is1 x1 checked].</param>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="targetColors">The target colors.</param>
    /// <param name="progressAction">Progress action.</param>
    /// <returns>The pattern element.</returns>
    IPatternElementData ExportImageToPatternElement( BitmapSource sourceImage, int width, int height, bool is1X1Checked, string fileName, IList<PatternColor> targetColors, Action<double, int> progressAction );

    /// <summary>
    /// Gets the pattern palette.
    /// </summary>
    /// <param name="targetColorCount">The target color count.</param>
    /// <param name="reducedColors">The reduced colors.</param>
    /// <param name="colorTable">The pattern color code table</param>
    /// <returns>
    /// Dictionary{Color,PatternColor}.
    /// </returns>
    Dictionary<Color, PatternColor> GetPatternPalette( int targetColorCount, IList<Color> reducedColors, ITableRefColor colorTable = null );

    /// <summary>
    /// Gets the pattern color list.
    /// </summary>
    /// <param name="targetColorCount">The target color count.</param>
    /// <param name="colorTable">The pattern color code table</param>
    /// <returns>List of PatternColor.</returns>
    IList<PatternColor> GetPatternColors( int targetColorCount, ITableRefColor colorTable = null );

    /// <summary>
    /// Gets the total colors.
    /// </summary>
    /// <param name="image">The image.</param>
    /// <param name="progressAction">Progress action.</param>
    /// <param name="hasTransparent">if set to <c>true</c> [has transparent].</param>
    /// <returns>
    /// Dictionary{Color,System.Int32}.
    /// </returns>
    Dictionary<Color, int> GetTotalColors( BitmapSource image, Action<double, int> progressAction, out bool hasTransparent );
    #endregion

    #region Barcode Scanning

    /// <summary>
    /// Gets the image source.
    /// </summary>
    /// <param name="byteArray">The image byte array.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <param name="dpiX">The dpi X.</param>
    /// <param name="dpiY">The dpi Y.</param>
    /// <returns>Bitmap source.</returns>
    BitmapSource GetImageSource( byte[] byteArray, int width, int height, double dpiX, double dpiY );

    /// <summary>
    /// Gets the reduced bitmap source.
    /// </summary>
    /// <param name="image">The image.</param>
    /// <param name="colorMap">The color map.</param>
    /// <param name="progressAction">The progress action.</param>
    /// <returns>Bitmap source.</returns>
    BitmapSource GetReducedBitmapSource( BitmapSource image, Dictionary<Color, Color> colorMap, Action<double, int> progressAction );

    /// <summary>
    /// Gets the reduced bitmap source.
    /// </summary>
    /// <param name="image">The image.</param>
    /// <param name="colorMap">The color map.</param>
    /// <param name="progressAction">The progress action.</param>
    /// <param name="isOriginalColor">if set to <c>true</c> [is original color].</param>
    /// <returns>Bitmap source.</returns>
    BitmapSource GetReducedBitmapSource( BitmapSource image, Dictionary<Color, PatternColor> colorMap, Action<double, int> progressAction, bool isOriginalColor = false );

    #endregion

    #region To Pattern Element

    /// <summary>
    /// Loads the bitmap source from file.
    /// </summary>
    /// <param name="fullPathToImage">The full path to image.</param>
    /// <returns>BitmapSource.</returns>
    BitmapSource LoadBitmapSourceFromFile( string fullPathToImage );

    /// <summary>
    /// Gets the dithered image.
    /// </summary>
    /// <param name="image">The image.</param>
    /// <param name="colorMap">The color map.</param>
    /// <param name="progressAction">The progress action.</param>
    /// <param name="isOriginal">if set to <c>true</c> [is original].</param>
    /// <returns>BitmapSource.</returns>
    BitmapSource GetDitheredImage( BitmapSource image, Dictionary<Color, PatternColor> colorMap, Action<double, int> progressAction, bool isOriginal = false );

    /// <summary>
    /// Gets the segmented image.
    /// </summary>
    /// <param name="image">The image.</param>
    /// <param name="thresholdValue">The threshold value.</param>
    /// <param name="numberOfSegments">The number of segments.</param>
    /// <param name="totalColors">The total colors.</param>
    /// <param name="progressAction">The progress action.</param>
    /// <param name="patternColorDetail">The pattern color detail.</param>
    /// <param name="patternColorMap">The pattern color map.</param>
    /// <returns>BitmapSource.</returns>
    BitmapSource GetSegmentedImage( BitmapSource image, double thresholdValue, int numberOfSegments, IList<Color> totalColors, Action<double, int> progressAction, IList<PatternColor> patternColorDetail, out Dictionary<Color, PatternColor> patternColorMap );

    /// <summary>
    /// Gets the allocated image.
    /// </summary>
    /// <param name="segmentedImage">The segmented image.</param>
    /// <param name="patternColorMap">The pattern color map.</param>
    /// <param name="thresholdValue">The threshold value.</param>
    /// <param name="numberOfSegments">The number of segments.</param>
    /// <param name="progressAction">The progress action.</param>
    /// <returns>BitmapSource.</returns>
    BitmapSource GetAllocatedImage( BitmapSource segmentedImage, Dictionary<Color, PatternColor> patternColorMap, double thresholdValue, int numberOfSegments, Action<double, int> progressAction );

    #endregion

    #region Colorbar

    /// <summary>
    /// Creates the colorbar image source and display list.
    /// </summary>
    /// <param name="colorBits">The color bits.</param>
    /// <param name="pixelWidth">Width of the pixel.</param>
    /// <param name="pixelHeight">Height of the pixel.</param>
    /// <param name="displayItemList">The display item list.</param>
    /// <param name="progressAction">The progress action.</param>
    /// <returns>ImageSource</returns>
    ImageSource CreateColorBarImage( byte[] colorBits, int pixelWidth, int pixelHeight, ref IList<DisplayItem> displayItemList, Action<double, int> progressAction );

    /// <summary>
    /// Colors the reduction.
    /// </summary>
    /// <param name="colorCount">The color count.</param>
    /// <param name="totalColors">The total colors.</param>
    /// <param name="type">The type.</param>
    /// <param name="progressAction">The progress action.</param>
    /// <returns>Dictionary{Color,Color}.</returns>
    Dictionary<Color, Color> GetReducedColorMap( int colorCount, IList<KeyValuePair<Color, int>> totalColors, ColorReductionType type, Action<double, int> progressAction );

    #endregion
}
