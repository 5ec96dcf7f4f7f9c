using System;

namespace Phx.Extensions;

/// <summary>
/// Extensions for <see cref="double" />
/// </summary>
public static class DoubleExtensions
{
    /// <summary>
    /// Addition the value cast to double and return a double result
    /// </summary>
    /// <param name="source">The instance.</param>
    /// <param name="value">The value added to instance.</param>
    /// <returns>The <see cref="double"/> result of operation</returns>
    public static double Addition(this double source, double value)
    {
        // Plain sum, for use in fluent call chains.
        return source + value;
    }

    /// <summary>
    /// Return the negated value
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>negated value</returns>
    public static double Invert(this double source)
    {
        // Negating a double never overflows; NaN stays NaN.
        return source * -1d;
    }

    /// <summary>
    /// Return the negated value
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>negated value</returns>
    public static int Invert(this int source)
    {
        // int.MinValue has no positive counterpart, so negating it returns int.MinValue in an
        // unchecked context.
        return source * -1;
    }

    /// <summary>
    /// Round a double value
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="roundDecimalPoints">decimal points <see cref="Math.Round(double,int)"/></param>
    /// <returns>rounded doubl value</returns>
    public static double Round(this double source, int roundDecimalPoints)
    {
        // Uses Math.Round's default midpoint rule, to even: 2.5 rounded to 0 places gives 2.
        return Math.Round(source, roundDecimalPoints);
    }

    /// <summary>
    /// Subtract the value cast to double and return a double result
    /// </summary>
    /// <param name="source">The instance.</param>
    /// <param name="value">The value substract to instance.</param>
    /// <returns>The <see cref="double"/> result of operation</returns>
    public static double Subtract(this double source, double value)
    {
        // Plain difference, for use in fluent call chains.
        return source - value;
    }
}
