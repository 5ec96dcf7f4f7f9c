/*
 * Turns the text Size.ToString writes back into a Size. "Empty", null, empty or unparsable text,
 * and negative sizes (the Size constructor rejects them), give Size.Empty.
 */
using System;
using System.Windows;

namespace Phx.Components.ViewModelFactory.Option.ViewOption;
internal static class SizeExtension
{
    private const string isEmpty = "Empty";

    public static Size ParseToSize(this string str)
    {
        try
        {
            if (str == isEmpty || string.IsNullOrEmpty(str))
            {
                return Size.Empty;
            }
            var values = str.Split(';', ',');

            // With a decimal comma, "1,5;2,5" splits into four parts, so it is split again on ';'
            // only and each part is parsed with the current culture.
            if (values.Length != 2)
            {
                values = str.Split(';');
                return new Size(double.Parse(values[0]), double.Parse(values[1]));
            }

            return new Size(double.Parse(values[0]), double.Parse(values[1]));
        }
        catch (Exception)
        {
            // Do nothing - if exception occurs return empty size.
        }
        return Size.Empty;
    }
}
