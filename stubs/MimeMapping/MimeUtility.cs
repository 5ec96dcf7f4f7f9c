// Stand-in for the MimeMapping library, which no registry here serves: the media type of a file
// by its extension, for the files the pattern shop upload sends (pattern archives and images).
using System;
using System.Collections.Generic;
using System.IO;

namespace MimeMapping
{
    /// <summary>
    /// Gives the media type of a file by its extension; an extension it does not know is plain
    /// binary data.
    /// </summary>
    public static class MimeUtility
    {
        /// <summary>The media type of data of no known kind.</summary>
        public const string UnknownMimeType = "application/octet-stream";

        private static readonly Dictionary<string, string> TypesByExtension = new(StringComparer.OrdinalIgnoreCase)
        {
            [".zip"] = "application/zip",
            [".jpg"] = "image/jpeg",
            [".jpeg"] = "image/jpeg",
            [".png"] = "image/png",
        };

        /// <summary>Gets the media type of the file with the given name or path.</summary>
        public static string GetMimeMapping(string file)
        {
            return TypesByExtension.TryGetValue(Path.GetExtension(file ?? string.Empty), out var type) ? type : UnknownMimeType;
        }
    }
}
