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
    }
}
