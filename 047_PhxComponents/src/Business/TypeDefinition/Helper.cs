/*
 * Color and bitmap utilities shared by the pattern code. A static table of factors i/255 serves
 * alpha blending. Other methods turn BGRA byte arrays into frozen Pbgra32 bitmaps and back into
 * row arrays, find the distinct colors in pixel data, pick the nearest palette color, sort colors
 * and convert RGB to hue, saturation and lightness scaled to 0..255.
 */
namespace Phx.Components.Business.TypeDefinition
{
    using Phx.Components.Infrastructure;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public static class Helper
    {
        static Helper()
        {
            Factors = PrecalculateFactors(); // provide factors between 0.0 and 1.0 / 0 - 255
        }

        /// <summary>
        /// These two marker colors differ only in alpha, 0 against 1; any other fields are black in
        /// both, and ImageModifier leaves both out of its color bars.
        /// </summary>
        public static readonly Color TransparentNeedleActionColor = Color.FromArgb(0, 0, 0, 0);
        public static readonly Color NoActionNeedleActionColor = Color.FromArgb(1, 0, 0, 0);

        public const int UpdateTriggerCounter = 10;

        /// <summary>
        /// In WPF, Colors.Transparent is white with alpha 0, so the blend in ConvertAlpha mixes
        /// toward white.
        /// </summary>
        private static readonly Color BackgroundColor = Colors.Transparent;

		private static readonly double[] Factors;

		/// <summary>
		/// Turns a translucent color into the opaque color it would show over white. The value is
		/// channel × A/255 + 255 × (255−A)/255; for example, A=128 and R=0 gives 127. Opaque colors
		/// and the all-zero color are returned as they are, and any other color with alpha 0
		/// becomes white.
		/// </summary>
		public static Color ConvertAlpha(Color color)
		{
			Color result = color;
			if (color.A < 255 && !(color.A == 0 & color.B == 0 & color.R == 0 & color.G == 0))
			{
				double factor1 = Factors[(int)color.A];
				double factor2 = Factors[255 - color.A];

				byte red = (byte)(color.R * factor1 + BackgroundColor.R * factor2);
				byte green = (byte)(color.G * factor1 + BackgroundColor.G * factor2);
				byte blue = (byte)(color.B * factor1 + BackgroundColor.B * factor2);

				result = Color.FromArgb(255, red, green, blue);
			}

			return result;
		}


		/// <summary>
		/// The byte array holds premultiplied BGRA pixels and needs at least width × height × 4
		/// bytes; 32 bits per pixel makes the stride width × 4. Freeze makes the bitmap read-only,
		/// so other threads can use it.
		/// </summary>
		public static BitmapSource GetImageSource(byte[] byteArray, int width, int height)
		{
			var wb = new WriteableBitmap(width, height, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, PixelFormats.Pbgra32, null);
			int stride = (wb.PixelWidth * wb.Format.BitsPerPixel + 7) / 8;
			wb.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), byteArray, stride, 0);
			wb.Freeze();
			return wb;
		}

		public static Color GetNearestColor(Color color, IList<Color> palette)
        {
            Color result = palette[Helper.GetNearestColorIndex(color, palette)];
            return result;
        }

        /// <summary>
        /// Takes the squared distance over all four ARGB channels, at most 4 × 255², which fits in
        /// an int. An exact match stops the search at once. Because the test is strict '&lt;', the
        /// earliest palette entry wins on ties, and an empty palette gives index 0.
        /// </summary>
        public static int GetNearestColorIndex(Color color, IList<Color> palette)
        {
            int result = 0;
            int distance = int.MaxValue;

			var alpha = color.A;
			var red = color.R;
			var green = color.G;
			var blue = color.B;

			for (var i = 0; i < palette.Count; i++)
            {
                var item = palette[i];

				var alphaDiff = alpha - item.A;
				var redDiff = red - item.R;
                var greenDiff = green - item.G;
                var blueDiff = blue - item.B;

                var alphaSquare = alphaDiff * alphaDiff;
				var redSquare = redDiff * redDiff;
                var greenSquare = greenDiff * greenDiff;
                var blueSquare = blueDiff * blueDiff;

				var tmp = alphaSquare + redSquare + greenSquare + blueSquare;

                if (tmp == 0)
                {
                    result = i;
                    break;
                }

                if (tmp < distance)
                {
                    distance = tmp;
                    result = i;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the data as 4-byte pixels in B, G, R, A order, so its length must be a multiple of
        /// 4. The order of the result follows the HashSet and is not defined, which is why
        /// ImageModifier sorts it.
        /// </summary>
        public static Color[] GetDistinctColors(byte[] data)
        {
            var distinctColors = new HashSet<Color>();

            for (int i = 0; i < data.Length; i += 4)
            {
                distinctColors.Add(Color.FromArgb(data[i + 3], data[i + 2], data[i + 1], data[i]));
            }

            return distinctColors.ToArray();
        }

        /// <summary>
        /// Channels are divided by 256, so 255 maps to about 0.996. The third output is the
        /// lightness (min+max)/2, not the maximum. For pure red, the result is h=0, s=255 and
        /// v=127. Grays give hue and saturation of 0, negative hues are wrapped by adding 1, and
        /// the method always returns true.
        /// </summary>
        public static bool GetColorHSB(Color colorRGB, out short h, out short s, out short v)
        {
            float r = colorRGB.R / 256.0f;
            float g = colorRGB.G / 256.0f;
            float b = colorRGB.B / 256.0f;

            float max = Math.Max(r, Math.Max(g, b));
            float min = Math.Min(r, Math.Min(g, b));

            float hLocal;
            float sLocal;
            float vLocal;

            if (r.Equals(g) && r.Equals(b))
            {
                hLocal = 0.0f;
                sLocal = 0.0f;
                vLocal = r;
            }
            else
            {
                vLocal = (min + max) / 2.0f;
                if (vLocal < 0.5)
                {
                    sLocal = (max - min) / (max + min);
                }
                else
                {
                    sLocal = (max - min) / (2.0f - max - min);
                }

                if (r.Equals(max))
                {
                    hLocal = (g - b) / (max - min);
                }
                else if (g.Equals(max))
                {
                    hLocal = ((b - r) / (max - min)) + 2.0f;
                }
                else
                {
                    hLocal = ((r - g) / (max - min)) + 4.0f;
                }

                hLocal /= 6.0f;

                if (hLocal < 0.0f)
                {
                    hLocal = hLocal + 1.0f;
                }
            }

            h = (short)(hLocal * 255);
            s = (short)(sLocal * 255);
            v = (short)(vLocal * 255);

            return true;
        }

        public static byte[][] GetMatrix(BitmapSource imageSource, Action<double, int> progressAction)
        {
            if (progressAction == null)
            {
                progressAction = (value, hashcode) => { };
            }

            // Each row gets its own array of stride bytes. Progress is sent as a percentage of the
            // rows, with 4 as the second argument.
            var matrix = new byte[imageSource.PixelHeight][];
            int stride = (imageSource.PixelWidth * imageSource.Format.BitsPerPixel + 7) / 8;

            for (int i = 0; i < imageSource.PixelHeight; i++)
            {
                byte[] pixels = new byte[stride];
                imageSource.CopyPixels(new System.Windows.Int32Rect(0, i, imageSource.PixelWidth, 1), pixels, stride, 0);

                matrix[i] = pixels;
                progressAction(i * 100d / (imageSource.PixelHeight - 1), 4);
            }

            return matrix;
        }

        public static bool GetMatrix(BitmapSource imageSource, Action<double, int> progressAction, out byte[][] matrix1, out byte[][] matrix2)
        {
            if (progressAction == null)
            {
                progressAction = (_, _) => { };
            }

            matrix1 = new byte[imageSource.PixelHeight][];
            int stride = (imageSource.PixelWidth * imageSource.Format.BitsPerPixel + 7) / 8;

            for (int i = 0; i < imageSource.PixelHeight; i++)
            {
                byte[] pixels = new byte[stride];
                imageSource.CopyPixels(new System.Windows.Int32Rect(0, i, imageSource.PixelWidth, 1), pixels, stride, 0);

                matrix1[i] = pixels;
                progressAction(i * 100d / (imageSource.PixelHeight - 1), 4);
            }

            // Array.Copy copies only the row references, so matrix2 holds the same row arrays as
            // matrix1, and a pixel written through one shows in the other.
            matrix2 = new byte[imageSource.PixelHeight][];
            Array.Copy(matrix1, matrix2, matrix1.Length);

            return true;
        }

        /// <summary>
        /// Sorts by R, then G, then B, then A, all ascending; byte differences always fit in the
        /// returned int.
        /// </summary>
        public static Comparison<Color> GetColorComparison()
        {
            return (color1, color2) =>
            {
                if (color1.R < color2.R || color1.R > color2.R) return color1.R - color2.R;
                if (color1.G < color2.G || color1.G > color2.G) return color1.G - color2.G;
                if (color1.B < color2.B || color1.B > color2.B) return color1.B - color2.B;

                return color1.A - color2.A;
            };
        }

		internal static double[] PrecalculateFactors()
		{
			double[] values = new double[256];
			for (int i = 0; i < 256; i++)
			{
				values[i] = i / 255.0;
			}
			return values;
		}
	}
}
