using System;
using JetBrains.Annotations;

namespace Phx.Components.Native
{
    /// <summary>
    /// It is an IDisposable-interface (IDisposable-proxy) to wrap the native class RasterImageEcho.
    /// </summary>
    public interface IRasterImageEchoProxy : IDisposable
    {
        /// <summary>
        /// Returns the RasterImageEcho-object which can be passed to the native function to render the echo.
        /// This should be called after the business-functions are executed.
        /// </summary>
        /// <returns>(RasterImageEcho *). Maybe returns null.</returns>
        [CanBeNull]
        unsafe void* GetCalculatedEchoState();

        /// <summary>
        /// Returns the IctxElementEcho-object which should be passed to the native function to render the echo.
        /// This should be called after the business-functions are executed.
        /// </summary>
        /// <returns>(IctxElementEcho *). Maybe returns null.</returns>
        [CanBeNull]
        unsafe void* GetInsertInformation();

        /// <summary>
        /// Returns True if the rendering data are "empty" (= The rendering process can be skipped.)
        /// </summary>
        bool IsEmpty { get; }
    }
}
