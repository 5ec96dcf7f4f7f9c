/*
 * Parses text such as "10;20" or "10,20" into a Point of two integers; any other part count,
 * non-integer parts or null input give the zero point.
 */
using System;
using System.Windows;

namespace Phx.Components.ViewModelFactory.Option.ViewOption;
internal static class PointExtension
{
    public static Point ParseToPoint(this string str)
    {
        try
        {
            var values = str.Split(';', ',');

            if (values.Length == 2)
            {
                return new Point(Int32.Parse(values[0]), Int32.Parse(values[1]));
            }
        }
        catch (Exception)
        {
            // Do nothing - if exception occurs return the zero point.
        }
        return new Point(0.0, 0.0);
    }
}
