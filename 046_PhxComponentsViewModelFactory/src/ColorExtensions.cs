/*
 * Converts WPF Color values to and from hex text: ToHex always writes alpha first as lowercase
 * #aarrggbb, and FromHex accepts either #rrggbb or #aarrggbb.
 */
using System;
using System.Windows.Media;

public static class ColorExtensions
{
    public static string ToHex(this Color color)
    {
        // Each channel becomes two lowercase hex digits, so A=255, R=16, G=32, B=255 gives
        // "#ff1020ff".
        return $"#{color.A:x2}{color.R:x2}{color.G:x2}{color.B:x2}";
    }

    public static Color FromHex(string hex)
    {
        if (String.IsNullOrEmpty(hex))
        {
            throw new ArgumentException($"{nameof(hex)} cannot be a null reference");
        }

        Color color = new Color();
        // The layout is chosen by length alone, and index 0 is skipped without being checked.
        if (hex.Length == 7)
        {
            // With no alpha digits the colour is fully opaque, so "#FF8000" gives A=255, R=255,
            // G=128, B=0.
            color.A = 255;
            color.R = Byte.Parse(hex.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            color.G = Byte.Parse(hex.Substring(3, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            color.B = Byte.Parse(hex.Substring(5, 2), System.Globalization.NumberStyles.AllowHexSpecifier);

        }
        else if (hex.Length == 9)
        {
            color.A = Byte.Parse(hex.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            color.R = Byte.Parse(hex.Substring(3, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            color.G = Byte.Parse(hex.Substring(5, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            color.B = Byte.Parse(hex.Substring(7, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
        }

        else
        {
            // Any length other than 7 or 9 is rejected. Byte.Parse also throws FormatException
            // when a digit pair is not valid hex.
            throw new FormatException();
        }

        return color;
    }
}
