namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Defines on which side of pattern the jaquard should be applied.
    /// </summary>
    [M1PlusImport]
    [EnumNativeExport(true)]
    public enum JacquardPictureSide
    {
        /// <summary>
        /// Apply jacquard only on front.
        /// </summary>
        Front,

        /// <summary>
        /// Apply jacquard only on back.
        /// </summary>
        Back,

        /// <summary>
        /// Apply jacquard on both sides.
        /// </summary>
        FrontAndBack,
    }
}
