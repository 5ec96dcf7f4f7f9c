namespace Phx.Components.Data.PatternData.Yarn
{
    /// <summary>
    /// This is exported to native code, and Standard, as zero, is the default geometry.
    /// </summary>
    [EnumNativeExport(true)]
    public enum StitchGeometryType
    {
        /// <summary>
        /// Standard stitch geometry. Compatible with existing force model.
        /// </summary>
        Standard = 0,
        /// <summary>
        /// M1 like stitch geometry.
        /// </summary>
        M1Like = 1
    }
}
