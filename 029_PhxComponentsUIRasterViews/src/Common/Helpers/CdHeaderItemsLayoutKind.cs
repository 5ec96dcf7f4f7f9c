namespace Phx.Components.UI.RasterViews.Common.Helpers
{
    /// <summary>
    /// Describes the CD headers/content layout
    /// </summary>
    internal enum CdHeaderItemsLayoutKind
    {
        /// <summary>
        /// Unknown layout
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Design state
        /// </summary>
        DesignState = 1,
        /// <summary>
        /// Expanded state
        /// </summary>
        ExpandedState = 2,
        /// <summary>
        /// Technic state
        /// </summary>
        TechnicState = 3,
        /// <summary>
        /// Color arrangement
        /// </summary>
        ColorArrangement = 4,
        /// <summary>
        /// Module arrangement
        /// </summary>
        ModuleArrangement = 5,
        /// <summary>
        /// Knitting element state
        /// </summary>
        KnittingElement = 6,
        /// <summary>
        /// Pattern element state
        /// </summary>
        PatternElement = 7
    }
}
