namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Define the warp rotation.
    /// </summary>
    [EnumNativeExport(true)]
    public enum WarpRotationKind : ushort
    {
        /// <summary>
        /// No rotation define.
        /// </summary>
        NoRotation = 0,

        /// <summary>
        /// Move to the right at the rear system.
        /// </summary>
        RearSideRight = 1,

        /// <summary>
        /// Move to the left at the rear system.
        /// </summary>
        RearSideLeft = 2,

        /// <summary>
        /// Move to the right at the front system.
        /// </summary>
        FrontSideRight = 3,

        /// <summary>
        /// Move to the left at the front system.
        /// </summary>
        FrontSideLeft = 4
    }
}
