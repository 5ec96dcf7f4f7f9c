namespace Phx.Components.Data.PatternData.Yarn
{
    /// <summary>
    /// This is exported to native code, and Sequential, as zero, is the default.
    /// </summary>
    [EnumNativeExport(true)]
    public enum PlieOrderModel
    {
        /// <summary>
        /// Yarns are lined up one after the other
        /// </summary>
        Sequential = 0,

        /// <summary>
        /// Yarns are alternated
        /// </summary>
        Interleaved = 1
    }
}
