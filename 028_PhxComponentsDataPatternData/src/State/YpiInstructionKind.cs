namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Specifies the kinds of a YPi instructions.
    /// </summary>
    [M1PlusImport]
    [EnumNativeExport(true)]
    public enum YpiInstructionKind
    {
        /// <summary>
        /// Key.
        /// </summary>
        Key = 0,

        /// <summary>
        /// Q yarn.
        /// </summary>
        Q = 1,

        /// <summary>
        /// Qw yarn.
        /// </summary>
        Qw = 2,

        /// <summary>
        /// Qt1 yarn.
        /// </summary>
        Qt1 = 3,

        /// <summary>
        /// Qt2 yarn.
        /// </summary>
        Qt2 = 4,

        /// <summary>
        /// Qt3 yarn.
        /// </summary>
        Qt3 = 5
    }
}
