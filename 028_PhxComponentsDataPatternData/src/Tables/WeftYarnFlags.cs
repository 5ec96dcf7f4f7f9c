namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Specifies the weft yarn flags.
    /// </summary>
    public enum WeftYarnFlags
    {
        /// <summary>
        /// Empty
        /// </summary>
        Empty = 0,

        /// <summary>
        /// Q yarn
        /// </summary>
        Q = 1,

        /// <summary>
        /// Qs yarn
        /// </summary>
        Qs = 2,

        /// <summary>
        /// Qw yarn
        /// </summary>
        Qw = 3,

        /// <summary>
        /// Qt1 yarn
        /// </summary>
        Qt1 = 4,

        /// <summary>
        /// Qt2 yarn
        /// </summary>
        Qt2 = 5,

        /// <summary>
        /// Qt3 yarn
        /// </summary>
        Qt3 = 6,
    }
}
