namespace Phx.Components.Data.PatternData.Yarn
{
    /// <summary>
    /// Defines the kinds of yarn tree element.
    /// </summary>
    [EnumNativeExport(true)]
    public enum YarnElementKind
    {
        /// <summary>
        /// Empty element
        /// </summary>
        Empty = 0,

        /// <summary>
        /// Yarn element
        /// </summary>
        YarnType = 1,

        /// <summary>
        /// Yarn with color
        /// </summary>
        YarnWithColor = 2,

        /// <summary>
        /// Yarn carriers
        /// </summary>
        YarnCarrier = 3,

        /// <summary>
        /// Plating
        /// </summary>
        Plating = 4,

        /// <summary>
        /// Folder element
        /// </summary>
        Folder = 5,

        /// <summary>
        /// End of yarn file
        /// </summary>
        EndOfFile = 6,

        /// <summary>
        /// Yarn texture
        /// </summary>
        YarnTexture = 7
    }
}
