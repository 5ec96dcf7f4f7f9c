using System.Linq;
// ReSharper disable once CheckNamespace
namespace System;

public static class StringExtensions
{
    private static readonly char[] windowsInvalidFileNameChars =
        { '"', '<', '>', '|', ':', '*', '?', '\\', '/' };

    /// <summary>
    /// The name without the characters a Windows file name may not hold (control characters and
    /// <c>" &lt; &gt; | : * ? \ /</c>); a name of only such characters gives an empty string.
    /// </summary>
    public static string MakeWindowsFileSystemCompatibleFilename(this string filename)
    {
        return new string(filename.Where(c => c >= ' ' && !windowsInvalidFileNameChars.Contains(c)).ToArray());
    }
}
