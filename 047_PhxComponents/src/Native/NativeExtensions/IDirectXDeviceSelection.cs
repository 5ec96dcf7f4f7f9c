using System.Runtime.InteropServices;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// Selection of the DirectX device.
    /// </summary>
    [Guid("3366FCAF-92C7-48F5-9BE4-CCB025749ACA")]
    [Singleton]
    public interface IDirectXDeviceSelection
    {
        /// <summary>
        /// Gets the list of DirectX 12 devices.
        /// </summary>
        string[] GetListOfDirectX12Devices();

        /// <summary>
        /// Gets the DirectX 12 device to use.
        /// </summary>
        /// <param name="deviceName">The device name.</param>
        string GetDirectX12DeviceToUse(string deviceName);

        /// <summary>
        /// Sets the DirectX 12 device to use.
        /// </summary>
        /// <param name="deviceName">The device name.</param>
        void SetDirectX12DeviceToUseToGlobalStaticVariable(string deviceName);

        /// <summary>
        /// Enables the DirectX debug layer.
        /// </summary>
        void EnableDirectXDebugLayer();
    }
}
