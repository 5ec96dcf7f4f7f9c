using System.Runtime.InteropServices;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// Handler for native exceptions.
    /// </summary>
    [Singleton]
    [Guid("FE269EE1-ECD5-4BDB-B207-8FA199E93087")]
    public interface INativeExceptionHandler
    {
        /// <summary>
        /// Registers the handler.
        /// </summary>
        void Register();
    }
}
