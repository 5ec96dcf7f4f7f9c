namespace Phx.Components.Native
{
    /// <summary>
    /// Additional setup for the repetition/extension/slope
    /// </summary>
    public enum InsertExtensionMode
    {
        /// <summary>
        /// No extension
        /// </summary>
        None = 0,

        /// <summary>
        /// This extension mode is only used for BusinessCdArea.
        /// Every control data kind (area type) contribute to the extension.
        /// </summary>
        IsAdditiveControlData = 1,

        /// <summary>
        /// This extension mode is only used for BusinessCdArea.
        /// If the maximum picture height (based on the repetition height of the picture) is achieved, all
        /// control data kinds (area types) are removed to avoid noise. If the control data kind should be reused
        /// it must be inserted again.
        /// </summary>
        IsSubtractiveControlDataOrSelection = 2,

        /// <summary>
        /// The echo may extend over the drawn range (the control data context menu deletes a row
        /// with it).
        /// </summary>
        EchoExtensionIsAllowed,

        /// <summary>
        /// The extension follows the drawing (the raster views' column drawings use it).
        /// </summary>
        Auto,

        /// <summary>
        /// Third-party drawings: the extension is rectangular (no modifier, or another combination).
        /// </summary>
        RectangleExtension,

        /// <summary>
        /// Third-party drawings: the extension is triangular (Ctrl alone).
        /// </summary>
        TriangleExtension,

        /// <summary>
        /// Third-party drawings: the extension is rhomboid (Ctrl+Alt).
        /// </summary>
        RhombiExtension,
    }
}
