/*
 * Wraps resource lookup so that any string value beginning with '@' is treated as Base64 and
 * returned as its UTF-8 decoding, while other values, including null, come back unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;

namespace Phx;

[SuppressMessage("Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Is used.")]
internal sealed class DecodeResourceManager : ResourceManager
{
    public DecodeResourceManager(string baseName, Assembly assembly)
        : base(baseName, assembly)
    {
    }

    /// <summary>
    /// A value of "@" alone becomes the empty string; text after '@' that is not valid Base64 makes
    /// Convert.FromBase64String throw FormatException to the caller.
    /// </summary>
    public override string GetString(string name)
    {
        string result = base.GetString(name);
        if (!string.IsNullOrEmpty(result) && result[0] == '@')
        {
            result = result![1..];
            if (!string.IsNullOrEmpty(result))
            {
                byte[] _result = Convert.FromBase64String(result);
                result = Encoding.UTF8.GetString(_result);
            }
        }

        return result;
    }

    /// <summary>
    /// Same decoding as the single-argument overload, applied to a lookup for an explicit culture.
    /// </summary>
    public override string GetString(string name, CultureInfo culture)
    {
        string result = base.GetString(name, culture);
        if (!string.IsNullOrEmpty(result) && result[0] == '@')
        {
            result = result![1..];
            if (!string.IsNullOrEmpty(result))
            {
                byte[] _result = Convert.FromBase64String(result);
                result = Encoding.UTF8.GetString(_result);
            }
        }

        return result;
    }
}
