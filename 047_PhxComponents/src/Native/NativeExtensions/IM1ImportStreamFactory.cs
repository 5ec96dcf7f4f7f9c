using System.IO;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// Creates streams for importing files.
    /// </summary>
    [Guid("7367957C-1349-45B1-8AA3-3009DEA3F0F0")]
    public interface IM1ImportStreamFactory
    {
        /// <summary>
        /// Opens a deflate stream on the given file.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        Stream OpenDeflateStream(string fileName);
    }
}
