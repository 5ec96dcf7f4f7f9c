/*
 * Picks black or white as a readable contrast for a colour, and measures how far two colours
 * differ. GetColor and GetBrush share the weighted sum 2R + 5G + B, compared against a threshold
 * of 1024 out of a maximum of 2040. GetContrastRatio builds on RelativeLuminance to compare two
 * colours, and GetDifference uses plain channel distances.
 */
using System.Windows.Media;

using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;

namespace Phx.Tools
{
    /// <summary>
    /// Class for detecting complementary color for a given color
    /// </summary>
    public static class ColorComplementary
    {
        public static Color GetColor(Color col)
        {
            // Example: white gives 2040, so the result is black; pure green gives 1275, also
            // black; pure red gives only 510, so the result is white.
            if (GetRgbSum(col) >= 1024)
            {
                return Colors.Black;
            }

            return Colors.White;
        }

        /// <summary>
        /// Same rule as the WPF overload, computed inline for System.Drawing colours.
        /// </summary>
        public static System.Drawing.Color GetColor(System.Drawing.Color drawingColor)
        {
            if (drawingColor.R * 2 + drawingColor.G * 5 + drawingColor.B >= 1024)
            {
                return System.Drawing.Color.Black;
            }
            else
            {
                return System.Drawing.Color.White;
            }
        }

        private static int GetRgbSum(Color col)
        {
            return col.R * 2 + col.G * 5 + col.B;
        }

        public static Brush GetBrush(Color col)
        {
            if (GetRgbSum(col) >= 1024)
            {
                return Brushes.Black;
            }

            return Brushes.White;
        }

        /// <summary>
        /// Each channel is scaled to 0 to 1, linearized with a straight segment for small values
        /// and a power curve above that, then combined with weights that favour green. White gives
        /// 1.0 and black gives 0.
        /// </summary>
        public static double RelativeLuminance(Color col)
        {
            var rgb = new[] { col.R / 255.0, col.G / 255.0, col.B / 255.0 };
            double r = rgb[0] <= 0.03928 ? rgb[0] / 12.95 : System.Math.Pow((rgb[0] + 0.055) / 1.055, 2.4);
            double g = rgb[1] <= 0.03928 ? rgb[1] / 12.95 : System.Math.Pow((rgb[1] + 0.055) / 1.055, 2.4);
            double b = rgb[2] <= 0.03928 ? rgb[2] / 12.95 : System.Math.Pow((rgb[2] + 0.055) / 1.055, 2.4);
            return 0.2126 * r + 0.7152 * g + 0.0722 * b;
        }

        public static double GetContrastRatio(Color color1, Color color2)
        {
            double y1 = RelativeLuminance(color1);
            double y2 = RelativeLuminance(color2);

            if (y1 > y2)
            {
                // The 0.05 offset keeps the ratio finite for black. White against black gives 1.05
                // / 0.05 = 21, and two equal colours give 1.
                return (y1 + 0.05) / (y2 + 0.05);
            }

            return (y2 + 0.05) / (y1 + 0.05);
        }

        /// <summary>
        /// Sum of the absolute per-channel differences, ranging from 0 to 765; alpha is ignored.
        /// </summary>
        public static double GetDifference(Color color1, Color color2)
        {
            int redDistance = System.Math.Max(color1.R, color2.R) - System.Math.Min(color1.R, color2.R);
            int greenDistance = System.Math.Max(color1.G, color2.G) - System.Math.Min(color1.G, color2.G);
            int blueDistance = System.Math.Max(color1.B, color2.B) - System.Math.Min(color1.B, color2.B);
            return redDistance + greenDistance + blueDistance;
        }
    }
}
