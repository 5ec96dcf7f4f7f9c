namespace Phx.Components.Data.PatternData.Yarn
{
    /// <summary>
    /// Specifies the color definition mode.
    /// </summary>
    [EnumNativeExport(true)]
    public enum ColorDefinitionMode
    {
        /// <summary>
        /// The color from picking.
        /// </summary>
        ColorPicking = 0,

        /// <summary>
        /// The color from wheel.
        /// </summary>
        ColorWheel = 1,

        /// <summary>
        /// The uniform color.
        /// </summary>
        AutomaticUniformColor = 2
    }
}
