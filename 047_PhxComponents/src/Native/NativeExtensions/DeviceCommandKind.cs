namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>Commands sent by a 3D input device.</summary>
    public enum DeviceCommandKind
    {
        /// <summary>Horizontal scrolling.</summary>
        HorizonalScroll = 1,

        /// <summary>Moves left.</summary>
        GoLeft = 2,

        /// <summary>Moves right.</summary>
        GoRight = 3,

        /// <summary>Push.</summary>
        Push = 4,

        /// <summary>Pull.</summary>
        Pull = 5,

        /// <summary>Rotates left.</summary>
        RotateLeft = 6,

        /// <summary>Rotates right.</summary>
        RotateRight = 7,
    }
}
