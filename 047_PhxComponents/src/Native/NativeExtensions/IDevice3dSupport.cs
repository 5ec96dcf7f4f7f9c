using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// Support for 3D input devices.
    /// </summary>
    [Guid("F918CDD3-6016-4827-ADBD-4B126ABD49CE")]
    [Singleton]
    public interface IDevice3dSupport
    {
        /// <summary>
        /// Occurs when the device sends a command.
        /// </summary>
        event EventHandler<EventArgs<DeviceCommandKind>> DeviceCommand;

        /// <summary>
        /// Starts the device support for the given main window.
        /// </summary>
        /// <param name="hwndMainWindow">The handle of the main window.</param>
        void Start(nint hwndMainWindow);

        /// <summary>
        /// Handles a window input message.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="lParam">The message parameter.</param>
        void HandleInput(int msg, nint lParam);
    }
}
