using System.Runtime.InteropServices;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// Packing and unpacking of jacquard brackets.
    /// </summary>
    [Guid("412455FA-2197-4204-8AEF-645FCD7602DC")]
    public interface IMcJacBracket
    {
        // ReSharper disable once InconsistentNaming
        void M3_JED_klammer_packen_equicon(sbyte[] inputBuffer, sbyte[] outputBuffer, int bufferLength, int sign);

        // ReSharper disable once InconsistentNaming
        void M3_JED_Free_equicon_buffers();

        // ReSharper disable once InconsistentNaming
        int M3_JDV_klammer_entpacken(sbyte[] inputBuffer, sbyte[] outputBuffer, int bufferLength);
    }
}
