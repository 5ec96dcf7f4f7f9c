namespace Phx.Components.Native.Drawing
{
    /// <summary>Kind of differing cases <see langword="nd" />-bar-area has been filled.</summary>
    public enum WorkingModeKind
    {
        /// <summary>Idle mode.</summary>
        Idle,

        /// <summary>Raster mode between mouse down and mouse up.</summary>
        Active,

        /// <summary>Raster mode after mouse up until mouse down.</summary>
        Finalized,
    }
}
