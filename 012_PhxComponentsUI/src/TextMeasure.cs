/*
 * Returns the width of text rendered in Segoe UI at size 11 with the current culture, left to
 * right, scaled by the helper's pixels per dip. Null or empty text measures 0.
 */
using System.Globalization;
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows.Media;

namespace Phx.Components.UI
{
    static class TextMeasure
    {
        public static double Measure(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            var typPixfeac = new Typeface("Segoe UI");

            double mWidth;
            var cultureInfo = CultureInfo.CurrentCulture;
            var formattedText = new FormattedText(
                text,
                cultureInfo,
                System.Windows.FlowDirection.LeftToRight,
                typPixfeac,
                11,
                Brushes.Black,
                new NumberSubstitution(),
                VisualHelperClass.PixelsPerDip);

            // FormattedText.Width leaves out trailing whitespace, so "ab " measures the same as
            // "ab".
            mWidth = formattedText.Width;
            return mWidth;
        }
    }
}
