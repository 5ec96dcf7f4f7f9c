/*
 * Shared numeric helpers for the rules: mapping decimal separators, recognizing unfinished input,
 * and a lenient number check while typing.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Phx.Components.UI.BasicControls.Validation;

public static class ValidationHelper
{
    /// <summary>
    /// Allows at most one '.', trims the text, then parses it in the current culture without
    /// mapping separators.
    /// </summary>
    public static bool IsNumericValue(string text)
    {
        if (IsNumericException(text))
        {
            return true;
        }

        //mehr als 1 '.'
        if (Regex.Matches(text, @"\.").Count > 1)
        {
            return false;
        }

        return decimal.TryParse(text.Trim(), out _);
    }

    /// <summary>
    /// Maps both ',' and '.' to the culture separator; with ',' as the separator, "1.5" becomes
    /// "1,5".
    /// </summary>
    public static string ReplaceDotComma(string text)
    {
        text = text.Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
        return text.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
    }

    public static bool IsNumericException(string text)
    {
        // Null, empty, "-" and "+" count as unfinished input, which most numeric rules here let
        // pass.
        return String.IsNullOrEmpty(text) || text == "-" || text == "+";
    }
}
