using System.Runtime.InteropServices;
using Phx.Components.Data;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// Fast processing of needle data.
    /// </summary>
    [Singleton]
    [Guid("EABE2A6A-77FE-4F83-B3DE-D53C818F868D")]
    public interface INeedleDataBooster
    {
        /// <summary>
        /// Both overloads take keyed needle data and return it unflagged, either as Key16 values or
        /// as plain ushort values; the input type picks the overload.
        /// </summary>
        Key16[] CreateUnflaggedDataAsKey16(KeKey16[] input);

        ushort[] CreateUnflaggedDataAsUshort(KeKey16[] input);

        Key16[] CreateUnflaggedDataAsKey16(JKey16[] input);

        ushort[] CreateUnflaggedDataAsUshort(JKey16[] input);

        /// <summary>
        /// Uncompresses the given data.
        /// </summary>
        byte[] Uncompress(byte[] source);

        /// <summary>
        /// Compresses the given data.
        /// </summary>
        byte[] Compress(byte[] source);
    }
}
