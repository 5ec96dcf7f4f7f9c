/*
 * Replaces one pixel of a 32-bit image buffer with the mean colour of the neighbours that lie
 * closest to it in colour. MatrixFormation reads the pixel and its 3×3 neighbourhood from a byte
 * array laid out B, G, R, A per pixel. It stores each neighbour with its Euclidean ARGB distance
 * from the centre. Slots that fall outside the image are filled by reusing a pixel from the
 * opposite side or the centre itself. CalculatePeerGroupSize then sorts the nine entries by
 * distance, keeps the run up to the first large gap, and returns that run's mean RGB with full
 * alpha. The window is kept in a field, so MatrixFormation must run for a pixel before
 * CalculatePeerGroupSize, which always works on the pixel formed last.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Phx.Components.Business {
    /// <summary>
    /// Holds one window at a time in its fields, so one instance cannot work on two pixels at once.
    /// Each call to MatrixFormation replaces the window left by the previous call.
    /// </summary>
    public class NoiseReducer {
        /// <summary>
        ///     Pixels
        /// </summary>
        private PixelInformation[] pixels;

        /// <summary>
        ///     PeerGroup
        /// </summary>
        private List<PixelInformation> peerGroup;

        /// <summary>
        ///     Gets the top Difference.
        /// </summary>
        /// <value>The top Difference.</value>
        public PixelInformation TopLeft => pixels[0];

        /// <summary>
        ///     Gets the top Mid Difference.
        /// </summary>
        /// <value>The top Mid Difference.</value>
        public PixelInformation TopMid => pixels[1];

        /// <summary>
        ///     Gets the top right Difference.
        /// </summary>
        /// <value>The top right Difference.</value>
        public PixelInformation TopRight => pixels[2];

        /// <summary>
        ///     Gets the Middle left Difference.
        /// </summary>
        /// <value>The middle left Difference.</value>
        public PixelInformation MidLeft => pixels[3];

        /// <summary>
        ///     Gets the center Difference.
        /// </summary>
        /// <value>The center Difference.</value>
        public PixelInformation Center => pixels[4];

        /// <summary>
        ///     Gets the Middle right Difference.
        /// </summary>
        /// <value>The middle right Difference.</value>
        public PixelInformation MidRight => pixels[5];

        /// <summary>
        ///     Gets the bottom left Difference.
        /// </summary>
        /// <value>The bottom left Difference.</value>
        public PixelInformation BottomLeft => pixels[6];

        /// <summary>
        ///     Gets the bottom mid Difference.
        /// </summary>
        /// <value>The bottom mid Difference.</value>
        public PixelInformation BottomMid => pixels[7];

        /// <summary>
        ///     Gets the bottom right Difference.
        /// </summary>
        /// <value>The bottom right Difference.</value>
        public PixelInformation BottomRight => pixels[8];

        /// <summary>
        ///     Matrixes the formation.
        /// </summary>
        /// <param name="pixelByteArray">The pixel byte array.</param>
        /// <param name="pixelIndex">Index of the pixel.</param>
        /// <param name="stride">The stride.</param>
        /// <param name="windowSize">Size of the window.</param>
        public void MatrixFormation(byte[] pixelByteArray, int pixelIndex, int stride, int windowSize = 3) {
            // A new array is built on each call, with slots in row-major order: 0 to 2 for the row
            // above, 3 to 5 for the centre row (4 is the centre), and 6 to 8 for the row below.
            // The TopLeft to BottomRight properties read these same slots.
            pixels = new PixelInformation[9];
            // pixelIndex must be the byte offset of a pixel's first byte, so a multiple of 4. The
            // reads at +3, +2, +1 and +0 take alpha, red, green and blue, which means blue is
            // stored first.
            var color = Color
                        .FromArgb (
                                    pixelByteArray[pixelIndex + 3],  // A
                                    pixelByteArray[pixelIndex + 2],  // R
                                    pixelByteArray[pixelIndex + 1],  //G 
                                    pixelByteArray[pixelIndex]);     // Blue; 
            // The centre gets distance 0 and a Pixel number equal to its byte offset divided by 4.
            // Distance 0 is the smallest possible, so the centre sorts to the front of the group.
            pixels[4] = new PixelInformation(pixelIndex / 4, 0) { Color = color };
            // Integer division, so the row count assumes the buffer length is a whole number of
            // strides. For example, a 4×3 image with a 16-byte stride has 48 bytes and 3 rows.
            int numOfRows = pixelByteArray.Length / stride;
            // Pixels per row are counted as stride / 4, so any padding bytes at the end of a
            // stride are counted as pixels in the edge tests below.
            int stridePixelsPerRow = stride / 4;

            // This is a 1-based pixel number. In the 4×3 example, byte offset 20 is pixel 6, the
            // second pixel of the middle row.
            int pixelPos = (pixelIndex / 4) + 1;
            // Neighbour offsets move one stride for each row and 4 bytes for each pixel. For byte
            // offset 20 with stride 16, top-left is 0 and bottom-right is 40, and those are read
            // only if no edge test below matches.
            int topLeftIndex = pixelIndex - stride - 4;
            int topMidIndex = pixelIndex - stride;
            int topRightIndex = pixelIndex - stride + 4;
            int midLeftIndex = pixelIndex - 4;
            int midRightIndex = pixelIndex + 4;
            int bottomLeftIndex = pixelIndex + stride - 4;
            int bottomMidIndex = pixelIndex + stride;
            int bottomRightIndex = pixelIndex + stride + 4;
            // Despite the name, this is true only for the first pixel in the buffer (pixel 1), the
            // top-left corner.
            bool isLeftColumn = pixelPos == 1;
            // True only for the last pixel of the first row, the top-right corner; in the 4×3
            // example that is pixel 4.
            bool isSecondColumn = pixelPos == stridePixelsPerRow;
            // True only for the first pixel of the last row, the bottom-left corner. In the 4×3
            // example that is 3 × 4 − 4 + 1 = 9.
            bool isLastColumn = pixelPos == (numOfRows * stridePixelsPerRow) - stridePixelsPerRow + 1;
            // True only for the very last pixel of the buffer, the bottom-right corner; pixel 12
            // in the 4×3 example.
            bool isSecondLastColumn = pixelPos == numOfRows * stridePixelsPerRow;
            // True for the first pixel of any row, the left edge. In the example these are pixels
            // 1, 5 and 9, so it also holds for the two left corners.
            bool isSidePixel = ((pixelPos - 1) % stridePixelsPerRow) == 0;
            // Despite the name, this is true for the last pixel of any row, the right edge. In the
            // example these are pixels 4, 8 and 12.
            bool isTopRow = pixelPos % stridePixelsPerRow == 0;
            // True for every pixel of the first row. Pixel 2 at byte 4 gives 4 − 16 < 0.
            bool isTopRowIndex = (pixelIndex - stride) < 0;                        // topRow index isn't valid if < 0
            // True when one stride down passes the end of the buffer. Byte 36 in the example gives
            // 52 > 48. The first pixel of the last row gives exactly 48, but the bottom-left
            // corner test catches it first.
            bool isBottomRowIndex = (pixelIndex + stride) > pixelByteArray.Length;    // bottomRow index isn't valid when > total byte array size

            // (1) Left column
            if(isLeftColumn) {
                color = Color
                        .FromArgb (
                                    pixelByteArray[pixelIndex + 3],
                                    pixelByteArray[pixelIndex + 2],
                                    pixelByteArray[pixelIndex + 1],
                                    pixelByteArray[pixelIndex]);
                // One object goes into both the top-right and bottom-left slots, with distance 0,
                // so the centre is counted three times in the window.
                pixels[2] = pixels[6] = new PixelInformation(pixelIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[bottomRightIndex + 3],
                                        pixelByteArray[bottomRightIndex + 2],
                                        pixelByteArray[bottomRightIndex + 1],
                                        pixelByteArray[bottomRightIndex]);
                // The missing top-left is mirrored from bottom-right through the centre. The one
                // object fills both slots, so it appears twice after sorting, with a gap of 0
                // between the copies.
                pixels[8] = pixels[0] = new PixelInformation(bottomRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[midRightIndex + 3],
                                        pixelByteArray[midRightIndex + 2],
                                        pixelByteArray[midRightIndex + 1],
                                        pixelByteArray[midRightIndex]);
                // The right neighbour also stands in for the missing left one.
                pixels[5] = pixels[3] = new PixelInformation(midRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[bottomMidIndex + 3],
                                        pixelByteArray[bottomMidIndex + 2],
                                        pixelByteArray[bottomMidIndex + 1],
                                        pixelByteArray[bottomMidIndex]);
                // The pixel below also stands in for the missing pixel above, so all nine slots
                // are filled before returning.
                pixels[7] = pixels[1] = new PixelInformation(bottomMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                return;
            }
            // (2) Second Column
            if(isSecondColumn) {
                color = Color.FromArgb (
                                        pixelByteArray[pixelIndex + 3],
                                        pixelByteArray[pixelIndex + 2],
                                        pixelByteArray[pixelIndex + 1],
                                        pixelByteArray[pixelIndex]);
                // Top-right corner: the centre is copied into the top-left and bottom-right slots,
                // which are the diagonals that fall outside the image.
                pixels[8] = pixels[0] = new PixelInformation(pixelIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[bottomLeftIndex + 3],
                                        pixelByteArray[bottomLeftIndex + 2],
                                        pixelByteArray[bottomLeftIndex + 1],
                                        pixelByteArray[bottomLeftIndex]);
                // Bottom-left is real here and also stands in for the missing top-right.
                pixels[6] = pixels[2] = new PixelInformation(bottomLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[midLeftIndex + 3],
                                        pixelByteArray[midLeftIndex + 2],
                                        pixelByteArray[midLeftIndex + 1],
                                        pixelByteArray[midLeftIndex]);
                // The left neighbour fills both sides, because the right one would wrap into the
                // next row.
                pixels[3] = pixels[5] = new PixelInformation(midLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[bottomMidIndex + 3],
                                        pixelByteArray[bottomMidIndex + 2],
                                        pixelByteArray[bottomMidIndex + 1],
                                        pixelByteArray[bottomMidIndex]);
                // The pixel below fills both the top-middle and bottom-middle slots.
                pixels[7] = pixels[1] = new PixelInformation(bottomMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                return;
            }
            // (3) Last column
            if(isLastColumn) {
                color = Color.FromArgb (
                                        pixelByteArray[pixelIndex + 3],
                                        pixelByteArray[pixelIndex + 2],
                                        pixelByteArray[pixelIndex + 1],
                                        pixelByteArray[pixelIndex]);
                // Bottom-left corner: the centre copy takes the top-left and bottom-right slots.
                pixels[8] = pixels[0] = new PixelInformation(pixelIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[topRightIndex + 3],
                                        pixelByteArray[topRightIndex + 2],
                                        pixelByteArray[topRightIndex + 1],
                                        pixelByteArray[topRightIndex]);
                // Top-right is read from the row above and also fills the missing bottom-left.
                pixels[6] = pixels[2] = new PixelInformation(topRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[midRightIndex + 3],
                                        pixelByteArray[midRightIndex + 2],
                                        pixelByteArray[midRightIndex + 1],
                                        pixelByteArray[midRightIndex]);
                // The right neighbour fills both middle-side slots, because there is no pixel to
                // the left.
                pixels[5] = pixels[3] = new PixelInformation(midRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[topMidIndex + 3],
                                        pixelByteArray[topMidIndex + 2],
                                        pixelByteArray[topMidIndex + 1],
                                        pixelByteArray[topMidIndex]);
                // The pixel above fills both middle slots, because there is no row below.
                pixels[7] = pixels[1] = new PixelInformation(topMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                return;
            }
            // (4) Second last column
            if(isSecondLastColumn) {
                color = Color.FromArgb (
                                        pixelByteArray[pixelIndex + 3],
                                        pixelByteArray[pixelIndex + 2],
                                        pixelByteArray[pixelIndex + 1],
                                        pixelByteArray[pixelIndex]);
                // Bottom-right corner: the centre copy takes the top-right and bottom-left slots.
                pixels[6] = pixels[2] = new PixelInformation(pixelIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[topLeftIndex + 3],
                                        pixelByteArray[topLeftIndex + 2],
                                        pixelByteArray[topLeftIndex + 1],
                                        pixelByteArray[topLeftIndex]);
                // Top-left is real here and also stands in for the missing bottom-right.
                pixels[8] = pixels[0] = new PixelInformation(topLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[midLeftIndex + 3],
                                        pixelByteArray[midLeftIndex + 2],
                                        pixelByteArray[midLeftIndex + 1],
                                        pixelByteArray[midLeftIndex]);
                // The left neighbour fills both middle-side slots.
                pixels[5] = pixels[3] = new PixelInformation(midLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[topMidIndex + 3],
                                        pixelByteArray[topMidIndex + 2],
                                        pixelByteArray[topMidIndex + 1],
                                        pixelByteArray[topMidIndex]);
                // The pixel above fills both middle slots, completing the window for the last
                // pixel in the buffer.
                pixels[7] = pixels[1] = new PixelInformation(topMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                return;
            }
            // (5) Side Pixel
            if(isSidePixel) {
                color = Color.FromArgb (
                                        pixelByteArray[bottomRightIndex + 3],
                                        pixelByteArray[bottomRightIndex + 2],
                                        pixelByteArray[bottomRightIndex + 1],
                                        pixelByteArray[bottomRightIndex]);
                // Left edge below the first row: both rows exist, so only the left column is
                // mirrored from the right. Bottom-right fills the top-left slot as well.
                pixels[8] = pixels[0] = new PixelInformation(bottomRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[topRightIndex + 3],
                                        pixelByteArray[topRightIndex + 2],
                                        pixelByteArray[topRightIndex + 1],
                                        pixelByteArray[topRightIndex]);
                // Top-right also fills the bottom-left slot.
                pixels[6] = pixels[2] = new PixelInformation(topRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[midRightIndex + 3],
                                        pixelByteArray[midRightIndex + 2],
                                        pixelByteArray[midRightIndex + 1],
                                        pixelByteArray[midRightIndex]);
                // The right neighbour also stands in for the missing left one.
                pixels[5] = pixels[3] = new PixelInformation(midRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[topMidIndex + 3],
                                        pixelByteArray[topMidIndex + 2],
                                        pixelByteArray[topMidIndex + 1],
                                        pixelByteArray[topMidIndex]);
                // The pixels above and below are both real on this edge, so they get their own
                // slots and are not shared.
                pixels[1] = new PixelInformation(topMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[bottomMidIndex + 3],
                                        pixelByteArray[bottomMidIndex + 2],
                                        pixelByteArray[bottomMidIndex + 1],
                                        pixelByteArray[bottomMidIndex]);
                pixels[7] = new PixelInformation(bottomMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                return;
            }
            // (6) Other side pixel
            if(isTopRow) {
                color = Color.FromArgb (
                                        pixelByteArray[bottomLeftIndex + 3],
                                        pixelByteArray[bottomLeftIndex + 2],
                                        pixelByteArray[bottomLeftIndex + 1],
                                        pixelByteArray[bottomLeftIndex]);
                // Right edge: the left column is real and mirrored into the right column.
                // Bottom-left also takes the top-right slot.
                pixels[6] = pixels[2] = new PixelInformation(bottomLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[topLeftIndex + 3],
                                        pixelByteArray[topLeftIndex + 2],
                                        pixelByteArray[topLeftIndex + 1],
                                        pixelByteArray[topLeftIndex]);
                // Top-left also takes the bottom-right slot.
                pixels[0] = pixels[8] = new PixelInformation(topLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[midLeftIndex + 3],
                                        pixelByteArray[midLeftIndex + 2],
                                        pixelByteArray[midLeftIndex + 1],
                                        pixelByteArray[midLeftIndex]);
                // The left neighbour fills both middle-side slots.
                pixels[3] = pixels[5] = new PixelInformation(midLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[topMidIndex + 3],
                                        pixelByteArray[topMidIndex + 2],
                                        pixelByteArray[topMidIndex + 1],
                                        pixelByteArray[topMidIndex]);
                // The pixels above and below both exist here, so each keeps a slot of its own.
                pixels[1] = new PixelInformation(topMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[bottomMidIndex + 3],
                                        pixelByteArray[bottomMidIndex + 2],
                                        pixelByteArray[bottomMidIndex + 1],
                                        pixelByteArray[bottomMidIndex]);
                pixels[7] = new PixelInformation(bottomMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                return;
            }
            // (7) Top Row
            if(isTopRowIndex) {
                color = Color.FromArgb (
                                        pixelByteArray[bottomLeftIndex + 3],
                                        pixelByteArray[bottomLeftIndex + 2],
                                        pixelByteArray[bottomLeftIndex + 1],
                                        pixelByteArray[bottomLeftIndex]);
                // First row away from the corners: the missing top row is filled from the row
                // below. The bottom-left pixel also fills the top-right slot.
                pixels[6] = pixels[2] = new PixelInformation(bottomLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[bottomRightIndex + 3],
                                        pixelByteArray[bottomRightIndex + 2],
                                        pixelByteArray[bottomRightIndex + 1],
                                        pixelByteArray[bottomRightIndex]);
                // Bottom-right also fills the top-left slot.
                pixels[8] = pixels[0] = new PixelInformation(bottomRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[bottomMidIndex + 3],
                                        pixelByteArray[bottomMidIndex + 2],
                                        pixelByteArray[bottomMidIndex + 1],
                                        pixelByteArray[bottomMidIndex]);
                // The pixel below also fills the top-middle slot.
                pixels[7] = pixels[1] = new PixelInformation(bottomMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[midLeftIndex + 3],
                                        pixelByteArray[midLeftIndex + 2],
                                        pixelByteArray[midLeftIndex + 1],
                                        pixelByteArray[midLeftIndex]);
                // Both side neighbours exist on this row, so each gets its own slot.
                pixels[3] = new PixelInformation(midLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[midRightIndex + 3],
                                        pixelByteArray[midRightIndex + 2],
                                        pixelByteArray[midRightIndex + 1],
                                        pixelByteArray[midRightIndex]);
                pixels[5] = new PixelInformation(midRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                return;
            }
            // (8) Bottom Row
            if(isBottomRowIndex) {
                color = Color.FromArgb (
                                        pixelByteArray[topRightIndex + 3],
                                        pixelByteArray[topRightIndex + 2],
                                        pixelByteArray[topRightIndex + 1],
                                        pixelByteArray[topRightIndex]);
                // Last row: the missing bottom row is filled from the row above. Top-right also
                // fills the bottom-left slot.
                pixels[6] = pixels[2] = new PixelInformation(topRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[topLeftIndex + 3],
                                        pixelByteArray[topLeftIndex + 2],
                                        pixelByteArray[topLeftIndex + 1],
                                        pixelByteArray[topLeftIndex]);
                // Top-left also fills the bottom-right slot.
                pixels[8] = pixels[0] = new PixelInformation(topLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[topMidIndex + 3],
                                        pixelByteArray[topMidIndex + 2],
                                        pixelByteArray[topMidIndex + 1],
                                        pixelByteArray[topMidIndex]);
                // The pixel above also fills the bottom-middle slot.
                pixels[7] = pixels[1] = new PixelInformation(topMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[midLeftIndex + 3],
                                        pixelByteArray[midLeftIndex + 2],
                                        pixelByteArray[midLeftIndex + 1],
                                        pixelByteArray[midLeftIndex]);
                // Both side neighbours are real here and are not shared between slots.
                pixels[3] = new PixelInformation(midLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                color = Color.FromArgb (
                                        pixelByteArray[midRightIndex + 3],
                                        pixelByteArray[midRightIndex + 2],
                                        pixelByteArray[midRightIndex + 1],
                                        pixelByteArray[midRightIndex]);
                pixels[5] = new PixelInformation(midRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
                return;
            }
            // Normal situation 
            color = Color.FromArgb (
                                    pixelByteArray[topLeftIndex + 3],
                                    pixelByteArray[topLeftIndex + 2],
                                    pixelByteArray[topLeftIndex + 1],
                                    pixelByteArray[topLeftIndex]);
            // Interior pixel: all eight neighbours are read directly, so every slot holds its own
            // object.
            pixels[0] = new PixelInformation(topLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
            color = Color.FromArgb (
                                    pixelByteArray[topMidIndex + 3],
                                    pixelByteArray[topMidIndex + 2],
                                    pixelByteArray[topMidIndex + 1],
                                    pixelByteArray[topMidIndex]);
            pixels[1] = new PixelInformation(topMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
            color = Color.FromArgb (
                                    pixelByteArray[topRightIndex + 3],
                                    pixelByteArray[topRightIndex + 2],
                                    pixelByteArray[topRightIndex + 1],
                                    pixelByteArray[topRightIndex]);
            pixels[2] = new PixelInformation(topRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
            color = Color.FromArgb (
                                    pixelByteArray[midLeftIndex + 3],
                                    pixelByteArray[midLeftIndex + 2],
                                    pixelByteArray[midLeftIndex + 1],
                                    pixelByteArray[midLeftIndex]);
            pixels[3] = new PixelInformation(midLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
            color = Color.FromArgb (
                                    pixelByteArray[midRightIndex + 3],
                                    pixelByteArray[midRightIndex + 2],
                                    pixelByteArray[midRightIndex + 1],
                                    pixelByteArray[midRightIndex]);
            pixels[5] = new PixelInformation(midRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
            color = Color.FromArgb (
                                    pixelByteArray[bottomLeftIndex + 3],
                                    pixelByteArray[bottomLeftIndex + 2],
                                    pixelByteArray[bottomLeftIndex + 1],
                                    pixelByteArray[bottomLeftIndex]);
            pixels[6] = new PixelInformation(bottomLeftIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
            color = Color.FromArgb (
                                    pixelByteArray[bottomMidIndex + 3],
                                    pixelByteArray[bottomMidIndex + 2],
                                    pixelByteArray[bottomMidIndex + 1],
                                    pixelByteArray[bottomMidIndex]);
            pixels[7] = new PixelInformation(bottomMidIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
            color = Color.FromArgb (
                                    pixelByteArray[bottomRightIndex + 3],
                                    pixelByteArray[bottomRightIndex + 2],
                                    pixelByteArray[bottomRightIndex + 1],
                                    pixelByteArray[bottomRightIndex]);
            pixels[8] = new PixelInformation(bottomRightIndex / 4, PixelInformation.EuclideanDifference(pixels[4].Color, color)) { Color = color };
        }

        /// <summary>
        ///     Calculates the size of the peer group.
        /// </summary>
        /// <param name="thresholdValue">The threshold value.</param>
        /// <returns>Color.</returns>
        public Color CalculatePeerGroupSize(double thresholdValue) {
            // The window is sorted as a copy, so the pixels array keeps its slot order for the
            // position properties.
            List<PixelInformation> sortedList = GetSortedArrayList(pixels);
            // The resulting group is kept in a field until the next call to this method.
            peerGroup = RemoveImpulseNoise(sortedList, thresholdValue);
            // The result is an equal-weight mean: an entry that fills two slots is counted twice.
            Color peerGroupWeightedAverage = GetPeerGroupWeightedAverage(peerGroup);
            return peerGroupWeightedAverage;
        }

        /// <summary>
        ///     Gets the sorted array list.
        /// </summary>
        /// <param name="pixelInformation">The pixel information.</param>
        /// <returns>List{PixelInformation}.</returns>
        private static List<PixelInformation> GetSortedArrayList(IList<PixelInformation> pixelInformation) {
            // List.Sort uses CompareTo, which orders by Difference and breaks ties by Pixel. The
            // result runs from nearest to farthest in colour. Two slots that hold the same object
            // compare equal and end up next to each other.
            var sortedPixelList = new List<PixelInformation>(pixelInformation);
            sortedPixelList.Sort();
            return sortedPixelList;
        }

        /// <summary>
        ///     Removes the impulse noise.
        /// </summary>
        /// <param name="pixelInformation">The pixel information.</param>
        /// <param name="thresholdValue">The threshold value.</param>
        /// <returns>List{PixelInformation}.</returns>
        private static List<PixelInformation> RemoveImpulseNoise(IList<PixelInformation> pixelInformation,
                                                                 double thresholdValue) {
            // The first entry is added before any gap test, so nine input entries always give a
            // group of at least one.
            var peerGroup = new List<PixelInformation>();
            // Stops one short of the end because each step looks at the next entry; the last entry
            // is added after the loop when no jump is found.
            for(int index = 0; index < pixelInformation.Count - 1; index++) {
                peerGroup.Add(pixelInformation[index]);
                // The list is sorted ascending, so this gap is never negative. With distances 0,
                // 0, 3, 5, 40 and a threshold of 10, the gap 40 − 5 = 35 stops the group at 0, 0,
                // 3, 5.
                double result = pixelInformation[index + 1].Difference - pixelInformation[index].Difference;
                // The threshold is cut to an integer first: 12.9 acts as 12, and any value below 1
                // makes a gap of 0 count as a jump, giving a group of one.
                if(System.Math.Abs(result) >= (int)thresholdValue) {
                    // Every entry after the jump is left out, so the group
                    // ends at the first large step in distance.
                    return peerGroup;
                }
            }
            // No gap reached the threshold, so every entry is kept. For example, distances 0 to 8
            // in steps of 1 with a threshold of 5 keep all nine.
            peerGroup.Add(pixelInformation[pixelInformation.Count - 1]);
            return peerGroup;
        }

        /// <summary>
        ///     Gets the peer group weighted average.
        /// </summary>
        /// <param name="peerGroup">The peer group.</param>
        /// <returns>Color.</returns>
        private Color GetPeerGroupWeightedAverage(List<PixelInformation> peerGroup) {
            // This starts as the default Color, with every channel set to zero, and each channel
            // is filled in below.
            var sT = new Color();
            int totalR = 0;
            int totalG = 0;
            int totalB = 0;
            // An empty group falls back to the centre's colour. Groups built from a formed window
            // always hold at least one entry.
            if(peerGroup.Count == 0) {
                return pixels[4].Color;
            }
            // Channel sums stay small: a group holds at most nine entries, so each sum is at most
            // 9 × 255 = 2295.
            for(int index = 0; index < peerGroup.Count; index++) {
                totalR += peerGroup[index].Color.R;
                totalG += peerGroup[index].Color.G;
                totalB += peerGroup[index].Color.B;
            }
            // Alpha is set to 255 here, even though the source alpha counted in the distances used
            // to build the group.
            sT.A = (byte)255;
            // Integer division truncates: red values 10 and 11 give 21 / 2 = 10. A mean of bytes
            // never exceeds 255, so the cast keeps the value.
            sT.R = (byte)(totalR / peerGroup.Count);
            sT.G = (byte)(totalG / peerGroup.Count);
            sT.B = (byte)(totalB / peerGroup.Count);
            return sT;
        }
    }
}
