using System.IO;
using System.IO.Compression;

namespace Phx.Components.Data
{
    /// <summary>
    /// Packs and unpacks the binary blobs the yarn data and the repository store as Base64 text
    /// (texture bitmaps, thumbnails), with GZip as ArrayBase64 does.
    /// </summary>
    public static class CompressionHelper
    {
        /// <summary>
        /// No data (null) packs to an empty array, so a texture without a bitmap still saves.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            if (data == null || data.Length == 0)
                return new byte[0];
            using (var stream = new MemoryStream())
            {
                // The GZip stream must be disposed before ToArray, or the trailer would be missing.
                using (var zip = new GZipStream(stream, CompressionMode.Compress))
                    zip.Write(data, 0, data.Length);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// An empty array unpacks to an empty array; data that is no GZip stream throws
        /// InvalidDataException.
        /// </summary>
        public static byte[] Decompress(byte[] data)
        {
            if (data == null || data.Length == 0)
                return new byte[0];
            using (var input = new MemoryStream(data))
            using (var zip = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
