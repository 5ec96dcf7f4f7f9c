/*
 * Resizes a BitmapSource in software by reading its 32-bit premultiplied pixels directly from
 * memory. Resize first converts the input to Pbgra32 and passes the WriteableBitmap back buffer to
 * ResizeBuffer. ResizeBuffer fills a new int array with one packed pixel per destination position,
 * using either nearest-neighbour sampling or a 2x2 bilinear blend. Resize then copies that array
 * into a new 96-DPI WriteableBitmap through the C runtime memcpy. The Interpolation enum selects
 * the algorithm, and any other value makes ResizeBuffer throw.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Phx.Extensions.UI;

/// <summary>
/// Extension methods for <see cref="BitmapSource" />
/// </summary>
public static class BitmapSourceUnManagedExtension
{
    #region Methods

    #region Public Methods and Operators

    /// <summary>
    /// Changes the size of the <paramref name="bmp"/>.
    /// </summary>
    /// <param name="bmp">The bitmap.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <param name="interpolation">The interpolation algorithm.</param>
    /// <returns>Returns the <see cref="WriteableBitmap" /></returns>
    public static unsafe BitmapSource Resize(this BitmapSource bmp, int width, int height, Interpolation interpolation)
    {
        // Sizes below 1 are rejected up front because ResizeBuffer divides the source size by
        // them.
        if (width < 1)
        {
            throw new ArgumentException("Invalid width value");
        }

        if (height < 1)
        {
            throw new ArgumentException("Invalid height value");
        }

        // Converting to Pbgra32 guarantees four bytes per pixel, so the back buffer can be read as
        // one int per pixel.
        if (bmp.Format != PixelFormats.Pbgra32)
        {
            bmp = new FormatConvertedBitmap(bmp, PixelFormats.Pbgra32, null, 0);
        }

        // Copying into a WriteableBitmap exposes the pixels through BackBuffer. ResizeBuffer
        // indexes that buffer as y times PixelWidth plus x, treating each row as PixelWidth ints
        // long.
        var source = new WriteableBitmap(bmp);
        int[] resizedPixels = ResizeBuffer((int*)source.BackBuffer, source.PixelWidth, source.PixelHeight, width, height, interpolation);

        // The result is always 96 DPI, whatever the DPI of the source was.
        var result = new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);

        // fixed pins the managed array so its address stays valid while memcpy copies 4 bytes per
        // pixel. For example, 100 x 50 pixels is 20000 bytes.
        fixed (int* pixelsPointer = resizedPixels)
        {
            memcpy((byte*)result.BackBuffer, (byte*)pixelsPointer, ARGB_SIZE_IN_PBGRA32 * resizedPixels.Length); //little-endian 'memcpy'
        }

        // Marking the whole surface dirty inside Lock and Unlock makes WPF pick up the pixels that
        // were written directly into the back buffer.
        result.Lock();
        result.AddDirtyRect(new Int32Rect(0, 0, result.PixelWidth, result.PixelHeight));
        result.Unlock();

        return result;
    }

    #endregion

    #region Methods

#pragma warning disable IDE1006
    /// <summary>
    /// Native memcpy from the C runtime, used for the raw block copy from the pinned array to the
    /// back buffer.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe byte* memcpy(byte* destination, byte* source, int count);
#pragma warning restore IDE1006


    /// <summary>
    /// Bytes per Pbgra32 pixel; this turns the pixel count into the byte count passed to memcpy.
    /// </summary>
    private const int ARGB_SIZE_IN_PBGRA32 = 4;

    #endregion

    #region Methods

    /// <summary>
    /// Resizes the pixels array using the required interpolation algorithm.
    /// </summary>
    /// <param name="pixels">
    /// The pixels.
    /// </param>
    /// <param name="sourceWidth">
    /// The source width.
    /// </param>
    /// <param name="sourceHeight">
    /// The source height.
    /// </param>
    /// <param name="resizeWidth">
    /// The new width
    /// </param>
    /// <param name="resizeHeight">
    /// The new height.
    /// </param>
    /// <param name="interpolation">
    /// The interpolation algorithm.
    /// </param>
    /// <returns>
    /// Returns the resized buffer.
    /// </returns>
    private static unsafe int[] ResizeBuffer(
        int* pixels, int sourceWidth, int sourceHeight, int resizeWidth, int resizeHeight, Interpolation interpolation)
    {
        // The output is row-major with one packed int per pixel. pos advances across each row and
        // then down to the next one.
        var resizedPixels = new int[resizeWidth * resizeHeight];

        // The step sizes map a destination index back to a source coordinate. Example: shrinking 4
        // to 2 gives a step of 2.0, so destination x 0 and 1 sample source x 0 and 2. Enlarging 2
        // to 4 gives a step of 0.5.
        float sourceStepX = (float)sourceWidth / (float)resizeWidth;
        float sourceStepY = (float)sourceHeight / (float)resizeHeight;

        int sourceX, sourceY;
        float fractionX;
        switch (interpolation)
        {
            case Interpolation.NearestNeighbor:
                var pos = 0;

                for (var destY = 0; destY < resizeHeight; destY++)
                {
                    for (var destX = 0; destX < resizeWidth; destX++)
                    {
                        fractionX = destX * sourceStepX;
                        float fractionY1 = destY * sourceStepY;

                        // Truncation picks the source pixel at or before the mapped coordinate,
                        // with no blending.
                        sourceX = (int)fractionX;
                        sourceY = (int)fractionY1;

                        resizedPixels[pos++] = pixels[(sourceY * sourceWidth) + sourceX];
                    }
                }

                break;
            case Interpolation.Bilinear:
                pos = 0;
                for (var destY = 0; destY < resizeHeight; destY++)
                {
                    for (var destX = 0; destX < resizeWidth; destX++)
                    {
                        fractionX = destX * sourceStepX;
                        float fractionY1 = destY * sourceStepY;

                        sourceX = (int)fractionX;
                        sourceY = (int)fractionY1;

                        // The fractional parts weight the right and lower neighbours, and their
                        // complements weight the left and upper ones, so the four weights sum to
                        // 1. Example: shrinking 3 to 2 maps destX 1 to 1.5, giving source x 1 and
                        // 2 a weight of 0.5 each.
                        float xDiffWeight = fractionX - sourceX;
                        float yDiffWeight = fractionY1 - sourceY;

                        float pxWeight0 = 1 - xDiffWeight;
                        float pyWeight0 = 1 - yDiffWeight;

                        int sourceX1 = sourceX + 1;
                        // On the last column or row the neighbour is clamped to the same pixel, so
                        // edges blend with themselves instead of reading past the row. Example:
                        // enlarging 2 to 4 maps destX 3 to 1.5; sourceX1 would be 2, which equals
                        // the width, so it falls back to 1.
                        if (sourceX1 >= sourceWidth)
                        {
                            sourceX1 = sourceX;
                        }

                        int sourceY1 = sourceY + 1;
                        if (sourceY1 >= sourceHeight)
                        {
                            sourceY1 = sourceY;
                        }

                        // Each packed int holds alpha in the top byte, then red, green and blue.
                        // This is how Pbgra32's B, G, R, A byte order reads as a little-endian
                        // int.
                        var p1 = pixels[(sourceY * sourceWidth) + sourceX];
                        var pa1 = (byte)(p1 >> 24);
                        var pr1 = (byte)(p1 >> 16);
                        var pg1 = (byte)(p1 >> 8);
                        var pb1 = (byte)p1;

                        var p2 = pixels[(sourceY * sourceWidth) + sourceX1];
                        var pa2 = (byte)(p2 >> 24);
                        var pr2 = (byte)(p2 >> 16);
                        var pg2 = (byte)(p2 >> 8);
                        var pb2 = (byte)p2;

                        var p3 = pixels[(sourceY1 * sourceWidth) + sourceX];
                        var pa3 = (byte)(p3 >> 24);
                        var pr3 = (byte)(p3 >> 16);
                        var pg3 = (byte)(p3 >> 8);
                        var pb3 = (byte)p3;

                        var p4 = pixels[(sourceY1 * sourceWidth) + sourceX1];
                        var pa4 = (byte)(p4 >> 24);
                        var pr4 = (byte)(p4 >> 16);
                        var pg4 = (byte)(p4 >> 8);
                        var pb4 = (byte)p4;

                        // Each channel is blended along x on the upper and lower rows, then along
                        // y between those two results.
                        float pxf1 = pxWeight0 * pa1 + xDiffWeight * pa2;
                        float pxf2 = pxWeight0 * pa3 + xDiffWeight * pa4;
                        var pa = (byte)(pyWeight0 * pxf1 + yDiffWeight * pxf2);

                        // Colours are already premultiplied by alpha, so transparent neighbours
                        // contribute little colour when blended directly.
                        pxf1 = pxWeight0 * pr1 + xDiffWeight * pr2;
                        pxf2 = pxWeight0 * pr3 + xDiffWeight * pr4;
                        var pr = pyWeight0 * pxf1 + yDiffWeight * pxf2;

                        pxf1 = pxWeight0 * pg1 + xDiffWeight * pg2;
                        pxf2 = pxWeight0 * pg3 + xDiffWeight * pg4;
                        var pg = pyWeight0 * pxf1 + yDiffWeight * pxf2;

                        pxf1 = pxWeight0 * pb1 + xDiffWeight * pb2;
                        pxf2 = pxWeight0 * pb3 + xDiffWeight * pb4;
                        var pb = pyWeight0 * pxf1 + yDiffWeight * pxf2;

                        // Casting to byte truncates the blended value. Because the weights sum to
                        // 1, the result stays within 0 to 255.
                        var cr = (byte)pr;
                        var cg = (byte)pg;
                        var cb = (byte)pb;

                        // Channels are repacked in the same order they were unpacked, so the array
                        // can be copied straight into a Pbgra32 buffer.
                        resizedPixels[pos++] = (pa << 24) | (cr << 16) | (cg << 8) | cb;
                    }
                }

                break;
            // Any enum value other than the two handled cases throws.
            default:
                throw new ArgumentException("Invalid interpolation type");
        }

        return resizedPixels;
    }

    #endregion

    #endregion
}

/// <summary>
/// Interpolation algorithm to resize images.
/// </summary>
public enum Interpolation
{
    /// <summary>
    /// Nearest neighbor interpolation. Not suitable for shrinking images.
    /// Faster than bilinear interpolation.
    /// </summary>
    NearestNeighbor = 0,

    /// <summary>
    /// Bilinear interpolation. Suitable for both shrinking and enlarging.
    /// </summary>
    Bilinear = 1
}
