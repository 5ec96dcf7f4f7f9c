/*
 * Reduces a bitmap's colors in two stages, and both public methods share the same pipeline. The
 * image is converted to Pbgra32 bytes, and each 4-byte pixel is passed through a NoiseReducer
 * built over a neighbourhood of that pixel. The reduced color is snapped to the nearest palette
 * color, and the pixel's offset and color are collected as NoiseReducedPixelInformation records.
 * ClusterInformation then takes those records and returns the final colors, which are written by
 * offset into a cleared buffer and returned as a frozen Pbgra32 bitmap. ImageSegmentation also
 * yields patternColorMap, whose keys later serve as ImageAllocation's palette.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Color = System.Windows.Media.Color;
using Size = System.Windows.Size;

namespace Phx.Components.Business {
  public sealed class ColorImageSegmentation {

    /// <summary>
    /// Uses totalColors as the palette for snapping and numberOfClusters for ImageClustering.
    /// progressAction is called with (0, 10) before the pixel pass and (100, 10) after it, and is
    /// then handed on to the clustering step.
    /// </summary>
    public BitmapSource ImageSegmentation(BitmapSource bitmap, double thresholdValue,
        IList<Color> totalColors, int numberOfClusters, Action<double, int> progressAction, IList<Phx.Components.Tools.ImageImport.Type.PatternColor> patternColorDetail, out Dictionary<Color, Phx.Components.Tools.ImageImport.Type.PatternColor> patternColorMap) {
      // bitmap is passed by ref and may come back as a converted or re-created bitmap, so every
      // later read of width, height, format and DPI sees that replacement.
      byte[] imagePixelbyteArray = GetImagePixelByteArray(ref bitmap);
      // The format is always Pbgra32 here, so this is 4 bytes per pixel; for example, a width of
      // 10 gives (10 * 32 + 7) / 8 = 40.
      int inputStride = (bitmap.PixelWidth * bitmap.Format.BitsPerPixel + 7) / 8;
      byte[] segmentedImage = new byte[imagePixelbyteArray.Length];
      ConcurrentBag<NoiseReducedPixelInformation> noiseReducedPixelInformation = new ConcurrentBag<NoiseReducedPixelInformation>();
      var colorToNearestColorMap = new Dictionary<Color, Color>();

      progressAction(0, 10);

      // Noise Reduction
      for (int pixel = 0; pixel < imagePixelbyteArray.Length; pixel += 4) {
        if (pixel % 4 == 0) {

          NoiseReducer noiseReducer = new NoiseReducer();
          noiseReducer.MatrixFormation(imagePixelbyteArray, pixel, inputStride, 3);
          Color noiseReducedPixelColor = noiseReducer.CalculatePeerGroupSize(thresholdValue);

          /* Getting the closest color by reducing the total colors to 
           * reduce the Serial extraction time for successive pixels
           */

          Color nearestColor;
          // The cache is keyed on the reduced color, so each distinct color is compared against
          // the palette only once, however many pixels share it.
          if (colorToNearestColorMap.TryGetValue(noiseReducedPixelColor, out nearestColor)) {
            nearestColor = colorToNearestColorMap[noiseReducedPixelColor];
          } else {
            nearestColor = GetNearestColor(noiseReducedPixelColor, totalColors);
            colorToNearestColorMap.Add(noiseReducedPixelColor, nearestColor);
          }

          // Bytes are stored in B, G, R, A order to match the Pbgra32 memory layout that the
          // output bitmap uses.
          segmentedImage[pixel + 0] = nearestColor.B;
          segmentedImage[pixel + 1] = nearestColor.G;
          segmentedImage[pixel + 2] = nearestColor.R;
          segmentedImage[pixel + 3] = nearestColor.A;
          // Each record carries its own byte offset, so the unordered ToList of the bag does not
          // affect where the colors are written back.
          noiseReducedPixelInformation.Add(new NoiseReducedPixelInformation(pixel, nearestColor));
        }
      }
      progressAction(100, 10);

      // Do the comparison for clustering here. 
      ClusterInformation clusterInformation  = new ClusterInformation();
      var allPixelColors = clusterInformation.ImageClustering(noiseReducedPixelInformation.ToList(), numberOfClusters,patternColorDetail,progressAction,out patternColorMap);

      // Any offset that the clustering result does not cover stays zero, which is transparent
      // black.
      Array.Clear(segmentedImage, 0, segmentedImage.Length);

      foreach (var pixel in allPixelColors) {
        segmentedImage[pixel.Pixel] = pixel.PixelColor.B;
        segmentedImage[pixel.Pixel + 1] = pixel.PixelColor.G;
        segmentedImage[pixel.Pixel + 2] = pixel.PixelColor.R;
        segmentedImage[pixel.Pixel + 3] = pixel.PixelColor.A;
      }

      WriteableBitmap result =
          new WriteableBitmap(bitmap.PixelWidth, bitmap.PixelHeight,
              bitmap.DpiX, bitmap.DpiY, PixelFormats.Pbgra32, null);

      // The input stride is reused for the output because both buffers are 32 bits per pixel with
      // the same width.
      result.WritePixels(new System.Windows.Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), segmentedImage, inputStride, 0);
      // Freezing makes the returned bitmap immutable, so it can be read from other threads.
      result.Freeze();
      return result;
    }

    /// <summary>
    /// Runs the same pipeline as ImageSegmentation, but snaps colors to the keys of patternColorMap
    /// and clusters with ImageAllocationClustering. It produces no new map.
    /// </summary>
    public BitmapSource ImageAllocation(BitmapSource segmentedImage,
        Dictionary<Color, Phx.Components.Tools.ImageImport.Type.PatternColor> patternColorMap, double thresholdValue,Action<double,int> progressAction) {
      byte[] imagePixelbyteArray = GetImagePixelByteArray(ref segmentedImage);
      int inputStride = (segmentedImage.PixelWidth * segmentedImage.Format.BitsPerPixel + 7) / 8;
      byte[] newImageArray = new byte[imagePixelbyteArray.Length];
      ConcurrentBag<NoiseReducedPixelInformation> noiseReducedPixelInformation = new ConcurrentBag<NoiseReducedPixelInformation>();
      var colorToNearestColorMap = new Dictionary<Color, Color>();

      // Noise Reduction.
      progressAction(0, 10);
      for (int pixel = 0; pixel < imagePixelbyteArray.Length; pixel += 4) {

        if (pixel % 4 == 0) {
          NoiseReducer noiseReducer = new NoiseReducer();
          noiseReducer.MatrixFormation(imagePixelbyteArray, pixel, inputStride, 3);
          Color noiseReducedPixelColor = noiseReducer.CalculatePeerGroupSize(thresholdValue);

          /* Getting the closest color by reducing the total colors to 
           * reduce the Serial extraction time for successive pixels
           */

          Color nearestColor;
          if (colorToNearestColorMap.TryGetValue(noiseReducedPixelColor, out nearestColor)) {
            nearestColor = colorToNearestColorMap[noiseReducedPixelColor];
          } else {
            // If patternColorMap is empty, the palette is empty and GetNearestColor throws on
            // ElementAt(0).
            nearestColor = GetNearestColor(noiseReducedPixelColor, patternColorMap.Keys.ToList());
            colorToNearestColorMap.Add(noiseReducedPixelColor, nearestColor);

          }

          newImageArray[pixel + 0] = nearestColor.B;
          newImageArray[pixel + 1] = nearestColor.G;
          newImageArray[pixel + 2] = nearestColor.R;
          newImageArray[pixel + 3] = nearestColor.A;
          noiseReducedPixelInformation.Add(new NoiseReducedPixelInformation(pixel, nearestColor));
        }
      }
      progressAction(100, 10);
      // Do the comparison for clustering here. 
      ClusterInformation clusterInformation = new ClusterInformation();
      var allPixelColors = clusterInformation.ImageAllocationClustering(noiseReducedPixelInformation.ToList(),progressAction, patternColorMap);

      Array.Clear(newImageArray, 0, newImageArray.Length);

      foreach (var pixel in allPixelColors) {
        newImageArray[pixel.Pixel] = pixel.PixelColor.B;
        newImageArray[pixel.Pixel + 1] = pixel.PixelColor.G;
        newImageArray[pixel.Pixel + 2] = pixel.PixelColor.R;
        newImageArray[pixel.Pixel + 3] = pixel.PixelColor.A;
      }

      WriteableBitmap result =
          new WriteableBitmap(segmentedImage.PixelWidth, segmentedImage.PixelHeight,
              segmentedImage.DpiX, segmentedImage.DpiY, PixelFormats.Pbgra32, null);

      result.WritePixels(new System.Windows.Int32Rect(0, 0, segmentedImage.PixelWidth, segmentedImage.PixelHeight), newImageArray, inputStride, 0);
      result.Freeze();
      return result;
    }

    /// <summary>
    /// Picks the palette entry with the smallest squared distance over A, R, G and B. Each channel
    /// adds at most 255 squared (65025), so the sum of at most 260100 fits in an int. For color
    /// (255,200,0,0) against palette [(255,0,0,0), (255,210,0,0)], the distances are 40000 and 100,
    /// so index 1 is returned.
    /// </summary>
    private Color GetNearestColor(Color color, IList<Color> palette) {
      int nearestColorIndex = 0;
      int minimumDistance = Int32.MaxValue;

      for (int i = 0; i < palette.Count; i++) {
        Color paletteColor = palette.ElementAt(i);

        int deltaAlpha = color.A - paletteColor.A;
        int deltaRed = color.R - paletteColor.R;
        int deltaGreen = color.G - paletteColor.G;
        int deltaBlue = color.B - paletteColor.B;

        int alphaSquared = deltaAlpha * deltaAlpha;
        int redSquared = deltaRed * deltaRed;
        int greenSquared = deltaGreen * deltaGreen;
        int blueSquared = deltaBlue * deltaBlue;

        int openCvColorDistance = alphaSquared + redSquared + greenSquared + blueSquared;
        // An exact match cannot be beaten, so the search stops early.
        if (openCvColorDistance == 0) {
          nearestColorIndex = i;
          break;
        }

        // The strict comparison keeps the earlier index when two entries tie.
        if (openCvColorDistance < minimumDistance) {
          minimumDistance = openCvColorDistance;
          nearestColorIndex = i;
        }
      }
      return palette.ElementAt(nearestColorIndex);
    }


    /// <summary>
    /// Returns the pixel bytes in Pbgra32 order, row by row, with height * stride bytes in total.
    /// Through the ref parameter, the caller's bitmap becomes the converted version, and possibly a
    /// 96 DPI copy, frozen.
    /// </summary>
    private static byte[] GetImagePixelByteArray(ref BitmapSource bitmapImage) {

      if (bitmapImage.Format != PixelFormats.Pbgra32) {
        bitmapImage = new FormatConvertedBitmap(bitmapImage, PixelFormats.Pbgra32, null, 0);
      }

      int inputStride = (bitmapImage.PixelWidth * bitmapImage.Format.BitsPerPixel + 7) / 8;
      byte[] pixelByteArray = new byte[bitmapImage.PixelHeight * inputStride];
      bitmapImage.CopyPixels(pixelByteArray, inputStride, 0);
      // A 96 DPI copy is made from the already copied bytes only when both DpiX and DpiY differ
      // from 96. Callers then use that DPI for their output bitmap.
      if (!bitmapImage.DpiX.Equals(96)) {
        if (!bitmapImage.DpiY.Equals(96)) {
          bitmapImage = System.Windows.Media.Imaging.BitmapSource.Create(bitmapImage.PixelWidth, bitmapImage.PixelHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null, pixelByteArray, inputStride);
        }
      }
      bitmapImage.Freeze();
      return pixelByteArray;
    }

  }
}
