// Stand-in for the renderer engine's DirectX 12 device selection (native code that is in no
// file), which the main window asks DI for (IDirectXDeviceSelection) when it starts. There is no
// GPU here: it lists no DirectX 12 device, so an asked-for device is not found and the device to
// use is none (an empty name); it keeps the device name and the debug layer switch it is given.
// The core builds this file; DIFactoryConfig.xml binds the contract to it.
using System;
using System.Linq;

namespace Phx.Components.Native.NativeExtensions
{
    internal class DirectXDeviceSelectionStandIn : IDirectXDeviceSelection
    {
        /// <summary>The device the renderer uses, one for the process.</summary>
        internal static string DeviceToUse { get; private set; } = string.Empty;

        internal static bool DebugLayerEnabled { get; private set; }

        public string[] GetListOfDirectX12Devices() => Array.Empty<string>();

        /// <summary>The asked-for device where it is listed, else the first listed one, else none.</summary>
        public string GetDirectX12DeviceToUse(string deviceName)
        {
            var devices = GetListOfDirectX12Devices();
            return devices.Contains(deviceName) ? deviceName : devices.FirstOrDefault() ?? string.Empty;
        }

        public void SetDirectX12DeviceToUseToGlobalStaticVariable(string deviceName) => DeviceToUse = deviceName;

        public void EnableDirectXDebugLayer() => DebugLayerEnabled = true;
    }
}
