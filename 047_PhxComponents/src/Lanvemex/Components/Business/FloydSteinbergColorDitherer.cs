namespace Phx.Components.Business
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Mime;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using Phx.Components.Business.TypeDefinition;
	using Phx.Components.Tools.ImageImport.Type;

	/// <summary>
	/// Performs color dithering with variable number of color buckets using Floyd-Steinberg algorithm.
	/// </summary>
	public class FloydSteinbergColorDitherer
	{
		/// <summary>
		/// Up coming right position value is 7 / 16
		/// </summary>
		private const double ERRORCOEFFICIENT_SAME_ROW_RIGHT_POSITION = 0.4375;

		/// <summary>
		/// Down coming left position value is 3 / 16
		/// </summary>
		private const double ERRORCOEFFICIENT_NEXT_ROW_LEFT_POSITION = 0.1875;

		/// <summary>
		/// Down coming same column value is 5 / 16
		/// </summary>
		private const double ERRORCOEFFICIENT_NEXT_ROW_SAME_POSITION = 0.3125;

		/// <summary>
		/// Down coming right position value is 1 / 16
		/// </summary>
		private const double ERRORCOEFFICIENT_NEXT_ROW_RIGHT_POSITION = 0.0625;

		/// <summary>
		/// Contains a cache that stores the nearest pattern color corresponding to each distinct color.
		/// </summary>
		/// <remarks>
		/// The color is used as the key, and the corresponding pattern color is stored as the value.
		/// </remarks>
		private readonly Dictionary<Color, PatternColor> patternColorFastCache = new Dictionary<Color, PatternColor>();

		/// <summary>
		/// Contains a cache that stores the nearest color corresponding to each distinct color.
		/// </summary>
		/// <remarks>
		/// The color is used as the key, and the corresponding nearest color is stored as the value.
		/// </remarks>
		private readonly Dictionary<Color, Color> nearestColorFastCache = new Dictionary<Color, Color>();

		/// <summary>
		/// Performs color dithering with variable number of color buckets using Floyd-Steinberg algorithm.
		/// </summary>
		/// <param name="image"> The source image. </param>
		/// <param name="colorMap"> The map of colors to pattern colors. </param>
		/// <param name="progressAction"> The progress action. </param>
		/// <param name="isOriginalColor"> Whether the reduced original colors are written instead of the mapped pattern colors. </param>
		public BitmapSource GetDitheredImage(BitmapSource image, Dictionary<Color, PatternColor> colorMap, Action<double, int> progressAction, bool isOriginalColor = false)
		{
			// A null callback is swapped for a no-op so the progress calls below never need a null
			// check.
			if (progressAction == null)
			{
				progressAction = (_, _) => { };
			}

			int width = image.PixelWidth;
			int height = image.PixelHeight;

			// The pixel rows are in BGRA order, four bytes per pixel, which is why red is read at
			// offset 2 and blue at offset 0.
			Helper.GetMatrix(image, progressAction, out byte[][] pixel, out byte[][] colorMask);

			List<byte> ditheredColorByteList = new List<byte>();

			// The palette holds each distinct reduced original color once, so colors missing from
			// the map are snapped to a color the map can resolve back to a pattern color.
			List<Color> nearestColorPalette = colorMap.Values.Select(patternDetail => patternDetail.ReducedOriginalColor).Distinct().ToList();
			// Both caches are cleared per call because their entries depend on the color map
			// passed in.
			this.nearestColorFastCache.Clear();
			this.patternColorFastCache.Clear();

			for (int rows = 0; rows < pixel.Length; rows++)
			{
				byte[] rowPixel = pixel[rows];
				byte[] rowColorMask = colorMask[rows];

				for (int pixelIndex = 0; pixelIndex < rowPixel.Length; pixelIndex += 4)
				{
					byte red = rowPixel[pixelIndex + 2];
					byte green = rowPixel[pixelIndex + 1];
					byte blue = rowPixel[pixelIndex];

					Color pixelColor = Color.FromArgb(rowPixel[pixelIndex + 3], red, green, blue);

					// A pixel whose mask bytes are all zero is forced to the transparent needle
					// color before lookup, whatever its own value was.
					if (rowColorMask[pixelIndex + 3] == 0 &&
						rowColorMask[pixelIndex + 2] == 0 &&
						rowColorMask[pixelIndex + 1] == 0 && rowColorMask[pixelIndex] == 0)
					{
						pixelColor = Helper.TransparentNeedleActionColor;
					}

					// Pixels changed by earlier error diffusion usually no longer match a map key
					// exactly, so they fall back to the nearest palette color.
					if (!colorMap.TryGetValue(pixelColor, out PatternColor patternDetail))
					{
						Color patternColor = this.GetNearestColorFast(pixelColor, nearestColorPalette);
						patternDetail = this.GetPatternColorFast(patternColor, colorMap);
					}

					bool isTransparent = patternDetail.NeedleState == NeedleAssignmentState.Transparent;
					bool isNoAction = patternDetail.NeedleState == NeedleAssignmentState.NoAction;

					// create dithered pixel colors for image
					byte patternColorA, patternColorR, patternColorG, patternColorB;

					if (!isOriginalColor)
					{
						patternColorA = patternDetail.MappedPatternColor.A;
						patternColorR = patternDetail.MappedPatternColor.R;
						patternColorG = patternDetail.MappedPatternColor.G;
						patternColorB = patternDetail.MappedPatternColor.B;
					}
					else
					{
						patternColorA = patternDetail.ReducedOriginalColor.A;
						patternColorR = patternDetail.ReducedOriginalColor.R;
						patternColorG = patternDetail.ReducedOriginalColor.G;
						patternColorB = patternDetail.ReducedOriginalColor.B;
					}

					// Transparent and no-action states override both the mapped and the original
					// color, so such pixels always carry the fixed needle action colors.
					rowPixel[pixelIndex + 3] = isTransparent ? Helper.TransparentNeedleActionColor.A : isNoAction ? Helper.NoActionNeedleActionColor.A : patternColorA;
					rowPixel[pixelIndex + 2] = isTransparent ? Helper.TransparentNeedleActionColor.R : isNoAction ? Helper.NoActionNeedleActionColor.R : patternColorR;
					rowPixel[pixelIndex + 1] = isTransparent ? Helper.TransparentNeedleActionColor.G : isNoAction ? Helper.NoActionNeedleActionColor.G : patternColorG;
					rowPixel[pixelIndex] = isTransparent ? Helper.TransparentNeedleActionColor.B : isNoAction ? Helper.NoActionNeedleActionColor.B : patternColorB;

					// calculate quantisation error
					int redQuanError = red - patternDetail.ReducedOriginalColor.R;
					// The error is measured against the reduced original color even when the
					// mapped pattern color is written. For example red 200 reduced to 180 gives an
					// error of 20, of which 8 goes to the right neighbour (20 x 7/16 = 8.75,
					// truncated) and 3 to the pixel below left.
					int greenQuanError = green - patternDetail.ReducedOriginalColor.G;
					int blueQuanError = blue - patternDetail.ReducedOriginalColor.B;

					// Get error value for sameRowRight
					int nextColInSameRow = pixelIndex + 4;

					// Get error value for nextRowLeft
					int nextRowLeftCol = pixelIndex - 4;

					// The right neighbour exists only if another full four-byte pixel follows in
					// this row; the last column passes no error rightwards.
					if (nextColInSameRow <= rowPixel.Length - 4)
					{
						rowPixel[nextColInSameRow + 2] = this.GetErrorDifussion(rowPixel[nextColInSameRow + 2], redQuanError * ERRORCOEFFICIENT_SAME_ROW_RIGHT_POSITION);
						rowPixel[nextColInSameRow + 1] = this.GetErrorDifussion(rowPixel[nextColInSameRow + 1], greenQuanError * ERRORCOEFFICIENT_SAME_ROW_RIGHT_POSITION);
						rowPixel[nextColInSameRow] = this.GetErrorDifussion(rowPixel[nextColInSameRow], blueQuanError * ERRORCOEFFICIENT_SAME_ROW_RIGHT_POSITION);
					}

					// The last row has no row below, so it only diffuses to the right.
					if (rows + 1 < pixel.Length)
					{
						byte[] nextRowPixel = pixel[rows + 1];

						// nextRowLeft
						if (nextRowLeftCol >= 0)
						{
							nextRowPixel[nextRowLeftCol + 2] = this.GetErrorDifussion(nextRowPixel[nextRowLeftCol + 2], redQuanError * ERRORCOEFFICIENT_NEXT_ROW_LEFT_POSITION);
							nextRowPixel[nextRowLeftCol + 1] = this.GetErrorDifussion(nextRowPixel[nextRowLeftCol + 1], greenQuanError * ERRORCOEFFICIENT_NEXT_ROW_LEFT_POSITION);
							nextRowPixel[nextRowLeftCol] = this.GetErrorDifussion(nextRowPixel[nextRowLeftCol], blueQuanError * ERRORCOEFFICIENT_NEXT_ROW_LEFT_POSITION);
						}

						// nextRowSameCol
						nextRowPixel[pixelIndex + 2] = this.GetErrorDifussion(nextRowPixel[pixelIndex + 2], redQuanError * ERRORCOEFFICIENT_NEXT_ROW_SAME_POSITION);
						nextRowPixel[pixelIndex + 1] = this.GetErrorDifussion(nextRowPixel[pixelIndex + 1], greenQuanError * ERRORCOEFFICIENT_NEXT_ROW_SAME_POSITION);
						nextRowPixel[pixelIndex] = this.GetErrorDifussion(nextRowPixel[pixelIndex], blueQuanError * ERRORCOEFFICIENT_NEXT_ROW_SAME_POSITION);

						// nextRowRight
						if (nextColInSameRow <= rowPixel.Length - 4)
						{
							nextRowPixel[nextColInSameRow + 2] = this.GetErrorDifussion(nextRowPixel[nextColInSameRow + 2], redQuanError * ERRORCOEFFICIENT_NEXT_ROW_RIGHT_POSITION);
							nextRowPixel[nextColInSameRow + 1] = this.GetErrorDifussion(nextRowPixel[nextColInSameRow + 1], greenQuanError * ERRORCOEFFICIENT_NEXT_ROW_RIGHT_POSITION);
							nextRowPixel[nextColInSameRow] = this.GetErrorDifussion(nextRowPixel[nextColInSameRow], blueQuanError * ERRORCOEFFICIENT_NEXT_ROW_RIGHT_POSITION);
						}
					}
				}

				// The row is appended after its pixels are written, so later rows can still
				// receive error but this row's bytes are final.
				ditheredColorByteList.AddRange(rowPixel);
				// The fraction divides by rows minus one so the last row reports 100; a single-row
				// image divides by zero and reports infinity or NaN.
				progressAction.Invoke(rows * 100.0 / (pixel.Length - 1), 5);
			}

			return Helper.GetImageSource(ditheredColorByteList.ToArray(), width, height);
		}

		/// <summary>
		/// Gets a pattern color based on the specified color.
		/// </summary>
		/// <param name="color">
		/// The <see cref="Color"/> object representing a color.
		/// </param>
		/// <param name="colorMap">
		/// The collection of colors.
		/// </param>
		/// <returns>
		/// The <see cref="PatternColor"/> object.
		/// A pattern color corresponding to the specified color.
		/// </returns>
		private PatternColor GetPatternColorFast(Color color, Dictionary<Color, PatternColor> colorMap)
		{
			if (this.patternColorFastCache.TryGetValue(color, out PatternColor value))
			{
				return value;
			}

			// When no map entry has this reduced original color, FirstOrDefault yields a default
			// PatternColor, and that default is cached too.
			this.patternColorFastCache[color] = colorMap.FirstOrDefault(item => item.Value.ReducedOriginalColor == color).Value;

			return this.patternColorFastCache[color];
		}

		/// <summary>
		/// Gets the nearest color from the specified color palette for the given color.
		/// </summary>
		/// <param name="color">
		/// The <see cref="Color"/> object representing the color.
		/// </param>
		/// <param name="palette">
		/// The <see cref="List{T}"/> of <see cref="Color"/> representing the color palette.
		/// </param>
		/// <returns>
		/// The <see cref="Color"/> object representing the nearest color.
		/// </returns>
		private Color GetNearestColorFast(Color color, List<Color> palette)
		{
			if (this.nearestColorFastCache.TryGetValue(color, out Color value))
			{
				return value;
			}

			this.nearestColorFastCache[color] = Helper.GetNearestColor(color, palette);

			return this.nearestColorFastCache[color];
		}

		/// <summary>
		/// Gets the error difussion.
		/// </summary>
		/// <param name="currentColorValue"> The current color value. </param>
		/// <param name="error"> The error. </param>
		/// <returns> The color value with the error added, clamped to 0..255. </returns>
		internal byte GetErrorDifussion(byte currentColorValue, double error)
		{
			// The cast truncates towards zero before clamping, so 250 + 10.6 becomes 255 and 3 -
			// 4.2 becomes 0.
			int pixelColorValue = (int)(currentColorValue + error);
			pixelColorValue = pixelColorValue < 0 ? 0 : (pixelColorValue > 255 ? 255 : pixelColorValue);

			return (byte)pixelColorValue;
		}
	}
}
