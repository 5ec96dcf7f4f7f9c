namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Set modus for using the stitch length.
    /// </summary>
    [M1PlusImport]
    public enum JacquardUseOfStitchLength
    {
        /// <summary>
        /// Take stitch length from pattern.
        /// </summary>
        FromPattern,

        /// <summary>
        /// Take stitch length from KE.
        /// </summary>
        FromKe,

        /// <summary>
        /// Take stitch length from accessories "Jacquare settings".
        /// </summary>
        UserDefined
    }
}
