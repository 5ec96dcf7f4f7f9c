using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.Native
{
    /// <summary>
    /// This interface is just a quite senseless wrapper for a database class.
    /// An instance of this class also wraps a native object with heap-allocated
    /// memory for the YCA calculation.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    [Guid("955090E1-D65A-45C8-9AC8-3F1CCD4E1DAE")]
    public interface IYcAssignment
    {
        /// <summary>
        /// Binds to an order. The native heap memory is held until FreeNativeData is called.
        /// </summary>
        void Init(IOrderData order);

        /// <summary>
        /// Frees the native memory; this interface is not IDisposable, so callers must call it.
        /// </summary>
        void FreeNativeData();

        /// <summary>
        /// Returns false when the calculation fails; the details are in messages.
        /// </summary>
        bool CalculateYarnAreas(out List<EvidenceMessage> messages);

        /// <summary>
        /// Size in bytes needed for the buffer passed to Serialize(byte[]).
        /// </summary>
        ulong GetSerializedSize();
        ulong Serialize(byte[] buf);
        bool Serialize(string sFileName);
        int DebugTest(int debugValue);
    }
}
